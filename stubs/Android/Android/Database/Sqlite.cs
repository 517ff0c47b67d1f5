// Part of the plain stand-in of the Android framework: Android.Database.Sqlite over Mono.Data.Sqlite; databases live in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Mono.Data.Sqlite;

namespace Android.Database.Sqlite
{
    public class SQLiteException : SQLException
    {
        public SQLiteException(string error) : base(error)
        {
        }

        public SQLiteException(string error, System.Exception cause) : base(error, cause)
        {
        }
    }

    public class SQLiteConversionException : SQLiteException
    {
        public SQLiteConversionException(string error) : base(error)
        {
        }
    }

    public abstract class SQLiteClosable : Java.Lang.Object
    {
        public abstract void Close();
    }

    // One connection; a transaction holds the database for its thread until it ends.
    public sealed class SQLiteDatabase : SQLiteClosable
    {
        private readonly object _lock = new object();
        private readonly SqliteConnection _connection;
        private int _transactionDepth;
        private bool _transactionFailed;
        private readonly Stack<bool> _successful = new Stack<bool>();

        private SQLiteDatabase(string path)
        {
            Path = path;
            if (path != ":memory:")
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            _connection = new SqliteConnection("Data Source=" + path + ";Version=3;");
            _connection.Open();
            using (var command = _connection.CreateCommand())
            {
                command.CommandText = "PRAGMA busy_timeout = 5000";
                command.ExecuteNonQuery();
            }
        }

        public string Path { get; }

        public bool IsOpen => _connection.State == System.Data.ConnectionState.Open;

        /// <summary>
        /// Always false in this stub, because every database here opens read-write; Android reports
        /// true for a database opened read-only.
        /// </summary>
        public bool IsReadOnly => false;

        public bool InTransaction => _transactionDepth > 0;

        public int Version
        {
            get => Convert.ToInt32(Scalar("PRAGMA user_version"));
            set => ExecSQL("PRAGMA user_version = " + value);
        }

        /// <summary>
        /// This stub ignores the cursor factory, while Android uses it to create the cursors of
        /// queries.
        /// </summary>
        public static SQLiteDatabase OpenOrCreateDatabase(string path, ICursorFactory factory) => new SQLiteDatabase(path);

        public static SQLiteDatabase Create(ICursorFactory factory) => new SQLiteDatabase(":memory:");

        public override void Close()
        {
            lock (_lock)
                _connection.Close();
        }

        private T Run<T>(Func<T> action)
        {
            lock (_lock)
            {
                if (!IsOpen)
                    throw new Java.Lang.IllegalStateException("attempt to re-open an already-closed object: SQLiteDatabase: " + Path);
                try
                {
                    return action();
                }
                catch (SqliteException e)
                {
                    // Every engine error becomes a plain SQLiteException here, while Android
                    // throws subclasses such as SQLiteConstraintException for a failed constraint.
                    throw new SQLiteException(e.Message + " (code " + (int)e.ErrorCode + "): , while compiling: " + _lastSql, e);
                }
            }
        }

        private string _lastSql;

        private SqliteCommand Command(string sql, IEnumerable<object> args)
        {
            _lastSql = sql;
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            if (args != null)
                foreach (var arg in args)
                    command.Parameters.Add(new SqliteParameter { Value = ToDb(arg) });
            return command;
        }

