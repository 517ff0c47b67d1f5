/*
 * Stores and reads the app's settings as strings in one private Android SharedPreferences file:
 * agent ID, lock flag, secretary PIN, service URL, calculation database version and last sync
 * month. One editor is obtained in the constructor and reused by every setter. All setters except
 * the PIN setter write with a synchronous Commit.
 */
using System;

using Android.Content;

using PelvoFen;

namespace IxbeRo
{
    public class AppPreferences : IAppPreferences
    {
        // Shared Preferences
        ISharedPreferences appSharedPrefs;
        /// <summary>
        /// Created once and shared by all setters; pending puts reach the file only when a setter
        /// calls Commit or Apply.
        /// </summary>
        ISharedPreferencesEditor prefsEditor;

        private static readonly String APP_SHARED_PREFS = "preferences";


        public AppPreferences(Context context)
        {
            this.appSharedPrefs = context.GetSharedPreferences(APP_SHARED_PREFS, FileCreationMode.Private);
            this.prefsEditor = appSharedPrefs.Edit();
        }

        public string getAgentID()
        {
            // Returns the empty string when no agent ID has been stored yet.
            return appSharedPrefs.GetString("agentid", "");
        }

        public void setAgentID(string agentID)
        {
            Android.Util.Log.Info("renrelio", "app preferences.setagentid setting agent id to {0}", agentID);

            // Skips the write when the stored ID already matches, so repeated calls with the same
            // ID cause no commit.
            if (!getAgentID().Equals(agentID))
            {
                prefsEditor.PutString("agentid", agentID);
                prefsEditor.Commit();
            }
        }

        public bool getAppLockStatus()
        {
            // The flag is stored as the string "1" or "0". A missing key reads as "0", which means
            // unlocked.
            return appSharedPrefs.GetString("lock_status", "0").Equals("1");
        }

        public void setAppLockStatus(bool lockApp)
        {
            Android.Util.Log.Info("renrelio", "app preferences.setAppLockStatus setting agent id to {0}", lockApp ? "1" : "0");

            prefsEditor.PutString("lock_status", lockApp ? "1" : "0");
            prefsEditor.Commit();
        }

        public const string SECRETARY_PIN = "secretary_pin";

        public void SetSecretaryPin(string secretaryPin)
        {
            prefsEditor.PutString(SECRETARY_PIN, secretaryPin);
            // Apply writes to disk in the background instead of blocking like Commit. A read made
            // right after still sees the new value in memory.
            prefsEditor.Apply();
        }

        public string GetSecretaryPin()
        {
            return appSharedPrefs.GetString(SECRETARY_PIN, "");
        }

        public string getServiceUrl()
        {
            return appSharedPrefs.GetString("serviceurl", "http://10.103.X.10");
        }

        public void setServiceUrl(string url)
        {
            Android.Util.Log.Info("renrelio", "AppPreferences.setServiceUrl => {0}", url);

            prefsEditor.PutString("serviceurl", url);
            prefsEditor.Commit();
        }
        
        // eg: new Version(123, 143, 5);
        public Version CalcDBVersion
        {
            get { return new Version(appSharedPrefs.GetString("CalcDBVersion", new Version(0, 0, 0, 0).ToString())); }
            set
            {
                prefsEditor.PutString("CalcDBVersion", value == null ? null : value.ToString());
                prefsEditor.Commit();
            }
        }

        public string CurrentMonth
        {
            get
            {
                // A missing value falls back to a fixed start date formatted with the sortable "s"
                // pattern.
                return this.appSharedPrefs.GetString("last_successful_sync_month", new DateTime(1970, 1, 1).ToString("s"));
            }
            set
            {
                // Compares with the stored value first, so an unchanged month triggers no commit.
                if (this.CurrentMonth != value)
                {
                    this.prefsEditor.PutString("last_successful_sync_month", value).Commit();
                }
            }
        }

    }
}
