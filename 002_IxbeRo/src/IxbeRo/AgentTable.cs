using System;
using System.IO;
using Mono.Data.Sqlite;

namespace IxbeRo
{
    /// <summary>
    /// Describes the Agent table for the query builder and sync code. Its district filter is the
    /// only one here that uses the district argument.
    /// </summary>
    public class AgentTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "Agent";

        public AgentTable ()
        {
        }

		#region IDbTable IMPLEMENTATION
		public bool CanBeTruncated_NoFK{
			get{
				return true;
			}
		}

        public string Name
        {
            get {
                return TableName;
            }
        }

        public string[] ColumnList
        {
            get {
                return Columns.ColumnList;
            }
        }

        public string PrimaryKeycolumnName
        {
            get {
                return AgentTable.Columns.AgentID.Name;
            }
        }

        public string SelectAllColoumns
        {
            get { return "SELECT * FROM Agent "; }
        }

        public string SelectAllColumns_PopulateSentToMain
        {
            get { return SelectAllColoumns; }
        }

		/// <summary>
		/// Keeps agents whose AgentNumber starts with the district text. Single quotes are doubled
		/// so the value stays inside the SQL literal, and null acts as empty, which makes the
		/// filter match every row. For example, "12" gives " WHERE AgentNumber LIKE '12%' ".
		/// </summary>
		public string GetDistrictwherecondition(string districtBelogingTo)
		{
			// The leading and trailing spaces let the caller append this straight after "SELECT *
			// FROM Agent ".
			return " WHERE AgentNumber LIKE '" + (districtBelogingTo ?? string.Empty).Replace("'", "''") + "%' ";
		}

		/// <summary>
		/// The month the agent's database was built for, as the Agent rows carry it; null before the
		/// first download.
		/// </summary>
		public string GetCurrentMonth()
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Database.Connection.DATABASE_NAME);
			if (!File.Exists(path))
				return null;
			using (var cn = new SqliteConnection("Data Source=" + path + ";"))
			using (var cmd = cn.CreateCommand())
			{
				cn.Open();
				cmd.CommandText = "SELECT CurrentMonth FROM Agent WHERE CurrentMonth IS NOT NULL LIMIT 1";
				return cmd.ExecuteScalar() as string;
			}
		}

		#endregion
        public static class Columns
        {
            /// <summary>
            /// The list is built on first read and then shared. Callers get the same array each
            /// time, so a change made to it is seen everywhere.
            /// </summary>
            private static string[] columnList = null;

            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // The order here is the order used when grouping, ordering or selecting
                        // all columns through the query builder.
                        columnList = new string[] { AgentID.Name,
                                                    AgentNumber.Name,
                                                    AgentName.Name,
                                                    CurrentMonth.Name,
                                                    LastSync.Name
                        };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn AgentID = new TableColumn("AgentID");
            public static readonly ITableColumn AgentNumber = new TableColumn("AgentNumber");
            public static readonly ITableColumn AgentName = new TableColumn("AgentName");
            public static readonly ITableColumn CurrentMonth = new TableColumn("CurrentMonth");
            public static readonly ITableColumn LastSync = new TableColumn("LastSync");
        }
    }
}
