using System;

namespace IxbeRo
{
    /// <summary>
    /// Shared shape of the batch and sync columns that appear in both Transactions and
    /// OtherBusiness.
    /// </summary>
    public class CommonTransactionColumns
    {
        public string Name;
        public ITableColumn PDABatchStatus;
        public ITableColumn SentToMain;
        public ITableColumn Source;
        public ITableColumn AgentNumber;
        public ITableColumn DepositStamp;
        public ITableColumn ClosedBatchTimeStamp;
    }

    public class TransactionsTable : IDbTable
    {
        /// <summary>
        /// Name of the column in the pushed table that records which device sent the row.
        /// </summary>
        public const string PDA_PUSHED_PDAID_Column = "PDAID";
        public static class Columns
        {
            public static readonly ITableColumn TransactionID = new TableColumn("TransactionID");
            public static readonly ITableColumn Amount = new TableColumn("Amount");
            public static readonly ITableColumn AgentNumber = new TableColumn("AgentNumber");
            public static readonly ITableColumn PolicyNumber = new TableColumn("PolicyNumber");
            /// <summary>
            /// The field is called PlanNumber, but the column in the database is PolicyPlan.
            /// </summary>
            public static readonly ITableColumn PlanNumber = new TableColumn("PolicyPlan");
            public static readonly ITableColumn TransactionDate = new TableColumn("TransactionDate");
            public static readonly ITableColumn UploadDate = new TableColumn("UploadDate");
            public static readonly ITableColumn CollectingAgent = new TableColumn("CollectingAgent");
            public static readonly ITableColumn BatchNumber = new TableColumn("BatchNumber");
            public static readonly ITableColumn PDABatchStatus = new TableColumn("PDABatchStatus");
            public static readonly ITableColumn ClosedBatchTimeStamp = new TableColumn("ClosedBatchTimeStamp");
            public static readonly ITableColumn CurrentMonth = new TableColumn("CurrentMonth");
            public static readonly ITableColumn CurDLPMult = new TableColumn("CurDLPMult");
            public static readonly ITableColumn PagePremium = new TableColumn("PagePremium");
            public static readonly ITableColumn NonCashOption1Type = new TableColumn("NonCashOption1Type");
            public static readonly ITableColumn NonCashOption1Number = new TableColumn("NonCashOption1Number");
            public static readonly ITableColumn NonCashOption1Amt = new TableColumn("NonCashOption1Amt");
            public static readonly ITableColumn NonCashOption2Type = new TableColumn("NonCashOption2Type");
            public static readonly ITableColumn NonCashOption2Number = new TableColumn("NonCashOption2Number");
            public static readonly ITableColumn NonCashOption2Amt = new TableColumn("NonCashOption2Amt");
            public static readonly ITableColumn NonCashOption3Type = new TableColumn("NonCashOption3Type");
            public static readonly ITableColumn NonCashOption3Number = new TableColumn("NonCashOption3Number");
            public static readonly ITableColumn NonCashOption3Amt = new TableColumn("NonCashOption3Amt");
            public static readonly ITableColumn Reason = new TableColumn("Reason");
            public static readonly ITableColumn CollectionType = new TableColumn("CollectionType");
            public static readonly ITableColumn DepositStamp = new TableColumn("DepositStamp");
            public static readonly ITableColumn SentToMain = new TableColumn("SentToMain");
            public static readonly ITableColumn Source = new TableColumn("Source");

