// Part of the plain stand-in of the Android framework: Android.Database cursors (rows held in memory) and observers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Content;

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        int Count { get; }

        int Position { get; }

        int ColumnCount { get; }

        bool IsClosed { get; }

        bool IsFirst { get; }

        bool IsLast { get; }

        bool IsBeforeFirst { get; }

        bool IsAfterLast { get; }

        Android.Net.Uri NotificationUri { get; }

        bool Move(int offset);

        bool MoveToPosition(int position);

        bool MoveToFirst();

        bool MoveToLast();

        bool MoveToNext();

        bool MoveToPrevious();

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetColumnName(int columnIndex);

        string[] GetColumnNames();

        string GetString(int columnIndex);

        short GetShort(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        float GetFloat(int columnIndex);

        double GetDouble(int columnIndex);

        byte[] GetBlob(int columnIndex);

        bool IsNull(int columnIndex);

        void Close();

        void SetNotificationUri(ContentResolver cr, Android.Net.Uri uri);

        void RegisterContentObserver(ContentObserver observer);

        void UnregisterContentObserver(ContentObserver observer);
    }

    public class SQLException : Java.Lang.RuntimeException
    {
        public SQLException()
        {
        }

        public SQLException(string error) : base(error)
        {
        }

        public SQLException(string error, System.Exception cause) : base(error, cause)
        {
        }
    }

    public abstract class ContentObserver : Java.Lang.Object
    {
        /// <summary>
        /// The handler is ignored: DispatchChange calls OnChange at once on the caller's thread,
        /// where Android posts it to the handler.
        /// </summary>
        protected ContentObserver(Android.OS.Handler handler)
        {
        }

        public virtual bool DeliverSelfNotifications() => false;

        public virtual void OnChange(bool selfChange)
        {
        }

        public virtual void OnChange(bool selfChange, Android.Net.Uri uri) => OnChange(selfChange);

        public void DispatchChange(bool selfChange, Android.Net.Uri uri) => OnChange(selfChange, uri);
    }

    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }

    // A cursor over rows held in memory; SQLite queries answer with one of these as well.
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();
        private readonly List<ContentObserver> _observers = new List<ContentObserver>();
        private NotificationObserver _notificationObserver;
        private ContentResolver _resolver;
        private int _position = -1;

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            if (columnValues.Length != _columns.Length)
                throw new Java.Lang.IllegalArgumentException("columnNames.length = " + _columns.Length + ", columnValues.length = " + columnValues.Length);
            _rows.Add(columnValues.Select(v => v is DBNull ? null : v).ToArray());
        }

        public int Count => _rows.Count;

        public int Position => _position;

        public int ColumnCount => _columns.Length;

        public bool IsClosed { get; private set; }

        public bool IsFirst => _position == 0 && _rows.Count > 0;

        public bool IsLast => _rows.Count > 0 && _position == _rows.Count - 1;

        public bool IsBeforeFirst => _rows.Count == 0 || _position == -1;

        public bool IsAfterLast => _rows.Count == 0 || _position == _rows.Count;

        public Android.Net.Uri NotificationUri { get; private set; }

        public bool Move(int offset) => MoveToPosition(_position + offset);

        public bool MoveToPosition(int position)
        {
            if (position >= _rows.Count)
            {
                _position = _rows.Count;
                return false;
            }
            if (position < 0)
            {
                _position = -1;
                return false;
            }
            _position = position;
            return true;
        }

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToLast() => MoveToPosition(_rows.Count - 1);

        public bool MoveToNext() => MoveToPosition(_position + 1);

        public bool MoveToPrevious() => MoveToPosition(_position - 1);

        public int GetColumnIndex(string columnName)
        {
            var dot = columnName.LastIndexOf('.');
            if (dot >= 0)
                columnName = columnName.Substring(dot + 1);
            for (int i = 0; i < _columns.Length; i++)
                if (string.Equals(_columns[i], columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            if (index < 0)
                throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
            return index;
        }

        public string GetColumnName(int columnIndex) => _columns[columnIndex];

        public string[] GetColumnNames() => (string[])_columns.Clone();

        private object Value(int columnIndex)
        {
            if (IsClosed)
                throw new Java.Lang.IllegalStateException("attempt to re-open an already-closed object");
            if (_position < 0 || _position >= _rows.Count)
                throw new CursorIndexOutOfBoundsException("Index " + _position + " requested, with a size of " + _rows.Count);
            return _rows[_position][columnIndex];
        }

        // Values convert as SQLite's cursor window converts them.
        public string GetString(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case null: return null;
                case byte[] blob: return Encoding.UTF8.GetString(blob);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case bool b: return b ? "1" : "0";
                case DateTime t: return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case object other: return Convert.ToString(other, CultureInfo.InvariantCulture);
            }
        }

        public long GetLong(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case null: return 0;
                case string s: return long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (long)d : 0;
                case byte[] _: throw new Android.Database.Sqlite.SQLiteConversionException("Unable to convert BLOB to long");
                case bool b: return b ? 1 : 0;
                case DateTime t: return t.Ticks;
                case object other: return (long)Convert.ToDouble(other, CultureInfo.InvariantCulture);
            }
        }

        public double GetDouble(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case null: return 0;
                case string s: return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
                case byte[] _: throw new Android.Database.Sqlite.SQLiteConversionException("Unable to convert BLOB to double");
                case bool b: return b ? 1 : 0;
                case DateTime t: return t.Ticks;
                case object other: return Convert.ToDouble(other, CultureInfo.InvariantCulture);
            }
        }

        public short GetShort(int columnIndex) => (short)GetLong(columnIndex);

        public int GetInt(int columnIndex) => (int)GetLong(columnIndex);

        public float GetFloat(int columnIndex) => (float)GetDouble(columnIndex);

        public byte[] GetBlob(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case null: return null;
                case byte[] blob: return blob;
                default: return Encoding.UTF8.GetBytes(GetString(columnIndex));
            }
        }

        public bool IsNull(int columnIndex) => Value(columnIndex) == null;

        public void Close()
        {
            if (IsClosed)
                return;
            IsClosed = true;
            if (_notificationObserver != null)
                _resolver.UnregisterContentObserver(_notificationObserver);
            _notificationObserver = null;
            lock (_observers)
                _observers.Clear();
        }

        protected override void Dispose(bool disposing) => Close();

        public void SetNotificationUri(ContentResolver cr, Android.Net.Uri uri)
        {
            if (_notificationObserver != null)
                _resolver.UnregisterContentObserver(_notificationObserver);
            _resolver = cr;
            NotificationUri = uri;
            _notificationObserver = new NotificationObserver(this);
            cr.RegisterContentObserver(uri, true, _notificationObserver);
        }

        /// <summary>
        /// Duplicates are kept and unknown observers are ignored on removal; Android throws
        /// IllegalStateException for both.
        /// </summary>
        public void RegisterContentObserver(ContentObserver observer)
        {
            lock (_observers)
                _observers.Add(observer);
        }

        public void UnregisterContentObserver(ContentObserver observer)
        {
            lock (_observers)
                _observers.Remove(observer);
        }

        private void OnChange(bool selfChange)
        {
            List<ContentObserver> observers;
            lock (_observers)
                observers = _observers.ToList();
            foreach (var observer in observers)
                observer.DispatchChange(selfChange, NotificationUri);
        }

        private sealed class NotificationObserver : ContentObserver
        {
            private readonly MatrixCursor _cursor;

            public NotificationObserver(MatrixCursor cursor) : base(null)
            {
                _cursor = cursor;
            }

            public override bool DeliverSelfNotifications() => true;

            public override void OnChange(bool selfChange) => _cursor.OnChange(selfChange);
        }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}
