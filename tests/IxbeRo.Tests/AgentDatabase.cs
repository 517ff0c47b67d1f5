using System;
using System.IO;
using IxbeRo.Database;
using IxbeRo.Mappers;
using IxbeRo.Repositories;
using Mono.Data.Sqlite;
using PelvoFen;

namespace IxbeRo.Tests
{
    /// <summary>
    /// A fresh agent database made from the server stand-in's SQL, with the repositories wired as
    /// the app's container wires them.
    /// </summary>
    public sealed class AgentDatabase : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder, so tests running in parallel never share a database
        /// file.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ixbero-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Path_;
        public readonly Connection Connection;
        public readonly ILogger Logger = new NullLogger();

        public AgentDatabase()
        {
            Directory.CreateDirectory(Folder);
            // The file takes the name the app's Connection expects.
            Path_ = Path.Combine(Folder, Connection.DATABASE_NAME);
            // The schema and data are written through a plain SqliteConnection before Connection
            // opens the file.
            Exec(Path_, File.ReadAllText(DataFile("renrelio.sql")));
            Connection = new Connection(Path_, Logger);
        }

        public static string DataFile(string name) => Path.Combine(Path.GetDirectoryName(typeof(AgentDatabase).Assembly.Location), "Data", name);

        public static void Exec(string dbPath, string sql)
        {
            using (var cn = new SqliteConnection("Data Source=" + dbPath + ";"))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public object Scalar(string sql)
        {
            using (var cn = new SqliteConnection("Data Source=" + Path_ + ";"))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// A null result, when no row is found, gives 0. A DBNull result throws.
        /// </summary>
        public int Int(string sql) => Convert.ToInt32(Scalar(sql));

        /// <summary>
        /// Every access builds new repositories over the shared Connection, so no state is kept
        /// between accesses.
        /// </summary>
        public PolicyRepository Policies => new PolicyRepository(Connection, new DataRowToPolicyMapper(Connection, new DataRowToInsuredDetailsMapper(Connection)), Logger);

        public PageRepository Pages => new PageRepository(Connection, new DataRowToPageMapper(Connection, new DataRowToAddressMapper(Connection)), Logger);

        public TransactionRepository Transactions => new TransactionRepository(Connection, Policies, Pages,
            new DataRowToRegTransactionMapper(Connection), new DataRowToNonCashOptionForRegCollMapper(Connection), new AuditRepository(Connection), Logger);

        public NonRegularTransactionRepository OtherBusiness => new NonRegularTransactionRepository(Connection, Logger);

        public SearchRepository Search => new SearchRepository(Connection, Logger,
            new DataRowToSearchResultMapper(Connection, Logger, new DataRowToAddressMapper(Connection), new DataRowToInsuredDetailsMapper(Connection)));

        public void Dispose()
        {
            Connection.Disconnect();
            // Pooled connections are released first, or they would keep the file locked and the
            // delete would fail.
            SqliteConnection.ClearAllPools();
            // A folder that is still locked is left behind rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        internal sealed class NullLogger : ILogger
        {
            public void Error(string error) { }
            public void Error(string tag, string error) { }
            public void Error(string tag, string errorFormat, params object[] objects) { }
            public void Debug(string msg) { }
            public void Debug(string tag, string msg) { }
            public void Debug(string tag, string msgFormat, params object[] objects) { }
            public void Info(string msg) { }
            public void Info(string tag, string msg) { }
            public void Info(string tag, string msgFormat, params object[] objects) { }
        }
    }
}
