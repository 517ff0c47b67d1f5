// Part of the stand-in of the company's server: PDA.aspx, the device's sync service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace RenreLioServer
{
    /// <summary>
    /// PDA.aspx/{Action}/{AgentNumber}?SecretaryPIN=..&TableName=..&IsSqlCe=False, form field
    /// TableSetJson. The agent in the URL and the secretary PIN are checked first: the agent's own
    /// secretary PIN, or the one of his district manager, is accepted.
    /// </summary>
    public class PdaController
    {
        private const int MAX_PREFIXES_PER_REQUEST = 20;

        private readonly ServerData _data;
        private readonly PushedRows _pushed;
        private readonly AgentDownload _download;
        private readonly Dictionary<string, Func<ServerRequest, ServerReply>> _actions;

        public PdaController(ServerData data)
        {
            _data = data;
            _pushed = new PushedRows(data);
            _download = new AgentDownload(data);
            _actions = new Dictionary<string, Func<ServerRequest, ServerReply>>(StringComparer.OrdinalIgnoreCase)
            {
                { "ValidateSecretaryPIN", ValidateSecretaryPIN },
                { "ValidateAgentPinAndGetSecretaryPin", ValidateAgentPinAndGetSecretaryPin },
                { "HasUnproccessedTransactions", HasUnproccessedTransactions },
                { "Push", Push },
                { "PushProspects", PushProspects },
                { "UpdateAgentLastSyncDate", UpdateAgentLastSyncDate },
                { "UpdateAgentName", UpdateAgentName },
                { "GetSqliteDatabase", GetSqliteDatabase },
                { "GetApplicationTemplatesFile", GetApplicationTemplatesFile },
                { "NextSyncCount", NextSyncCount },
                { "GetForms", GetForms }
            };
        }

        public ServerReply Handle(ServerRequest request)
        {
            Func<ServerRequest, ServerReply> action;
            if (!_actions.TryGetValue(request.Action, out action))
                throw new ReplyException(404, "no such action: PDA.aspx/" + request.Action);
            return action(request);
        }

        #region PINs

        private ServerReply ValidateSecretaryPIN(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = request.Extra;
                // A device with no agent yet (its first start) asks with the secretary PIN alone.
                var valid = string.IsNullOrEmpty(agent)
                    ? Convert.ToInt64(cn.Scalar("SELECT COUNT(*) FROM AgentPin WHERE SecretaryPIN = @SecretaryPIN",
                        Sql.P("@SecretaryPIN", request.Value("SecretaryPIN") ?? ""))) > 0
                    : IsPinAccepted(cn, agent, request.Value("SecretaryPIN"));
                return ServerReply.Json(valid, string.Format("agent {0}: {1}", agent, valid));
            }
        }

        /// <summary>
        /// The device sends the agent's own PIN in the SecretaryPIN field; the answer is the
        /// secretary PIN, or "" when the agent PIN is wrong.
        /// </summary>
        private ServerReply ValidateAgentPinAndGetSecretaryPin(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = request.Extra;
                var pin = request.Value("SecretaryPIN");
                var secretaryPin = string.IsNullOrEmpty(agent) || string.IsNullOrEmpty(pin) ? null :
                    cn.Scalar("SELECT SecretaryPIN FROM AgentPin WHERE AgentNumber = @AgentNumber AND PIN = @PIN",
                        Sql.P("@AgentNumber", agent), Sql.P("@PIN", pin)) as string;
                return ServerReply.Json(secretaryPin ?? "", string.Format("agent {0}: {1}", agent, secretaryPin != null));
            }
        }

        private static bool IsPinAccepted(SqliteConnection cn, string agent, string secretaryPin)
        {
            if (string.IsNullOrEmpty(agent) || string.IsNullOrEmpty(secretaryPin))
                return false;
            var count = cn.Scalar(
                @"SELECT COUNT(*) FROM AgentPin a WHERE a.AgentNumber = @AgentNumber AND EXISTS
                    (SELECT 1 FROM AgentPin p WHERE p.SecretaryPIN = @SecretaryPIN AND (p.AgentNumber = a.AgentNumber OR
                        (substr(p.AgentNumber, 1, 2) = substr(a.AgentNumber, 1, 2) AND substr(p.AgentNumber, 3, 1) = '0')))",
                Sql.P("@AgentNumber", agent), Sql.P("@SecretaryPIN", secretaryPin));
            return Convert.ToInt64(count) > 0;
        }

        /// <summary>
        /// The agent in the URL with an accepted secretary PIN, or 403.
        /// </summary>
        private static string Authorize(SqliteConnection cn, ServerRequest request)
        {
            var agent = request.Extra;
            if (!IsPinAccepted(cn, agent, request.Value("SecretaryPIN")))
                throw new ReplyException(403, string.Format("agent {0}: unknown agent or wrong secretary PIN", agent));
            return agent;
        }

        #endregion

        #region Push

        private ServerReply HasUnproccessedTransactions(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = Authorize(cn, request);
                var pending = _pushed.HasUnprocessed(cn, agent);
                return ServerReply.Json(pending, string.Format("agent {0}: {1}", agent, pending));
            }
        }

        /// <summary>
        /// TableSetJson = {"Transactions" | "OtherBusiness" | "Audit" | "Policy" | "Applications": [row, ...]}.
        /// </summary>
        private ServerReply Push(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = Authorize(cn, request);
                var tableSet = TableSet(request);
                var result = new Dictionary<string, object>();
                var notes = new List<string>();
                using (var transaction = cn.BeginTransaction())
                {
                    foreach (var table in tableSet.Properties())
                    {
                        var rows = Rows(table);
                        PushResult stored;
                        if (string.Equals(table.Name, "Applications", StringComparison.OrdinalIgnoreCase))
                            stored = _pushed.StoreApplications(cn, agent, PushedRows.KIND_APPLICATION, rows);
                        else if (PushedRows.Tables.Contains(table.Name, StringComparer.OrdinalIgnoreCase))
                            stored = _pushed.Store(cn, agent, PushedRows.Tables.First(t => string.Equals(t, table.Name, StringComparison.OrdinalIgnoreCase)), rows);
                        else
                            throw new ReplyException(400, "no such pushed table: " + table.Name);
                        result[table.Name] = stored;
                        notes.Add(table.Name + " " + stored);
                    }
                    if (_pushed.ProcessOnPush(cn))
                        result["Processed"] = _pushed.ProcessPending(cn, agent);
                    transaction.Commit();
                }
                return ServerReply.Json(result, string.Format("agent {0}: {1}", agent, string.Join(", ", notes.ToArray())));
            }
        }

        /// <summary>
        /// TableSetJson = {"Applications": [prospect, ...]}.
        /// </summary>
        private ServerReply PushProspects(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = Authorize(cn, request);
                var tableSet = TableSet(request);
                var result = new Dictionary<string, object>();
                using (var transaction = cn.BeginTransaction())
                {
                    foreach (var table in tableSet.Properties())
                    {
                        if (!string.Equals(table.Name, "Applications", StringComparison.OrdinalIgnoreCase))
                            throw new ReplyException(400, "prospects come as Applications, not " + table.Name);
                        result[table.Name] = _pushed.StoreApplications(cn, agent, PushedRows.KIND_PROSPECT, Rows(table));
                    }
                    if (_pushed.ProcessOnPush(cn))
                        result["Processed"] = _pushed.ProcessPending(cn, agent);
                    transaction.Commit();
                }
                object applications;
                result.TryGetValue("Applications", out applications);
                return ServerReply.Json(result, string.Format("agent {0}: prospects {1}", agent, applications));
            }
        }

        private static JObject TableSet(ServerRequest request)
        {
            var text = request.Form["TableSetJson"];
            if (string.IsNullOrEmpty(text))
                throw new ReplyException(400, "TableSetJson is missing");
            return Json.ParseObject(text);
        }

        private static JObject[] Rows(JProperty table)
        {
            if (table.Value.Type == JTokenType.Null)
                return new JObject[0];
            var array = table.Value as JArray;
            if (array == null || array.Any(row => !(row is JObject)))
                throw new ReplyException(400, table.Name + " must be a list of rows");
            return array.Cast<JObject>().ToArray();
        }

        #endregion

        #region Agent

        private ServerReply UpdateAgentLastSyncDate(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = Authorize(cn, request);
                var now = DateTime.Now.ToString("s");
                var updated = cn.Execute("UPDATE Agent SET LastSync = @LastSync WHERE AgentNumber = @AgentNumber",
                    Sql.P("@LastSync", now), Sql.P("@AgentNumber", agent));
                if (updated == 0)
                    throw new ReplyException(404, "agent " + agent + " is not in Agent");
                return ServerReply.Json(now, string.Format("agent {0}: {1}", agent, now));
            }
        }

        private ServerReply UpdateAgentName(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = Authorize(cn, request);
                var rows = cn.Rows("SELECT AgentName FROM Agent WHERE AgentNumber = @AgentNumber", Sql.P("@AgentNumber", agent));
                if (rows.Count == 0)
                    throw new ReplyException(404, "agent " + agent + " is not in Agent");
                var name = rows[0]["AgentName"] as string ?? "";
                return ServerReply.Json(name, string.Format("agent {0}: {1}", agent, name));
            }
        }

        #endregion

        #region Downloads

        private ServerReply GetSqliteDatabase(ServerRequest request)
        {
            string agent;
            using (var cn = _data.Connect())
                agent = Authorize(cn, request);
            string summary;
            var path = _download.Build(agent, out summary);
            return ServerReply.File(File.ReadAllBytes(path), "renrelio.db3", "application/octet-stream",
                string.Format("agent {0}: {1}", agent, summary));
        }

        /// <summary>
        /// applications.json: [{"Name", "Number", "Description", "Json"}], Json being the form as
        /// text.
        /// </summary>
        private ServerReply GetApplicationTemplatesFile(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = Authorize(cn, request);
                var tableName = request.Value("TableName");
                if (!string.IsNullOrEmpty(tableName) && !string.Equals(tableName, "Applications", StringComparison.OrdinalIgnoreCase))
                    throw new ReplyException(404, "no templates for " + tableName);
                var templates = cn.Rows("SELECT Name, Number, Description, Json FROM ApplicationTemplate ORDER BY Name, Number")
                    .Select(row => new Dictionary<string, object>
                    {
                        { "Name", row["Name"] }, { "Number", row["Number"] }, { "Description", row["Description"] }, { "Json", row["Json"] }
                    })
                    .ToList();
                var content = new UTF8Encoding(false).GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(templates));
                return ServerReply.File(content, "applications.json", "application/json; charset=utf-8",
                    string.Format("agent {0}: {1} templates", agent, templates.Count));
            }
        }

        #endregion

        #region E-sign prefixes and forms

        /// <summary>
        /// Posted SecretaryPIN and Count; the URL names no agent, so the agent is the one whose
        /// secretary PIN it is. Each prefix is handed out once.
        /// </summary>
        private ServerReply NextSyncCount(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var pin = request.Value("SecretaryPIN");
                string agent = request.Extra;
                if (string.IsNullOrEmpty(agent))
                {
                    var agents = string.IsNullOrEmpty(pin) ? new List<Dictionary<string, object>>() :
                        cn.Rows("SELECT AgentNumber FROM AgentPin WHERE SecretaryPIN = @SecretaryPIN", Sql.P("@SecretaryPIN", pin));
                    if (agents.Count != 1)
                        throw new ReplyException(403, agents.Count == 0 ? "wrong secretary PIN" : "the secretary PIN names several agents");
                    agent = (string)agents[0]["AgentNumber"];
                }
                else
                {
                    agent = Authorize(cn, request);
                }

                int count;
                if (!int.TryParse(request.Value("Count"), out count) || count < 0 || count > MAX_PREFIXES_PER_REQUEST)
                    throw new ReplyException(400, "Count must be a number from 0 to " + MAX_PREFIXES_PER_REQUEST);

                var prefixes = new List<string>();
                using (var transaction = cn.BeginTransaction())
                {
                    foreach (var row in cn.Rows("SELECT Prefix FROM ESignPrefix WHERE AgentNumber IS NULL ORDER BY Prefix LIMIT @Count", Sql.P("@Count", count)))
                    {
                        var prefix = (string)row["Prefix"];
                        cn.Execute("UPDATE ESignPrefix SET AgentNumber = @AgentNumber WHERE Prefix = @Prefix AND AgentNumber IS NULL",
                            Sql.P("@AgentNumber", agent), Sql.P("@Prefix", prefix));
                        prefixes.Add(prefix);
                    }
                    transaction.Commit();
                }
                var note = string.Format("agent {0}: asked {1}, gave [{2}]", agent, count, string.Join(",", prefixes.ToArray()));
                if (prefixes.Count < count)
                    note += " (no more free prefixes in ESignPrefix)";
                return ServerReply.Json(prefixes, note);
            }
        }

        /// <summary>
        /// GET ?AgentNumber=..: {"complete": [...], "processed": [...]}, the agent's pushed
        /// applications not yet processed and those processed, each with Name, Number,
        /// Description, Json, PDAID, EsignNumber, CreatedAt and UpdatedAt. The app sends no PIN
        /// here; one that is sent is checked.
        /// </summary>
        private ServerReply GetForms(ServerRequest request)
        {
            using (var cn = _data.Connect())
            {
                var agent = request.Extra ?? request.Value("AgentNumber");
                if (request.Value("SecretaryPIN") != null)
                    agent = Authorize(cn, new ServerRequest { Extra = agent, Query = request.Query, Form = request.Form });
                else if (string.IsNullOrEmpty(agent) || Convert.ToInt64(cn.Scalar("SELECT COUNT(*) FROM AgentPin WHERE AgentNumber = @AgentNumber", Sql.P("@AgentNumber", agent))) == 0)
                    throw new ReplyException(403, "unknown agent " + agent);

                var complete = _pushed.Applications(cn, agent, false);
                var processed = _pushed.Applications(cn, agent, true);
                return ServerReply.Json(new Dictionary<string, object> { { "complete", complete }, { "processed", processed } },
                    string.Format("agent {0}: {1} complete, {2} processed", agent, complete.Count, processed.Count));
            }
        }

        #endregion
    }
}
