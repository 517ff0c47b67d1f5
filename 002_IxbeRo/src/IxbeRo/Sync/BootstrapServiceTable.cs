namespace IxbeRo.Sync
{
	/// <summary>
	/// Pairs a table name with its create statement and a BootstrapService reference.
	/// </summary>
	public class BootstrapServiceTable
	{
		public BootstrapService Boot;
		public BootstrapServiceTable ()
		{
		}
		public string TableName { get; set; }
		public string CreateTable { get; set; }
	}
}
