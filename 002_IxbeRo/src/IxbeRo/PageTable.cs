namespace IxbeRo
{
    /// <summary>
    /// Collection pages, one for each agent and month.
    /// </summary>
    public class PageTable : IDbTable
    {
        public static class Columns
        {
            public static readonly ITableColumn PageID = new TableColumn("PageID");
            public static readonly ITableColumn PageNumber = new TableColumn("PageNumber");
            public static readonly ITableColumn AgentNumber = new TableColumn("AgentNumber");
            public static readonly ITableColumn CurrentMonth = new TableColumn("CurrentMonth");
            public static readonly ITableColumn AddressLine1 = new TableColumn("AddressLine1");
            public static readonly ITableColumn AddressLine2 = new TableColumn("AddressLine2");
            public static readonly ITableColumn AddressLine3 = new TableColumn("AddressLine3");
            public static readonly ITableColumn City = new TableColumn("City");
            public static readonly ITableColumn State = new TableColumn("State");
            public static readonly ITableColumn Zip = new TableColumn("Zip");
            public static readonly ITableColumn TotPremium = new TableColumn("TotPremium");
            public static readonly ITableColumn TotCollection = new TableColumn("TotCollection");
            public static readonly ITableColumn WorstDLP = new TableColumn("WorstDLP");
            public static readonly ITableColumn WorstDLPMult = new TableColumn("WorstDLPMult");
            public static readonly ITableColumn IsAllEFT = new TableColumn("IsAllEFT");

            static string[] columnList = null;
            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // This order is the column order for the table; keep it in step with the
                        // column fields above.
                        columnList = new string[] {
                                            PageID.Name,
                                            PageNumber.Name,
                                            AgentNumber.Name,
                                            CurrentMonth.Name,
                                            AddressLine1.Name,
                                            AddressLine2.Name,
                                            AddressLine3.Name,
                                            City.Name,
                                            State.Name,
                                            Zip.Name,
                                            TotPremium.Name,
                                            TotCollection.Name,
                                            WorstDLP.Name,
                                            WorstDLPMult.Name,
                                            IsAllEFT.Name
                                            };
                    }
                    return columnList;
                }
            }



        }

        private const string _name = "Page";

        /// <summary>
        /// Marked as not safe to empty, unlike the other tables here. Policy rows carry a PageID,
        /// so emptying Page would leave them pointing at missing pages.
        /// </summary>
        public bool CanBeTruncated_NoFK
        {
            get
            {
                return false;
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
        /// Virtual so that PageBackupTable can point the same queries at its own table.
        /// </summary>
        public virtual string Name
        {
            get { return PageTable.TableName; }

        }

        public string[] ColumnList
        {
            get { return PageTable.Columns.ColumnList; }
        }

        public string PrimaryKeycolumnName
        {
            get { return PageTable.Columns.PageID.Name; }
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
        /// Prefix match on the agent number, with single quotes doubled so the value stays inside
        /// the string literal. For example "12" gives WHERE AgentNumber LIKE '12%', which matches
        /// 12, 120 and 1234. A null or empty value gives LIKE '%', which matches every row whose
        /// AgentNumber is not null. The characters % and _ in the value are not escaped and act as
        /// wildcards.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            return " WHERE AgentNumber LIKE '" + (districtBelogingTo ?? string.Empty).Replace("'", "''") + "%' ";
        }
    }
}