        private static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case bool b: return b ? 1L : 0L;
                case Java.Lang.Object javaObject: return Java.Lang.Object.Unwrap(javaObject)?.ToString();
                default: return value;
            }
        }

        private object Scalar(string sql) => Run(() =>
        {
            using (var command = Command(sql, null))
                return command.ExecuteScalar();
        });

        public void ExecSQL(string sql) => ExecSQL(sql, null);

        public void ExecSQL(string sql, Java.Lang.Object[] bindArgs) => Run(() =>
        {
            using (var command = Command(sql, bindArgs))
                return command.ExecuteNonQuery();
        });

        /// <summary>
        /// This stub reads every row into the cursor before returning, so later changes to the
        /// table never show in it; Android's cursor loads rows in windows as it moves.
        /// </summary>
        public ICursor RawQuery(string sql, string[] selectionArgs) => Run(() =>
        {
            using (var command = Command(sql, selectionArgs))
            using (var reader = command.ExecuteReader())
            {
                var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                var cursor = new MatrixCursor(columns);
                while (reader.Read())
                    cursor.AddRow(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                return (ICursor)cursor;
            }
        });

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy) =>
            Query(false, table, columns, selection, selectionArgs, groupBy, having, orderBy, null);

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy, string limit) =>
            Query(false, table, columns, selection, selectionArgs, groupBy, having, orderBy, limit);

        public ICursor Query(bool distinct, string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy, string limit) =>
            RawQuery(SQLiteQueryBuilder.BuildQueryString(distinct, table, columns, selection, groupBy, having, orderBy, limit), selectionArgs);

        public long Insert(string table, string nullColumnHack, ContentValues values)
        {
            try
            {
                return InsertOrThrow(table, nullColumnHack, values);
            }
            catch (SQLException e)
            {
                Android.Util.Log.Error("SQLiteDatabase", "Error inserting " + values + ": " + e.Message);
                return -1;
            }
        }

        public long InsertOrThrow(string table, string nullColumnHack, ContentValues values)
        {
            var pairs = values?.ValueSet().ToList() ?? new List<KeyValuePair<string, object>>();
            string sql;
            if (pairs.Count == 0)
                sql = "INSERT INTO " + table + " (" + nullColumnHack + ") VALUES (NULL)";
            else
                sql = "INSERT INTO " + table + " (" + string.Join(",", pairs.Select(p => p.Key)) + ") VALUES (" + string.Join(",", pairs.Select(p => "?")) + ")";
            return Run(() =>
            {
                using (var command = Command(sql, pairs.Select(p => p.Value)))
                    command.ExecuteNonQuery();
                using (var command = Command("SELECT last_insert_rowid()", null))
                    return Convert.ToInt64(command.ExecuteScalar());
            });
        }

        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            var pairs = values.ValueSet().ToList();
            if (pairs.Count == 0)
                throw new Java.Lang.IllegalArgumentException("Empty values");
            var sql = "UPDATE " + table + " SET " + string.Join(",", pairs.Select(p => p.Key + "=?")) + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            return Run(() =>
            {
                using (var command = Command(sql, pairs.Select(p => p.Value).Concat(whereArgs ?? new string[0])))
                    return command.ExecuteNonQuery();
            });
        }

        public int Delete(string table, string whereClause, string[] whereArgs)
        {
            var sql = "DELETE FROM " + table + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause);
            return Run(() =>
            {
                using (var command = Command(sql, whereArgs))
                    return command.ExecuteNonQuery();
            });
        }

        public void BeginTransaction()
        {
            Monitor.Enter(_lock);
            if (_transactionDepth == 0)
            {
                _transactionFailed = false;
                ExecSQL("BEGIN EXCLUSIVE");
            }
            _transactionDepth++;
            _successful.Push(false);
        }

        /// <summary>
        /// Android throws when the transaction is already marked successful, but this stub lets it
        /// be marked twice.
        /// </summary>
        public void SetTransactionSuccessful()
        {
            if (_transactionDepth == 0)
                throw new Java.Lang.IllegalStateException("no transaction pending");
            _successful.Pop();
            _successful.Push(true);
        }

        // A nested transaction that did not succeed rolls the whole transaction back.
        public void EndTransaction()
        {
            if (_transactionDepth == 0)
                throw new Java.Lang.IllegalStateException("no transaction pending");
            try
            {
                if (!_successful.Pop())
                    _transactionFailed = true;
                _transactionDepth--;
                if (_transactionDepth == 0)
                    ExecSQL(_transactionFailed ? "ROLLBACK" : "COMMIT");
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        public interface ICursorFactory : Android.Runtime.IJavaObject
        {
        }
    }

    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        private readonly int _version;
        private SQLiteDatabase _database;

        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            if (version < 1)
                throw new Java.Lang.IllegalArgumentException("Version must be >= 1, was " + version);
            DatabaseName = name;
            _version = version;
        }

        public virtual string DatabaseName { get; }

        public virtual SQLiteDatabase ReadableDatabase => WritableDatabase;

        public virtual SQLiteDatabase WritableDatabase
        {
            get
            {
                lock (this)
                {
                    if (_database != null && _database.IsOpen)
                        return _database;
                    var db = SQLiteDatabase.OpenOrCreateDatabase(DatabaseName == null ? ":memory:" : Android.App.Device.DatabasePath(DatabaseName), null);
                    OnConfigure(db);
                    var current = db.Version;
                    if (current != _version)
                    {
                        db.BeginTransaction();
                        try
                        {
                            if (current == 0)
                                OnCreate(db);
                            else if (current > _version)
                                OnDowngrade(db, current, _version);
                            else
                                OnUpgrade(db, current, _version);
                            db.Version = _version;
                            db.SetTransactionSuccessful();
                        }
                        finally
                        {
                            db.EndTransaction();
                        }
                    }
                    OnOpen(db);
                    return _database = db;
                }
            }
        }

        public virtual void OnConfigure(SQLiteDatabase db)
        {
        }

        public abstract void OnCreate(SQLiteDatabase db);

        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

        public virtual void OnDowngrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
            throw new SQLiteException("Can't downgrade database from version " + oldVersion + " to " + newVersion);
        }

        public virtual void OnOpen(SQLiteDatabase db)
        {
        }

        public virtual void Close()
        {
            lock (this)
            {
                _database?.Close();
                _database = null;
            }
        }
    }

    public class SQLiteQueryBuilder : Java.Lang.Object
    {
        private readonly StringBuilder _where = new StringBuilder();

        public virtual string Tables { get; set; }

        public virtual bool Distinct { get; set; }

        public virtual void SetDistinct(bool distinct) => Distinct = distinct;

        public virtual void AppendWhere(string inWhere) => _where.Append(inWhere);

        public virtual ICursor Query(SQLiteDatabase db, string[] projectionIn, string selection, string[] selectionArgs, string groupBy, string having, string sortOrder) =>
            Query(db, projectionIn, selection, selectionArgs, groupBy, having, sortOrder, null);

        public virtual ICursor Query(SQLiteDatabase db, string[] projectionIn, string selection, string[] selectionArgs, string groupBy, string having, string sortOrder, string limit)
        {
            var where = _where.Length == 0 ? selection : string.IsNullOrEmpty(selection) ? _where.ToString() : "(" + _where + ") AND (" + selection + ")";
            return db.RawQuery(BuildQueryString(Distinct, Tables, projectionIn, where, groupBy, having, sortOrder, limit), selectionArgs);
        }

        public static string BuildQueryString(bool distinct, string tables, string[] columns, string where, string groupBy, string having, string orderBy, string limit)
        {
            var sql = new StringBuilder("SELECT ");
            if (distinct)
                sql.Append("DISTINCT ");
            sql.Append(columns == null || columns.Length == 0 ? "*" : string.Join(", ", columns));
            sql.Append(" FROM ").Append(tables);
            if (!string.IsNullOrEmpty(where))
                sql.Append(" WHERE ").Append(where);
            if (!string.IsNullOrEmpty(groupBy))
                sql.Append(" GROUP BY ").Append(groupBy);
            if (!string.IsNullOrEmpty(having))
                sql.Append(" HAVING ").Append(having);
            if (!string.IsNullOrEmpty(orderBy))
                sql.Append(" ORDER BY ").Append(orderBy);
            if (!string.IsNullOrEmpty(limit))
                sql.Append(" LIMIT ").Append(limit);
            return sql.ToString();
        }
    }
}
