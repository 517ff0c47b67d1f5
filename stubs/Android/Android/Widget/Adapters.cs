// Part of the plain stand-in of the Android framework: adapters (base, array and cursor adapters).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        int ViewTypeCount { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>
    /// No members here, unlike Android's Filterable, which declares getFilter.
    /// </summary>
    public interface IFilterable : IJavaObject
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public abstract int Count { get; }

        public virtual bool HasStableIds => false;

        public virtual bool IsEmpty => Count == 0;

        public virtual int ViewTypeCount => 1;

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public virtual int GetItemViewType(int position) => 0;

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool AreAllItemsEnabled() => true;

        public virtual bool IsEnabled(int position) => true;

        /// <summary>
        /// A null or already registered observer is added here without complaint; Android throws.
        /// </summary>
        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
                _observers.Add(observer);
        }

        /// <summary>
        /// Removing an observer that is not registered does nothing here; Android throws
        /// IllegalStateException.
        /// </summary>
        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
                _observers.Remove(observer);
        }

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in Observers())
                observer.OnChanged();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            foreach (var observer in Observers())
                observer.OnInvalidated();
        }

        private List<DataSetObserver> Observers()
        {
            lock (_observers)
                return _observers.ToList();
        }
    }

    // Items shown by their ToString in a text view of the item layout (the whole layout, or the field given).
    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        private readonly IList _objects;
        private readonly int _resource;
        private readonly int _fieldId;
        private int _dropDownResource;
        private bool _notifyOnChange = true;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, 0, new List<object>())
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList objects) : this(context, textViewResourceId, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            Context = context;
            _resource = _dropDownResource = resource;
            _fieldId = textViewResourceId;
            _objects = objects;
        }

        public virtual Context Context { get; }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId).ToList());

        internal virtual int ItemCount => _objects.Count;

        internal virtual object ItemAt(int position) => _objects[position];

        internal virtual int IndexOf(object item)
        {
            for (int i = 0; i < ItemCount; i++)
                if (JavaEquals(ItemAt(i), item))
                    return i;
            return -1;
        }

        internal virtual void ClearItems() => _objects.Clear();

        internal static bool JavaEquals(object item, object other)
        {
            if (other is Java.Lang.Object javaObject && !(item is Java.Lang.Object))
                other = javaObject is Java.Lang.String || javaObject is Java.Lang.Integer ? (object)javaObject.ToString() : Java.Lang.Object.Unwrap(javaObject);
            if (item is int && other is string)
                return item.ToString() == (string)other;
            return Equals(item, other);
        }

        public override int Count => ItemCount;

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(ItemAt(position));

        public override long GetItemId(int position) => position;

        public virtual int GetPosition(Java.Lang.Object item) => IndexOf(item);

        public virtual void Clear()
        {
            ClearItems();
            if (_notifyOnChange)
                NotifyDataSetChanged();
        }

        internal void Changed()
        {
            if (_notifyOnChange)
                NotifyDataSetChanged();
        }

        public virtual void SetNotifyOnChange(bool notifyOnChange) => _notifyOnChange = notifyOnChange;

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
            _notifyOnChange = true;
        }

        public virtual void SetDropDownViewResource(int resource) => _dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(position, convertView, parent, _resource);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => CreateViewFromResource(position, convertView, parent, _dropDownResource);

        private View CreateViewFromResource(int position, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            var text = _fieldId == 0 ? view as TextView : view.FindViewById(_fieldId) as TextView;
            if (text == null)
                throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = ItemAt(position)?.ToString() ?? "";
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        private readonly IList<T> _objects;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, 0, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, textViewResourceId, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, 0, (IList<T>)objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (IList)null)
        {
            _objects = objects;
        }

        internal override int ItemCount => _objects.Count;

        internal override object ItemAt(int position) => _objects[position];

        internal override void ClearItems() => _objects.Clear();

        public new T GetItem(int position) => _objects[position];

        public virtual int GetPosition(T item) => _objects.IndexOf(item);

        public virtual void Add(T item)
        {
            _objects.Add(item);
            Changed();
        }

        public virtual void AddAll(ICollection<T> collection)
        {
            foreach (var item in collection)
                _objects.Add(item);
            Changed();
        }

        public virtual void Insert(T item, int index)
        {
            _objects.Insert(index, item);
            Changed();
        }

        public virtual void Remove(T item)
        {
            _objects.Remove(item);
            Changed();
        }

        public virtual void Sort(IComparer<T> comparer)
        {
            var sorted = _objects.OrderBy(x => x, comparer).ToList();
            _objects.Clear();
            foreach (var item in sorted)
                _objects.Add(item);
            Changed();
        }
    }

    // Rows from a cursor; the cursor's _id column gives the item ids.
    public abstract class CursorAdapter : BaseAdapter, IFilterable
    {
        private int _rowIdColumn = -1;

        protected CursorAdapter(Context context, ICursor c) : this(context, c, true)
        {
        }

        /// <summary>
        /// autoRequery is ignored here; on Android, true makes the adapter requery its cursor when
        /// the content changes.
        /// </summary>
        protected CursorAdapter(Context context, ICursor c, bool autoRequery)
        {
            Context = context;
            Cursor = c;
            if (c != null)
                _rowIdColumn = c.GetColumnIndexOrThrow("_id");
        }

        public virtual ICursor Cursor { get; private set; }

        protected Context Context { get; }

        public override int Count => Cursor != null && !Cursor.IsClosed ? Cursor.Count : 0;

        public override Java.Lang.Object GetItem(int position)
        {
            if (Cursor == null)
                return null;
            Cursor.MoveToPosition(position);
            return (Java.Lang.Object)Cursor;
        }

        public override long GetItemId(int position) => Cursor != null && Cursor.MoveToPosition(position) ? Cursor.GetLong(_rowIdColumn) : 0;

        public override bool HasStableIds => true;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (Cursor == null)
                throw new Java.Lang.IllegalStateException("this should only be called when the cursor is valid");
            if (!Cursor.MoveToPosition(position))
                throw new Java.Lang.IllegalStateException("couldn't move cursor to position " + position);
            var view = convertView ?? NewView(Context, Cursor, parent);
            BindView(view, Context, Cursor);
            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            if (Cursor == null || !Cursor.MoveToPosition(position))
                return null;
            var view = convertView ?? NewDropDownView(Context, Cursor, parent);
            BindView(view, Context, Cursor);
            return view;
        }

        public abstract View NewView(Context context, ICursor cursor, ViewGroup parent);

        public virtual View NewDropDownView(Context context, ICursor cursor, ViewGroup parent) => NewView(context, cursor, parent);

        public abstract void BindView(View view, Context context, ICursor cursor);

        public virtual void ChangeCursor(ICursor cursor)
        {
            var old = SwapCursor(cursor);
            old?.Close();
        }

        public virtual ICursor SwapCursor(ICursor newCursor)
        {
            if (newCursor == Cursor)
                return null;
            var old = Cursor;
            Cursor = newCursor;
            if (newCursor != null)
            {
                _rowIdColumn = newCursor.GetColumnIndexOrThrow("_id");
                NotifyDataSetChanged();
            }
            else
            {
                _rowIdColumn = -1;
                NotifyDataSetInvalidated();
            }
            return old;
        }

        public virtual string ConvertToString(ICursor cursor) => cursor?.ToString() ?? "";
    }

    public abstract class ResourceCursorAdapter : CursorAdapter
    {
        private readonly int _layout;
        private int _dropDownLayout;

        protected ResourceCursorAdapter(Context context, int layout, ICursor c) : base(context, c)
        {
            _layout = _dropDownLayout = layout;
        }

        protected ResourceCursorAdapter(Context context, int layout, ICursor c, bool autoRequery) : base(context, c, autoRequery)
        {
            _layout = _dropDownLayout = layout;
        }

        public virtual void SetDropDownViewResource(int dropDownLayout) => _dropDownLayout = dropDownLayout;

        public override View NewView(Context context, ICursor cursor, ViewGroup parent) => LayoutInflater.From(context).Inflate(_layout, parent, false);

        public override View NewDropDownView(Context context, ICursor cursor, ViewGroup parent) => LayoutInflater.From(context).Inflate(_dropDownLayout, parent, false);
    }

    // Columns bound to views by id: the view binder first, else text views get the column's text and image views its image.
    public class SimpleCursorAdapter : ResourceCursorAdapter
    {
        private readonly string[] _from;
        private readonly int[] _to;
        private int[] _fromColumns;

        public SimpleCursorAdapter(Context context, int layout, ICursor c, string[] from, int[] to) : base(context, layout, c)
        {
            _from = from;
            _to = to;
            FindColumns(c);
        }

        public virtual IViewBinder ViewBinder { get; set; }

        private void FindColumns(ICursor c) => _fromColumns = c == null ? null : _from.Select(c.GetColumnIndexOrThrow).ToArray();

        public override ICursor SwapCursor(ICursor newCursor)
        {
            FindColumns(newCursor);
            return base.SwapCursor(newCursor);
        }

        public override void BindView(View view, Context context, ICursor cursor)
        {
            for (int i = 0; i < _to.Length; i++)
            {
                var v = view.FindViewById(_to[i]);
                if (v == null)
                    continue;
                if (ViewBinder != null && ViewBinder.SetViewValue(v, cursor, _fromColumns[i]))
                    continue;
                var text = cursor.GetString(_fromColumns[i]) ?? "";
                if (v is TextView textView)
                    SetViewText(textView, text);
                else if (v is ImageView imageView)
                    SetViewImage(imageView, text);
                else
                    throw new Java.Lang.IllegalStateException(v.GetType().Name + " is not a  view that can be bounds by this SimpleCursorAdapter");
            }
        }

        public virtual void SetViewText(TextView v, string text) => v.Text = text;

        public virtual void SetViewImage(ImageView v, string value)
        {
            if (int.TryParse(value, out var resId))
                v.SetImageResource(resId);
            else
                v.SetImageDrawable(null);
        }

        public interface IViewBinder : IJavaObject
        {
            bool SetViewValue(View view, ICursor cursor, int columnIndex);
        }
    }
}
