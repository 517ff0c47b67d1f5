using System;
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Collections.Generic;
using System.Data;

namespace IxbeRo.Database
{
	/// <summary>
	/// The contract Connection implements; the transaction calls must follow the order
	/// StartTransaction, writes, Commit or Rollback, then EndTransaction.
	/// </summary>
	public interface IConnection
	{
	
		void StartTransaction ();
		void EndTransaction ();
		bool Connect ();
		bool TestConnection ();
		bool Disconnect ();
		string ConnectionString { get; set; }
		bool DatabaseExist { get; }
		void GetConnectionString (bool temp, out string connectionString, out string sourcePath);
		void CreateTemp ();
		void ReplaceOriginalDBWithNewOne ();
		object ExecuteScalarThenDisconnect (string strSQL, params DbParameter[] paramList);
		object ExecuteScalar (string strSQL, params DbParameter[] paramList);
		bool LocalDBExists ();
		bool LocalDBExists (bool trueTemp_falseRegular);
		void SetConnectTargetToTemp (bool useTemp);
		void UseCommand (Action<SqliteCommand> use);
		SqliteDataReader GetReader (string strSQL);
		SqliteDataReader GetReader (string strSQL, bool seqentialAccess);
		void Rollback ();
		void Commit ();
		Dictionary<string, object>[] GetDataDict (string query, params DbParameter[] paramList);
		void ExecuteWithDataReader (Action<IDataReader> rdrAction, string query, params DbParameter[] paramList);
		int ExecuteNonQueryIntResult (string strSQL, params SqliteParameter[] parameters);
		bool ExecuteNonQuery (string strSQL, params SqliteParameter[] parameters);
		DataSet GetSet (string query);
		DbDataAdapter GetAdapterSetWithSelectCommand ();
		DataTable GetDataAndThenDisconnect (string query, params DbParameter[] paramList);
		DataTable GetData (string query, params DbParameter[] paramList);
		List<T> GetData<T> (string query, params DbParameter[] paramList);
	}
}
