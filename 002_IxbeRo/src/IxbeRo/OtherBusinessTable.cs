using System;

namespace IxbeRo
{
    /// <summary>
    /// Other and new business written on the device. The table has a matching pushed table on the
    /// server side, with a device id column and a processed flag.
    /// </summary>
    public class OtherBusinessTable : IDbTable
    {
        /// <summary>
        /// Name of the column in the pushed table that records which device sent the row.
        /// </summary>
        public static readonly string PDA_PUSHED_PDAID_Column = "PDAID";

        public static class Columns
        {

            public static readonly ITableColumn OtherBusinessID = new TableColumn("OtherBusinessID");
            public static readonly ITableColumn Application = new TableColumn("Application");
            public static readonly ITableColumn PlanNumber = new TableColumn("PlanNumber");
            public static readonly ITableColumn Amount = new TableColumn("Amount");
            public static readonly ITableColumn AgentNumber = new TableColumn("AgentNumber");
            public static readonly ITableColumn TransDate = new TableColumn("TransDate");
            public static readonly ITableColumn IsNewBusiness = new TableColumn("IsNewBusiness");
            public static readonly ITableColumn PolicyNumber = new TableColumn("PolicyNumber");
            public static readonly ITableColumn UploadDate = new TableColumn("UploadDate");
            public static readonly ITableColumn CurrentMonth = new TableColumn("CurrentMonth");
            public static readonly ITableColumn NonCashOptionType = new TableColumn("NonCashOptionType");
            public static readonly ITableColumn NonCashOptionNumber = new TableColumn("NonCashOptionNumber");
            public static readonly ITableColumn NonCashOptionAmt = new TableColumn("NonCashOptionAmt");
            public static readonly ITableColumn Premium = new TableColumn("Premium");
            public static readonly ITableColumn PremiumMult = new TableColumn("PremMult");
            public static readonly ITableColumn Name = new TableColumn("Name");
            public static readonly ITableColumn PhoneNumber = new TableColumn("PhoneNumber");
            public static readonly ITableColumn UploadedFlag = new TableColumn("UploadedFlag");
            public static readonly ITableColumn BatchNumber = new TableColumn("BatchNumber");
            public static readonly ITableColumn PDABatchStatus = new TableColumn("PDABatchStatus");
            public static readonly ITableColumn ClosedBatchTimeStamp = new TableColumn("ClosedBatchTimeStamp");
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
                        // This order is the column order for the table. The hand-written select
                        // below lists the columns in a different order, so do not pair the two by
                        // position.
                        columnList = new string[] 
                        { OtherBusinessID.Name,
                          Application.Name,
                          PlanNumber.Name,
                          Amount.Name,
                          AgentNumber.Name,
                          TransDate.Name,
                          IsNewBusiness.Name,
                          PolicyNumber.Name,
                          UploadDate.Name,
                          CurrentMonth.Name,
                          NonCashOptionType.Name,
                          NonCashOptionNumber.Name,
                          NonCashOptionAmt.Name,
                          Premium.Name,
                          PremiumMult.Name,
                          Name.Name, 
                          PhoneNumber.Name,
                          CollectionType.Name,
                          UploadedFlag.Name,
                          BatchNumber.Name,
                          PDABatchStatus.Name,
                          ClosedBatchTimeStamp.Name,
                          DepositStamp.Name,
                          SentToMain.Name, 
                          Source.Name
                        };
                    }
                    return columnList;
                }
            }



        }

        private const string _name = "OtherBusiness";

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
        /// Table that receives rows pushed from the device. It is separate from the main
        /// OtherBusiness table.
        /// </summary>
        public static string PDA_PUSHED_TABLE_NAME
        {
            get
            {
                return "OtherBusiness_PDA_PUSHED";
            }
        }

        public static string PDA_PUSHED_IsProcessed_Column
        {
            get
            {
                return "IsProcessed";
            }
        }

        /// <summary>
        /// ISNULL and GETDATE are SQL Server functions, so this query only runs against the server
        /// database and not against the local SQLite file. A null SentToMain comes back as the time
        /// the query ran. Placeholders {13} and {14} are filled in the order PremiumMult then
        /// Premium, which is the reverse of ColumnList. {25} is the table name. Any new column
        /// means renumbering every later placeholder and adding its argument at the same position.
        /// </summary>
        public string SelectAllColumns_And_PopulateSentToMain
        {
            get
            {
                return string.Format(@"SELECT [{0}]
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
                      ,ISNULL([{23}],GETDATE()) AS [{23}]
                      ,[{24}] AS [{24}]
                  FROM [{25}]", OtherBusinessTable.Columns.OtherBusinessID.Name,
                   OtherBusinessTable.Columns.Application.Name,
                   OtherBusinessTable.Columns.PlanNumber.Name,
                   OtherBusinessTable.Columns.Amount.Name,
                   OtherBusinessTable.Columns.AgentNumber.Name,
                   OtherBusinessTable.Columns.TransDate.Name,
                   OtherBusinessTable.Columns.IsNewBusiness.Name,
                   OtherBusinessTable.Columns.PolicyNumber.Name,
                   OtherBusinessTable.Columns.UploadDate.Name,
                   OtherBusinessTable.Columns.CurrentMonth.Name,
                   OtherBusinessTable.Columns.NonCashOptionType.Name,
                   OtherBusinessTable.Columns.NonCashOptionNumber.Name,
                   OtherBusinessTable.Columns.NonCashOptionAmt.Name,
                   OtherBusinessTable.Columns.PremiumMult.Name,
                   OtherBusinessTable.Columns.Premium.Name,
                   OtherBusinessTable.Columns.Name.Name,
                   OtherBusinessTable.Columns.PhoneNumber.Name,
                   OtherBusinessTable.Columns.UploadedFlag.Name,
                   OtherBusinessTable.Columns.BatchNumber.Name,
                   OtherBusinessTable.Columns.PDABatchStatus.Name,
                   OtherBusinessTable.Columns.ClosedBatchTimeStamp.Name,
                   OtherBusinessTable.Columns.CollectionType.Name,
                   OtherBusinessTable.Columns.DepositStamp.Name,
                   OtherBusinessTable.Columns.SentToMain.Name,
                   OtherBusinessTable.Columns.Source.Name,
                   OtherBusinessTable.TableName
                   );
            }
        }


        public string Name
        {
            get { return OtherBusinessTable.TableName; }

        }

        public string[] ColumnList
        {
            get { return OtherBusinessTable.Columns.ColumnList; }
        }

        public string PrimaryKeycolumnName
        {
            get { return OtherBusinessTable.Columns.OtherBusinessID.Name; }
        }

        /// <summary>
        /// The table name is written out here instead of taken from Name; keep the two the same.
        /// </summary>
        public string SelectAllColoumns
        {
            get { return "SELECT * FROM OtherBusiness "; }
        }

        /// <summary>
        /// Unlike SelectAllColoumns, this sends the SQL Server specific query.
        /// </summary>
        public string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return this.SelectAllColumns_And_PopulateSentToMain;
            }
        }

        /// <summary>
        /// Rows are not filtered by district, so all rows are read.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            return String.Empty;
        }

        /// <summary>
        /// Bundles the batch and sync columns that this table shares with Transactions, so shared
        /// code can handle either table through one shape.
        /// </summary>
        public static CommonTransactionColumns GetCommonColumns()
        {
            return new CommonTransactionColumns()
            {
                Name = OtherBusinessTable.TableName,
                PDABatchStatus = OtherBusinessTable.Columns.PDABatchStatus,
                SentToMain = OtherBusinessTable.Columns.SentToMain,
                Source = OtherBusinessTable.Columns.Source,
                AgentNumber = OtherBusinessTable.Columns.AgentNumber,
                ClosedBatchTimeStamp = OtherBusinessTable.Columns.ClosedBatchTimeStamp,
                DepositStamp = OtherBusinessTable.Columns.DepositStamp
            };

        }
    }
}
