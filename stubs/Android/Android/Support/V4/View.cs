// Part of the plain stand-in of the Android framework: the support library's ViewPager and PagerAdapter; the pager shows its current page.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event Action Changed;

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new InvalidOperationException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new InvalidOperationException("Required method destroyItem was not overridden");

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    // Pages within the offscreen limit of the current one are made by the adapter; the screen shows the current page.
    public class ViewPager : ViewGroup
    {
        private readonly List<(int Position, Java.Lang.Object Object)> _items = new List<(int, Java.Lang.Object)>();
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private IOnPageChangeListener _listener;
        private PagerAdapter _adapter;
        private int _current;
        private int _offscreenPageLimit = 1;
        private bool _populated;
        private bool _populatePosted;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public virtual PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= DataSetChanged;
                    _adapter.StartUpdate(this);
                    foreach (var item in _items)
                        _adapter.DestroyItem(this, item.Position, item.Object);
                    _adapter.FinishUpdate(this);
                    _items.Clear();
                    RemoveAllViews();
                }
                _adapter = value;
                _current = 0;
                _populated = false;
                if (value != null)
                {
                    value.Changed += DataSetChanged;
                    SchedulePopulate();
                }
            }
        }

        public virtual int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        public virtual int OffscreenPageLimit
        {
            get => _offscreenPageLimit;
            set
            {
                _offscreenPageLimit = Math.Max(1, value);
                if (_populated)
                    Populate();
            }
        }

        // The view of the current page, when it has been made.
        public View CurrentPageView => Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(c => IsChildShown(c));

        public virtual void SetCurrentItem(int item) => SetCurrentItem(item, true);

        /// <summary>
        /// SmoothScroll is ignored, and the page changes at once. No scroll callbacks are ever
        /// dispatched, unlike Android, which animates the change and reports OnPageScrolled and
        /// OnPageScrollStateChanged.
        /// </summary>
        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0)
                return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            var changed = item != _current;
            // As on Android: the current item again changes nothing; a new one is made before it is reported, and the pages
            // it leaves out of reach go only after the report.
            if (!changed && _populated)
                return;
            _current = item;
            if (_populated)
                Populate(true);
            if (changed)
                DispatchPageSelected(item);
            if (_populated)
                Populate();
            else
                SchedulePopulate();
        }

        public virtual void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public virtual void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        public virtual void ClearOnPageChangeListeners() => _listeners.Clear();

        public virtual void SetOnPageChangeListener(IOnPageChangeListener listener) => _listener = listener;

        private void DispatchPageSelected(int position)
        {
            _listener?.OnPageSelected(position);
            foreach (var listener in _listeners.ToList())
                listener.OnPageSelected(position);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
        }

        internal override bool IsChildShown(View child)
        {
            var current = _items.FirstOrDefault(i => i.Position == _current);
            return current.Object != null && _adapter != null && _adapter.IsViewFromObject(child, current.Object);
        }

        private void SchedulePopulate()
        {
            if (_populatePosted)
                return;
            _populatePosted = true;
            Android.App.Device.Post(() =>
            {
                _populatePosted = false;
                if (_adapter != null)
                    Populate();
            });
        }

        private void Populate(bool keepPages = false)
        {
            _populated = true;
            var count = _adapter.Count;
            _adapter.StartUpdate(this);
            var first = Math.Max(0, _current - _offscreenPageLimit);
            var last = Math.Min(count - 1, _current + _offscreenPageLimit);
            foreach (var item in _items.Where(i => !keepPages && (i.Position < first || i.Position > last)).ToList())
            {
                _items.Remove(item);
                _adapter.DestroyItem(this, item.Position, item.Object);
            }
            for (int position = first; position <= last; position++)
                if (!_items.Any(i => i.Position == position))
                    _items.Add((position, _adapter.InstantiateItem(this, position)));
            var currentItem = _items.FirstOrDefault(i => i.Position == _current);
            if (currentItem.Object != null)
                _adapter.SetPrimaryItem(this, _current, currentItem.Object);
            _adapter.FinishUpdate(this);
        }

        private void DataSetChanged()
        {
            var count = _adapter.Count;
            var changed = false;
            _adapter.StartUpdate(this);
            for (int i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                var position = _adapter.GetItemPosition(item.Object);
                if (position == PagerAdapter.PositionUnchanged)
                    continue;
                changed = true;
                if (position == PagerAdapter.PositionNone)
                {
                    _items.RemoveAt(i--);
                    _adapter.DestroyItem(this, item.Position, item.Object);
                }
                else
                {
                    _items[i] = (position, item.Object);
                }
            }
            _adapter.FinishUpdate(this);
            if (_current >= count)
                _current = Math.Max(0, count - 1);
            if (changed || _items.Count == 0 || _items.Any(i => i.Position >= count))
                Populate();
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}
