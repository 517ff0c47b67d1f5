namespace IxbeRo
{
    /// <summary>
    /// Describes the CashValues table, which is keyed by "_id".
    /// </summary>
    class CashValuesTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "CashValues";

        public CashValuesTable()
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
                return CashValuesTable.Columns._id.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                // Unlike most tables here there is no trailing space. Anything appended to this
                // text must start with its own space.
                return "SELECT * FROM CashValues";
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
        /// Returns an empty string, so no district filter applies and every row is read.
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
                        // The column order here is the order used by the builder's select-all,
                        // group-by-all and order-by-all.
                        columnList = new string[] { _id.Name,
                                                    PlanCode.Name,
                                                    IssueAge.Name,
                                                    Duration.Name,
                                                    CashValue.Name
                                                  };
                    }

                    return columnList;
                }
            }

            /// <summary>
            /// The primary key reported to the builder is this column, so UPDATE statements for
            /// this table end with "WHERE _id = ?".
            /// </summary>
            public static readonly ITableColumn _id = new TableColumn("_id");
            public static readonly ITableColumn PlanCode = new TableColumn("PlanCode");
            public static readonly ITableColumn IssueAge = new TableColumn("IssueAge");
            public static readonly ITableColumn Duration = new TableColumn("Duration");
            public static readonly ITableColumn CashValue = new TableColumn("CashValue");

        }
    }
}
