namespace IxbeRo
{
    /// <summary>
    /// Describes the PlanRate table, which is keyed by "_id".
    /// </summary>
    class PlanRateTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "PlanRate";

        public PlanRateTable()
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
                return PlanRateTable.Columns._id.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                // There is no trailing space, so anything appended to this text must start with
                // its own space.
                return "SELECT * FROM PlanRate";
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
                                                    PlanCode.Name,
                                                    ControlCode.Name,
                                                    Desc.Name,
                                                    Age.Name,
                                                    Gender.Name,
                                                    Smoker.Name,
                                                    BasicRate.Name,
                                                    AccDeathPrem.Name,
                                                    WaiverPrem.Name,
                                                    DIRate.Name,
                                                    Unit.Name,
                                                    MonthlyFactor.Name,
                                                    ServiceFee.Name
                                                  };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn _id = new TableColumn("_id");
            public static readonly ITableColumn PlanCode = new TableColumn("PlanCode");
            public static readonly ITableColumn ControlCode = new TableColumn("ControlCode");
            /// <summary>
            /// "Desc" is also a SQL keyword. The builder always prefixes it with the table name,
            /// but hand-written SQL may need to quote it.
            /// </summary>
            public static readonly ITableColumn Desc = new TableColumn("Desc");
            public static readonly ITableColumn Age = new TableColumn("Age");
            public static readonly ITableColumn Gender = new TableColumn("Gender");
            public static readonly ITableColumn Smoker = new TableColumn("Smoker");
            public static readonly ITableColumn BasicRate = new TableColumn("BasicRate");
            public static readonly ITableColumn AccDeathPrem = new TableColumn("AccDeathPrem");
            public static readonly ITableColumn WaiverPrem = new TableColumn("WaiverPrem");
            public static readonly ITableColumn DIRate = new TableColumn("DIRate");
            public static readonly ITableColumn Unit = new TableColumn("Unit");
            public static readonly ITableColumn MonthlyFactor = new TableColumn("MonthlyFactor");
            public static readonly ITableColumn ServiceFee = new TableColumn("ServiceFee");
        }
    }
}
