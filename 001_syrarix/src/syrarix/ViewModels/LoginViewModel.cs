namespace SyraRix.ViewModels
{
	using SyraRix.Utils.IntentFilters;
	using IxbeRo.Domain;
	using PelvoFen;
	using System;

	/// <summary>
	/// Checks sign-in input: the agent number must match the stored agent ID, and the last sync
	/// must be recent enough.
	/// </summary>
	public class LoginViewModel : BaseViewModel, ILoginViewModel
	{
		private readonly IAppPreferences _appPreferences;
		private readonly AgentRepository _agentRepository;
		
		private const int ALLOWED_DAYS_WITHOUT_SYNC = 5;

		public INumbersOnly NumbersOnlyFilter { get; private set; }

		public LoginViewModel(IAppPreferences appPreferences, INumbersOnly numbersOnlyFilter, AgentRepository agentRepository)
		{
			_appPreferences = appPreferences;
			_agentRepository = agentRepository;
			this.NumbersOnlyFilter = numbersOnlyFilter;
		}

		public bool HasSyncedWithinSpecifiedTimeWindow(string agentNumber)
		{
				if (string.IsNullOrWhiteSpace(agentNumber))
				{
					return false;
				}

				var syncDate = _agentRepository.GetLastSyncDateFor(agentNumber).Date;
				// Compares whole dates: with 5 allowed days, a sync on day D passes through day
				// D+4 and fails from D+5.
				return syncDate > DateTime.Now.Date.AddDays(-ALLOWED_DAYS_WITHOUT_SYNC);
		}

		public bool IsAppLocked()
		{
			bool bResult = false;
		
			return bResult;
		}

		public AgentNumberType Validate(string agentNumber)
		{
			try
			{
				var result = new AgentNumberType(agentNumber);
				// Returns null both on a mismatch and when AgentNumberType rejects the input with
				// an exception.
				return result.Value == _appPreferences.getAgentID() ? result : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		
	}
}
