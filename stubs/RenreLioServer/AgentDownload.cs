// Part of the stand-in of the company's server: builds an agent's renrelio.db3 from the server database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace RenreLioServer
{
    /// <summary>
    /// A fresh SQLite file with the app's tables only (never AgentPin, ESignPrefix or the other
    /// server tables): the agent row, and the pages, policies, transactions, other business, audit
    /// rows, vehicles and their clients of the agent, or all of these for the whole district (same
    /// first two characters) for a district manager (third character '0'), whose recon then offers
    /// each agent and "All"; policy loans and non-cash types whole. PDAID is cleared: it marks the rows a device has still to push.
    /// </summary>
    public class AgentDownload
    {
        private const string AGENT_SCOPE = "({0} = @AgentNumber OR (@WholeDistrict = 1 AND substr({0}, 1, 2) = @District))";

        // In this order: Policy and Vehicle follow their pages, Client its vehicles.
        private static readonly KeyValuePair<string, string>[] Tables =
        {
            Table("Agent", Scope("AgentNumber")),
            Table("Page", Scope("AgentNumber")),
            Table("Policy", Scope("AgentNumber") + " OR PageID IN (SELECT PageID FROM main.Page)"),
            Table("Transactions", Scope("AgentNumber") + " OR " + Scope("CollectingAgent")),
            Table("OtherBusiness", Scope("AgentNumber")),
            Table("Audit", Scope("AgentNumber")),
            Table("Vehicle", "PageId IN (SELECT PageID FROM main.Page) OR " + Scope("DebitNumber")),
            Table("Client", "Id IN (SELECT ClientId FROM main.Vehicle)"),
            Table("PolicyLoans", "1 = 1"),
            Table("NonCashTypes", "1 = 1")
        };

        private static readonly string[] PushedTables = { "Policy", "Transactions", "OtherBusiness", "Audit" };

        private readonly ServerData _data;

        public AgentDownload(ServerData data)
        {
            _data = data;
        }

        public static bool IsDistrictManager(string agent)
        {
            return agent.Length >= 3 && agent[2] == '0';
        }

        /// <summary>
        /// Writes downloads/renrelio-{agent}.db3 (replaced at every request) and returns its path.
        /// </summary>
        public string Build(string agent, out string summary)
        {
            if (agent == null || agent.Length < 2 || !Regex.IsMatch(agent, "^[A-Za-z0-9]+$"))
                throw new ReplyException(400, "not an agent number: " + agent);

            var path = Path.Combine(_data.DownloadsFolder, "renrelio-" + agent + ".db3");
            if (File.Exists(path))
                File.Delete(path);

            var counts = new List<string>();
            using (var cn = ServerData.Connect(path))
            {
                cn.Execute("ATTACH DATABASE @Server AS srv", Sql.P("@Server", _data.DatabasePath));
                using (var transaction = cn.BeginTransaction())
                {
                    foreach (var table in Tables)
                    {
                        var create = cn.Scalar("SELECT sql FROM srv.sqlite_master WHERE type = 'table' AND name = @Name", Sql.P("@Name", table.Key)) as string;
                        if (create == null)
                            throw new InvalidOperationException("the server database has no table " + table.Key);
                        cn.Execute(create);
                        var copied = cn.Execute(string.Format("INSERT INTO main.{0} SELECT * FROM srv.{0} WHERE ({1})", Sql.Quote(table.Key), table.Value),
                            Sql.P("@AgentNumber", agent),
                            Sql.P("@District", agent.Substring(0, 2)),
                            Sql.P("@WholeDistrict", IsDistrictManager(agent) ? 1 : 0));
                        counts.Add(table.Key + " " + copied);
                    }
                    foreach (var table in PushedTables)
                        cn.Execute(string.Format("UPDATE main.{0} SET PDAID = NULL", Sql.Quote(table)));
                    transaction.Commit();
                }
                cn.Execute("DETACH DATABASE srv");
            }
            SqliteConnection.ClearAllPools();

            summary = string.Join(", ", counts.ToArray()) + (IsDistrictManager(agent) ? " (whole district)" : "");
            return path;
        }

        private static KeyValuePair<string, string> Table(string name, string filter)
        {
            return new KeyValuePair<string, string>(name, filter);
        }

        private static string Scope(string column)
        {
            return string.Format(AGENT_SCOPE, column);
        }
    }
}
