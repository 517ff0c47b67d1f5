using System;

using IxbeRo.Domain;

namespace PelvoFen.Services
{
	public class CurrentAgentService
	{
		private readonly IAppPreferences _pref;

		public CurrentAgentService (IAppPreferences pref)
		{
			this._pref = pref;
		}

		public String CurrentAgentNumber { get { return _pref.getAgentID (); } }
	}
}
