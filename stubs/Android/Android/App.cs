// Stand-in for Android.App of Xamarin.Android.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        public Application()
        {
        }

        public Application(IntPtr handle, JniHandleOwnership ownership)
        {
        }

        public virtual void OnCreate()
        {
        }
    }
}
