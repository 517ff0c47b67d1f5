using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace ViewPagerIndicator
{
    /// <summary>
    /// A row of tabs over a ViewPager whose adapter is a TitleProvider, one a page with its
    /// title. Tapping a tab shows its page; a page change selects its tab and reaches the listener
    /// set with SetOnPageChangeListener.
    /// </summary>
    public class TabPageIndicator : LinearLayout, PageIndicator
    {
        ViewPager _viewPager;
        ViewPager.IOnPageChangeListener _listener;
        int _selectedTabIndex;

        public TabPageIndicator(Context context) : this(context, null)
        {
        }

        public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;
        }

        public void SetViewPager(ViewPager view)
        {
            // Passing the pager already set returns early, so the tabs are not rebuilt and the
            // listener is not set again.
            if (_viewPager == view)
                return;
            _viewPager = view;
            // The indicator takes the pager's page-change listener; other code gets page changes
            // by passing its listener to SetOnPageChangeListener, which the callbacks below
            // forward to.
            _viewPager.SetOnPageChangeListener(this);
            NotifyDataSetChanged();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        public void SetCurrentItem(int item)
        {
            // SetViewPager must have run first, because _viewPager is used here without a null
            // check.
            _selectedTabIndex = item;
            _viewPager.CurrentItem = item;
            for (int i = 0; i < ChildCount; i++)
                GetChildAt(i).Selected = i == item;
        }

        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            _listener = listener;
        }

        public void NotifyDataSetChanged()
        {
            RemoveAllViews();
            var adapter = _viewPager.Adapter;
            // The adapter must implement TitleProvider, or this cast throws InvalidCastException.
            var titles = (TitleProvider)adapter;
            for (int i = 0; i < adapter.Count; i++)
            {
                // Copied on each pass so that every tab's click handler selects its own page, not
                // the last value of i.
                int index = i;
                var tab = new TextView(Context) { Text = titles.GetTitle(i) };
                tab.Click += (sender, e) => SetCurrentItem(index);
                AddView(tab);
            }
            // Keeps the selection in range when pages are removed. For example, with tab 4
            // selected and 3 pages left, tab 2 is selected. With no pages it becomes -1 and
            // nothing is selected.
            if (_selectedTabIndex >= adapter.Count)
                _selectedTabIndex = adapter.Count - 1;
            if (_selectedTabIndex >= 0)
                SetCurrentItem(_selectedTabIndex);
        }

        public void OnPageScrollStateChanged(int state)
        {
            if (_listener != null)
                _listener.OnPageScrollStateChanged(state);
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            if (_listener != null)
                _listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            // The tab follows the page before the outside listener hears of it.
            SetCurrentItem(position);
            if (_listener != null)
                _listener.OnPageSelected(position);
        }
    }
}
