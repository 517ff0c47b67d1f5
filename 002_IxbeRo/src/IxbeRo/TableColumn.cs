namespace IxbeRo
{
	/// <summary>
	/// A named column of a table; it renders as its name, so it can be formatted straight into SQL.
	/// </summary>
	public class TableColumn : ITableColumn
	{
		public TableColumn(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
