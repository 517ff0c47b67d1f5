// Part of the plain stand-in of the Android framework: Java.Lang as plain .NET objects.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object()
        {
        }

        /// <summary>
        /// The handle and ownership arguments are ignored here, unlike Xamarin.Android, which wraps
        /// the given JNI reference.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Always zero here, unlike Xamarin.Android, where Handle is the JNI reference of the Java
        /// peer.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases nothing here, unlike Xamarin.Android, where disposing frees the JNI reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string s) => s == null ? null : new String(s);

        public static implicit operator Object(int i) => new Integer(i);

        public static explicit operator string(Object value) => value?.ToString();

        public static explicit operator int(Object value)
        {
            switch (value)
            {
                case Integer i: return i.IntValue();
                case Android.Runtime.JavaObject wrapper when wrapper.Instance is int number: return number;
                case null: throw new NullReferenceException();
                default: return int.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        internal static Object Wrap(object value)
        {
            switch (value)
            {
                case null: return null;
                case Object javaObject: return javaObject;
                case string s: return new String(s);
                case int i: return new Integer(i);
                default: return new JavaObject(value);
            }
        }

        internal static object Unwrap(Object value) => value is JavaObject wrapper ? wrapper.Instance : value;
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);

        int Length();

        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string s)
        {
            _value = s ?? "";
        }

        public char CharAt(int index) => _value[index];

        public int Length() => _value.Length;

        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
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

        public override bool Equals(object obj) => obj is Integer other && other._value == _value;

        public override int GetHashCode() => _value;
    }

    public sealed class Character : Object
    {
        public static bool IsDigit(char c) => char.IsDigit(c);

        public static bool IsLetter(char c) => char.IsLetter(c);

        public static bool IsSpace(char c) => c == ' ' || c == '\t' || c == '\n' || c == '\f' || c == '\r';
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }
}

namespace Android.Runtime
{
    // A .NET object handed to an API that takes Java.Lang.Object (adapter items and the like).
    internal sealed class JavaObject : Java.Lang.Object
    {
        public JavaObject(object instance)
        {
            Instance = instance;
        }

        public object Instance { get; }

        public override string ToString() => Instance?.ToString();

        public override bool Equals(object obj) => obj is JavaObject other && Equals(other.Instance, Instance);

        public override int GetHashCode() => Instance?.GetHashCode() ?? 0;
    }
}
