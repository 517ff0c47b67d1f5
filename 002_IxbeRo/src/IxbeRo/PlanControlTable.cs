namespace IxbeRo
{
    /// <summary>
    /// Describes the PlanControl table, which is keyed by "_id".
    /// </summary>
    class PlanControlTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "PlanControl";

        public PlanControlTable()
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
                return PlanControlTable.Columns._id.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                // There is no trailing space, so anything appended to this text must start with
                // its own space.
                return "SELECT * FROM PlanControl";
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
                        // group-by-all and order-by-all. Adding a column changes what those
                        // produce.
                        columnList = new string[] { _id.Name,
                                                    ControlCode.Name,
                                                    ProdId.Name,
                                                    Desc.Name,
                                                    SmallDesc.Name,
                                                    FromAge.Name,
                                                    ToAge.Name,
                                                    Gender.Name,
                                                    Smoker.Name,
                                                    DisplayDesc.Name,
                                                    TerminationDate.Name,
                                                    IsManco.Name,
                                                    MinFaceValue.Name,
                                                    MaxFaceValue.Name
                                                  };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn _id = new TableColumn("_id");
            public static readonly ITableColumn ControlCode = new TableColumn("ControlCode");
            public static readonly ITableColumn ProdId = new TableColumn("ProdId");
            /// <summary>
            /// "Desc" is also a SQL keyword. The builder always prefixes it with the table name,
            /// but hand-written SQL may need to quote it.
            /// </summary>
            public static readonly ITableColumn Desc = new TableColumn("Desc");
            public static readonly ITableColumn SmallDesc = new TableColumn("SmallDesc");
            public static readonly ITableColumn FromAge = new TableColumn("FromAge");
            public static readonly ITableColumn ToAge = new TableColumn("ToAge");
            public static readonly ITableColumn Gender = new TableColumn("Gender");
            public static readonly ITableColumn Smoker = new TableColumn("Smoker");
            public static readonly ITableColumn DisplayDesc = new TableColumn("DisplayDesc");
            public static readonly ITableColumn TerminationDate = new TableColumn("TerminationDate");
            public static readonly ITableColumn IsManco = new TableColumn("IsManco");
            public static readonly ITableColumn MinFaceValue = new TableColumn("MinFaceValue");
            public static readonly ITableColumn MaxFaceValue = new TableColumn("MaxFaceValue");

        }
    }
}
