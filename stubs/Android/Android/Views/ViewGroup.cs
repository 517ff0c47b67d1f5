// Part of the plain stand-in of the Android framework: Android.Views.ViewGroup, a view holding child views.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public virtual int ChildCount => _children.Count;

        public virtual View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual int IndexOfChild(View child) => _children.IndexOf(child);

        // Whether a visible child is on the screen; pagers and tab hosts show one child at a time.
        internal virtual bool IsChildShown(View child) => true;

        public virtual void AddView(View child) => AddView(child, -1, child?.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, int index) => AddView(child, index, child?.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null)
                throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            child.Parent = this;
            // An index past the end appends here, where Android throws IndexOutOfBoundsException;
            // nor is any layout requested.
            if (index < 0 || index > _children.Count)
                _children.Add(child);
            else
                _children.Insert(index, child);
            OnViewAdded(child);
        }

        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0)
                RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            _children.RemoveAt(index);
            child.Parent = null;
            OnViewRemoved(child);
        }

        public virtual void RemoveAllViews()
        {
            while (_children.Count > 0)
                RemoveViewAt(_children.Count - 1);
        }

        public virtual void OnViewAdded(View child)
        {
        }

        public virtual void OnViewRemoved(View child)
        {
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// Every group gets margin params here, and a missing layout_width or layout_height counts
        /// as wrap_content; Android's base ViewGroup gives plain LayoutParams and throws on a
        /// missing size.
        /// </summary>
        internal virtual LayoutParams GenerateLayoutParamsFrom(XmlAttributeSet attrs) => ApplyMargins(new MarginLayoutParams(LayoutWidth(attrs), LayoutHeight(attrs)), attrs);

        internal static int LayoutWidth(XmlAttributeSet attrs) => attrs.GetLayoutSize("layout_width", LayoutParams.WrapContent);

        internal static int LayoutHeight(XmlAttributeSet attrs) => attrs.GetLayoutSize("layout_height", LayoutParams.WrapContent);

        internal static MarginLayoutParams ApplyMargins(MarginLayoutParams lp, XmlAttributeSet attrs)
        {
            var margin = attrs.GetDimension("layout_margin", 0);
            lp.SetMargins(attrs.GetDimension("layout_marginLeft", margin), attrs.GetDimension("layout_marginTop", margin),
                attrs.GetDimension("layout_marginRight", margin), attrs.GetDimension("layout_marginBottom", margin));
            return lp;
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
                return this;
            foreach (var child in _children.ToArray())
                if (child.FindViewTraversal(id) is View found)
                    return found;
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (tag != null && tag.Equals(Tag))
                return this;
            foreach (var child in _children.ToArray())
                if (child.FindViewWithTagTraversal(tag) is View found)
                    return found;
            return null;
        }

        protected override void DispatchSaveInstanceState(SparseArray container)
        {
            base.DispatchSaveInstanceState(container);
            foreach (var child in _children)
                child.SaveState(container);
        }

        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
            base.DispatchRestoreInstanceState(container);
            foreach (var child in _children)
                child.RestoreState(container);
        }

        protected virtual void DispatchFreezeSelfOnly(SparseArray container) => base.DispatchSaveInstanceState(container);

        protected virtual void DispatchThawSelfOnly(SparseArray container) => base.DispatchRestoreInstanceState(container);

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public int Width;
            public int Height;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin;
            public int TopMargin;
            public int RightMargin;
            public int BottomMargin;

            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
            }

            public virtual void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
