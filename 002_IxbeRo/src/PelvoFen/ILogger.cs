namespace PelvoFen
{
	/// <summary>
	/// Logging contract; the overloads that take a format and objects receive format-style
	/// arguments.
	/// </summary>
	public interface ILogger
	{
		void Error(string error);
		void Error(string tag, string error);
		void Error(string tag, string errorFormat, params object[] objects);
		void Debug (string msg);
		void Debug(string tag, string msg);
		void Debug (string tag, string msgFormat, params object[] objects);
		void Info(string msg);
		void Info(string tag, string msg);
		void Info(string tag, string msgFormat, params object[] objects); 
	}
}
