using Android.Util;
using IxbeRo.Domain;
using PelvoFen;
using System;

namespace IxbeRo.Sync
{
    /// <summary>
    /// Holds the agent number and secretary PIN kept in app preferences. AgentNumber is a copy, so
    /// changes to it reach storage only through SaveChanges.
    /// </summary>
    public class AgentInfo
    {
        private readonly IAppPreferences _appPrefs;
        public AgentNumberType AgentNumber;
        /// <summary>
        /// Static and counted without a lock. It only feeds the log message below.
        /// </summary>
        private static int InstanceCount = 0;

        public AgentInfo(IAppPreferences appPrefs)
        {
            _appPrefs = appPrefs;
            ReloadAgentNumber();
            InstanceCount++;
            Log.Info("renrelio", String.Format("Agent Info - Instance Count {0}", InstanceCount));
        }

        /// <summary>
        /// Reads and writes go straight to preferences and are not cached in this object. The log
        /// records that a PIN was set but never its value.
        /// </summary>
        public string SecretaryPIN
        {
            get
            {
                return _appPrefs.GetSecretaryPin();
            }
            set
            {
                Log.Info("renrelio", "Agent Info - PIN Set");
                _appPrefs.SetSecretaryPin(value);
            }
        }

        public void SaveChanges()
        {
            // A null AgentNumber is passed through ToStringNull before it is stored.
            _appPrefs.setAgentID(AgentNumberType.ToStringNull(AgentNumber));
        }

        public void ReloadAgentNumber()
        {
            try
            {
                // If the stored id will not parse or cannot be read, the agent number becomes null
                // instead of throwing, so callers must handle a null AgentNumber.
                AgentNumber = new AgentNumberType(_appPrefs.getAgentID());
            }
            catch
            {
                AgentNumber = null;
            }
        }
    }
}
