using System;

namespace IxbeRo
{
    /// <summary>
    /// Describes the AuditType lookup table. It is the one table in this set that reports it cannot
    /// be truncated.
    /// </summary>
    public class AuditTypeTable : IDbTable
    {
        public static string TableName
        {
            get
            {
                return _name;
            }
        }

        public AuditTypeTable()
        {

        }

        #region IDbTable IMPLEMENTATION
		/// <summary>
		/// False tells the callers that read this flag that the table must not be emptied with a
		/// plain truncate. Those callers decide what to do instead.
		/// </summary>
		public bool CanBeTruncated_NoFK{
			get{
				return false;
			}
		}
		
        public string Name
        {
            get
            {
                return TableName;
            }
        }

        public string[] ColumnList
        {
            get
            {
                return Columns.ColumnList;
            }
        }

        public string PrimaryKeycolumnName
        {
            get
            {
                return AuditTypeTable.Columns.AuditTypeID.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                return "SELECT * FROM AuditType ";
            }
        }

        public string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return SelectAllColoumns;
            }
        }

        /// <summary>
        /// Returns an empty string, so no district filter applies and callers read every row.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            return string.Empty;
        }
        #endregion

		public static class Columns
        {
            private static string[] columnList = null;

            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // The column order here is the order used when the builder selects, groups
                        // or orders by all columns.
                        columnList = new string[] { AuditTypeID.Name,
                                                    Type.Name
                                                  };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn AuditTypeID = new TableColumn("AuditTypeID");
            public static readonly ITableColumn Type = new TableColumn("Type");
        }

        private const string _name = "AuditType";
    }
}
