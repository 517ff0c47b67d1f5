using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Wraps a single SQLite connection. With HasTransaction set, the connection and transaction
    /// stay open across calls until CloseDB; otherwise each Exec call opens and closes its own
    /// connection.
    /// </summary>
    public class Connections
    {
        public SqliteConnection mSqlConnection;
        public SqliteDataAdapter mSqlDataAdapter;
        SqliteDataReader mSqlDataReader;
        public SqliteCommand mSqlCommand;
        public SqliteTransaction mSqlTransaction;
        bool mbHasTransaction;
        bool mbError;

        public string mstrLastError = String.Empty;
        String strConnectionString = string.Empty;
        int iRowsAffected;

        public Connections(String DBPath, String DBName)
        {
            strConnectionString = "Data Source=" + Path.Combine(DBPath, DBName);
        }

        // Alertnative Constructor to get the DB path and name from user
        public Connections(String DBPathAndName)
        {
            strConnectionString = "Data Source=" + DBPathAndName;
        }

        public String ConnectionString
        {
            get { return this.strConnectionString; }
            set { this.strConnectionString = value; }
        }

        public bool HasTransaction
        {
            set { mbHasTransaction = value; }
        }

        public void OpenDB()
        {
            if (mSqlConnection == null)
            {
                mSqlConnection = new SqliteConnection(strConnectionString);
            }

            if (mSqlConnection.State != System.Data.ConnectionState.Open)
            {
                mSqlConnection.Open();
            }

            // A transaction is begun only once per connection, and later calls reuse it until
            // CloseDB clears it.
            if (mbHasTransaction)
            {
                if (mSqlTransaction == null)
                {
                    mSqlTransaction = mSqlConnection.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// After a failed call inside a transaction the work is rolled back before closing;
        /// otherwise a pending transaction is just disposed with the connection, not committed
        /// here.
        /// </summary>
        public void CloseDB()
        {
            if (mbError)
            {
                RollbackTransaction();
                if (mSqlTransaction != null) mSqlTransaction.Dispose();
                mbError = false; // Reset error flag.
            }
            if (mSqlDataAdapter != null)
            {
                mSqlDataAdapter.Dispose();
            }
            if (mSqlCommand != null)
            {
                mSqlCommand.Dispose();
            }
            if (mSqlConnection != null)
            {
                mSqlConnection.Close();
                mSqlConnection.Dispose();
            }

            // Fields are nulled so the next OpenDB builds a fresh connection and transaction.
            mSqlConnection = null;
            mSqlDataAdapter = null;
            mSqlCommand = null;
            mSqlTransaction = null;
        }

        /// <summary>
        /// Does not close the connection; call CloseDB afterwards to release it and clear the
        /// transaction.
        /// </summary>
        public void CommitTransaction()
        {
            if (mSqlTransaction != null)
            {
                mSqlTransaction.Commit();
            }
        }

        public void RollbackTransaction()
        {
            if (mSqlTransaction != null)
            {
                mSqlTransaction.Rollback();
            }
        }

        /// <summary>
        /// A new command is built for every call; iTimeout is never applied.
        /// </summary>
        private void BuildCommand(String strSql, SqliteParameter[] paramArr, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            mSqlCommand = new SqliteCommand();
            mSqlCommand.Connection = mSqlConnection;

            mSqlCommand.CommandText = strSql;
            if (bCommandTypeStoredProcedure == true)
            {
                mSqlCommand.CommandType = CommandType.StoredProcedure;
            }
            else
            {
                mSqlCommand.CommandType = CommandType.Text;
            }

            if (mSqlCommand.Parameters != null)
            {
                mSqlCommand.Parameters.Clear();
            }
            if (paramArr != null)
            {
                foreach (SqliteParameter oParam in paramArr)
                {
                    mSqlCommand.Parameters.Add(oParam);
                }
            }
        }

        private void BuildCommandWithTransaction(String strSql, SqliteParameter[] paramArr, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            if (mSqlCommand == null)
            {
                mSqlCommand = new SqliteCommand();
            }
            // The command is reused across calls in a transaction and bound to the connection and
            // transaction only the first time.
            if (mSqlCommand.Transaction == null)
            {
                mSqlCommand.Connection = mSqlConnection;
                mSqlCommand.Transaction = mSqlTransaction;
            }

            mSqlCommand.CommandText = strSql;
            if (bCommandTypeStoredProcedure == true)
            {
                mSqlCommand.CommandType = CommandType.StoredProcedure;
            }
            else
            {
                mSqlCommand.CommandType = CommandType.Text;
            }

            if (mSqlCommand.Parameters != null)
            {
                mSqlCommand.Parameters.Clear();
            }
            if (paramArr != null)
            {
                foreach (SqliteParameter oParam in paramArr)
                {
                    mSqlCommand.Parameters.Add(oParam);
                }
            }
        }

        public int ExecNonQuery(String strSql, SqliteParameter[] paramArr, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            int iRowsAffected = 0;

            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                iRowsAffected = mSqlCommand.ExecuteNonQuery();

                // When no rows are reported, an optional RETURN_VALUE parameter is tried instead.
                // Missing or unconvertible values are ignored.
                if (iRowsAffected <= 0)
                {
                    try
                    {
                        iRowsAffected = Convert.ToInt32(mSqlCommand.Parameters["RETURN_VALUE"].Value);
                    }
                    catch
                    {
                    }

                    // -99, -88, -77 and -66 pass through as distinct codes, and any other
                    // non-positive result becomes -1.
                    if (iRowsAffected <= 0 && iRowsAffected != -99 && iRowsAffected != -88 && iRowsAffected != -77 && iRowsAffected != -66)
                    {
                        iRowsAffected = -1;
                    }
                }

                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                // Marking the error makes the next CloseDB roll the transaction back.
                if (mbHasTransaction)
                {
                    mbError = true;
                }
                throw new Exception("Connections.ExecNonQuery(string,Parameter(),bool,int) - " + E.Message.ToString());
            }
            finally
            {
                // In transaction mode the connection is left open for further calls.
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            return iRowsAffected;
        }

        public int ExecNonQueryReturnValue(String strSql, SqliteParameter[] paramArr, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            int iRowsAffected = 0;

            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                // The row count is ignored here, so the result comes only from RETURN_VALUE, and
                // -1 when it is absent.
                mSqlCommand.ExecuteNonQuery();
                try
                {
                    iRowsAffected = Convert.ToInt32(mSqlCommand.Parameters["RETURN_VALUE"].Value);
                }
                catch
                {
                }

                if (iRowsAffected <= 0 && iRowsAffected != -99 && iRowsAffected != -88 && iRowsAffected != -77 && iRowsAffected != -66)
                {
                    iRowsAffected = -1;
                }

                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                if (mbHasTransaction)
                {
                    mbError = true;
                }
                throw new Exception("Connections.ExecNonQuery(string,Parameter(),bool,int,string,byref int) - " + E.Message.ToString());
            }
            finally
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            return iRowsAffected;
        }

        public int ExecNonQueryIdentity(String strSql, SqliteParameter[] paramArr, String sIdentityParam, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            int iId = 0;
            int iRowsAffected = 0;

            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                mSqlCommand.ExecuteNonQuery();
                try
                {
                    // The identity comes from the named output parameter, and 0 if it is missing
                    // or not an integer.
                    iId = Convert.ToInt32(mSqlCommand.Parameters[sIdentityParam].Value);
                }
                catch
                {
                    iId = 0;
                }

                if (iId != -99 && iId != -88 && iId != -77 && iId != -66)
                {
                    if (iId <= 0)
                    {
                        try
                        {
                            iRowsAffected = Convert.ToInt32(mSqlCommand.Parameters["RETURN_VALUE"].Value);
                        }
                        catch
                        {
                        }
                        if (iRowsAffected <= 0 && iRowsAffected != -99 && iRowsAffected != -88 && iRowsAffected != -77 && iRowsAffected != -66)
                        {
                            iRowsAffected = -1;
                        }
                    }
                }

                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                if (mbHasTransaction)
                {
                    mbError = true;
                }
                throw new Exception("Connections.ExecNonQuery(string,Parameter(),bool,int,string,byref int) - " + E.Message.ToString());
            }
            finally
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            // A positive identity or one of the special codes wins; otherwise the
            // RETURN_VALUE-derived count, which stays 0 when a special code came back from
            // RETURN_VALUE path skipped.
            if (iId > 0 || iId == -99 || iId == -88 || iId == -77 || iId == -66)
            {
                return iId;
            }
            else
            {
                return iRowsAffected;
            }
        }

        public Object ExecScalar(String strSql, SqliteParameter[] paramArr, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            Object oResult = null;
            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                oResult = mSqlCommand.ExecuteScalar();
                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                throw new Exception("Connections.ExecScalar(string,Parameter(),bool,int) - " + E.Message.ToString());
            }
            finally
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            return oResult;
        }

        public SqliteDataReader ExecReader(String strSql, SqliteParameter[] paramArr = null, bool bCommandTypeStoredProcedure = false, int iTimeout = 15)
        {
            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                // The reader stays open for the caller, and the connection is not closed on
                // success, so the caller must close the reader and call CloseDB.
                mSqlDataReader = mSqlCommand.ExecuteReader();
                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
                throw new Exception("Connections.ExecReader(string,Parameter(),bool,int) - " + E.Message.ToString());
            }
            return mSqlDataReader;
        }

        public DataTable ExecDataTable(String strSql, SqliteParameter[] paramArr = null, bool bCommandTypeStoredProcedure = false, int iTimeout = 15)
        {
            DataTable dt = new DataTable();
            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                FillDataTable(mSqlCommand, ref dt);

            }
            catch (Exception E)
            {
                throw new Exception("Connections.ReturnDataTable(string,Parameter(),bool,int) - " + E.Message.ToString());
            }
            finally
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            return dt;
        }


        private void FillDataTable(SqliteCommand command, ref DataTable dt)
        {
            // Column types come from the reader's first field types; every row is copied as raw
            // values between BeginLoadData and EndLoadData to skip per-row checks.
            SqliteDataReader reader = command.ExecuteReader();
            int fieldCount = reader.FieldCount;
            for (int i = 0; i < fieldCount; i++)
            {
                dt.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            }

            dt.BeginLoadData();
            object[] objArray = new object[fieldCount];
            while (reader.Read())
            {
                for (int j = 0; j < fieldCount; j++)
                {
                    objArray[j] = reader[j];
                }
                dt.Rows.Add(objArray);
            }

            dt.EndLoadData();

            reader.Close();
            reader.Dispose();
        }



        public DataSet ExecDataSet(String strSql, SqliteParameter[] paramArr, bool bCommandTypeStoredProcedure, String strTableName, int iTimeout)
        {
            DataSet ds = new DataSet();
            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                // The adapter is kept in a field so CloseDB can dispose it.
                mSqlDataAdapter = new SqliteDataAdapter(mSqlCommand);
                mSqlDataAdapter.Fill(ds, strTableName);
                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                throw new Exception("Connections.ReturnDataset(string,Parameter(),bool,int) - " + E.Message.ToString());
            }
            finally
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            return ds;
        }

        public String ExecNonQueryOutputParam(String strSql, SqliteParameter[] paramArr, String sOutputParam, bool bCommandTypeStoredProcedure, int iTimeout)
        {
            String sOutput = String.Empty;

            try
            {
                OpenDB();
                if (mbHasTransaction)
                {
                    BuildCommandWithTransaction(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                else
                {
                    BuildCommand(strSql, paramArr, bCommandTypeStoredProcedure, iTimeout);
                }
                mSqlCommand.ExecuteNonQuery();
                try
                {
                    // A missing output parameter yields an empty string rather than an error.
                    sOutput = Convert.ToString(mSqlCommand.Parameters[sOutputParam].Value);
                }
                catch
                {
                    sOutput = String.Empty;
                }
                if (mSqlCommand.Parameters != null)
                {
                    mSqlCommand.Parameters.Clear();
                }
            }
            catch (Exception E)
            {
                if (mbHasTransaction)
                {
                    mbError = true;
                }
                throw new Exception("Connections.ExecNonQuery(string,Parameter(),bool,int,string,byref int) - " + E.Message.ToString());
            }
            finally
            {
                if (!mbHasTransaction)
                {
                    CloseDB();
                }
            }
            return sOutput;
        }
    }
}
