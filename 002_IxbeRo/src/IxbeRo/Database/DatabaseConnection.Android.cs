using System;
using System.IO;
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections.Concurrent;
using PelvoFen;
using IxbeRo.Domain;
using Environment = System.Environment;
namespace IxbeRo.Database
{
	/// <summary>
	/// Wraps one SqliteConnection over a base file path and a sibling "temp" file; it switches
	/// between them, swaps the temp into place and holds at most one open transaction.
	/// </summary>
	public class Connection : IConnection{
		
		private readonly string _baseConnectionString;

		public SqliteConnection cn;
		private string _mConnectionString;
		private bool _connectToTemp;

		private bool _attachTransaction;

		private SqliteTransaction _tran;

		private readonly  ILogger _logger; 

		public const string DATABASE_NAME = "renrelio.db3";
		private const int DATABASE_VERSION = 1;

		#region constructor
		/// <summary>
		/// Creates a connection object for the database at the given base path
		/// </summary>
		/// <param name="connectionStringBase"></param>
		public Connection(string connectionStringBase, ILogger logger){
			this._baseConnectionString = connectionStringBase;
			this._logger = logger;
			
			cn = new SqliteConnection();
			_mConnectionString = null;
			_connectToTemp = false;
		}
		#endregion
		
		#region bool Connect()
		/// <summary>
		/// Connects to the database, returns true when connected, false if otherwise
		/// </summary>
		public bool Connect()
		{
			try{
				// The inner checks repeat the outer one; a new connection is created only when cn
				// is null and ConnectionString is not null.
				if(cn==null)
					if(this.ConnectionString != null)
						if(cn==null){
							cn = new SqliteConnection();
						}
				
				// Any state other than Open, such as Closed or Broken, leads to a reopen with the
				// current connection string, so a target switch takes effect here.
				if(cn.State != System.Data.ConnectionState.Open){
					cn.ConnectionString = this.ConnectionString;
					cn.Open();
					return true;
				}
				
				else if(cn.State == System.Data.ConnectionState.Open)
					return true;
				else
					return false;
			}catch(SqliteException Ex){
				_logger .Error("renrelio","Connection.connect() msg = {0}, stackstrace = {1}",Ex.Message,Ex.StackTrace);
				return false;
			}catch(System.Exception Ex){
				_logger.Error("renrelio", "Connection.connect() msg = {0}, stackstrace = {1}",Ex.Message,Ex.StackTrace);	
				return false;
			}
		}
#endregion
		
		#region bool TestConnection ()
		
		/// <summary>
		/// connection will open and then closed if it is successful false else
		/// </summary>
		/// <returns></returns>
		public bool TestConnection ()
		{			
			// Only a successful connect is followed by a disconnect; a failure leaves the
			// connection as it was.
			bool result = this.Connect();
			if (result) {
				this.Disconnect();
			}			
			return result;
		}
		#endregion
		
		#region bool Disconnect()
		/// <summary>
		/// Disconnect from database
		/// </summary>
		public bool Disconnect()
		{
			try{
				if(cn!=null && cn.State != System.Data.ConnectionState.Closed){
					cn.Close();
				}
				
				// This check also runs when cn is null, which throws and is caught, so the method
				// returns false.
				if( cn.State == System.Data.ConnectionState.Closed)
					return true;
				else
					return false;
			}catch(System.Exception Ex){
				_logger .Debug("renrelio","Connection.Disconnect() msg = {0}, stackstrace = {1}",Ex.Message,Ex.StackTrace);	
				return false;
			}
		}
		#endregion

		#region string ConnectionString
		/// <summary>
		/// return connectionstring with working path
		/// </summary>
		public string ConnectionString{
			get{
				// Caching happens only once the string is usable; when the regular file is missing
				// an empty string comes back and nothing is cached.
				if (_mConnectionString == null) {
					string sourcePath;
					string builtConnectionString;
					GetConnectionString(_connectToTemp, out builtConnectionString, out sourcePath);
					if (!File.Exists(sourcePath) && !_connectToTemp) {
						return string.Empty;
					}
					_mConnectionString = builtConnectionString;
				}
				
				return _mConnectionString;
			}
			set{
				this._mConnectionString = value;
			}
		}

		/// <summary>
		/// The temp path is the base path with "temp" appended, so a base of "a/x.db3" gives
		/// "a/x.db3temp".
		/// </summary>
		public void GetConnectionString (bool temp, out string connectionString, out string sourcePath)
		{
			sourcePath = this._baseConnectionString;
			if (temp) {
				sourcePath += "temp";
			}

			connectionString = @"Data Source=" + sourcePath + ";";
		}
		#endregion
		
