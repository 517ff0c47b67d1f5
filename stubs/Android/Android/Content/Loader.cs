// Part of the plain stand-in of the Android framework: the framework loaders (Android.Content.Loader and CursorLoader); loads run from the UI queue.
using System;
using Android.Database;

namespace Android.Content
{
    public class Loader : Java.Lang.Object
    {
        private Action<Loader, Java.Lang.Object> _listener;
        private bool _contentChanged;

        public Loader(Context context)
        {
            Context = context?.ApplicationContext ?? context;
        }

        public Context Context { get; }

        public int Id { get; private set; }

        public bool IsStarted { get; private set; }

        public bool IsAbandoned { get; private set; }

        public bool IsReset { get; private set; } = true;

        internal void RegisterListener(int id, Action<Loader, Java.Lang.Object> listener)
        {
            Id = id;
            _listener = listener;
        }

        internal void UnregisterListener() => _listener = null;

        public void StartLoading()
        {
            IsStarted = true;
            IsReset = false;
            IsAbandoned = false;
            OnStartLoading();
        }

        protected virtual void OnStartLoading()
        {
        }

        public bool CancelLoad() => OnCancelLoad();

        protected virtual bool OnCancelLoad() => false;

        public void ForceLoad() => OnForceLoad();

        protected virtual void OnForceLoad()
        {
        }

        public void StopLoading()
        {
            IsStarted = false;
            OnStopLoading();
        }

        protected virtual void OnStopLoading()
        {
        }

        public void Abandon()
        {
            IsAbandoned = true;
            OnAbandon();
        }

        protected virtual void OnAbandon()
        {
        }

        public void Reset()
        {
            OnReset();
            IsReset = true;
            IsStarted = false;
            IsAbandoned = false;
            _contentChanged = false;
        }

        protected virtual void OnReset()
        {
        }

        public bool TakeContentChanged()
        {
            var changed = _contentChanged;
            _contentChanged = false;
            return changed;
        }

        public virtual void OnContentChanged()
        {
            if (IsStarted)
                ForceLoad();
            else
                _contentChanged = true;
        }

        public virtual void DeliverResult(Java.Lang.Object data) => _listener?.Invoke(this, data);
    }

    // Queries a content URI; reloads when the provider notifies a change of the cursor's URI.
    public class CursorLoader : Loader
    {
        private readonly ForceLoadObserver _observer;
        private ICursor _cursor;
        private object _pendingLoad;

        public CursorLoader(Context context) : base(context)
        {
            _observer = new ForceLoadObserver(this);
        }

        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) : this(context)
        {
            Uri = uri;
            Projection = projection;
            Selection = selection;
            SelectionArgs = selectionArgs;
            SortOrder = sortOrder;
        }

        public virtual Android.Net.Uri Uri { get; set; }

        public virtual string[] Projection { get; set; }

        public virtual string Selection { get; set; }

        public virtual string[] SelectionArgs { get; set; }

        public virtual string SortOrder { get; set; }

        public virtual Java.Lang.Object LoadInBackground()
        {
            var cursor = Context.ContentResolver.Query(Uri, Projection, Selection, SelectionArgs, SortOrder);
            if (cursor != null)
            {
                var count = cursor.Count;
                cursor.RegisterContentObserver(_observer);
            }
            return (Java.Lang.Object)cursor;
        }

        protected override void OnForceLoad()
        {
            base.OnForceLoad();
            CancelLoad();
            var load = _pendingLoad = new object();
            Android.App.Device.Post(() =>
            {
                if (_pendingLoad != load)
                    return;
                _pendingLoad = null;
                var data = LoadInBackground();
                if (IsAbandoned || IsReset)
                    (data as ICursor)?.Close();
                else
                    DeliverResult(data);
            });
        }

        protected override bool OnCancelLoad()
        {
            if (_pendingLoad == null)
                return false;
            _pendingLoad = null;
            return true;
        }

        public override void DeliverResult(Java.Lang.Object data)
        {
            var cursor = data as ICursor;
            if (IsReset)
            {
                cursor?.Close();
                return;
            }
            var old = _cursor;
            _cursor = cursor;
            if (IsStarted)
                base.DeliverResult(data);
            if (old != null && old != cursor && !old.IsClosed)
                old.Close();
        }

        protected override void OnStartLoading()
        {
            if (_cursor != null)
                DeliverResult((Java.Lang.Object)_cursor);
            if (TakeContentChanged() || _cursor == null)
                ForceLoad();
        }

        protected override void OnStopLoading() => CancelLoad();

        protected override void OnReset()
        {
            base.OnReset();
            OnStopLoading();
            if (_cursor != null && !_cursor.IsClosed)
                _cursor.Close();
            _cursor = null;
        }

        private sealed class ForceLoadObserver : ContentObserver
        {
            private readonly Loader _loader;

            public ForceLoadObserver(Loader loader) : base(null)
            {
                _loader = loader;
            }

            public override bool DeliverSelfNotifications() => true;

            public override void OnChange(bool selfChange) => _loader.OnContentChanged();
        }
    }
}
