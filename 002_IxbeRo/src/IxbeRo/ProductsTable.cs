namespace IxbeRo
{
    /// <summary>
    /// Describes the Products table, which is keyed by "_id".
    /// </summary>
    class ProductsTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "Products";

        public ProductsTable()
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
                return ProductsTable.Columns._id.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                // There is no trailing space, so anything appended to this text must start with
                // its own space.
                return "SELECT * FROM Products" ;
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
                                                    ProdId.Name,
                                                    MenuId.Name,
                                                    Desc.Name
                        };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn _id = new TableColumn("_id");
            public static readonly ITableColumn ProdId = new TableColumn("ProdId");
            public static readonly ITableColumn MenuId = new TableColumn("MenuId");
            /// <summary>
            /// "Desc" is also a SQL keyword. The builder always prefixes it with the table name,
            /// but hand-written SQL may need to quote it.
            /// </summary>
            public static readonly ITableColumn Desc = new TableColumn("Desc");

        }
    }
}
