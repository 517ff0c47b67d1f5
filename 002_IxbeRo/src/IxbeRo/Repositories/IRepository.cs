namespace IxbeRo.Repositories
{
	/// <summary>
	/// Marks a class that reads or writes the agent's database.
	/// </summary>
	public interface IRepository
	{
	}
}
