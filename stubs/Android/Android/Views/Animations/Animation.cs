// Part of the plain stand-in of the Android framework: animations, which end at once and tell their listener from the UI queue.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views.Animations
{
    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2
    }

    public abstract class Animation : Java.Lang.Object
    {
        private IAnimationListener _listener;
        private bool _pending;

        public virtual long Duration { get; set; }

        public virtual long StartOffset { get; set; }

        public virtual bool FillAfter { get; set; }

        public virtual bool HasEnded { get; private set; }

        public virtual void SetAnimationListener(IAnimationListener listener) => _listener = listener;

        // One run however many views share the animation, as on Android.
        internal void Run(View view)
        {
            if (_pending)
                return;
            _pending = true;
            HasEnded = false;
            Android.App.Device.Post(() =>
            {
                _pending = false;
                _listener?.OnAnimationStart(this);
                HasEnded = true;
                _listener?.OnAnimationEnd(this);
            });
        }

        /// <summary>
        /// The queued run stays in place, so the listener still hears start and end; Android stops
        /// a running animation.
        /// </summary>
        public virtual void Cancel() => _pending = false;

        public interface IAnimationListener : Android.Runtime.IJavaObject
        {
            void OnAnimationEnd(Animation animation);

            /// <summary>
            /// Never called here.
            /// </summary>
            void OnAnimationRepeat(Animation animation);

            void OnAnimationStart(Animation animation);
        }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
            FromAlpha = fromAlpha;
            ToAlpha = toAlpha;
        }

        internal float FromAlpha { get; }

        internal float ToAlpha { get; }
    }

    public class ScaleAnimation : Animation
    {
        /// <summary>
        /// Both constructors ignore their arguments here.
        /// </summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY)
        {
        }

        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
        }
    }

    // An animation read from anim XML (a set, alpha, scale, translate or rotate); its duration is the longest part's.
    internal sealed class XmlAnimation : Animation
    {
        public XmlAnimation(string kind)
        {
            Kind = kind;
        }

        public string Kind { get; }

        public override string ToString() => "animation " + Kind;
    }

    public class AnimationUtils : Java.Lang.Object
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public static Animation LoadAnimation(Context context, int id)
        {
            switch (id)
            {
                case Android.Resource.Animation.FadeIn:
                case Android.Resource.Animator.FadeIn:
                    return new AlphaAnimation(0, 1) { Duration = 400 };
                case Android.Resource.Animation.FadeOut:
                case Android.Resource.Animator.FadeOut:
                    return new AlphaAnimation(1, 0) { Duration = 400 };
                case Android.Resource.Animation.SlideInLeft:
                case Android.Resource.Animation.SlideOutRight:
                    return new XmlAnimation("translate") { Duration = 400 };
            }
            var path = ResourceTable.FindFile("anim", id) ?? throw new Resources.NotFoundException("Animation resource ID #0x" + id.ToString("x"));
            var root = ResourceTable.LoadXml(path);
            return new XmlAnimation(root.Name.LocalName) { Duration = TotalDuration(root), FillAfter = (string)root.Attribute(XName.Get("fillAfter", AndroidNs)) == "true" };
        }

        private static long TotalDuration(XElement element)
        {
            long.TryParse((string)element.Attribute(XName.Get("duration", AndroidNs)), out var duration);
            long.TryParse((string)element.Attribute(XName.Get("startOffset", AndroidNs)), out var offset);
            var children = element.Elements().Select(TotalDuration).DefaultIfEmpty(0).Max();
            return offset + Math.Max(duration, children);
        }
    }
}
