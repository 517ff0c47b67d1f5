namespace IxbeRo
{
    /// <summary>
    /// Describes the Menu table, which is keyed by "_id".
    /// </summary>
    class MenuTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "Menu";

        public MenuTable()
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
                return MenuTable.Columns._id.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                return "SELECT * FROM Menu " ;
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
                                                    MenuId.Name,
                                                    Desc.Name
                        };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn _id = new TableColumn("_id");
            public static readonly ITableColumn MenuId = new TableColumn("MenuId");
            /// <summary>
            /// "Desc" is also a SQL keyword (descending), so raw SQL that uses this column
            /// unqualified may need it quoted.
            /// </summary>
            public static readonly ITableColumn Desc = new TableColumn("Desc");
        }
    }
}
