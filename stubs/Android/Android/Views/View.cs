// Part of the plain stand-in of the Android framework: Android.Views.View, the base of every widget.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
    }

    public interface IViewManager : Android.Runtime.IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private ViewStates _visibility = ViewStates.Visible;
        private bool _enabled = true;
        private bool _hasFocus;
        private IOnClickListener _onClickListener;
        private IOnLongClickListener _onLongClickListener;
        private EventHandler _click;
        private EventHandler<LongClickEventArgs> _longClick;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
            Context = context;
            if (attrs is Android.Views.XmlAttributeSet set)
            {
                Id = set.GetId("id", NoId);
                if (set.GetString("tag") is string tag)
                    Tag = tag;
                switch (set.GetRaw("visibility"))
                {
                    case "invisible": _visibility = ViewStates.Invisible; break;
                    case "gone": _visibility = ViewStates.Gone; break;
                }
                _enabled = set.GetBoolean("enabled", true);
                Clickable = set.GetBoolean("clickable", Clickable);
                LongClickable = set.GetBoolean("longClickable", LongClickable);
                Focusable = set.GetBoolean("focusable", Focusable);
                ContentDescription = set.GetString("contentDescription");
                Inflated = set;
            }
        }

        public virtual Context Context { get; }

        public virtual int Id { get; set; } = NoId;

        public virtual Java.Lang.Object Tag { get; set; }

        public virtual string ContentDescription { get; set; }

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        public virtual bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public virtual bool Clickable { get; set; }

        public virtual bool LongClickable { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool VerticalScrollBarEnabled { get; set; } = true;

        public virtual bool Selected { get; set; }

        public virtual bool HasFocus => _hasFocus;

        public virtual bool IsFocused => _hasFocus;

        // Shown when this view and its ancestors are visible (a pager shows its current page, a tab host its current tab).
        public virtual bool IsShown
        {
            get
            {
                var view = this;
                while (true)
                {
                    if (view.Visibility != ViewStates.Visible)
                        return false;
                    // A view without a ViewGroup parent counts as shown in this stub, unlike
                    // Android, which answers false for a view not attached to a window.
                    if (!(view.Parent is ViewGroup parent))
                        return true;
                    if (!parent.IsChildShown(view))
                        return false;
                    view = parent;
                }
            }
        }

        public virtual IViewParent Parent { get; internal set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public virtual Animation Animation { get; private set; }

        public virtual Resources Resources => Context.Resources;

        public virtual IBinder WindowToken => null;

        /// <summary>
        /// Left and Top are always 0 in this stub, while Android gives the position in the parent
        /// after layout.
        /// </summary>
        public virtual int Left => 0;

        public virtual int Top => 0;

        public virtual int Right => Width;

        public virtual int Bottom => Height;

        /// <summary>
        /// Width and Height come from positive layout-parameter sizes in this stub; Android gives
        /// the size set by the last layout pass, 0 before one.
        /// </summary>
        public virtual int Width => LayoutParameters?.Width > 0 ? LayoutParameters.Width : 0;

        public virtual int Height => LayoutParameters?.Height > 0 ? LayoutParameters.Height : 0;

        public virtual int ScrollX { get; private set; }

        public virtual int ScrollY { get; private set; }

        public virtual Color BackgroundColor { get; private set; } = Color.Transparent;

        public virtual int BackgroundResource { get; private set; }

        // The attributes the view was inflated from (null for views made in code).
        internal Android.Views.XmlAttributeSet Inflated { get; }

        internal bool RegisteredForContextMenu { get; set; }

        // The listener installed by the framework itself (dialog buttons, tab indicators); an app's Click handler replaces it.
        internal Action<View> DefaultClick { get; set; }

        public event EventHandler Click
        {
            add
            {
                _click += value;
                Clickable = true;
            }
            remove => _click -= value;
        }

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add
            {
                _longClick += value;
                LongClickable = true;
            }
            remove => _longClick -= value;
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<KeyEventArgs> KeyPress;

        public virtual void SetOnClickListener(IOnClickListener l)
        {
            _onClickListener = l;
            _click = null;
            if (l != null)
                Clickable = true;
        }

        public virtual void SetOnLongClickListener(IOnLongClickListener l)
        {
            _onLongClickListener = l;
            _longClick = null;
            if (l != null)
                LongClickable = true;
        }

        internal bool HasClickHandler => _click != null || _onClickListener != null || DefaultClick != null;

        internal bool HasLongClickHandler => _longClick != null || _onLongClickListener != null;

        public virtual bool PerformClick()
        {
            if (_click != null)
            {
                _click(this, EventArgs.Empty);
                return true;
            }
            if (_onClickListener != null)
            {
                _onClickListener.OnClick(this);
                return true;
            }
            if (DefaultClick != null)
            {
                DefaultClick(this);
                return true;
            }
            return false;
        }

        public virtual bool PerformLongClick()
        {
            if (_longClick != null)
            {
                var args = new LongClickEventArgs(true);
                _longClick(this, args);
                if (args.Handled)
                    return true;
            }
            else if (_onLongClickListener != null && _onLongClickListener.OnLongClick(this))
            {
                return true;
            }
            return ShowContextMenu();
        }

        public virtual bool ShowContextMenu()
        {
            for (var view = this; view != null; view = view.Parent as View)
            {
                if (view.RegisteredForContextMenu && view.Context.AsActivity() is Android.App.Activity activity)
                {
                    activity.OpenContextMenuFor(view, view.MenuInfoFor(this));
                    return true;
                }
            }
            return false;
        }

        internal virtual IContextMenuContextMenuInfo MenuInfoFor(View registered) => null;

        /// <summary>
        /// Focus is always taken and true returned in this stub, unlike Android, which answers
        /// false for a view that is not focusable or not visible.
        /// </summary>
        public virtual bool RequestFocus()
        {
            if (_hasFocus)
                return true;
            var root = RootView;
            if (root != null)
                foreach (var other in root.Descendants())
                    if (other != this && other._hasFocus)
                        other.SetFocused(false);
            SetFocused(true);
            return true;
        }

        public virtual void ClearFocus() => SetFocused(false);

        private void SetFocused(bool focused)
        {
            if (_hasFocus == focused)
                return;
            _hasFocus = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        // Raises KeyPress; answers whether a handler consumed the key.
        internal bool DispatchKey(KeyEvent e)
        {
            if (KeyPress == null)
                return false;
            var args = new KeyEventArgs(true, e.KeyCode, e);
            KeyPress(this, args);
            return args.Handled;
        }

        public virtual View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        internal IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var view in group.GetChildAt(i).Descendants())
                        yield return view;
        }

        public virtual View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public virtual View FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => tag != null && tag.Equals(Tag) ? this : null;

        protected virtual void OnFinishInflate()
        {
        }

        internal void PerformFinishInflate() => OnFinishInflate();

        protected virtual IParcelable OnSaveInstanceState() => null;

        protected virtual void OnRestoreInstanceState(IParcelable state)
        {
        }

        public void SaveHierarchyState(SparseArray container) => DispatchSaveInstanceState(container);

        public void RestoreHierarchyState(SparseArray container) => DispatchRestoreInstanceState(container);

        protected virtual void DispatchSaveInstanceState(SparseArray container)
        {
            if (Id != NoId && OnSaveInstanceState() is IParcelable state)
                container.Put(Id, (Java.Lang.Object)state);
        }

        protected virtual void DispatchRestoreInstanceState(SparseArray container)
        {
            if (Id != NoId && container.Get(Id) is IParcelable state)
                OnRestoreInstanceState(state);
        }

        internal void SaveState(SparseArray container) => DispatchSaveInstanceState(container);

        internal void RestoreState(SparseArray container) => DispatchRestoreInstanceState(container);

        /// <summary>
        /// RequestLayout and Invalidate do nothing in this stub; Android schedules a layout pass
        /// and a redraw.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        public virtual void Invalidate()
        {
        }

        public virtual void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public virtual void SetBackgroundColor(Color color) => BackgroundColor = color;

        public virtual void SetBackgroundResource(int resid) => BackgroundResource = resid;

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public virtual int PaddingLeft { get; private set; }

        public virtual int PaddingTop { get; private set; }

        public virtual int PaddingRight { get; private set; }

        public virtual int PaddingBottom { get; private set; }

        public virtual void SetScroller(Android.Widget.Scroller scroller)
        {
        }

        // Animations end at once: start and end are reported from the UI queue.
        public virtual void StartAnimation(Animation animation)
        {
            Animation = animation;
            animation.Run(this);
        }

        public virtual void ClearAnimation() => Animation = null;

        public override string ToString()
        {
            var name = Id == NoId ? null : Android.Content.Res.ResourceTable.IdName(Id);
            return GetType().Name + (name == null ? "" : "#" + name);
        }

        public interface IOnClickListener : Android.Runtime.IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : Android.Runtime.IJavaObject
        {
            bool OnLongClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }

            public Keycode KeyCode { get; }

            public KeyEvent Event { get; }
        }
    }
}
