using System;

namespace IxbeRo
{
    /// <summary>
    /// Lookup table for the non-cash payment types. Every member is fixed, so all instances
    /// describe the same table.
    /// </summary>
    public class NonCashTypesTable : IDbTable
    {
        public static class Columns
        {
            public static readonly ITableColumn NonCashTypeID = new TableColumn("NonCashTypeID");
            public static readonly ITableColumn Description = new TableColumn("Description");
            /// <summary>
            /// Built on first read and then cached. The same array is returned to every caller, so
            /// changing an element changes it for all users of the table.
            /// </summary>
            static string[] columnList = null;
            public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // This order is the column order for the table; keep it in step with the
                        // column fields above.
                        columnList = new string[] { NonCashTypeID.Name, Description.Name };
                    }
                    return columnList;
                }
            }
        }

        private const string _name = "NonCashTypes";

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
            get { return NonCashTypesTable.TableName; }

        }

        public string[] ColumnList
        {
            get { return NonCashTypesTable.Columns.ColumnList; }
        }

        public string PrimaryKeycolumnName
        {
            get { return NonCashTypesTable.Columns.NonCashTypeID.Name; }
        }

        public string SelectAllColoumns
        {
            get { return "SELECT * FROM " + Name + " "; }
        }

        public string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return this.SelectAllColoumns;
            }
        }

        /// <summary>
        /// Lookup rows are not split by district, so the condition is empty and every row is read.
        /// </summary>
        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            return String.Empty;
        }
    }
}
