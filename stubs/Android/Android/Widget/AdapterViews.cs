// Part of the plain stand-in of the Android framework: adapter views (list views and spinners) that show their adapter's rows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
        MultipleModal = 3
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        private readonly RowsObserver _observer;
        private IAdapter _observed;
        private EventHandler<ItemClickEventArgs> _itemClick;
        private IOnItemClickListener _onItemClickListener;

        protected AdapterView(Context context) : base(context)
        {
            _observer = new RowsObserver(this);
        }

        protected AdapterView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _observer = new RowsObserver(this);
        }

        internal abstract IAdapter RawAdapter { get; }

        public event EventHandler<ItemClickEventArgs> ItemClick
        {
            add
            {
                _itemClick += value;
                _onItemClickListener = null;
            }
            remove => _itemClick -= value;
        }

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public virtual IOnItemClickListener OnItemClickListener
        {
            get => _onItemClickListener;
            set
            {
                _onItemClickListener = value;
                _itemClick = null;
            }
        }

        public virtual int Count => RawAdapter?.Count ?? 0;

        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;

        public virtual long SelectedItemId => SelectedItemPosition >= 0 ? GetItemIdAtPosition(SelectedItemPosition) : long.MinValue;

        public virtual Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? GetItemAtPosition(SelectedItemPosition) : null;

        public virtual View SelectedView => SelectedItemPosition >= 0 ? RowAt(SelectedItemPosition) : null;

        public abstract void SetSelection(int position);

        public virtual Java.Lang.Object GetItemAtPosition(int position) => RawAdapter == null || position < 0 ? null : RawAdapter.GetItem(position);

        public virtual long GetItemIdAtPosition(int position) => RawAdapter == null || position < 0 ? long.MinValue : RawAdapter.GetItemId(position);

        public virtual int GetPositionForView(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
                if (v.Parent == this)
                    return PositionOfRow(v);
            return InvalidPosition;
        }

        internal virtual int PositionOfRow(View row) => IndexOfChild(row);

        internal virtual View RowAt(int position) => GetChildAt(position);

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (_itemClick != null)
            {
                _itemClick(this, new ItemClickEventArgs(this, view, position, id));
                return true;
            }
            if (_onItemClickListener != null)
            {
                _onItemClickListener.OnItemClick(this, view, position, id);
                return true;
            }
            return false;
        }

        // A long press on a row: the ItemLongClick handlers, else the context menu when the view is registered for one.
        internal virtual bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick != null)
            {
                var args = new ItemLongClickEventArgs(true, this, view, position, id);
                ItemLongClick(this, args);
                if (args.Handled)
                    return true;
            }
            if (RegisteredForContextMenu && Context.AsActivity() is Android.App.Activity activity)
            {
                activity.OpenContextMenuFor(this, new AdapterContextMenuInfo(view, position, id));
                return true;
            }
            return false;
        }

        internal override IContextMenuContextMenuInfo MenuInfoFor(View target)
        {
            var position = GetPositionForView(target);
            return position == InvalidPosition ? null : new AdapterContextMenuInfo(RowAt(position), position, GetItemIdAtPosition(position));
        }

        internal void RaiseItemSelected(int position)
        {
            if (position >= 0)
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, SelectedView, position, GetItemIdAtPosition(position)));
            else
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        internal void ObserveAdapter(IAdapter adapter)
        {
            _observed?.UnregisterDataSetObserver(_observer);
            _observed = adapter;
            adapter?.RegisterDataSetObserver(_observer);
        }

        internal abstract void OnDataChanged();

        // Rows as the adapter makes them, all of them, so that the screen can show them.
        internal void BuildRows(Func<int, View> makeRow, int count)
        {
            RemoveAllViews();
            for (int i = 0; i < count; i++)
            {
                var row = makeRow(i);
                if (row != null)
                {
                    if (row.Parent is ViewGroup oldParent)
                        oldParent.RemoveView(row);
                    AddView(row);
                }
            }
        }

        private sealed class RowsObserver : DataSetObserver
        {
            private readonly AdapterView _view;

            public RowsObserver(AdapterView view)
            {
                _view = view;
            }

            public override void OnChanged() => _view.OnDataChanged();

            public override void OnInvalidated() => _view.OnDataChanged();
        }

        public interface IOnItemClickListener : Android.Runtime.IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                TargetView = targetView;
                Position = position;
                Id = id;
            }

            public View TargetView;
            public int Position;
            public long Id;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public abstract T Adapter { get; set; }

        internal override IAdapter RawAdapter => Adapter;
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private readonly HashSet<int> _checked = new HashSet<int>();
        private IMultiChoiceModeListener _multiChoiceListener;
        private SimpleActionMode _actionMode;

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet set)
            {
                switch (set.GetRaw("choiceMode"))
                {
                    case "singleChoice": ChoiceMode = ChoiceMode.Single; break;
                    case "multipleChoice": ChoiceMode = ChoiceMode.Multiple; break;
                    case "multipleChoiceModal": ChoiceMode = ChoiceMode.MultipleModal; break;
                }
            }
        }

        public virtual ChoiceMode ChoiceMode { get; set; }

        public virtual int CheckedItemCount => _checked.Count;

        public virtual int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && _checked.Count == 1 ? _checked.First() : InvalidPosition;

        public virtual bool IsItemChecked(int position) => _checked.Contains(position);

        public virtual void SetMultiChoiceModeListener(IMultiChoiceModeListener listener) => _multiChoiceListener = listener;

        public virtual void ClearChoices()
        {
            _checked.Clear();
            UpdateCheckedRows();
        }

        // In multiple-choice-modal mode checking the first item starts the action mode and unchecking the last one ends it.
        public virtual void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None)
                return;
            if (ChoiceMode == ChoiceMode.MultipleModal && value && _actionMode == null)
                StartActionMode();
            if (ChoiceMode == ChoiceMode.Single)
            {
                // In single mode, unchecking any position clears the checked one here; Android
                // clears only when checking or when that position is the one checked.
                _checked.Clear();
                if (value)
                    _checked.Add(position);
            }
            else
            {
                var changed = value ? _checked.Add(position) : _checked.Remove(position);
                if (_actionMode != null && _multiChoiceListener != null)
                {
                    _multiChoiceListener.OnItemCheckedStateChanged(_actionMode, position, GetItemIdAtPosition(position), value);
                    if (_checked.Count == 0)
                        _actionMode?.Finish();
                }
            }
            UpdateCheckedRows();
        }

        private void StartActionMode()
        {
            if (_multiChoiceListener == null)
                return;
            var activity = Context.AsActivity();
            var mode = new SimpleActionMode(Context, _multiChoiceListener, finished =>
            {
                _actionMode = null;
                activity?.ActionModeFinished(finished);
                _checked.Clear();
                UpdateCheckedRows();
            });
            if (mode.Start())
            {
                _actionMode = mode;
                activity?.ActionModeStarted(mode);
            }
        }

        private void UpdateCheckedRows()
        {
            // Rows that are compound buttons are skipped here and rows that are not checkable get
            // nothing, while Android sets every Checkable row and may mark the others activated.
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is ICheckable checkable && !(GetChildAt(i) is CompoundButton))
                    checkable.Checked = _checked.Contains(i);
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            var dispatch = true;
            if (ChoiceMode == ChoiceMode.Single)
            {
                SetItemChecked(position, true);
            }
            else if (ChoiceMode == ChoiceMode.Multiple || ChoiceMode == ChoiceMode.MultipleModal && _actionMode != null)
            {
                SetItemChecked(position, !IsItemChecked(position));
                dispatch = ChoiceMode == ChoiceMode.Multiple;
            }
            return dispatch ? base.PerformItemClick(view, position, id) : true;
        }

        internal override bool PerformItemLongClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.MultipleModal)
            {
                if (_actionMode == null)
                {
                    StartActionMode();
                    if (_actionMode != null)
                        SetItemChecked(position, true);
                }
                return true;
            }
            return base.PerformItemLongClick(view, position, id);
        }

        public interface IMultiChoiceModeListener : ActionMode.ICallback
        {
            void OnItemCheckedStateChanged(ActionMode mode, int position, long id, bool @checked);
        }
    }

    public class ListView : AbsListView
    {
        private IListAdapter _adapter;

        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet set && set.GetReference("entries") is int entries && entries != 0)
                Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleListItem1, context.Resources.GetStringArray(entries).ToList());
        }

        /// <summary>
        /// defStyleAttr is ignored here, unlike Android, which applies that style.
        /// </summary>
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public override IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                ObserveAdapter(value);
                _adapter = value;
                ClearChoices();
                OnDataChanged();
            }
        }

        /// <summary>
        /// Only the position is stored; Android also scrolls the row into view.
        /// </summary>
        public override void SetSelection(int position) => SelectedItemPosition = position;

        internal override void OnDataChanged()
        {
            // Every adapter row is made with a null convert view and none is recycled, unlike
            // Android, which makes only the rows on screen and reuses scrapped ones.
            BuildRows(i => _adapter.GetView(i, null, this), _adapter?.Count ?? 0);
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is ICheckable checkable && !(GetChildAt(i) is CompoundButton) && ChoiceMode != ChoiceMode.None)
                    checkable.Checked = IsItemChecked(i);
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        private ISpinnerAdapter _adapter;
        private int _notifiedPosition = InvalidPosition;
        private bool _checkPosted;

        protected AbsSpinner(Context context) : base(context)
        {
        }

        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet set && set.GetReference("entries") is int entries && entries != 0)
            {
                var adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem, context.Resources.GetStringArray(entries).ToList());
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                Adapter = adapter;
            }
        }

        // A new adapter selects its first row; the selection is reported later from the UI queue, as a layout pass would.
        public override ISpinnerAdapter Adapter
        {
            get => _adapter;
            set
            {
                ObserveAdapter(value);
                _adapter = value;
                _notifiedPosition = InvalidPosition;
                SelectedItemPosition = value != null && value.Count > 0 ? 0 : InvalidPosition;
                ShowSelection();
            }
        }

        public override void SetSelection(int position) => SetSelection(position, false);

        public virtual void SetSelection(int position, bool animate)
        {
            if (_adapter == null || position < 0 || position >= _adapter.Count)
                return;
            SelectedItemPosition = position;
            ShowSelection();
        }

        // The drop-down rows of the adapter, as a spinner's pop-up would show them.
        public IList<View> DropDownViews() => Enumerable.Range(0, _adapter?.Count ?? 0).Select(i => _adapter.GetDropDownView(i, null, this)).ToList();

        internal override int PositionOfRow(View row) => row.Parent == this ? SelectedItemPosition : InvalidPosition;

        internal override View RowAt(int position) => position == SelectedItemPosition ? GetChildAt(0) : null;

        internal override void OnDataChanged()
        {
            var count = _adapter?.Count ?? 0;
            if (count == 0)
                SelectedItemPosition = InvalidPosition;
            else if (SelectedItemPosition < 0 || SelectedItemPosition >= count)
                SelectedItemPosition = SelectedItemPosition >= count ? count - 1 : 0;
            ShowSelection();
        }

        private void ShowSelection()
        {
            BuildRows(i => _adapter.GetView(SelectedItemPosition, null, this), SelectedItemPosition >= 0 ? 1 : 0);
            if (_checkPosted)
                return;
            _checkPosted = true;
            Android.App.Device.Post(() =>
            {
                _checkPosted = false;
                if (SelectedItemPosition != _notifiedPosition)
                {
                    _notifiedPosition = SelectedItemPosition;
                    RaiseItemSelected(SelectedItemPosition);
                }
            });
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context)
        {
            Clickable = true;
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
            if (attrs is XmlAttributeSet set)
                Prompt = set.GetString("prompt");
        }

        /// <summary>
        /// defStyleAttr is ignored here, unlike Android, which applies that style.
        /// </summary>
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public virtual string Prompt { get; set; }
    }
}
