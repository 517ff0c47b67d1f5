// Part of the plain stand-in of the Android framework: layouts (linear, relative, frame, scroll, table), radio groups and tab hosts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs is XmlAttributeSet set && set.GetRaw("orientation") == "vertical")
                Orientation = Orientation.Vertical;
        }

        public virtual Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams GenerateLayoutParamsFrom(XmlAttributeSet attrs)
        {
            var lp = new LayoutParams(LayoutWidth(attrs), LayoutHeight(attrs), attrs.GetFloat("layout_weight", 0));
            ApplyMargins(lp, attrs);
            return lp;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public float Weight;

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            private readonly Dictionary<int, int> _rules = new Dictionary<int, int>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// The rules are only stored in this stub and never position any child, unlike Android,
            /// which lays children out by them.
            /// </summary>
            public virtual void AddRule(int verb) => _rules[verb] = -1;

            public virtual void AddRule(int verb, int subject) => _rules[verb] = subject;
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// This stub never scrolls and always gives true, unlike Android, which moves to the top or
        /// bottom and reports whether it handled the move.
        /// </summary>
        public virtual bool FullScroll(FocusSearchDirection direction) => true;
    }

    public enum FocusSearchDirection
    {
        Up = 33,
        Down = 130
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height, weight)
            {
            }
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context)
        {
        }

        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height, weight)
            {
            }
        }
    }

    // Radio buttons directly inside the group check one at a time.
    public class RadioGroup : LinearLayout
    {
        private static int _nextGeneratedId = 1;
        private int _checkedId = NoId;
        private bool _protectFromCheckedChange;
        private readonly int _initialCheck = NoId;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (!(attrs is XmlAttributeSet set) || set.GetRaw("orientation") == null)
                Orientation = Orientation.Vertical;
            if (attrs is XmlAttributeSet s)
                _initialCheck = s.GetId("checkedButton", NoId);
        }

        public virtual int CheckedRadioButtonId => _checkedId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            if (_initialCheck != NoId)
            {
                _protectFromCheckedChange = true;
                SetCheckedStateForView(_initialCheck, true);
                _protectFromCheckedChange = false;
                SetCheckedId(_initialCheck);
            }
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (!(child is RadioButton button))
                return;
            if (button.Id == NoId)
                button.Id = _nextGeneratedId++;
            if (button.Checked)
            {
                _protectFromCheckedChange = true;
                if (_checkedId != NoId)
                    SetCheckedStateForView(_checkedId, false);
                _protectFromCheckedChange = false;
                SetCheckedId(button.Id);
            }
        }

        public virtual void Check(int id)
        {
            if (id != NoId && id == _checkedId)
                return;
            if (_checkedId != NoId)
                SetCheckedStateForView(_checkedId, false);
            if (id != NoId)
                SetCheckedStateForView(id, true);
            SetCheckedId(id);
        }

        public virtual void ClearCheck() => Check(NoId);

        internal void ChildCheckedChanged(CompoundButton button)
        {
            if (_protectFromCheckedChange || !(button is RadioButton))
                return;
            _protectFromCheckedChange = true;
            if (_checkedId != NoId)
                SetCheckedStateForView(_checkedId, false);
            _protectFromCheckedChange = false;
            SetCheckedId(button.Id);
        }

        private void SetCheckedStateForView(int viewId, bool isChecked)
        {
            if (FindViewById(viewId) is RadioButton button)
            {
                var wasProtected = _protectFromCheckedChange;
                _protectFromCheckedChange = true;
                button.Checked = isChecked;
                _protectFromCheckedChange = wasProtected;
            }
        }

        private void SetCheckedId(int id)
        {
            _checkedId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context)
        {
        }

        public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    // Tabs: indicators in the tab widget (android:id/tabs) and one content view shown at a time.
    public class TabHost : FrameLayout
    {
        private readonly List<TabSpec> _tabs = new List<TabSpec>();
        private int _current = -1;

        public TabHost(Context context) : base(context)
        {
        }

        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual TabWidget TabWidget => FindViewById(Android.Resource.Id.Tabs) as TabWidget;

        public virtual FrameLayout TabContentView => FindViewById(Android.Resource.Id.TabContent) as FrameLayout;

        public virtual int CurrentTab
        {
            get => _current;
            set => SetCurrentTab(value);
        }

        public virtual string CurrentTabTag => _current >= 0 ? _tabs[_current].Tag : null;

        public virtual View CurrentView => _current >= 0 ? _tabs[_current].Content : null;

        public event EventHandler<TabChangeEventArgs> TabChanged;

        public virtual void Setup()
        {
            if (TabWidget == null)
                throw new Java.Lang.RuntimeException("Your TabHost must have a TabWidget whose id attribute is 'android.R.id.tabs'");
            if (TabContentView == null)
                throw new Java.Lang.RuntimeException("Your TabHost must have a FrameLayout whose id attribute is 'android.R.id.tabcontent'");
        }

        public virtual TabSpec NewTabSpec(string tag) => new TabSpec(this, tag);

        public virtual void AddTab(TabSpec tabSpec)
        {
            var widget = TabWidget ?? throw new Java.Lang.RuntimeException("You must call setup() before adding tabs");
            var index = _tabs.Count;
            _tabs.Add(tabSpec);
            // A spec without an indicator gets its tag as a text label in this stub, and one
            // without content is still added, unlike Android, which throws for either.
            var indicator = tabSpec.Indicator ?? new TextView(Context) { Text = tabSpec.Tag };
            indicator.DefaultClick = v => SetCurrentTab(index);
            indicator.Clickable = true;
            if (indicator.Parent == null)
                widget.AddView(indicator);
            if (tabSpec.Content != null)
                tabSpec.Content.Visibility = ViewStates.Gone;
            if (_current == -1)
                SetCurrentTab(0);
        }

        public virtual void SetCurrentTabByTag(string tag)
        {
            var index = _tabs.FindIndex(t => t.Tag == tag);
            if (index >= 0)
                SetCurrentTab(index);
        }

        public virtual void SetCurrentTab(int index)
        {
            if (index < 0 || index >= _tabs.Count || index == _current)
                return;
            if (_current >= 0 && _tabs[_current].Content != null)
                _tabs[_current].Content.Visibility = ViewStates.Gone;
            _current = index;
            if (_tabs[index].Content != null)
                _tabs[index].Content.Visibility = ViewStates.Visible;
            TabChanged?.Invoke(this, new TabChangeEventArgs(_tabs[index].Tag));
        }

        public class TabChangeEventArgs : EventArgs
        {
            public TabChangeEventArgs(string tabId)
            {
                TabId = tabId;
            }

            public string TabId { get; }
        }

        public class TabSpec : Java.Lang.Object
        {
            private readonly TabHost _host;

            internal TabSpec(TabHost host, string tag)
            {
                _host = host;
                Tag = tag;
            }

            public virtual string Tag { get; }

            internal View Indicator { get; private set; }

            internal View Content { get; private set; }

            public virtual TabSpec SetIndicator(View view)
            {
                Indicator = view;
                return this;
            }

            public virtual TabSpec SetIndicator(string label)
            {
                Indicator = new TextView(_host.Context) { Id = Android.Resource.Id.Title, Text = label };
                return this;
            }

            public virtual TabSpec SetContent(int viewId)
            {
                // This stub falls back to searching the whole host when the view is not in the tab
                // content, unlike Android, which looks only in the tab content.
                Content = _host.TabContentView?.FindViewById(viewId) ?? _host.FindViewById(viewId) ?? throw new Java.Lang.RuntimeException("Could not create tab content because could not find view with id " + viewId);
                return this;
            }
        }
    }
}
