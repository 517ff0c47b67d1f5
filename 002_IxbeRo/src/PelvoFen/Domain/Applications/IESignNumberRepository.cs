namespace PelvoFen.Domain.Applications
{
	/// <summary>
	/// Persists the e-sign number generator state between sessions.
	/// </summary>
	public interface IESignNumberRepository
	{
		ESignNumberGeneratorState Load(); 
		void Save (ESignNumberGeneratorState state);
	}
}