		/// <summary>
		/// Disconnects first so the file is not held open, then deletes any previous temp file and
		/// creates an empty one; a creation failure is logged and rethrown.
		/// </summary>
		public void CreateTemp ()
		{
			this.Disconnect();
			
			string tempPath;
			string workingPath;
			
			this.GetConnectionString (true, out workingPath, out tempPath);
			
			_logger.Info("renrelio","Connection.CreateTemp : {0} {1}",workingPath,tempPath); 
			
			if(File.Exists(tempPath)){
				_logger.Info("renrelio", "Connection.CreateTemp about to delete "+tempPath);
				File.Delete(tempPath);
			}
			else{
				_logger.Info("renrelio", "Connection.CreateTemp file {0} does not exist ",tempPath);
			}

			try {
				SqliteConnection.CreateFile (tempPath);
			} catch (Exception Ex) {
				_logger.Error("renrelio", "connection.createtemp sourcePath = {0} msg= {1}, stacktrace = {2} ",tempPath, Ex.Message,Ex.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// The target goes back to the regular file before the working file is deleted and the temp
		/// file is moved over it; File.Move throws if the temp file is missing.
		/// </summary>
		public void ReplaceOriginalDBWithNewOne ()
		{
			this.Disconnect ();
			SetConnectTargetToTemp(false);

			string tempPath;
			string workingPath;
			GetPaths (out tempPath, out workingPath);
			if (File.Exists (workingPath)) {
				File.Delete (workingPath);
			}
			
			File.Move (tempPath, workingPath);
		}
		
		private void GetPaths (out string tempPath, out string workingPath)
		{
			string unused;
			this.GetConnectionString (true, out unused, out tempPath);
			this.GetConnectionString (false, out unused, out workingPath);
		}


		#region object ExecuteScalar(String strSQL, object[] paramList)
		/// <summary>
		/// Execute scalar with the passed SQL string and parameters
		/// </summary>
		/// <returns>The output of scalar</returns>
		/// <param name="strSQL">SQL Query string to be executed</param>
		/// <param name="paramList">Array of parameters to be supplied with the passed query</param>
		public object ExecuteScalarThenDisconnect(string strSQL, params DbParameter[] paramList){
            object obj = ExecuteScalar(strSQL, paramList);
            Disconnect();
            return obj;         
        }
        public object ExecuteScalar(string strSQL, params DbParameter[] paramList){
            try{
                Connect();
                using(SqliteCommand cmd = new SqliteCommand(strSQL, cn))
                {
                    // Prepare runs before the parameters are added.
                    cmd.Prepare();
                    if(paramList != null)
                        cmd.Parameters.AddRange(paramList);
                    
                    return cmd.ExecuteScalar();
                }
            }catch(Exception Ex){
                _logger.Error("renrelio","Connection.GetScaler to string: {0} ",Ex.ToString());
                // Every failure, including a bad query, is reported as null, so callers cannot
                // tell it apart from a query that returns no value.
                return null;
            }
        }
#endregion

		#region bool LocalDBExists()
		
		/// <summary>
		/// Check whether local db inside device exists
		/// </summary>
		/// <returns>True if db exists on the device, False if does not</returns>
		public bool LocalDBExists(){
			return this.LocalDBExists (false);
		}
		
		public bool LocalDBExists(bool trueTemp_falseRegular){
			string connectionString;
			string sourcePath;
			GetConnectionString(trueTemp_falseRegular, out connectionString, out sourcePath);
			_logger.Debug("renrelio","Connection localDbExists {0}", sourcePath);
			_logger.Info("RenreLio-Connection.LocalDBExists", sourcePath);
			return System.IO.File.Exists(sourcePath);
		}
#endregion

		#region SetConnectTargetToTemp(bool useTemp)
		/// <summary>
		/// Set the connectoin target to temp db
		/// </summary>
		/// <param name="useTemp">If set to <c>true</c> use temp.</param>
		public void SetConnectTargetToTemp(bool useTemp){
			// Disconnects and clears the cached string only when the target actually changes, so
			// the next Connect opens the new file.
			if (_connectToTemp != useTemp) {
				this.Disconnect ();
				_connectToTemp = useTemp;
				_mConnectionString = null;
			}
        }

		#endregion

		#region bool DatabaseExist
		/// <summary>
		/// get whether working path database exist 
		/// </summary>
		public bool DatabaseExist{
			get{
				string connectionString;
				string sourcePath;
				// This getter overwrites the cached connection string as a side effect, and it
				// reports false whenever the target is temp.
				GetConnectionString(this._connectToTemp, out this._mConnectionString, out sourcePath);
				return System.IO.File.Exists(sourcePath) && this._connectToTemp == false;
			}
		}
#endregion

		#region Command Query
		public void UseCommand(Action<SqliteCommand> use )
		{
			this.Connect ();

			using (var cmd = cn.CreateCommand()) {
				use.Invoke(cmd);
			}
		}
		#endregion
		
		
		#region SqliteDataReader GetReader(string strSQL, params DbParameter[] paramList)
		public SqliteDataReader GetReader(string strSQL){
			return this.GetReader (strSQL, true);
		}

		/// <summary>
		/// The command is not disposed here, and the caller must dispose the reader; any failure
		/// gives null.
		/// </summary>
		public SqliteDataReader GetReader(string strSQL, bool seqentialAccess){
			try{
				this.Connect();
				
				this._logger.Info("renrelio","query is {0}",strSQL);
				this._logger.Info("renrelio","connection string is {0}",cn.ConnectionString);
				
				SqliteCommand cmd = new SqliteCommand(strSQL, cn);
				cmd.Prepare();

				if (seqentialAccess) {
					return cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
				} else {
					return cmd.ExecuteReader();
				}
			}catch(SqliteException Ex){
				_logger .Debug("renrelio","Connection.GetReader msg = {0}, stackstrace = {1}", Ex.Message,Ex.StackTrace);
				return null;
			}catch(Exception Ex){
				_logger.Debug("renrelio","Connection.GetReader msg = {0}, stackstrace = {1}", Ex.Message,Ex.StackTrace);
				return null;
			}
    	}
#endregion
		
		
		#region void StartTransaction()
		
		/// <summary>
		/// attachTransaction when true transaction must be done before query thisnot only to connect
		/// </summary>
		public void StartTransaction(){
			// Only sets a flag; the transaction itself starts lazily on the next
			// ExecuteNonQueryIntResult.
			this._attachTransaction = true;
		}
#endregion

		#region void Rollback()
		
		public void Rollback(){
			// Does nothing outside a started transaction or before any write began one.
			if (_attachTransaction && _tran != null) {
				_tran.Rollback ();
				_tran.Dispose ();
				_tran = null;
			}
		}
	#endregion
		
		#region void Commit()
		public void Commit(){
			if (_attachTransaction && _tran != null) {
				_tran.Commit ();
				_tran.Dispose ();
				_tran = null;
			}
		}
		#endregion

		#region void EndTransaction()
		
		/// <summary>
		/// dispose tran variable and attachTransaction become false
		/// </summary>
		public void EndTransaction(){
			// Any transaction that is still open is disposed without a commit.
			this._attachTransaction = false;

			if (_tran != null) {
				_tran.Dispose ();
				_tran = null;
			}
		}
#endregion
		
		#region SQLiteParameter CreateParameter<T>(string paramName,T paramValue)
		
		/// <summary>
		/// Creates the parameter.
		/// </summary>
		/// <returns>The parameter.</returns>
		/// <param name="paramName">Parameter name.</param>
		/// <param name="paramValue">Parameter value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static  SqliteParameter CreateParameter<T>(string paramName,T paramValue){
			var p = new SqliteParameter();
			p.ParameterName = paramName; p.Value = paramValue;
			return p;
		}
		#endregion
		
		#region Dictionary<string, object>[] GetDataDict
		/// <summary>
		/// Get Sql query data as Dictionary[].
		/// </summary>
		/// <param name="query">Sql query.</param>
		/// <param name="paramList">
		/// Parameter list.
		/// </param>
		public Dictionary<string, object>[] GetDataDict(string query, params DbParameter[] paramList)
		{
			Dictionary<string, object>[] dicts = null;		

			ExecuteWithDataReader(rdr => {
				dicts = rdr.ToDictionaries ();
			}, query, paramList);

			return dicts;
		}
		#endregion

		#region void ExecuteWithDataReader()
		public void ExecuteWithDataReader(Action<IDataReader> rdrAction, string query, params DbParameter[] paramList)
		{
			Connect ();
			try{
			using (SqliteCommand cmd = cn.CreateCommand())
			{
				cmd.CommandText = query;				
				// paramList must not be null here, unlike ExecuteScalar, which checks for it.
				cmd.Parameters.AddRange(paramList);

				using (SqliteDataReader rdr = cmd.ExecuteReader())
				{
					rdrAction(rdr);
				}
			}
			}catch(Exception Ex){
				_logger.Error( "Query = " + query + "\r\nEx = " + Ex);
				throw;
			}
		}
		#endregion
		
		#region int ExecuteNonQueryIntResult(string strSQL, params SqliteParameter[] parameters)
		public int ExecuteNonQueryIntResult (string strSQL, params SqliteParameter[] parameters)
		{
			try {
				this.Connect ();
				// One transaction is shared by every write until Commit, Rollback or
				// EndTransaction clears it.
				if (_attachTransaction && _tran == null) {
					_tran = cn.BeginTransaction ();
				}
			
				var cmd = cn.CreateCommand ();
				if (_attachTransaction) {
					cmd.Transaction = _tran;
				}
				if (parameters != null) {
					cmd.Parameters.AddRange (parameters);
				}
				cmd.CommandText = strSQL;
				cmd.Prepare ();
				int returnValue = cmd.ExecuteNonQuery ();
				cmd.Dispose ();

				return returnValue;
			} catch (SqliteException Ex) {
				this._logger.Error ("renrelio", "Connection.ExecuteNonQuery msg = {0}, stackstrace = {1}", Ex.Message, Ex.StackTrace);
				this._logger.Error ("renrelio", "Connection.ExecuteNonQuery query = {0}", strSQL);
				// int.MinValue marks failure; ExecuteNonQuery relies on this sentinel, and the
				// command is not disposed on that path.
				return int.MinValue;
			} catch (Exception Ex) {
				this._logger.Error ("renrelio", "Connection.ExecuteNonQuery msg = {0}, stackstrace = {1}", Ex.Message, Ex.StackTrace);
				this._logger.Error ("renrelio", "Connection.ExecuteNonQuery query = {0}", strSQL);
				return int.MinValue;
			}
		}
		#endregion
		
		#region bool ExecuteNonQuery(String strSQL, params SqliteParameter[] parameters)
		/// <summary>
		/// Execute non query with the passed SQL string and parameters
		/// </summary>
		/// <returns>True if successful, False if not successful</returns>
		/// <param name="strSQL">SQL Query string to be executed</param>
		/// <param name="parameters">Array of parameters to be supplied with the passed query</param>
		public bool ExecuteNonQuery ( string strSQL, params SqliteParameter[] parameters)
		{
			return ExecuteNonQueryIntResult (strSQL, parameters) != int.MinValue;
		}
		#endregion
		
		#region DataSet GetSet(string query)
		public DataSet GetSet(string query)
		{
			Connect();
			using(var dbAdapter = new SqliteDataAdapter(query, cn)){
				DataSet ds = new DataSet();
				dbAdapter.Fill(ds);
				return ds;				
			}
		}
		#endregion
		
		#region DbDataAdapter GetAdapterSetWithSelectCommand()
		public DbDataAdapter GetAdapterSetWithSelectCommand(){
			var result = new SqliteDataAdapter();
			result.SelectCommand = GetDefaultCommand();
			return result;
		}
		
		SqliteCommand GetDefaultCommand(){
			if(Connect()){
				return cn.CreateCommand();
			}
			return null;	
		}
		#endregion
		
		#region DataTable GetDataAndThenDisconnect(string query, params DbParameter[] paramList)
		
		/// <summary>
		/// executes and then disconnect
		/// </summary>
		/// <returns>
		/// The data and then disconnect.
		/// </returns>
		/// <param name='query'>
		/// Query.
		/// </param>
		/// <param name='paramList'>
		/// Parameter list.
		/// </param>
		public  DataTable GetDataAndThenDisconnect(string query, params DbParameter[] paramList){
			var result = this.GetData (query, paramList);
			this.Disconnect ();
			return result;
		}
		#endregion
		
		#region DataTable GetData(string query, params DbParameter[] paramList)
		public  DataTable GetData(string query, params DbParameter[] paramList){
			var dt = new DataTable();


			ExecuteWithDataReader(rdr => {
				// Columns come from the first row only, so an empty result gives a table with no
				// columns at all.
				bool isFirstLoop = true;
				while (rdr.Read())
				{
					if(isFirstLoop)
					{
						for(int i = 0 ; i < rdr.FieldCount ; i ++){
							dt.Columns.Add(rdr.GetName(i));
						}
						isFirstLoop = false;
					}
					var dr = dt.NewRow();
					for(int i = 0 ; i < rdr.FieldCount ; i ++)
					{
						try{
							dr[i] = rdr[i];
						}catch(Exception ex){
							_logger.Error(
								"SQLite Reader Error:\r\n"
								+ "i = " + i +
								"\r\nColumn = " + dt.Columns[i].ColumnName +
								"\r\nEx = " + ex);
							throw;
						}
					}
					dt.Rows.Add(dr);
				}
				
						
			}, query, paramList);

			return dt;
		}
		
		public  List<T> GetData<T>(string query, params DbParameter[] paramList){
			var dt = GetData (query, paramList);
			var result = new List<T>();
			foreach (DataRow row in dt.Rows) {				
				// Only the first column of each row is kept, and each value is converted to T.
				result.Add( (T)Convert.ChangeType(row[0], typeof(T)));
			}
			return result;
		}
#endregion
	}
	
}
