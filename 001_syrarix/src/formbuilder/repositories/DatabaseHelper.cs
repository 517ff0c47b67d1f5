using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Runtime;

namespace formbuilder.repositories
{
	public class DatabaseHelper : SQLiteOpenHelper
	{
		const string DATABASE_NAME = "forms.db";
		/// <summary>
		/// Raising this version triggers OnUpgrade, which drops the forms table and every stored
		/// form.
		/// </summary>
		const int    DATABASE_VERSION = 3;

		public DatabaseHelper(Context context) : base(context, DATABASE_NAME, (SQLiteDatabase.ICursorFactory)null, DATABASE_VERSION)
		{

		}

		public override void OnCreate(SQLiteDatabase db)
		{
			// The table is created only when it does not exist yet, so calling OnCreate again from
			// OnUpgrade or on an existing file does not fail.
			var tableCheckCursor = db.RawQuery("SELECT name FROM sqlite_master WHERE type='table' AND name='forms'", null);
			try {
			// check if the table has been created already if not then just create the table
			if (tableCheckCursor.Count == 0)
			{
				db.ExecSQL("CREATE TABLE forms (_id INTEGER PRIMARY KEY AUTOINCREMENT, number TEXT, name TEXT, description TEXT, json TEXT, status INTEGER, created_at TEXT, updated_at TEXT, PDAID TEXT, esign TEXT);");
			}
			} finally {
				tableCheckCursor.Close ();
			}
		}

		public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
		{
			// Any upgrade discards all rows rather than migrating them.
			db.ExecSQL("DROP TABLE IF EXISTS forms");
			OnCreate(db);
		}
	}
}
