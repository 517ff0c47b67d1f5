namespace SyraRix.ViewModels
{
    using SyraRix.Utils.IntentFilters;
    using IxbeRo.Sync;

    /// <summary>
    /// Checks the secretary or agent PIN against the sync service and keeps a message for the UI to
    /// show when the check fails.
    /// </summary>
    public class SecretaryPINVM : BaseViewModel, ISecretaryPINViewModel
    {
        private readonly BootstrapService _bootstrapSvc;

        public INumbersOnly NumbersOnlyFilter { get; private set; }

        private readonly AgentInfo _agent;
        private readonly SyncSettings _settings;
        private string _validationResultMessage;
        private readonly PDASyncRules _rules = PDASyncRules.i;

        public string ValidationResultMessage
        {
            get
            {
                return _validationResultMessage;
            }
        }

        public SecretaryPINVM(AgentInfo agent, SyncSettings settings, BootstrapService bootSvc, INumbersOnly numbersOnlyFilter)
        {
            NumbersOnlyFilter = numbersOnlyFilter;
            _agent = agent;
            _settings = settings;
            _bootstrapSvc = bootSvc;
        }

        /// <summary>
        /// Returns false both for a rejected PIN and for any exception; ValidationResultMessage
        /// tells the two apart.
        /// </summary>
        public bool ValidatePin(string pin)
        {
            _validationResultMessage = string.Empty;
            bool valid;
            try
            {
                Android.Util.Log.Error("renrelio", "SecretaryPinVM => about to validate");
                // The PIN is stored on the shared AgentInfo before the call, so the bootstrap
                // service reads it from there.
                _agent.SecretaryPIN = pin;
                Android.Util.Log.Error("renrelio", "SecretaryPinVM => after setting agent sec pin");
                valid = trySecretaryPIN();
                Android.Util.Log.Error("renrelio", "SecretaryPinVM => after trySecretaryPIN");
                if(valid == false)
                {
                    _validationResultMessage = "Invalid Pin";
                }
            }
            catch(System.Exception ex)
            {
                Android.Util.Log.Error("renrelio", "SecretaryPinVM =>" + ex.Message);
                Android.Util.Log.Error("renrelio", "SecretaryPinVM =>" + ex.StackTrace);
                valid = false;
                _validationResultMessage = "Problem validating secretary PIN.  Please validate connection settings.";
            }
            return valid;
        }

        private bool trySecretaryPIN()
        {
            var ss = _settings;
             Android.Util.Log.Info("renrelio", "-trySecretaryPIN => before bootstrap initialize");
             Android.Util.Log.Info("renrelio", "-trySecretaryPIN => _settings is null ? {0}", ss==null);
             // Throws if _settings is null; the caller turns that into the connection-settings
             // message.
             Android.Util.Log.Info("renrelio", "-trySecretaryPIN => _settings.ServiceUri is null ? {0}",ss.ServiceUri == null);
            var svc = _bootstrapSvc;
             Android.Util.Log.Info("renrelio", "-trySecretaryPIN => " +  ss.ServiceUri);
            
            return svc.ValidateSecretaryPIN();
        }

        /// <summary>
        /// Returns the secretary PIN the service sends back, or an empty string when the agent PIN
        /// is rejected or the call throws.
        /// </summary>
        public string ValidateAgentPinAndGetSecretaryPin(string pin)
        {
            var result = "";
            _validationResultMessage = string.Empty;
            try
            {
                Android.Util.Log.Error("renrelio", "SecretaryPinVM => about to validate");
                _agent.SecretaryPIN = pin;
                Android.Util.Log.Error("renrelio", "SecretaryPinVM => after setting agent sec pin");
                result = tryAgentPIN();
                var valid = !string.IsNullOrWhiteSpace(result);
                Android.Util.Log.Error("renrelio", "SecretaryPinVM => after trySecretaryPIN");
                if(valid == false)
                {
                    _validationResultMessage = "Invalid Pin";
                }
                else
                {
                    // On success the entered agent PIN on AgentInfo is replaced by the returned
                    // secretary PIN.
                    _agent.SecretaryPIN = result;
                }
            }
            catch(System.Exception ex)
            {
                Android.Util.Log.Error("renrelio", "SecretaryPinVM =>" + ex.Message);
                Android.Util.Log.Error("renrelio", "SecretaryPinVM =>" + ex.StackTrace);
                _validationResultMessage = "Problem validating secretary PIN.  Please validate connection settings.";
            }
            return result;
        }

        private string tryAgentPIN()
        {
            var ss = _settings;
            Android.Util.Log.Info("renrelio", "-tryAgentPIN => before bootstrap initialize");
            Android.Util.Log.Info("renrelio", "-tryAgentPIN => _settings is null ? {0}", ss == null);
            Android.Util.Log.Info("renrelio", "-tryAgentPIN => _settings.ServiceUri is null ? {0}", ss.ServiceUri == null);
            var svc = _bootstrapSvc;
            Android.Util.Log.Info("renrelio", "-tryAgentPIN => " + ss.ServiceUri);

            return svc.ValidateAgentPinAndGetSecretaryPin();
        }
    }
}
