namespace IxbeRo
{
	public interface ITableColumn
	{
		string Name{get;}
	}
}
