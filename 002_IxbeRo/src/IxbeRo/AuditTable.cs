using System;

namespace IxbeRo
{
	/// <summary>
	/// Describes the Audit table. It can also name the table where pushed audit rows are recorded,
	/// through the constants just below.
	/// </summary>
	public class AuditTable : IDbTable
	{
		public const string PDA_PUSHED_PDAID_Column = "PDAID";
		public const string IsProcessed_COL         = "IsProcessed";

		public static string TableName_PDA_PUSHED
		{
			get { return IxbeRo.Sync.PushedTable.Audit.PdaPushedTable; }
		}

		public static string TableName
		{
			get
			{
				return _name;
			}
		}

		#region IDbTable implementation
		public bool CanBeTruncated_NoFK {
			get { return true; }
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
				return AuditTable.Columns.AuditID.Name;
			}
		}

		public string SelectAllColoumns
		{
			get
			{
				return "SELECT * FROM Audit ";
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
		/// This filter and the one in GetDistrictwherecondition both compare AuditID with 0. Keep
		/// the two in step.
		/// </summary>
		public string DistrictWhereCondition
		{
			get
			{
				return " WHERE Audit.AuditID = 0";
			}
		}
		#endregion

		/// <summary>
		/// The district is ignored. The filter only matches rows whose AuditID is 0, so
		/// district-filtered reads of this table get only such rows.
		/// </summary>
		public string GetDistrictwherecondition(string districtBelogingTo)
		{
			return " WHERE Audit.AuditID = 0";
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
						// The column order here sets the order used by select-all, group-by-all
						// and order-by-all.
						columnList = new string[] {AuditID.Name,
												   CreationDate.Name,
												   Description.Name,
												   Type.Name,
												   AgentNumber.Name
												  };
					}

					return columnList;
				}
			}

			public static readonly ITableColumn AuditID = new TableColumn("AuditID");
			public static readonly ITableColumn CreationDate = new TableColumn("CreationDate");
			public static readonly ITableColumn Description = new TableColumn("Description");
			public static readonly ITableColumn Type = new TableColumn("Type");
			public static readonly ITableColumn AgentNumber = new TableColumn("AgentNumber");
		}

		private const string _name = "Audit";
	}
}
