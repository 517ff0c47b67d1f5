namespace IxbeRo.TableStructures
{
    /// <summary>
    /// Table definition for RefreshAudit. It has no foreign keys, so it can be truncated.
    /// </summary>
    public class RefreshAuditTable : IDbTable
    {
        private const string _name = "RefreshAudit";

        public bool CanBeTruncated_NoFK { get { return true; } }

        public static string TableName { get { return _name; } }

        #region IDbTable Members

        public string Name { get { return _name; } }
  
        public string[] ColumnList { get { return Columns.ColumnList; } }

        public string PrimaryKeycolumnName { get { return Columns.RefreshAuditID.Name; } }

        public string SelectAllColoumns
        {
            get
            {
                return string.Format(" SELECT {0}, {1}, {2}, {3} FROM {4} ", Columns.RefreshAuditID.Name , 
                    Columns.ServerName.Name, Columns.DatabaseName.Name, Columns.RefreshDate.Name, this.Name);
            }
        }

        public string SelectAllColumns_PopulateSentToMain { get { return this.SelectAllColoumns; } }

        /// <summary>
        /// The district argument is ignored. An empty condition is always returned, so rows are
        /// never filtered by district.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            string dw = "";

            return dw;
        } 

        #endregion                       

        #region Inner class Columns

        public static class Columns
        {
            /// <summary>
            /// Built on first use and cached afterwards. The order must match the order of the
            /// SelectAllColoumns select list.
            /// </summary>
            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        columnList = new string[] { RefreshAuditID.Name, ServerName.Name, DatabaseName.Name, RefreshDate.Name };
                    }
                    return columnList;
                }
            }

            public static readonly ITableColumn RefreshAuditID         = new TableColumn("RefreshAuditID"); 
            public static readonly ITableColumn ServerName             = new TableColumn("ServerName"); 
            public static readonly ITableColumn DatabaseName           = new TableColumn("DatabaseName"); 
            public static readonly ITableColumn RefreshDate            = new TableColumn("RefreshDate");

            private static string[] columnList = null;
        }// end Columns

        #endregion        
    }
}
