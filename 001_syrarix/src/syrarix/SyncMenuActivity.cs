/*
 * Runs the sync screen. The user picks sync, refresh, bootstrap, database backup or restore, and
 * each sync choice ends in Sync, which shows a progress dialog and runs DoSync on a thread-pool
 * thread. StartSyncWithChosenStrategy gives a resolved SyncProcessEx this activity's form-storage
 * callbacks and then runs the tasks it returns in order; those callbacks read and rewrite rows
 * through the form content provider and pull form JSON from the service. On the UI thread, a
 * successful run stores the current month in preferences before pruning old rows, because both
 * pruning steps read that value. The activity then shows the result and either finishes with
 * Result.Ok or opens a downloaded APK installer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.IO;
using RestSharp;
using SyraRix.Activities.Phone;
using SyraRix.extensions;
using IxbeRo;
using IxbeRo.Domain;
using IxbeRo.Sync;
using PelvoFen.Domain.Applications;
using TinyIoC;
using Environment = Android.OS.Environment;
using Path = System.IO.Path;
using Action = System.Action;

namespace SyraRix
{
	[Activity (Label = "Sync Options"
		,ScreenOrientation = ScreenOrientation.Portrait
		,Theme = "@style/DefalutTheme")]			
	public class SyncMenuActivity : BaseActivity<ViewModels.ISyncMenuViewModel>
	{
		/// <summary>
		/// Created by Sync and dismissed in DoSync's UI-thread callback, so it refers to the dialog
		/// of the run in progress.
		/// </summary>
		MyProgressDialog myProgressDialog;

		Button btnSync;

		/// <summary>
		/// Dialog ids passed to ShowDialog and matched in OnCreateDialog.
		/// </summary>
		const int DIALOG_PROCEED_WITH_REFRESH = 1;
		const int DIALOG_PROCEED_WITH_PUSH_AND_PULL = 2;
        const int DIALOG_PROCEED_WITH_RESTORE = 3;

	    /// <summary>
	    /// Top-level keys of the JSON returned by PullFormsJSON; ESIGN_NUMBER_JSON_KEY also names
	    /// the field in each entry and the key in GetApplications dictionaries.
	    /// </summary>
	    const string COMPLETED_APPS_JSON_KEY = "complete";
	    const string PROCESSED_APPS_JSON_KEY = "processed";
	    const string ESIGN_NUMBER_JSON_KEY = "EsignNumber";

		/// <summary>
		/// Appended to SyncSettings.ServiceUri by PullFormsJSON.
		/// </summary>
		const string FORMS_RELATIVE_URL = "PDA.aspx/GetForms";

		/// <summary>
		/// Set by the SyncProcessEx download callback on the worker thread and read later on the UI
		/// thread; once true, the result dialog leads to the APK installer instead of finishing.
		/// </summary>
		private bool _notifyUserOfAppUpdateDownload;
		public bool HasAppUpdateBeenDownloaded { get { return _notifyUserOfAppUpdateDownload; } }

		/// <summary>
		/// Holds the outcome of the latest DoSync run, which GetSyncCompleteMessage reads, so it
		/// must be assigned before that call.
		/// </summary>
		bool _syncSuccess;
        /// <summary>
        /// When true, OnPrepareOptionsMenu returns false and the options menu is not shown.
        /// </summary>
        bool _isAgentLogin;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.activity_pda_sync);

		    // Both extras default to false, so without "localDbExists" the sync button stays
		    // disabled.
		    var localDbExists = Intent.GetBooleanExtra("localDbExists", false);
		    _isAgentLogin = Intent.GetBooleanExtra("isAganetLogin", false);

			btnSync = FindViewById<Button> (Resource.Id.pda_sync_btn_sync);
			btnSync.Enabled = localDbExists;
			btnSync.Click += syncSelected;

		    var agentTxt = FindViewById<TextView>(Resource.Id.pda_sync_agent_number);
		    var agentNumber = _viewModel.AppPreferences.getAgentID();
            agentTxt.Text = string.Format("Agent Number : {0}", string.IsNullOrEmpty(agentNumber) ? "not set" : agentNumber);
		}

		/// <summary>
		/// The long work is queued to the thread pool so the UI thread stays free to draw the
		/// progress dialog; every view change after that goes back through RunOnUiThread.
		/// </summary>
		void Sync (SyncStrategy choosenStrategy)
		{
			myProgressDialog = MyProgressDialog.Show (this, "Syncing Data", "Syncing");
			ThreadPool.QueueUserWorkItem (state => {
				DoSync (choosenStrategy);
			});
		}

		/// <summary>
		/// Exceptions that escape StartSyncWithChosenStrategy are caught and count as a failed
		/// sync, so the UI callback below runs whether the sync threw or not.
		/// </summary>
		void DoSync(SyncStrategy strategy)
		{
			bool result = false;
		    var currentSecPin = _viewModel.AppPreferences.GetSecretaryPin();
			try
			{
				// The callback passed here only writes a log line from the UI thread after each
				// task.
				result = StartSyncWithChosenStrategy(strategy, currentSecPin, () =>
					{
						RunOnUiThread(() => 
							{
								Log.Info("renrelio", "RunOnUiThread");
						    });
					});
			}
			catch (Exception ex)
			{
				Log.Error ("renrelio", "DoSync => caught exception {0}, {1}",ex.Message, ex.StackTrace);
				result = false;
			}

			Log.Info ("renrelio", "DoSync => _syncSuccess = {0}", result);

			RunOnUiThread (() => 
				{
					// Assigned before ShowSyncResult so GetSyncCompleteMessage reports this run
					// and not an earlier one.
					_syncSuccess = result;

				    if (result)
				    {
				        // UpdateCurrentMonth must run first, because both removals below read
				        // AppPreferences.CurrentMonth as their cutoff.
				        UpdateCurrentMonth();
				        RemoveLastMonthsCompletedApps();
                        RemoveOldInProgressApps();
				    }

				    myProgressDialog.Dismiss ();


					// This check comes before the success flag is consulted, so a downloaded
					// update produces this message even when result is false.
					if(HasAppUpdateBeenDownloaded)
					{
						ShowSyncResult ("Sync Complete. An update has been downloaded please complete the installation process.");
					}
					else
					{
						ShowSyncResult (GetSyncCompleteMessage()); 
					}
				});
		}

		public string GetSyncCompleteMessage() 
		{
			Log.Info ("renrelio", "inside GetSyncCompleteMessage() : {0}", _syncSuccess);
			
			if (!_syncSuccess) { 
				return "Sync Failed. Please Try Again"; 
			}

			return "Sync Complete";

		}

		void ShowSyncResult(string message)
		{
			// The dialog is not cancelable, so the only way out is Ok, which leads to
			// syncComplete.
			new AlertDialog.Builder (this).SetMessage(message).SetCancelable(false).SetPositiveButton("Ok", (s, e) => 
				{
					syncComplete();
				}).Show();
		}

		/// <summary>
		/// When an update was downloaded, the installer is launched and this activity neither sets
		/// a result nor finishes.
		/// </summary>
		void syncComplete()
		{
			if(HasAppUpdateBeenDownloaded)
			{
				UpdateRenreLioApk();
			}
			else
			{
				SetResult(Result.Ok);
				Finish ();
			}
		}

		void UpdateRenreLioApk()
		{
			Log.Info("renrelio", "About to start update app activity.");

			// The APK is expected at RenreLio/renrelio_update.apk under the public Downloads
			// folder; if no file is there, the method does nothing.
			var apkPath = string.Format("{0}/RenreLio/renrelio_update.apk", Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads).Path);
			var fileExists = System.IO.File.Exists(apkPath);
			if(fileExists)
			{
				var intent = new Intent(Intent.ActionView);
				// The package-archive MIME type makes ActionView hand the file URI to Android's
				// package installer.
				intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(apkPath)), "application/vnd.android.package-archive");
				StartActivity(intent);
			}
		}

		private void UpdateCurrentMonth()
		{
			var appPreferences = new AppPreferences(this);
			var agentRepository = TinyIoCContainer.Current.Resolve<AgentRepository>();

			// The "s" sortable format (yyyy-MM-ddTHH:mm:ss) is what both removal queries compare
			// against and what RemoveOldInProgressApps parses back.
			appPreferences.CurrentMonth = agentRepository.CurrentSystemMonth.ToString("s");
			agentRepository.Dispose();
		}

	    private void RemoveLastMonthsCompletedApps()
	    {
            var appPreferences = new AppPreferences(this);

            // Deletes processed rows whose updated_at sorts before the stored month; this text
            // comparison matches time order only when updated_at is stored in the same sortable
            // form.
            ContentResolver.Delete (formbuilder.repositories.FormProvider.Constants.CONTENT_URI, "status=? AND updated_at < ?", 
                new[] { FormApplication.STATUS_PROCESSED.ToString(), appPreferences.CurrentMonth });
	    }

	    private void RemoveOldInProgressApps()
	    {
	        var appPreferences = new AppPreferences(this);

	        var currentMonthDate = DateTime.Parse(appPreferences.CurrentMonth);
	        // AddMonths(-3) on DateTime.MinValue would throw ArgumentOutOfRangeException, so a
	        // MinValue stamp is used unchanged as the cutoff. For example, a stamp on the first of
	        // May gives a cutoff on the first of February, and in-progress rows created before
	        // that are deleted.
	        var threeMonthsBackDate = currentMonthDate != DateTime.MinValue
	            ? DateTime.Parse(appPreferences.CurrentMonth).AddMonths(-3)
	            : DateTime.Parse(appPreferences.CurrentMonth);
	        
            ContentResolver.Delete(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, "status=? AND created_at < ?",
                new[] { ((int)FormApplication.FormStatus.InProgress).ToString(), threeMonthsBackDate.ToString("s") });
	    }


	    /// <summary>
	    /// Returns every row in prospect status in the dictionary shape that GetApplications
	    /// builds; SyncProcessEx receives this method as a delegate.
	    /// </summary>
	    private List<Dictionary<string,object>> GetProspects()
		{
			return GetApplications ("status=?", new []{ FormApplication.STATUS_PROSPECT.ToString() });
		}

        /// <summary>
        /// Moves every prospect row to prospect-uploaded, so a later GetProspects call no longer
        /// returns those rows.
        /// </summary>
        private void MarkProspectsUploaded()
        {
            var cv   = new ContentValues();
            cv.Put("status", FormApplication.STATUS_PROSPECT_UPLOADED);

            ContentResolver.Update (formbuilder.repositories.FormProvider.Constants.CONTENT_URI, cv, "status=?", new[] { FormApplication.STATUS_PROSPECT.ToString() });
        }

		/// <summary>
		/// Gives a freshly resolved SyncProcessEx this activity's storage callbacks and then runs
		/// the strategy's tasks in order on the calling thread. Any exception stops the remaining
		/// tasks, reloads the agent number through AgentInfo and returns false; tasks that already
		/// ran are not undone, and the lock status is written only after every task has finished.
		/// </summary>
		public bool StartSyncWithChosenStrategy (SyncStrategy strategy, string secretaryPin, Action actionToDoAfterEveryTask)
		{
		    try
		    {
		        var sync = TinyIoCContainer.Current.Resolve<SyncProcessEx>();
		        // This callback runs on the worker thread; the flag is only read later, from the
		        // UI thread.
		        sync.NotifyOnAppUpdateDownload(() => { _notifyUserOfAppUpdateDownload = true; });
                sync.OnApplicationTemplatesPulled = OnApplicationTemplatesPulled;
                sync.RetrieveCompletedApplications = RetrieveCompletedApplications;
                sync.MarkProcessedApplications = MarkCompletedAppAsProcessed;
                sync.RefreshApplications = RefreshApplications;
                sync.RemoveAllApplications = RemoveAllApplications;
		        sync.PullForms = PullForms;
		        sync.GetProspects = GetProspects;
                sync.MarkProspectsUploaded = MarkProspectsUploaded;

		        var syncTasks = sync.GetSyncTasks(strategy);
                
                Log.Info("renrelio", "Before sync start : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000);

                Log.Info("renrelio", "total number of tasks = {0}", syncTasks.Count);

                int taskRunNumber = 1;
		        // Tasks are taken from the front and removed only after they return, so a task
		        // that throws is still in the list when control jumps to the catch.
		        while (syncTasks.Count > 0)
		        {
		            var currentTask = syncTasks[0];
                    currentTask();

		            syncTasks.RemoveAt(0);

                    Log.Info("renrelio", "completed task {0}", taskRunNumber++);
		            if (actionToDoAfterEveryTask != null)
		                actionToDoAfterEveryTask();
		        }
		        
		        syncTasks.Clear();

                // If the strategy unlocks by default, false is stored; otherwise the stored value
                // is inverted, so a saved true becomes false and a saved false becomes true.
                var lockStatus = !strategy.UnlockAppByDefault && !_viewModel.AppPreferences.getAppLockStatus();
                Log.Info("renrelio", string.Format("about to set the lock status to {0}", lockStatus));
                _viewModel.AppPreferences.setAppLockStatus(lockStatus);
                Log.Info("renrelio", "After sync end : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000);
                return true;
		    }
		    catch (Exception exception)
		    {
                Log.Error("renrelio", "mainactivityviewmodel=>sync error : {0} {1}", exception.Message, exception.StackTrace);
                TinyIoCContainer.Current.Resolve<AgentInfo>().ReloadAgentNumber();
		        return false;
		    }
		}

        /// <summary>
        /// Replaces the pulled templates with those parsed from the file at path. A blank path, or
        /// a file that yields no templates, leaves the existing pulled rows in place, because both
        /// returns come before the delete.
        /// </summary>
        void OnApplicationTemplatesPulled(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return;

            string fileContents = null;
            using(var streamReader = new StreamReader(path))
                fileContents = streamReader.ReadToEnd();

            var applications = FormApplication.From(fileContents);

            var contentVals = new List<ContentValues>();
            foreach(var app in applications)
            {
                var values = new ContentValues();
                values.Put("name", app.Name);
                values.Put("number", app.Number);
                values.Put("description", app.Description);
                values.Put("json", app.Json);
                values.Put("status", (int)FormApplication.FormStatus.Pulled);

                contentVals.Add(values);
            }

            if(contentVals.Count == 0)
                return;
                
			// The old pulled rows are deleted before the insert so they don't stay alongside the
			// new ones; the two calls are separate, so an insert that fails leaves no pulled rows.
			ContentResolver.Delete (formbuilder.repositories.FormProvider.Constants.CONTENT_URI, "status IN (?)", new[] { FormApplication.STATUS_PULLED.ToString() });
            ContentResolver.BulkInsert(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, contentVals.ToArray());
        }

        /// <summary>
        /// Moves every completed row to processed; SyncProcessEx runs it as its
        /// MarkProcessedApplications step.
        /// </summary>
        void MarkCompletedAppAsProcessed()
        {
			var cv   = new ContentValues();
			cv.Put("status", FormApplication.STATUS_PROCESSED);

			ContentResolver.Update (formbuilder.repositories.FormProvider.Constants.CONTENT_URI, cv, "status IN (?)", new[] { FormApplication.STATUS_COMPLETED.ToString() });
        }

        /// <summary>
        /// Matches only in-progress, completed and processed rows, so pulled templates and prospect
        /// rows stay.
        /// </summary>
        void RemoveAllApplications()
        {
            ContentResolver.Delete (formbuilder.repositories.FormProvider.Constants.CONTENT_URI, "status IN (?,?,?)", new[] { FormApplication.STATUS_IN_PROGRESS.ToString(), FormApplication.STATUS_COMPLETED.ToString(), FormApplication.STATUS_PROCESSED.ToString() });
        }

        List<Dictionary<string,object>> RetrieveCompletedApplications()
        {
            return GetApplications("status=?", new[] { FormApplication.STATUS_COMPLETED.ToString() });
        }

	    /// <summary>
	    /// Each row becomes a dictionary keyed like the server JSON (Name, Number, EsignNumber and
	    /// so on), with string or null values from GetString; a query with no matching rows returns
	    /// an empty list.
	    /// </summary>
	    private List<Dictionary<string,object>> GetApplications(string condition, params string[] args)
	    {
	        var apps = new List<Dictionary<string,object>>();
            var cursor = ContentResolver.Query(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, new[] { "name","number","description","created_at","updated_at","json","PDAID", "esign" }, condition, args, null);
	        while (cursor.MoveToNext())
	        {
	            var dict = new Dictionary<string, object>();
	            dict["Name"] = cursor.GetString(cursor.GetColumnIndex("name"));
	            dict["Number"] = cursor.GetString(cursor.GetColumnIndex("number"));
	            dict["Description"] = cursor.GetString(cursor.GetColumnIndex("description"));
	            dict["CreatedAt"] = cursor.GetString(cursor.GetColumnIndex("created_at"));
	            dict["UpdatedAt"] = cursor.GetString(cursor.GetColumnIndex("updated_at"));
	            dict["Json"] = cursor.GetString(cursor.GetColumnIndex("json"));
	            dict["PDAID"] = cursor.GetString(cursor.GetColumnIndex("PDAID"));
	            dict[ESIGN_NUMBER_JSON_KEY] = cursor.GetString(cursor.GetColumnIndex("esign"));
	            apps.Add(dict);
	        }
	        cursor.Close();

	        return apps;
	    }

        /// <summary>
        /// Rebuilds local application state from the server while keeping local work. Server
        /// completed apps with no local copy are added as in progress, local completed rows go back
        /// to in progress, and the processed rows are replaced by the server's list.
        /// </summary>
        void RefreshApplications(AgentInfo agent)
        {
            var applications = PullFormsJSON(agent);
            InsertMissingCompletedApps(applications);
            RevertCompletedAppsToInProgress();
            ClearAndAddProcessedApplications(applications);
        }

        /// <summary>
        /// An entry is inserted only when its esign number matches no completed or in-progress row,
        /// so apps already held locally are not duplicated; without a "complete" key, nothing is
        /// inserted.
        /// </summary>
        void InsertMissingCompletedApps(JsonValue json)
        {
            var data = new List<ContentValues>();
            if (json.ContainsKey(COMPLETED_APPS_JSON_KEY))
            {
                foreach (JsonValue completedApp in json[COMPLETED_APPS_JSON_KEY])
                {
                    var esignNumber = (string)completedApp[ESIGN_NUMBER_JSON_KEY];
                    if (IsAppMissing(esignNumber))
                        data.Add(ContentValuesFrom(completedApp, (int)FormApplication.FormStatus.InProgress));
                }
                ContentResolver.BulkInsert(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, data.ToArray());
            }
        }

        /// <summary>
        /// Returns true when no completed or in-progress row has this esign; rows in other
        /// statuses, such as processed, don't count as present.
        /// </summary>
        private bool IsAppMissing(string esignNumber)
        {
            var cursor = ContentResolver.Query(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, new[] { "esign" }, string.Format("{0} IN (?,?) and {1}=?", "status", "esign"), new[] { FormApplication.STATUS_COMPLETED.ToString(), FormApplication.STATUS_IN_PROGRESS.ToString(), esignNumber }, null);
            var isEmpty = cursor.IsEmpty();
            cursor.Close();

            return isEmpty;
        }

        /// <summary>
        /// After this runs, no row is left in completed status; the logged count shows how many
        /// were moved.
        /// </summary>
        void RevertCompletedAppsToInProgress()
        {
            var cv = new ContentValues();
            cv.Put("status", FormApplication.STATUS_IN_PROGRESS);

            var rowsAffected = ContentResolver.Update(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, cv, "status=?", new[] { FormApplication.STATUS_COMPLETED.ToString() });
            Log.Warn("renrelio", "number of completed apps set to in progress = " + rowsAffected);
        }

        /// <summary>
        /// Without a "processed" key the existing processed rows stay; a key holding an empty array
        /// deletes them all and inserts nothing.
        /// </summary>
        void ClearAndAddProcessedApplications(JsonValue json)
        {
            if (!json.ContainsKey(PROCESSED_APPS_JSON_KEY))
                return;

            ContentResolver.Delete(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, "status=?", new[] { FormApplication.STATUS_PROCESSED.ToString() });
            var data = (from JsonValue entry in json[PROCESSED_APPS_JSON_KEY] select ContentValuesFrom(entry, FormApplication.STATUS_PROCESSED)).ToList();

            ContentResolver.BulkInsert(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, data.ToArray());
        }

        /// <summary>
        /// Sends a GET to the service root plus FORMS_RELATIVE_URL, with AgentNumber as a
        /// parameter.
        /// </summary>
        JsonValue PullFormsJSON(AgentInfo agent)
        {
            var settings = TinyIoCContainer.Current.Resolve<SyncSettings>();
            var restClient = new RestClient(settings.ServiceUri.ToString());
            var restRequest = new RestRequest(FORMS_RELATIVE_URL, Method.GET);
            restRequest.AddParameter("AgentNumber", agent.AgentNumber);

            var response = restClient.Execute (restRequest);
            // The body is parsed whatever the HTTP status; a body that isn't JSON makes Parse
            // throw, and StartSyncWithChosenStrategy catches that as a failed sync.
            var json = JsonValue.Parse(response.Content);
            return json;
        }

        /// <summary>
        /// Replaces in-progress, completed and processed rows with the server's lists: "complete"
        /// entries become in progress and "processed" entries stay processed. Both keys are indexed
        /// with no check, so each must be present. All rows are built before the delete, so a
        /// failed request or a missing key throws before any local row is removed.
        /// </summary>
        void PullForms(AgentInfo agent)
        {
            var json = PullFormsJSON(agent);
            var data = (from JsonValue entry in json[COMPLETED_APPS_JSON_KEY] select ContentValuesFrom(entry, FormApplication.STATUS_IN_PROGRESS)).ToList();
            data.AddRange(from JsonValue entry in json[PROCESSED_APPS_JSON_KEY] select ContentValuesFrom(entry, FormApplication.STATUS_PROCESSED));

            ContentResolver.Delete(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, "status IN (?,?,?)", 
                new[] { FormApplication.STATUS_IN_PROGRESS.ToString(),
                        FormApplication.STATUS_COMPLETED.ToString(),
                        FormApplication.STATUS_PROCESSED.ToString() });
            ContentResolver.BulkInsert(formbuilder.repositories.FormProvider.Constants.CONTENT_URI, data.ToArray());
        }

        /// <summary>
        /// Maps one server entry to provider columns, with the status set by the caller and not
        /// read from the JSON; each key is read through the indexer, so an entry that lacks one
        /// throws.
        /// </summary>
        ContentValues ContentValuesFrom(JsonValue entry, int withStatus)
        {
            var values = new ContentValues();
            values.Put("name", (string)entry["Name"]);
            values.Put("number", (string)entry["Number"]);
            values.Put("description", (string)entry["Description"]);
            values.Put("json", (string)entry["Json"]);
            values.Put("PDAID", (string)entry["PDAID"]);
            values.Put("esign", (string)entry[ESIGN_NUMBER_JSON_KEY]);
            values.Put("status", withStatus);

            return values;
        }

		void bootstrapSelected (object sender, EventArgs e) 
		{
			showChangeAgentActivity();
		}

		/// <summary>
		/// Request code 3 is handled in OnActivityResult, which starts a bootstrap when the result
		/// is Ok.
		/// </summary>
		void showChangeAgentActivity()
		{
			Intent intent = new Intent (this, typeof(ChangeAgentActivity));
			StartActivityForResult (intent, 3);
		}

		void refreshSelected (object sender, EventArgs e) 
		{
			ShowDialog (DIALOG_PROCEED_WITH_REFRESH);
		}

		/// <summary>
		/// The sync button first opens CollectionsHealthActivity with request code 11; the sync
		/// runs only if that screen returns PROCEED_WITH_SYNC.
		/// </summary>
		void syncSelected (object sender, EventArgs e) 
		{
            var intent = new Intent(this, typeof(CollectionsHealthActivity));
            StartActivityForResult(intent, 11);
		}

		/// <summary>
		/// Android calls this the first time each id is passed to ShowDialog and reuses the
		/// returned dialog after that; an id not listed here gives null.
		/// </summary>
		protected override Dialog OnCreateDialog (int id) 
		{
			Dialog dialog = null;
			AlertDialog.Builder builder = new AlertDialog.Builder (this);
			switch (id) {
			case DIALOG_PROCEED_WITH_REFRESH:
				builder.SetMessage ("Warning: This sync will remove any unprocessed transactions. Continue?");
				builder.SetCancelable (false);
				builder.SetNegativeButton ("No", (s, e) => { });
				builder.SetPositiveButton ("Yes", proceedWithRefresh);
				dialog = builder.Create ();
				break;
			case DIALOG_PROCEED_WITH_PUSH_AND_PULL:
				builder.SetMessage ("Proceed with sync ?");
				builder.SetCancelable (false);
				builder.SetNegativeButton ("No", (s, e) => { });
				builder.SetPositiveButton ("Yes", proceedWithPushAndPull);
				dialog = builder.Create ();
				break;
            case DIALOG_PROCEED_WITH_RESTORE:
                builder.SetMessage ("Are you sure do you want to restore the database?\n\r"+
                	"Warning: This sync will remove any unprocessed transactions.");
				builder.SetCancelable (false);
                builder.SetNegativeButton ("No", (s, e) => { });
                builder.SetPositiveButton ("Yes", proceedWithDBResotre);
                dialog = builder.Create ();
                break;
			}
			return dialog;
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent intentData)
		{
			base.OnActivityResult (requestCode, resultCode, intentData);

			if (requestCode == 3 && (int)resultCode == (int)Result.Ok) 
			{
				string currentAgentNumber = _viewModel.AppPreferences.getAgentID();
				string newAgentNumber = intentData.GetStringExtra ("agentnumber");

				Toast.MakeText (this, string.Format("agent number chosen {0}", newAgentNumber), ToastLength.Short).Show();

				// string.Equals accepts null on either side. The same agent number gives
				// BootstrapSameAgent; a different number, or no stored number, gives Bootstrap.
				if (string.Equals (currentAgentNumber, newAgentNumber)) 
				{
					Sync (SyncStrategy.BootstrapSameAgent);
				} 
				else 
				{
					Sync (SyncStrategy.Bootstrap);
				}
            }
            else if (requestCode == 11 && (int)resultCode == (int)Result.Ok)
            {
                // A missing extra reads as 0. Any status other than PROCEED_WITH_SYNC cancels this
                // screen and finishes it without syncing.
                var collectionsHealthStatus = intentData.GetIntExtra(CollectionsHealthActivity.RESULT_CODE, 0);
                if (collectionsHealthStatus == CollectionsHealthActivity.PROCEED_WITH_SYNC)
                {
                    Sync(SyncStrategy.Sync);
                }
                else
                {
                    SetResult(Result.Canceled);
                    Finish();
                }
            }
		}

		void proceedWithRefresh(object sender, EventArgs e) {
			Sync (SyncStrategy.Refresh);
		}

		void proceedWithPushAndPull(object sender, EventArgs e) {
			Sync (SyncStrategy.Sync);
		}

		/// <summary>
		/// Copies renrelio.db3 from the app's personal folder to RenreLio/BackupDB under Downloads
		/// and overwrites any earlier backup. If there is no database file, no copy is made and no
		/// toast appears; errors show a toast and are logged.
		/// </summary>
		void backupDBSelected (object sender, EventArgs e)
		{
            try
            {
	        	string databasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"renrelio.db3");
                string targetPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path + "/RenreLio/BackupDB/";

				if (System.IO.File.Exists(databasePath)) 
				{
					if (System.IO.File.Exists (targetPath)) 
					{
						System.IO.File.Copy (databasePath, Path.Combine (targetPath, "renrelio.db3"), true);
					} 
					else 
					{
						Directory.CreateDirectory(targetPath);
						System.IO.File.Copy (databasePath, Path.Combine (targetPath, "renrelio.db3"), true);
					}
					Toast.MakeText(this, "Process completed successfully...", ToastLength.Long).Show();
				}
            }
            catch(Exception ex)
            {
                Toast.MakeText(this, "There was an error backing up the database.", ToastLength.Long).Show();
                Log.Info("SyncMenuActivity", ex.Message.ToString());
            }
		}

		void restoreDBSelected (object sender, EventArgs e)
		{
            ShowDialog (DIALOG_PROCEED_WITH_RESTORE);
		}

        /// <summary>
        /// Copies the backup over the app's renrelio.db3, overwriting it. If there is no backup
        /// file, the method does nothing and shows no toast; errors show a toast and are logged.
        /// </summary>
        void proceedWithDBResotre(object sender, EventArgs e)
		{
            try
            {
                string databasePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                string sourcePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path + "/RenreLio/BackupDB/renrelio.db3";

                if (System.IO.File.Exists(sourcePath))
                {
                    if (System.IO.File.Exists(databasePath))
                    {
                        System.IO.File.Copy(sourcePath, System.IO.Path.Combine(databasePath, "renrelio.db3"), true);
                    }
                    else
                    {
                        Directory.CreateDirectory(databasePath);
                        System.IO.File.Copy(sourcePath, System.IO.Path.Combine (databasePath, "renrelio.db3"), true);
                    }
                    Toast.MakeText(this, "Process completed successfully...", ToastLength.Long).Show();
                }
            }
            catch(Exception ex)
            {
                Toast.MakeText(this, "There was an error restoring the database.", ToastLength.Long).Show();
                Log.Info("SyncMenuActivity", ex.Message);
            }
        }

        /// <summary>
        /// Any exception while building or checking the path counts as no backup.
        /// </summary>
        bool DBBackupFileExists()
        {
            try
            {
                return System.IO.File.Exists(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path + "/RenreLio/BackupDB/renrelio.db3");
            }
            catch
            {
                return false;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.sync_options_menu, menu);
            return true;
        }

        /// <summary>
        /// The handlers take no notice of sender or event args, so null is passed for both.
        /// </summary>
        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.sync_options_menu_refresh:
                    refreshSelected(null, null);
                    return true;
                case Resource.Id.sync_options_menu_bootstrap:
                    bootstrapSelected (null, null);
                    return true;
                case Resource.Id.sync_options_menu_back_up_db:
                    backupDBSelected (null, null);
                    return true;
                case Resource.Id.sync_options_menu_restore_db:
		            restoreDBSelected (null, null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }


        /// <summary>
        /// Returning false stops the options menu from showing, so an agent login can't reach
        /// refresh, bootstrap, backup or restore.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            return !_isAgentLogin;
        }
	}
}