            static string[] columnList = null;

            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // This order is the column order for the table. All the NonCash number and
                        // amount pairs come first and the three Type columns come after them. The
                        // select below puts each Type next to its own pair, so do not pair the two
                        // by position.
                        columnList = new string[] { 
                        TransactionID.Name,
                        Amount.Name, 
                        AgentNumber.Name,
                        PolicyNumber.Name,
                        PlanNumber.Name,
                        TransactionDate.Name,
                        UploadDate.Name,
                        CollectingAgent.Name,
                        BatchNumber.Name,
                        PDABatchStatus.Name,
                        ClosedBatchTimeStamp.Name,
                        CurrentMonth.Name,
                        CurDLPMult.Name,
                        PagePremium.Name,
                        NonCashOption1Number.Name,
                        NonCashOption1Amt.Name,
                        NonCashOption2Number.Name,
                        NonCashOption2Amt.Name,
                        NonCashOption3Number.Name,
                        NonCashOption3Amt.Name,
                        NonCashOption1Type.Name,
                        NonCashOption2Type.Name,
                        NonCashOption3Type.Name,
                        Reason.Name,
                        CollectionType.Name,
                        DepositStamp.Name,
                        SentToMain.Name, 
                        Source.Name };
                    }
                    return columnList;
                }
            }
        }

        private const string _name = "Transactions";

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


        public static string PDA_PUSHED_TABLE_NAME
        {
            get
            {
                return "Transactions_PDA_PUSHED";
            }
        }

        public static string PDA_PUSHED_IsProcessed_Column
        {
            get
            {
                return "IsProcessed";
            }
        }

        public string Name
        {
            get { return TransactionsTable.TableName; }

        }

        public string[] ColumnList
        {
            get { return TransactionsTable.Columns.ColumnList; }
        }

        public string PrimaryKeycolumnName
        {
            get { return TransactionsTable.Columns.TransactionID.Name; }
        }

        public string SelectAllColoumns
        {
            get { return "SELECT * FROM Transactions "; }
        }

        public string SelectAllColumns_PopulateSentToMain
        {
            get { return SelectAllColumns_And_PopulateSentToMain; }
        }

        /// <summary>
        /// ISNULL and GETDATE are SQL Server functions, so this query runs only against the server
        /// database. A null SentToMain ({26}) comes back as the time the query ran. {28} is the
        /// table name. Adding a column means renumbering every later placeholder and keeping the
        /// argument list in the same order.
        /// </summary>
        public string SelectAllColumns_And_PopulateSentToMain
        {
            get
            {
                return string.Format(
                    @" SELECT [{0}]
                  ,[{1}]
                  ,[{2}]
                  ,[{3}]
                  ,[{4}]
                  ,[{5}]
                  ,[{6}]
                  ,[{7}]
                  ,[{8}]
                  ,[{9}]
                  ,[{10}]
                  ,[{11}]
                  ,[{12}]
                  ,[{13}]
                  ,[{14}]
                  ,[{15}]
                  ,[{16}]
                  ,[{17}]
                  ,[{18}]
                  ,[{19}]
                  ,[{20}]
                  ,[{21}]
                  ,[{22}]
                  ,[{23}]
                  ,[{24}]
                  ,[{25}]
                  ,ISNULL([{26}],GETDATE()) AS [{26}]
                  ,[{27}] AS [{27}]
                  FROM [{28}] ",
                    TransactionsTable.Columns.TransactionID.Name,
                    TransactionsTable.Columns.Amount.Name,
                    TransactionsTable.Columns.AgentNumber.Name,
                    TransactionsTable.Columns.PolicyNumber.Name,
                    TransactionsTable.Columns.PlanNumber.Name,
                    TransactionsTable.Columns.TransactionDate.Name,
                    TransactionsTable.Columns.UploadDate.Name,
                    TransactionsTable.Columns.CollectingAgent.Name,
                    TransactionsTable.Columns.BatchNumber.Name,
                    TransactionsTable.Columns.PDABatchStatus.Name,
                    TransactionsTable.Columns.ClosedBatchTimeStamp.Name,
                    TransactionsTable.Columns.CurrentMonth.Name,
                    TransactionsTable.Columns.CurDLPMult.Name,
                    TransactionsTable.Columns.PagePremium.Name,
                    TransactionsTable.Columns.NonCashOption1Type.Name,
                    TransactionsTable.Columns.NonCashOption1Number.Name,
                    TransactionsTable.Columns.NonCashOption1Amt.Name,
                    TransactionsTable.Columns.NonCashOption2Type.Name,
                    TransactionsTable.Columns.NonCashOption2Number.Name,
                    TransactionsTable.Columns.NonCashOption2Amt.Name,
                    TransactionsTable.Columns.NonCashOption3Type.Name,
                    TransactionsTable.Columns.NonCashOption3Number.Name,
                    TransactionsTable.Columns.NonCashOption3Amt.Name,
                    TransactionsTable.Columns.Reason.Name,
                    TransactionsTable.Columns.CollectionType.Name,
                    TransactionsTable.Columns.DepositStamp.Name,
                    TransactionsTable.Columns.SentToMain.Name,
                    TransactionsTable.Columns.Source.Name,
                    TransactionsTable.TableName
                    );

            }
        }

        /// <summary>
        /// Matches rows by agent number prefix and also by the current month. For example "12" and
        /// month "05" give WHERE AgentNumber LIKE '12%' AND CurrentMonth = '05'. A new AgentTable
        /// is created and queried on every call. If the month is null, the query compares with '',
        /// which keeps only rows whose CurrentMonth is an empty string.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            string currentMonth = new AgentTable().GetCurrentMonth();
            return " WHERE AgentNumber LIKE '" + (districtBelogingTo ?? string.Empty).Replace("'", "''") + "%' AND CurrentMonth = '" + (currentMonth ?? string.Empty).Replace("'", "''") + "'";

        }
        public static CommonTransactionColumns GetCommonColumns()
        {
            return new CommonTransactionColumns()
            {
                Name = TransactionsTable.TableName,
                PDABatchStatus = TransactionsTable.Columns.PDABatchStatus,
                SentToMain = TransactionsTable.Columns.SentToMain,
                Source = TransactionsTable.Columns.Source,
                AgentNumber = TransactionsTable.Columns.AgentNumber,
                ClosedBatchTimeStamp = TransactionsTable.Columns.ClosedBatchTimeStamp,
                DepositStamp = TransactionsTable.Columns.DepositStamp
            };

        }
    }
}
