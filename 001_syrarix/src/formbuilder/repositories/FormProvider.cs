using System;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Net;
using Android.Text;
using SyraRix;
using System.Collections.Generic;

namespace formbuilder.repositories
{
    [ContentProvider(new[] { AUTHORITY })]
    public class FormProvider : ContentProvider
    {
        public class Constants
        {
            public const string _ID = "_id";
            public const string _COUNT = "_count";

            /// <summary>
            /// Must stay consistent with AUTHORITY below.
            /// </summary>
            public static Android.Net.Uri CONTENT_URI = Android.Net.Uri.Parse("content://com.fentedex.pocketlife.forms.FormProvider/new_forms");

			public const string DEFAULT_SORT_ORDER = "name";
            public const string NAME = "name";
			public const string NUMBER = "number";
            public const string DESCRIPTION = "description";
            public const string JSON = "json";
            public const string STATUS = "status";
            public const string CREATED_AT = "created_at";
            public const string UPDATED_AT = "updated_at";
            public const string PDA_ID = "PDAID";
            public const string E_SIGN_NUMBER = "esign";

            public const int STATUS_NEW = 1;
            public const int STATUS_IN_PROGRESS = 2;
            public const int STATUS_COMPLETED = 3;
            public const int STATUS_PROCESSED = 4;
            public const int STATUS_BLANK = 5;
            public const int STATUS_PROSPECT = 6;
			public const int STATUS_PROSPECT_UPLOADED = 7;

            public enum FormStatus { Draft = STATUS_IN_PROGRESS }
        }

        const string TABLE = "forms";

        const int FORMS = 1;
        const int FORM_ID = 2;
        static UriMatcher MATCHER;
        /// <summary>
        /// Must match the authority in CONTENT_URI and in the provider declaration.
        /// </summary>
        const string AUTHORITY = "com.fentedex.pocketlife.forms.FormProvider";

        private DatabaseHelper db;

        static FormProvider()
        {
            MATCHER = new UriMatcher(UriMatcher.NoMatch);
            MATCHER.AddURI(AUTHORITY, TABLE, FORMS);
            MATCHER.AddURI(AUTHORITY, TABLE + "/#", FORM_ID);
        }

        /// <summary>
        /// The database helper is created lazily on the first call, not here, because Context is
        /// used only at that point.
        /// </summary>
        public override bool OnCreate()
        {
            return true;
        }

	private void initializeDB()
	{
	    if(db == null)
	    {
		db = new DatabaseHelper(Context);
	    }
	}

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
	{
	    initializeDB();

            var queryBuilder = new SQLiteQueryBuilder();
            queryBuilder.Tables = TABLE;
            // Falls back to sorting by name when the caller gives no order.
            var orderBy = TextUtils.IsEmpty(sortOrder) ? Constants.DEFAULT_SORT_ORDER : sortOrder;
            var c = queryBuilder.Query(db.ReadableDatabase, projection, selection, selectionArgs, null, null, orderBy);
            // Registers the cursor on the requested uri, so loaders requery when NotifyChange is
            // raised for that uri.
            c.SetNotificationUri(Context.ContentResolver, uri);
            return c;
        }

        public override Android.Net.Uri Insert(Android.Net.Uri uri, Android.Content.ContentValues values)
        {
	    initializeDB();

            AddTimestamps(values);
            // Every insert gets a fresh PDAID, replacing any value the caller put in.
            values.Put(Constants.PDA_ID, Guid.NewGuid().ToString());

            var writableDB = db.WritableDatabase;
            var rowId = writableDB.Insert(TABLE, null, values);

            // Insert returns -1 on failure, so only a positive row id counts as success.
            if (rowId > 0)
            {
                // The returned uri is built from CONTENT_URI, not from the uri passed in.
                var formUri = ContentUris.WithAppendedId(Constants.CONTENT_URI, rowId);
                Context.ContentResolver.NotifyChange(formUri, null);
                return formUri;
            }

            throw new SQLException("Failed to insert row into " + uri);
        }

        /// <summary>
        /// Caller-supplied created_at and updated_at values are kept; only missing ones are filled
        /// in.
        /// </summary>
        private void AddTimestamps(Android.Content.ContentValues values)
        {
            AddCreatedAt(values);
            AddUpdatedAt(values);
        }

        private void AddCreatedAt(Android.Content.ContentValues values)
        {
            if (!values.ContainsKey(FormProvider.Constants.CREATED_AT))
            {
                // The "s" format gives sortable local time, e.g. 2020-03-05T14:07:09, so text
                // ordering by updated_at follows time order.
                values.Put(FormProvider.Constants.CREATED_AT, DateTime.Now.ToString("s"));
            }
        }

        private void AddUpdatedAt(Android.Content.ContentValues values)
        {
            if (!values.ContainsKey(FormProvider.Constants.UPDATED_AT))
            {
                values.Put(FormProvider.Constants.UPDATED_AT, DateTime.Now.ToString("s"));
            }
        }

