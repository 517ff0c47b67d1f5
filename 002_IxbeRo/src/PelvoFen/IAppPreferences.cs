using System;

namespace PelvoFen
{
	public interface IAppPreferences
	{
		string getAgentID ();
		void setAgentID (string agentID);
		
		String getServiceUrl ();
		void setServiceUrl (String url);
		
		/// <summary>
		/// The version of the calculation database held on the device.
		/// </summary>
		Version CalcDBVersion { get; set;}
		
		bool getAppLockStatus ();
		void setAppLockStatus (bool lockApp);

		void SetSecretaryPin(string secretaryPin);
		string GetSecretaryPin();
	}
}
