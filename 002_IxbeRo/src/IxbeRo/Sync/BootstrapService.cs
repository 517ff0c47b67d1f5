namespace IxbeRo.Sync
{
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Android.Util;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using IxbeRo.Database;
using PelvoFen;
using PelvoFen.Domain.Applications;
using PelvoFen.Sync;

/// <summary>
/// Drives sync against the remote service: builds the push and pull task lists, downloads a fresh
/// database into a temp file and swaps it in, and updates agent data locally.
/// </summary>
public class BootstrapService
  {
    public event Action ApplicationsProcessed;
	public event Action<string> ApplicationTemplatesPulled;
    public Func<List<Dictionary<string, object>>> RetrieveCompletedApplications { get; set; } //FETCH APPLICATIONS THAT NEED TO BE PERSISTED TO REMOTE SERVER
    private readonly AgentInfo _agent;
    internal readonly PDASyncRules _rules;
    private readonly bool _isSqlCe;
    private readonly Connection _connection;
    private readonly ILogger _logger;
    private readonly ESignNumberGeneratorV2 _eSignNumberGenerator;
      private readonly CalcDBUpdater _calcDbUpdater;
      private readonly AppUpdater _appUpdater;

      public AppUpdater AppUpdater
      {
          get { return _appUpdater; }
      }

      private readonly SyncSettings _settings;
    private Uri _serviceUri { get { return _settings.ServiceUri; } }

      public Func<List<Dictionary<string, object>>> GetProspects { get; set; }

      public Action MarkProspectsUploaded { get; set; }


      public BootstrapService(SyncSettings settings, 
      						AgentInfo agent, 
      						PDASyncRules rules, 
      						CalcDBUpdater calcDBUpdater, 
      						AppUpdater appUpdater, 
                            Connection conn, 
      						ILogger logger,
      						ESignNumberGeneratorV2 eSignNumberGenerator
                            )
      {
      		_settings = settings;
            _agent = agent;
            _rules = rules;
            // This is the only assignment, so every request built here sends IsSqlCe=False in its
            // query string.
            _isSqlCe = false;
            _connection = conn;
            _logger = logger;
            _eSignNumberGenerator = eSignNumberGenerator;
            _calcDbUpdater = calcDBUpdater;
          _appUpdater = appUpdater;
      }

      public string ValidateAgentPinAndGetSecretaryPin()
      {
          _logger.Info("renrelio", "BootstrapService ValidateAgentPinAndGetSecretaryPin");            
          return RunRequestSimple<string>("ValidateAgentPinAndGetSecretaryPin");
      }

      public bool ValidateSecretaryPIN()
      {
          _logger.Info("renrelio", "BootstrapService validateSecretarypin");
          return RunRequestSimple<bool>("ValidateSecretaryPIN");
      }

      public bool HasUnproccessedTransactions()
      {
          return RunRequestSimple<bool>("HasUnproccessedTransactions");
      }

      public void StartTransaction()
      {
          // Connects to the temp database first, so the transaction runs against the temp file.
          Connect(true);
          _connection.StartTransaction();
      }

      public void EndTransaction()
      {
          _connection.EndTransaction();
      }

      public void CommitDatabase()
      {
          _connection.Commit();
      }

      /// <summary>
      /// Throws when the connection reports failure, so a failed statement stops the sync task
      /// instead of it continuing on partial data.
      /// </summary>
      internal void ExecuteLocalQueryOnTempDB(string sql, params SqliteParameter[] parameters)
      {
          Connect(true);
          if (!_connection.ExecuteNonQuery(sql, parameters))
          {
              throw new Exception("Problem with local database during sync. Sql = " + sql);
          }
      }

      internal void ExecuteLocalQueryOnActualDB(string sql, params SqliteParameter[] parameters)
      {
          Connect(false);
          if (!_connection.ExecuteNonQuery(sql, parameters))
          {
              throw new Exception("Problem with local database during sync. Sql = " + sql);
          }
      }

      /// <summary>
      /// The reader is disposed as soon as rdrFunc returns, so rdrFunc must read everything it
      /// needs and not return a lazy sequence over the reader.
      /// </summary>
      internal T GetLocalData<T>(bool trueTemp_falseRegular, string sql, Func<SqliteDataReader, T> rdrFunc)
      {
          Connect(trueTemp_falseRegular);
          using (var rdr = _connection.GetReader(sql))
          {
              return rdrFunc(rdr);
          }
      }

      private void Connect(bool trueTemp_falseRegular)
      {
          // The target must be set before Connect, because Connect opens whichever file is
          // targeted at that moment.
          _connection.SetConnectTargetToTemp(trueTemp_falseRegular);
          _connection.Connect();
      }

      private void ReplaceOriginalDBWithNewOne()
      {
          // Disconnect first so the working file is not held open while it is deleted and
          // replaced.
          _connection.Disconnect();

          // Later connections must open the working path, which now holds the downloaded database.
          _connection.SetConnectTargetToTemp(false);

          string tempPath, workingPath;
          GetPaths(out tempPath, out workingPath);
          // File.Move throws if the destination exists, so the old working file is deleted first.
          if (File.Exists(workingPath))
              File.Delete(workingPath);
          File.Move(tempPath, workingPath);
          _logger.Info(String.Format("End time is {0}",DateTime.Now) );
      }

      private void GetPaths(out string tempPath, out string workingPath)
      {
          string connectionString;

          // Only the file paths are used; both connection strings are discarded.
          _connection.GetConnectionString(true, out connectionString, out tempPath);
          _connection.GetConnectionString(false, out connectionString, out workingPath);
      }

      /// <summary>
      /// Returns one deferred action per pushed table, then completed applications, then prospects.
      /// Nothing runs until the caller invokes the actions.
      /// </summary>
      public IEnumerable<Action> GetPushTasks()
      {
          var actions =
          _rules.TablesPushedByPDA.Select(tbl => new Action(() =>
            {
                // Only rows with a PDAID are sent. The table's PK is stripped because it is unique
                // only within this device.
                var sets = GetLocalData(false, string.Format("select * from {0} where PDAID is not null", tbl.TableName),
                                        rdr => rdr.ToDictionaries());
                foreach (var set in sets)
                    set.Remove(tbl.PK);
                var postTableSet = new Dictionary<string, Dictionary<string, object>[]>(1);
                postTableSet.Add(tbl.TableName, sets);
                var f = new RenreLioServiceSyncRequest { Action = "Push" };
                f.TableSet = postTableSet;

                RunRequestWithDefaults<object>(f);
            })).ToList(); 
          actions.Add(UploadCompletedApplications);
          actions.Add(UploadProspects);
          return actions;
      }



        /// <summary>
        /// RetrieveCompletedApplications is read when this action runs, not when the task list is
        /// built, so it may be assigned after GetPushTasks.
        /// </summary>
        private void UploadCompletedApplications()
        {
            var completedArray = RetrieveCompletedApplications().ToArray();
            foreach (var app in completedArray)
            {
                app["AgentNumber"] = _agent.AgentNumber.Value;
            }

            var postTableSet = new Dictionary<string, Dictionary<string, object>[]>(1);
            postTableSet.Add("Applications", completedArray);
            var f = new RenreLioServiceSyncRequest { Action = "Push" };
            f.TableSet = postTableSet;
            RunRequestWithDefaults<object>(f);
        }

      /// <summary>
      /// Prospects are posted under the "Applications" key with the PushProspects action. They are
      /// marked uploaded only if the request returned without throwing.
      /// </summary>
      private void UploadProspects()
      {
          var completedArray = GetProspects().ToArray();
          foreach (var record in completedArray)
          {
              record["AgentNumber"] = _agent.AgentNumber.Value;
          }

          var postTableSet = new Dictionary<string, Dictionary<string, object>[]> { { "Applications", completedArray } };
          var serviceSyncRequest = new RenreLioServiceSyncRequest() {Action = "PushProspects", TableSet = postTableSet};
          RunRequestWithDefaults<object>(serviceSyncRequest);

          MarkProspectsUploaded();
      }

      private bool AreAllCompletedApplicationsOnServer()
      {
          return true;
      }

      /// <summary>
      /// Order matters: calc update, then the database swap, then the templates.
      /// </summary>
      public List<Action> GetPullTasksEx()
      {
          var returnValue = new List<Action>();
          returnValue.Add(_calcDbUpdater.Update);
          returnValue.Add(DownloadDatabase);
          returnValue.Add(DownloadApplicationTemplates);
          return returnValue;
      }

      public void DownloadAppUpdateIfApplicable()
      {
          _logger.Info("renrelio", "Before app update download start : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000L);
          _appUpdater.Update();
          _logger.Info("renrelio", "after app update download : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000L);
      }
     
      public void UpdateAgentLastSyncDate()
      {
          _logger.Info("renrelio", "inside UpdateAgentLastSyncDate");
          // The server's date string is stored in the sortable "s" form, yyyy-MM-ddTHH:mm:ss.
          var newLastSyncDate = DateTime.Parse(RunRequestSimple<string>("UpdateAgentLastSyncDate"));
          //now update Agent.LastSync = newLastSyncDate
          var updateSql = "Update Agent set LastSync = @lastSyncDate where AgentNumber = @AgentNumber";
          ExecuteLocalQueryOnActualDB(updateSql, new SqliteParameter("@lastSyncDate", newLastSyncDate.ToString("s")), new SqliteParameter("@AgentNumber", _agent.AgentNumber.Value));
      }

      public void UpdateAgentName()
      {
          _logger.Info("renrelio", "inside UpdateAgentName");
          var newAgentName = RunRequestSimple<string>("UpdateAgentName");
          //now update Agent.AgentName = newAgentName
          var updateSql = "Update Agent set AgentName = @AgentName where AgentNumber = @AgentNumber";
          ExecuteLocalQueryOnActualDB(updateSql, new SqliteParameter("@AgentName", newAgentName), new SqliteParameter("@AgentNumber", _agent.AgentNumber.Value));
      }

      internal FileInfo DownloadFile(RenreLioServiceSyncRequest req, FileInfo fileToWrite=null)
      {
          SetDefaults(req);
          return req.WriteFile(fileToWrite);
      }


      /// <summary>
      /// The calc DB is always updated. Database and templates are pulled only when the server
      /// reports no unprocessed transactions.
      /// </summary>
      public void GetPullTasksIfAnyWhenPushing()
      {
          _calcDbUpdater.Update();

          if (!this.HasUnproccessedTransactions())
          {
              DownloadDatabase();

              DownloadApplicationTemplates();

              MarkProcessedApplications();
          }
      }

      /// <summary>
      /// Downloads the server database into the temp path, then swaps it over the working file.
      /// </summary>
      private void DownloadDatabase()
      {
          _connection.CreateTemp();
          _logger.Info("renrelio", "Before task start : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000L);
          _logger.Info("renrelio", "Before Pulling Db {0}", DateTime.Now);
          var f = new RenreLioServiceSyncRequest { Action = "GetSqliteDatabase"};
          string connectionString, tempPath;
          _connection.GetConnectionString(true, out connectionString, out tempPath);
          var fileInfo = DownloadFile(f, new FileInfo(tempPath));

          _logger.Info(String.Format("Database download => {0} exists = {1}",fileInfo.FullName,fileInfo.Exists));
          ReplaceOriginalDBWithNewOne();
          _logger.Info("renrelio", "After Pulling Db {0}", DateTime.Now);
          _logger.Info("renrelio", "After task end : Total Memory: {0} MB", GC.GetTotalMemory(false) / 1000000L);
      }

      private void DownloadApplicationTemplates()
      {
          var f = new RenreLioServiceSyncRequest
                      {Action = "GetApplicationTemplatesFile", TableName = "Applications"};

                      
          // The same path is rebuilt in ReplaceAppTemplates and must stay identical.
          string appsTemplatesPath =  System.IO.Path.Combine(System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal), "applications.json");
          DownloadFile(f, new FileInfo(appsTemplatesPath));


          ReplaceAppTemplates();
      }

      private void MarkProcessedApplications()
      {
          ApplicationsProcessed.RaiseIfNotNull();
      }

      private void ReplaceAppTemplates()
      {
          string appsTemplatesPath =  System.IO.Path.Combine(System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal), "applications.json");
          ApplicationTemplatesPulled.RaiseIfNotNull(appsTemplatesPath);
      }
      internal T RunRequestSimple<T>(string action)
      {
          return RunRequestWithDefaults<T>(new RenreLioServiceSyncRequest { Action = action });
      }

      internal T RunRequestWithDefaults<T>(RenreLioServiceSyncRequest req)
      {
          SetDefaults(req);
          return req.RunRequest<T>();
      }

      /// <summary>
      /// Fills the fields every request carries. Both running a request and downloading a file call
      /// this first.
      /// </summary>
      private void SetDefaults(RenreLioServiceSyncRequest req)
      {

          req.IsSqlCe = _isSqlCe;
          req.ServiceUri = _serviceUri;
          req.Controller = "PDA";

          req.AgentNumberStronglyTyped = this._agent.AgentNumber;
          req.SecretaryPIN = this._agent.SecretaryPIN;
      }

      public void UpdateSyncCounter()
      {
          var prefixesNeeded = _eSignNumberGenerator.NumberOfPrefixesNeeded;
          // No prefixes needed means no network call.
          if (prefixesNeeded == 0) return;
          var request = new RenreLioServiceRequest { Action = "NextSyncCount", ServiceUri = this._serviceUri, Controller = "PDA" };
          // These go as form values, not in the URL as they do for sync requests.
          request.PostItems = new Dictionary<string, string>
          {
              {"SecretaryPIN", this._agent.SecretaryPIN},
              {"Count", prefixesNeeded.ToString()}
          };
          List<string> prefixes = request.RunRequest<List<string>>();
          _eSignNumberGenerator.AddPrefixes(prefixes);
      }
  }
}
