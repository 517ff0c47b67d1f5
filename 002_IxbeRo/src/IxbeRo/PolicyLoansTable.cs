namespace IxbeRo
{
    /// <summary>
    /// Policies that have loans, keyed by policy number rather than by a generated id.
    /// </summary>
    public class PolicyLoansTable : IDbTable
    {
        public static class Columns
        {
            public static readonly ITableColumn PolicyNumber = new TableColumn("PolicyNumber");
            public static readonly ITableColumn POName = new TableColumn("POName");
            public static readonly ITableColumn PolicyPlan = new TableColumn("PolicyPlan");

            static string[] columnList = null;
            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // This order is the column order for the table.
                        columnList = new string[] { PolicyNumber.Name, POName.Name, PolicyPlan.Name };
                    }
                    return columnList;
                }
            }
        }

        private const string _name = "PolicyLoans";

        public bool CanBeTruncated_NoFK
        {
            get
            {
                return true;
            }
        }


        public static string TableName
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Virtual so that a subclass can point the same queries at another table, because
        /// SelectAllColoumns reads Name.
        /// </summary>
        public virtual string Name
        {
            get { return PolicyLoansTable.TableName; }

        }

        public string[] ColumnList
        {
            get { return PolicyLoansTable.Columns.ColumnList; }
        }

        /// <summary>
        /// The policy number is the key, so each policy can appear only once in this table.
        /// </summary>
        public string PrimaryKeycolumnName
        {
            get { return PolicyLoansTable.Columns.PolicyNumber.Name; }
        }

        public string SelectAllColoumns
        {
            get { return "SELECT * FROM " + Name; }
        }

        public string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return this.SelectAllColoumns;
            }
        }

        /// <summary>
        /// Rows are not filtered by district, so all rows are read.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            return string.Empty;
        }
    }


}
