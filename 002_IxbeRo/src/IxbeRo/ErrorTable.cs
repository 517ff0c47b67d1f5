using System;

namespace IxbeRo
{
    /// <summary>
    /// Describes the Error table. Its columns come from an enum rather than from TableColumn
    /// fields.
    /// </summary>
    public class ErrorTable : IDbTable
    {
        public enum ColumnNames
        {
            /// <summary>
            /// The order and spelling of these names are the column list. Renaming or reordering a
            /// member changes the SQL the builder produces.
            /// </summary>
            ErrorID, Description, DeviceID, AgentNumber
        }

        private const string _name = "Error";

        public static string TableName
        {
            get
            {
                return _name;
            }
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
                // A new array is built on every call, so callers may change it without affecting
                // anyone else.
                return Enum.GetNames(typeof(ColumnNames));
            }
        }

        public string PrimaryKeycolumnName
        {
            get
            {
                return ColumnNames.ErrorID.ToString();
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                return "SELECT * FROM Error "; 
            }
        }

        public string SelectAllColumns_PopulateSentToMain
        {
            get
            {
                return SelectAllColoumns;
            }
        }

        public string GetDistrictwherecondition(string districtBelogingTo)
        {
            // The district is ignored. The filter only matches rows whose ErrorID is 0.
            return " WHERE Error.ErrorID = 0";
        }
        #endregion
    }
}
