namespace IxbeRo
{
    /// <summary>
    /// Describes the FaceValues table, which is keyed by "_id".
    /// </summary>
    class FaceValuesTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "FaceValues";

        public FaceValuesTable()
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
                return FaceValuesTable.Columns._id.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                return "SELECT * FROM FaceValues " ;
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
                                                    FaceCode.Name,
                                                    FaceVal.Name
                        };
                    }

                    return columnList;
                }
            }

            /// <summary>
            /// UPDATE statements built for this table match rows on this column.
            /// </summary>
            public static readonly ITableColumn _id = new TableColumn("_id");
            public static readonly ITableColumn FaceCode = new TableColumn("FaceCode");
            public static readonly ITableColumn FaceVal = new TableColumn("FaceVal");

        }
    }
}
