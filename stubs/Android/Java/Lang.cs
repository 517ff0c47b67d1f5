// Stand-in for Java.Lang of Xamarin.Android: plain .NET objects behind the Java names the app calls.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public IntPtr Handle => IntPtr.Zero;

        public virtual void Dispose()
        {
        }

        public static implicit operator Object(string s) => s == null ? null : new String(s);

        public static implicit operator Object(int i) => new Integer(i);
    }

    public sealed class String : Object
    {
        private readonly string _value;

        public String(string s)
        {
            _value = s;
        }

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value == null ? 0 : _value.GetHashCode();
    }

    public sealed class Integer : Object
    {
        private readonly int _value;

        public Integer(int value)
        {
            _value = value;
        }

        public int IntValue() => _value;

        public override string ToString() => _value.ToString();
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}
