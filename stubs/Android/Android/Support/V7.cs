// Part of the plain stand-in of the Android framework: the support v7 AppCompatActivity with its action bar, and RecyclerView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.App
{
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract string Title { get; set; }

        public abstract string Subtitle { get; set; }

        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
    }

    internal sealed class SimpleActionBar : ActionBar
    {
        public override string Title { get; set; }

        public override string Subtitle { get; set; }

        public bool HomeAsUp { get; private set; }

        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
    }

    // The action bar's title (when set) is the screen's title; with home-as-up the device offers "Up".
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        private readonly SimpleActionBar _actionBar = new SimpleActionBar();

        /// <summary>
        /// Never null here, unlike Android, where it is null when the theme has no action bar.
        /// </summary>
        public virtual ActionBar SupportActionBar => _actionBar;

        internal override bool HomeAsUp => _actionBar.HomeAsUp;

        internal override string CurrentTitle => _actionBar.Title ?? Title;
    }
}

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;

    // Every item gets a view holder, made and bound by the adapter, so that the screen shows all items.
    public class RecyclerView : ViewGroup
    {
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public virtual bool HasFixedSize { get; private set; }

        public virtual void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;

        public virtual Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.Detach(this);
            _adapter = adapter;
            adapter?.Attach(this);
            Rebuild();
        }

        public virtual LayoutManager GetLayoutManager() => _layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;

        /// <summary>
        /// Every item gets a holder at once here; Android makes holders only for the visible rows
        /// and recycles them.
        /// </summary>
        internal void Rebuild()
        {
            RemoveAllViews();
            _holders.Clear();
            if (_adapter == null)
                return;
            for (int position = 0; position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.Position = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                if (holder.ItemView.Parent is ViewGroup parent)
                    parent.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
        }

        internal void Rebind(int position)
        {
            if (position >= 0 && position < _holders.Count)
                _adapter.OnBindViewHolder(_holders[position], position);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> _views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            internal void Attach(RecyclerView view) => _views.Add(view);

            internal void Detach(RecyclerView view) => _views.Remove(view);

            public void NotifyDataSetChanged() => _views.ToList().ForEach(v => v.Rebuild());

            public void NotifyItemChanged(int position) => _views.ToList().ForEach(v => v.Rebind(position));

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                for (int i = 0; i < itemCount; i++)
                    NotifyItemChanged(positionStart + i);
            }

            public void NotifyItemInserted(int position) => NotifyDataSetChanged();

            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; set; }

            internal int Position { get; set; } = -1;

            public int AdapterPosition => Position;

            public int LayoutPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            // reverseLayout is ignored here; Android lays the items out from the end when it is
            // true.
            Orientation = orientation;
        }

        public virtual int Orientation { get; set; }
    }
}
