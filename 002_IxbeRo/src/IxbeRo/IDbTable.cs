namespace IxbeRo
{
	/// <summary>
	/// general interface on database table
	/// </summary>
	public interface IDbTable
	{
    	/// <summary>
    	/// True when the table can be emptied without foreign key concerns.
    	/// </summary>
    	bool CanBeTruncated_NoFK { get;}
		string Name { get; }
		string [] ColumnList {get;}
		string PrimaryKeycolumnName{ get;}
		string SelectAllColoumns {get;}
		string SelectAllColumns_PopulateSentToMain {get;}
		/// <summary>
		/// Builds a filter that limits rows to the given district.
		/// </summary>
		string GetDistrictwherecondition (string districtBelogingTo);
	}
}
