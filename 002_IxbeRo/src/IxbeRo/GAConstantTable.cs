namespace IxbeRo
{
    /// <summary>
    /// Describes the GAConstant table. It has no primary key column.
    /// </summary>
    public class GAConstantTable : IDbTable
    {
        public static string TableName
        {
            get { return _name; }
        }

        private const string _name = "GAConstant";

        public GAConstantTable()
        {
        }

        #region IDbTable IMPLEMENTATION
        public bool CanBeTruncated_NoFK
        {
            get
            {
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

        /// <summary>
        /// Returns an empty string because there is no key. An UPDATE built for this table ends
        /// with "WHERE  = ?", which is not valid SQL.
        /// </summary>
        public string PrimaryKeycolumnName
        {
            get
            {
                return string.Empty;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                return string.Format("SELECT * FROM {0} ", TableName);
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
        /// This property is not part of the IDbTable set. It returns the same text as
        /// SelectAllColumns_PopulateSentToMain.
        /// </summary>
        public string SelectAllColumns_And_PopulateSentToMain
        {
            get
            {
                return SelectAllColoumns;
            }
        }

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
                        columnList = new string[] { ConstField1.Name,
                                                    ConstField2.Name,
                                                    BatchNumber.Name,
                                                    ConstCheckAmt1.Name,
                                                    ConstCheckAmt2.Name,
                                                    ConstCheckAmt3.Name
                                                  };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn ConstField1 = new TableColumn("ConstField1");
            public static readonly ITableColumn ConstField2 = new TableColumn("ConstField2");
            public static readonly ITableColumn BatchNumber = new TableColumn("BatchNumber");
            public static readonly ITableColumn ConstCheckAmt1 = new TableColumn("ConstCheckAmt1");
            public static readonly ITableColumn ConstCheckAmt2 = new TableColumn("ConstCheckAmt2");
            public static readonly ITableColumn ConstCheckAmt3 = new TableColumn("ConstCheckAmt3");
        }
    }
}
