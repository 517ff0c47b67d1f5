// Part of the plain stand-in of the Android framework: the support library's loaders (Loader, AsyncTaskLoader, CursorLoader); loads run from the UI queue.
using System;
using Android.Content;
using Android.Database;

namespace Android.Support.V4.Content
{
    // A support loader runs as a framework loader does, so one loader manager serves both.
    public class Loader : Android.Content.Loader
    {
        public Loader(Context context) : base(context)
        {
        }
    }

    // LoadInBackground runs from the UI queue (one load at a time); a cancelled load hands its result to OnCanceled.
    public abstract class AsyncTaskLoader : Loader
    {
        private object _pendingLoad;
        private volatile bool _canceling;

        protected AsyncTaskLoader(Context context) : base(context)
        {
        }

        public bool IsLoadInBackgroundCanceled => _canceling;

        public abstract Java.Lang.Object LoadInBackground();

        public virtual void CancelLoadInBackground()
        {
        }

        public virtual void OnCanceled(Java.Lang.Object data)
        {
        }

        protected override void OnForceLoad()
        {
            base.OnForceLoad();
            CancelLoad();
            var load = _pendingLoad = new object();
            _canceling = false;
            Android.App.Device.Post(() =>
            {
                if (_pendingLoad != load)
                    return;
                _pendingLoad = null;
                Java.Lang.Object data;
                try
                {
                    data = LoadInBackground();
                }
                catch (Android.Support.V4.OS.OperationCanceledException)
                {
                    OnCanceled(null);
                    return;
                }
                if (_canceling || IsAbandoned)
                    OnCanceled(data);
                else
                    DeliverResult(data);
            });
        }

        protected override bool OnCancelLoad()
        {
            if (_pendingLoad == null)
                return false;
            _pendingLoad = null;
            _canceling = true;
            CancelLoadInBackground();
            OnCanceled(null);
            return true;
        }
    }

    // Queries a content URI; reloads when the provider notifies a change of the cursor's URI.
    public class CursorLoader : AsyncTaskLoader
    {
        private readonly ForceLoadObserver _observer;
        private ICursor _cursor;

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

        public override Java.Lang.Object LoadInBackground()
        {
            // No cancellation signal is passed, unlike the support CursorLoader, which hands the
            // query one that CancelLoadInBackground cancels; here a query that has started always
            // runs to the end.
            var cursor = Context.ContentResolver.Query(Uri, Projection, Selection, SelectionArgs, SortOrder);
            if (cursor != null)
            {
                var count = cursor.Count;
                cursor.RegisterContentObserver(_observer);
            }
            return (Java.Lang.Object)cursor;
        }

        public override void OnCanceled(Java.Lang.Object data)
        {
            if (data is ICursor cursor && !cursor.IsClosed)
                cursor.Close();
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

namespace Android.Support.V4.OS
{
    public interface ICancellationSignal : Android.Runtime.IJavaObject
    {
    }

    public class OperationCanceledException : Java.Lang.RuntimeException
    {
        public OperationCanceledException()
        {
        }

        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}

namespace Android.Support.V4.Graphics
{
    // Only imported by the app: a placeholder.
    public static class GraphicsPlaceholder
    {
    }
}

namespace Android.Support.Graphics.Drawable
{
    public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
    {
        private readonly int _id;

        private VectorDrawableCompat(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Res and theme are ignored and no XML is inflated, unlike the support library, which
        /// parses the vector resource with the theme; this drawable keeps only resId.
        /// </summary>
        public static VectorDrawableCompat Create(Android.Content.Res.Resources res, int resId, Android.Content.Res.Resources.Theme theme) => new VectorDrawableCompat(resId);

        public override string ToString() => new Android.Graphics.Drawables.ResourceDrawable(_id).ToString();
    }
}