        public override int BulkInsert(Android.Net.Uri uri, Android.Content.ContentValues[] values)
        {
            initializeDB();
            var writableDB = db.WritableDatabase;

            // All rows go in one transaction: one failure rolls back the whole batch and count
            // stays 0.
            writableDB.BeginTransaction();
            var count = 0;
            try
            {
                foreach (ContentValues contentValues in values)
                {
                    AddTimestamps(contentValues);
                    contentValues.Put(Constants.PDA_ID, Guid.NewGuid().ToString());

                    var rowId = writableDB.InsertOrThrow(TABLE, null, contentValues);
                    if (rowId <= 0)
                    {
                        throw new SQLException("Failed to insert row into " + uri);
                    }
                }

                writableDB.SetTransactionSuccessful();
                // Listeners are notified only after a successful batch, on the uri passed in.
                Context.ContentResolver.NotifyChange(uri, null);
                count = values.Length;
            }
            finally
            {
                writableDB.EndTransaction();
            }

            return count;
        }

        public override int Update(Android.Net.Uri uri, Android.Content.ContentValues values, string selection, string[] selectionArgs)
        {
	    initializeDB();

            // Every update stamps updated_at unless the caller supplied one, which moves the form
            // up in lists sorted by updated_at desc.
            AddUpdatedAt(values);

            var writableDB = db.WritableDatabase;
            var rowsUpdated = writableDB.Update(TABLE, values, selection, selectionArgs);

            // Notifies even when no rows changed.
            Context.ContentResolver.NotifyChange(uri, null);
            return rowsUpdated;
        }

        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
	    initializeDB();

            var writableDB = db.WritableDatabase;
            var rowsDeleted = writableDB.Delete(TABLE, selection, selectionArgs);

            // notify
            Context.ContentResolver.NotifyChange(uri, null);
            return rowsDeleted;
        }

        public override string GetType(Android.Net.Uri uri)
        {
	    initializeDB();

            if (IsCollectionUri(uri))
            {
                // Any uri that does not match the collection pattern is reported as a single item.
                return "com.fentedex.pocketlife.cursor.dir/form";
            }
            else
            {
                return "com.fentedex.pocketlife.cursor.item/form";
            }
        }

        private bool IsCollectionUri(Android.Net.Uri uri)
        {
            return MATCHER.Match(uri) == FORMS;
        }

		public class QueryBuilder
		{
			public ContentProviderQueryDTO queryForFormName(string formNumber)
			{
				var queryParams = new ContentProviderQueryDTO ();

				queryParams.ContentUri = Constants.CONTENT_URI;
				queryParams.OrderByClause = Constants._ID;
				queryParams.QueryParameters = new String[]
				{
					Constants.NAME
				}; 

				queryParams.WhereClause = Constants.NUMBER + "=? and " + Constants.STATUS + "=?";
				// Matches only forms with the given number that are still in the new status.
				queryParams.WhereArgs = new String[] { ""+formNumber, FormProvider.Constants.STATUS_NEW + ""};

				return queryParams;
			}

			public ContentProviderQueryDTO queryForImporting(bool isAReplacement, string commaSeperatedFormNumbers)
			{
				var statuses = new List<string>();

				// A replacement imports only completed and processed forms; otherwise in-progress
				// and blank forms are included too.
				if (isAReplacement == false) {
					statuses.Add (""+FormProvider.Constants.STATUS_IN_PROGRESS);
					statuses.Add (""+FormProvider.Constants.STATUS_BLANK);
				}

				statuses.Add (""+FormProvider.Constants.STATUS_COMPLETED);
				statuses.Add (""+FormProvider.Constants.STATUS_PROCESSED);

				var whereArgs = statuses.ToArray ();

				string[] selectClause = new string[]
				{
					FormProvider.Constants._ID,
					FormProvider.Constants.NAME,
					FormProvider.Constants.DESCRIPTION
				};

				// Groups by name, newest update first within each name.
				string orderClause = FormProvider.Constants.NAME + ", " + FormProvider.Constants.UPDATED_AT + " desc";

				var whereClause = new System.Text.StringBuilder (string.Format ("{0} IN ({1})", FormProvider.Constants.STATUS, CreatePlaceHolders (whereArgs.Length)));
				
				return new ContentProviderQueryDTO () {
					ContentUri = FormProvider.Constants.CONTENT_URI, 
					OrderByClause = orderClause,
					QueryParameters = selectClause,
					WhereArgs = whereArgs,
					WhereClause = whereClause.ToString ()
				};
			}

			/// <summary>
			/// Builds count comma-separated placeholders, e.g. 3 gives "?,?,?"; count must be at
			/// least 1 or Substring(1) throws.
			/// </summary>
			private string CreatePlaceHolders (int count) {
				string placeholders = "";
				for (var i = 0; i < count; i++) {
					placeholders += ",?";
				}

				return placeholders.Substring (1);
			}
		}
    }
}
