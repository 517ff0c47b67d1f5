namespace SyraRix.ViewModels
{
	using System;
	using Android.Util;
	using IxbeRo;
	using IxbeRo.Database;
	using IxbeRo.Domain;
	using IxbeRo.Sync;
	using PelvoFen;

	/// <summary>
	/// Drives the start-up flow: agent login, secretary validation and sync options, based on the
	/// stored agent ID and the state of the local database.
	/// </summary>
	public class MainActivityViewModel : BaseViewModel, IMainActivityViewModel
	{
		private readonly IAppPreferences _prefs;
		private Connection _connection;
		private AgentRepository _agentRepo;

		private Agent _agent;

		public event Action AgentLogin;
		public event Action<bool> ValidateSecretary;
		public event Action<string, bool, bool> SyncOptions;
		
		public event Action<SyncStrategy, string> PerformSync;
		public event Action UpdateUI;

		public MainActivityViewModel(AgentRepository agentRepository, IAppPreferences prefs, Connection conn)
		{
			_prefs = prefs;
			_connection = conn;
			_agentRepo = agentRepository;
		}

		public void SetSyncSuccess(bool syncComplete)
		{
			Log.Info("renrelio", "inside SetSyncSuccess(bool syncComplete) : {0}", syncComplete);

			// Clearing the cached agent makes CurrentAgent reload it from the freshly synced
			// database.
			_agent = null;
			this.UpdateUI.RaiseIfNotNull();
		}

		public void OnLoginActivityResult(bool isCanceled, bool secLoginClicked = false)
		{			
			if (isCanceled)
			{
				Log.Info("renrelio", "agent does not want to login. Bye bye");
				this.RaiseFinish();
				return;
			}

            // A non-cancelled login that did not come from the secretary button does nothing here.
            if(secLoginClicked)
            {
			    this.ValidateSecretary.RaiseIfNotNull(this.AgentIdIsSetAndDbExists);
				return;
			}
		}

		public void OnSecretaryLoginResult(bool isCanceled, string secretaryPin=null, bool isAgentLogin=false)
		{
			if (isCanceled)
			{
				// Cancelling the secretary login still continues when an agent database is already
				// usable; otherwise the app finishes.
				if (this.AgentIdIsSetAndDbExists)
				{
					this.Continue();
					return;
				}
				
				Log.Info("renrelio", "agent does not want to login. Bye bye");
				this.RaiseFinish();
				return;
			}			
			
			this.SyncOptions.RaiseIfNotNull(secretaryPin, this.AgentDatabaseExistsAndWorksAndHasAgentNumber,isAgentLogin);
		}

		public void Continue()
		{
			if (this.AgentIdIsSetAndDbExists)
			{
				Log.Info("renrelio", "agent db exists and can be connected to");
				this.AgentLogin.RaiseIfNotNull();
				return;
			}
				
			Log.Info("renrelio", "agent db does not exists open secretary login");
			this.ValidateSecretary.RaiseIfNotNull(this.AgentIdIsSetAndDbExists);
		}

		public bool AgentIdIsSetAndDbExists
		{
			get { return this.AgentIdHasBeenSet && this.AgentDatabaseExistsAndWorksAndHasAgentNumber; }
		}

		public bool AgentDatabaseExistsAndWorksAndHasAgentNumber
		{
			get { return _connection.DatabaseExist && _connection.TestConnection() && (!string.IsNullOrWhiteSpace(_prefs.getAgentID())); }
		}

		public bool AgentIdHasBeenSet
		{
			get
			{
				var agentId = _prefs.getAgentID();
				Log.Info("renrelio", "mainactivity view model => in AgentIdHasBeenSet, agentid = {0}", agentId);
				// An agent ID counts as set only when it is exactly 4 characters long.
				return !string.IsNullOrWhiteSpace(agentId) && agentId.Length == 4;
			}
		}

		public string AppVersion { get; set; }

		public string CurrentMonth
		{
			get { return _agentRepo.CurrentSystemMonth.ToString("y"); }
		}

		public string CurrentAgentName
		{
			get { return this.CurrentAgent != null ? this.CurrentAgent.AgentName : string.Empty; } 
		}

		public string CurrentAgentNumber
		{
			get { return this.CurrentAgent != null ? this.CurrentAgent.AgentNumber : string.Empty; }
		}

		public Agent CurrentAgent
		{
			get
			{
				// The agent is loaded lazily and only while an agent ID is stored; otherwise null
				// is returned and the name and number read as empty.
				if (_agent == null && !string.IsNullOrWhiteSpace(_prefs.getAgentID()))
				{
					_agent = _agentRepo.GetAgentWithId(_prefs.getAgentID());
				}
				
				return _agent;
			}
		}
	}
}
