namespace IxbeRo
{
	/// <summary>
	/// Describes the table that stores create statements for other device tables. Each row is keyed
	/// by the name of the table it describes.
	/// </summary>
	public class DeviceTableSchemasTable : IDbTable
	{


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
                return Columns.ColumnList;
            }
        }

        public string PrimaryKeycolumnName
        {
            get
            {
                // The key is the TableName column, not an id, so updates match rows by table name.
                return DeviceTableSchemasTable.Columns.TableName.Name;
            }
        }

        public string SelectAllColoumns
        {
            get
            {
                // Built from Name, so renaming the table changes this query as well.
                return "SELECT * FROM " + Name + " ";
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
            return string.Empty;
        }
        #endregion

		public DeviceTableSchemasTable ()
		{
		}

		public static class Columns
        {
            private static string[] columnList = null;

			public static string[] ColumnList
            {
                get
                {
                    if (columnList == null)
                    {
                        // Both create columns are listed. Select-all and group-by-all include both
                        // of them.
                        columnList = new string[] { TableName.Name,
                                                    SqliteCreate.Name,
                                                    SqlLiteCreate.Name
                                                  };
                    }

                    return columnList;
                }
            }

            public static readonly ITableColumn TableName = new TableColumn("TableName");
            public static readonly ITableColumn SqliteCreate = new TableColumn("SqliteCreate");
            public static readonly ITableColumn SqlLiteCreate = new TableColumn("SqlLiteCreate");

        }
		private const string _name = "DeviceTableSchemas";
	}
}
