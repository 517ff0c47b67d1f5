// Part of the plain stand-in of the Android framework: windows, the window manager and the display.
using System;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustResize = 16,
        AdjustPan = 32
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613
    }

    // A window's decor: a frame holding the content frame (android:id/content).
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            Context = context;
            var decor = new Android.Widget.FrameLayout(context);
            ContentParent = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(ContentParent, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            DecorView = decor;
        }

        public Context Context { get; }

        public virtual View DecorView { get; }

        internal ViewGroup ContentParent { get; }

        public virtual SoftInput SoftInputMode { get; private set; }

        public virtual int BackgroundDrawableResource { get; private set; }

        public virtual View FindViewById(int id) => DecorView.FindViewById(id);

        public virtual void SetContentView(View view) => SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            ContentParent.RemoveAllViews();
            ContentParent.AddView(view, @params);
        }

        public virtual void SetContentView(int layoutResID)
        {
            ContentParent.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, ContentParent, true);
        }

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => ContentParent.AddView(view, @params);

        public virtual void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        /// <summary>
        /// Width and height are ignored here; on Android they set the window's layout size.
        /// </summary>
        public virtual void SetLayout(int width, int height)
        {
        }

        public virtual void SetBackgroundDrawableResource(int resId) => BackgroundDrawableResource = resId;
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public virtual int Width => Android.App.Device.Metrics.WidthPixels;

        public virtual int Height => Android.App.Device.Metrics.HeightPixels;

        public virtual void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(Android.App.Device.Metrics);
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper()
        {
        }

        /// <summary>
        /// The theme id is ignored here; Android applies that theme over the base context.
        /// </summary>
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
        {
        }
    }
}
