using System;
namespace IxbeRo
{
    /// <summary>
    /// Policies on each page. PageID ties each policy to its row in Page.
    /// </summary>
    public class PolicyTable : IDbTable
    {
        public static class Columns
        {
            public static readonly ITableColumn PolicyID = new TableColumn("PolicyID");
            public static readonly ITableColumn PageID = new TableColumn("PageID");
            public static readonly ITableColumn PolicyNumber = new TableColumn("PolicyNumber");
            public static readonly ITableColumn PolicyPlan = new TableColumn("PolicyPlan");
            public static readonly ITableColumn Premium = new TableColumn("Premium");
            public static readonly ITableColumn DLP = new TableColumn("DLP");
            public static readonly ITableColumn FirstName = new TableColumn("FirstName");
            public static readonly ITableColumn LastName = new TableColumn("LastName");
            public static readonly ITableColumn Phone = new TableColumn("Phone");
            public static readonly ITableColumn EFTIndicator = new TableColumn("EFTIndicator");
            public static readonly ITableColumn IsPage = new TableColumn("IsPage");
            public static readonly ITableColumn OrigDLPMult = new TableColumn("OrigDLPMult");
            public static readonly ITableColumn CurDLPMult = new TableColumn("CurDLPMult");
            public static readonly ITableColumn AgentNumber = new TableColumn("AgentNumber");
            public static readonly ITableColumn LastIssue = new TableColumn("LastIssue");
            public static readonly ITableColumn SSN = new TableColumn("SSN");
            public static readonly ITableColumn NumberPlan = new TableColumn("NumberPlan");
            public static readonly ITableColumn PayDay = new TableColumn("PayDay");
            public static readonly ITableColumn PDUpdated = new TableColumn("PDUpdated");
            public static readonly ITableColumn FaceAmount = new TableColumn("FaceAmount");

            static string[] columnList = null;
            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // This order is the column order for the table. LastIssue comes after SSN
                        // and NumberPlan here, not in the order the fields are declared above. The
                        // trailing comma leaves no empty entry.
                        columnList = new string[] { PolicyID.Name,
                                                  PageID.Name,
                                                  PolicyNumber.Name,
                                                  PolicyPlan.Name,
                                                  Premium.Name,
                                                  DLP.Name,
                                                  FirstName.Name, 
                                                  LastName.Name,
                                                  Phone.Name,
                                                  EFTIndicator.Name,
                                                  IsPage.Name,
                                                  OrigDLPMult.Name,
                                                  CurDLPMult.Name,
                                                  AgentNumber.Name,
                                                  NumberPlan.Name,
                                                  SSN.Name,
                                                  LastIssue.Name,
                                                  PayDay.Name,
                                                  PDUpdated.Name,
                                                  FaceAmount.Name,
                                                  };
                    }
                    return columnList;
                }
            }



        }

        private const string _name = "Policy";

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

        public string Name
        {
            get { return PolicyTable.TableName; }

        }

        public string[] ColumnList
        {
            get { return PolicyTable.Columns.ColumnList; }
        }

        public string PrimaryKeycolumnName
        {
            get { return PolicyTable.Columns.PolicyID.Name; }
        }

        /// <summary>
        /// The table name is written out here instead of taken from Name; keep the two the same.
        /// </summary>
        public string SelectAllColoumns
        {
            get { return "SELECT * FROM Policy "; }
        }

        public string SelectAllColumns_PopulateSentToMain {

            get
            {
                return this.SelectAllColoumns;
            }
        }

        /// <summary>
        /// Same prefix match as Page. For example "12" gives WHERE AgentNumber LIKE '12%'. Null
        /// gives LIKE '%', which returns every policy with an agent number, and % or _ in the value
        /// act as wildcards.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
           return " WHERE AgentNumber LIKE '" + (districtBelogingTo ?? string.Empty).Replace("'", "''") + "%' ";
        }
    }
}
