// Part of the stand-in of the company's server: the rows and applications the devices push, and their processing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenreLioServer
{
    /// <summary>
    /// A pushed row is kept once per table and PDAID in PushedRow; processing writes it into the
    /// server's own table (Transactions, OtherBusiness and Audit rows are added as processed,
    /// PDABatchStatus 'P', UploadDate now, SentToMain 1; a Policy row carries the pay day changed
    /// on the device). Pushed applications and prospects are kept in PushedApplication.
    /// </summary>
    public class PushedRows
    {
        public const string KIND_APPLICATION = "Application";
        public const string KIND_PROSPECT = "Prospect";
        public static readonly string[] Tables = { "Transactions", "OtherBusiness", "Audit", "Policy" };

        private readonly ServerData _data;

        public PushedRows(ServerData data)
        {
            _data = data;
        }

        public bool ProcessOnPush(SqliteConnection cn)
        {
            return _data.Setting(cn, "ProcessOnPush") != "0";
        }

        public bool HasUnprocessed(SqliteConnection cn, string agent)
        {
            return Convert.ToInt64(cn.Scalar("SELECT COUNT(*) FROM PushedRow WHERE AgentNumber = @AgentNumber AND IsProcessed = 0",
                Sql.P("@AgentNumber", agent))) > 0;
        }

        /// <summary>
        /// A row already pushed (same table and PDAID) is not added again; a Policy row pushed
        /// again with other values replaces the earlier one, as it carries the policy's latest pay day.
        /// </summary>
        public PushResult Store(SqliteConnection cn, string agent, string table, JObject[] rows)
        {
            var result = new PushResult { Received = rows.Length };
            var now = DateTime.Now.ToString("s");
            foreach (var row in rows)
            {
                var pdaId = Json.Text(Field(row, "PDAID"));
                if (string.IsNullOrEmpty(pdaId))
                {
                    result.Rejected++;
                    continue;
                }
                var existing = cn.Scalar("SELECT PushedRowID FROM PushedRow WHERE TableName = @TableName AND PDAID = @PDAID",
                    Sql.P("@TableName", table), Sql.P("@PDAID", pdaId));
                if (existing == null)
                {
                    cn.Execute(@"INSERT INTO PushedRow (TableName, PDAID, AgentNumber, RowJson, PushDate, IsProcessed)
                                 VALUES (@TableName, @PDAID, @AgentNumber, @RowJson, @PushDate, 0)",
                        Sql.P("@TableName", table), Sql.P("@PDAID", pdaId), Sql.P("@AgentNumber", agent),
                        Sql.P("@RowJson", row.ToString(Formatting.None)), Sql.P("@PushDate", now));
                    result.Stored++;
                }
                else if (table == "Policy" && cn.Execute(@"UPDATE PushedRow SET RowJson = @RowJson, AgentNumber = @AgentNumber, PushDate = @PushDate,
                                 IsProcessed = 0, ProcessedDate = NULL WHERE PushedRowID = @PushedRowID AND RowJson <> @RowJson",
                        Sql.P("@RowJson", row.ToString(Formatting.None)), Sql.P("@AgentNumber", agent), Sql.P("@PushDate", now),
                        Sql.P("@PushedRowID", existing)) > 0)
                {
                    result.Replaced++;
                }
                else
                {
                    result.Duplicates++;
                }
            }
            return result;
        }

        /// <summary>
        /// An application pushed again (same PDAID, or else the same agent and e-sign number, as a
        /// form the device pulled comes back with a new PDAID) replaces the earlier copy, which
        /// stays processed if it was.
        /// </summary>
        public PushResult StoreApplications(SqliteConnection cn, string agent, string kind, JObject[] applications)
        {
            var result = new PushResult { Received = applications.Length };
            var now = DateTime.Now.ToString("s");
            foreach (var application in applications)
            {
                var pdaId = Json.Text(Field(application, "PDAID"));
                var parameters = new[]
                {
                    Sql.P("@Kind", kind), Sql.P("@AgentNumber", agent), Sql.P("@PDAID", pdaId),
                    Sql.P("@EsignNumber", Json.Text(Field(application, "EsignNumber"))),
                    Sql.P("@Name", Json.Text(Field(application, "Name"))),
                    Sql.P("@Number", Json.Text(Field(application, "Number"))),
                    Sql.P("@Description", Json.Text(Field(application, "Description"))),
                    Sql.P("@CreatedAt", Json.Text(Field(application, "CreatedAt"))),
                    Sql.P("@UpdatedAt", Json.Text(Field(application, "UpdatedAt"))),
                    Sql.P("@Json", Json.Text(Field(application, "Json"))),
                    Sql.P("@UploadDate", now)
                };
                var existing = string.IsNullOrEmpty(pdaId) ? null :
                    cn.Scalar("SELECT PushedApplicationID FROM PushedApplication WHERE PDAID = @PDAID", Sql.P("@PDAID", pdaId)) ??
                    cn.Scalar("SELECT PushedApplicationID FROM PushedApplication WHERE AgentNumber = @AgentNumber AND EsignNumber = @EsignNumber",
                        Sql.P("@AgentNumber", agent), Sql.P("@EsignNumber", Json.Text(Field(application, "EsignNumber"))));
                if (existing == null)
                {
                    cn.Execute(@"INSERT INTO PushedApplication (Kind, AgentNumber, PDAID, EsignNumber, Name, Number, Description, CreatedAt, UpdatedAt, Json, UploadDate, IsProcessed)
                                 VALUES (@Kind, @AgentNumber, @PDAID, @EsignNumber, @Name, @Number, @Description, @CreatedAt, @UpdatedAt, @Json, @UploadDate, 0)",
                        parameters);
                    result.Stored++;
                }
                else
                {
                    cn.Execute(@"UPDATE PushedApplication SET Kind = @Kind, AgentNumber = @AgentNumber, EsignNumber = @EsignNumber, Name = @Name,
                                 Number = @Number, Description = @Description, CreatedAt = @CreatedAt, UpdatedAt = @UpdatedAt, Json = @Json,
                                 UploadDate = @UploadDate WHERE PushedApplicationID = @PushedApplicationID",
                        parameters.Concat(new[] { Sql.P("@PushedApplicationID", existing) }).ToArray());
                    result.Replaced++;
                }
            }
            return result;
        }

        /// <summary>
        /// Processes the rows and applications not yet processed, of one agent or (null) of all.
        /// </summary>
        public ProcessResult ProcessPending(SqliteConnection cn, string agent)
        {
            var result = new ProcessResult();
            var now = DateTime.Now.ToString("s");
            var pending = cn.Rows(@"SELECT PushedRowID, TableName, AgentNumber, RowJson FROM PushedRow
                                    WHERE IsProcessed = 0 AND (@AgentNumber IS NULL OR AgentNumber = @AgentNumber) ORDER BY PushedRowID",
                Sql.P("@AgentNumber", agent));
            var pages = new HashSet<long>();
            foreach (var pushed in pending)
            {
                var table = (string)pushed["TableName"];
                var row = Json.ParseObject((string)pushed["RowJson"]);
                if (table == "Policy")
                {
                    if (UpdatePolicy(cn, row) == 0)
                        result.Unmatched++;
                }
                else
                {
                    Insert(cn, table, row, now);
                    if (table == "Transactions")
                        foreach (var page in PagesOf(cn, row))
                            pages.Add(page);
                }
                cn.Execute("UPDATE PushedRow SET IsProcessed = 1, ProcessedDate = @ProcessedDate WHERE PushedRowID = @PushedRowID",
                    Sql.P("@ProcessedDate", now), Sql.P("@PushedRowID", pushed["PushedRowID"]));
                result.Rows++;
            }
            foreach (var page in pages)
                UpdatePageCollection(cn, page);

            result.Applications = cn.Execute(@"UPDATE PushedApplication SET IsProcessed = 1, ProcessedDate = @ProcessedDate
                                               WHERE IsProcessed = 0 AND (@AgentNumber IS NULL OR AgentNumber = @AgentNumber)",
                Sql.P("@ProcessedDate", now), Sql.P("@AgentNumber", agent));
            return result;
        }

        /// <summary>
        /// The agent's pushed applications (not prospects), processed or not, as GetForms gives
        /// them.
        /// </summary>
        public List<Dictionary<string, object>> Applications(SqliteConnection cn, string agent, bool processed)
        {
            return cn.Rows(@"SELECT Name, Number, Description, Json, PDAID, EsignNumber, CreatedAt, UpdatedAt FROM PushedApplication
                             WHERE AgentNumber = @AgentNumber AND Kind = @Kind AND IsProcessed = @IsProcessed ORDER BY PushedApplicationID",
                    Sql.P("@AgentNumber", agent), Sql.P("@Kind", KIND_APPLICATION), Sql.P("@IsProcessed", processed ? 1 : 0))
                .Select(row => row.ToDictionary(cell => cell.Key, cell => cell.Value == null ? null : (object)Convert.ToString(cell.Value, CultureInfo.InvariantCulture)))
                .ToList();
        }

        /// <summary>
        /// The pushed row's columns that the table has (the device leaves out the key), with the
        /// marks of a processed row.
        /// </summary>
        private static void Insert(SqliteConnection cn, string table, JObject row, string now)
        {
            string key;
            var columns = cn.Columns(table, out key).Where(column => column != key).ToList();
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var column in columns)
            {
                var field = Field(row, column);
                if (field != null)
                    values[column] = Json.ToValue(field);
            }
            if (table != "Audit")
            {
                values["PDABatchStatus"] = "P";
                values["UploadDate"] = now;
                values["SentToMain"] = 1L;
            }
            if (table == "OtherBusiness")
                values["UploadedFlag"] = 1L;

            var names = columns.Where(values.ContainsKey).ToList();
            var sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", Sql.Quote(table),
                string.Join(", ", names.Select(Sql.Quote).ToArray()),
                string.Join(", ", names.Select((name, i) => "@p" + i).ToArray()));
            cn.Execute(sql, names.Select((name, i) => Sql.P("@p" + i, values[name])).ToArray());
        }

        /// <summary>
        /// The device changes a policy's pay day (PayDay, PDUpdated); the policy is found by its
        /// number and plan, as the device finds it.
        /// </summary>
        private static int UpdatePolicy(SqliteConnection cn, JObject row)
        {
            return cn.Execute(@"UPDATE Policy SET PayDay = @PayDay, PDUpdated = @PDUpdated, PDAID = @PDAID
                                WHERE rtrim(PolicyNumber) = rtrim(@PolicyNumber) AND PolicyPlan = @PolicyPlan",
                Sql.P("@PayDay", Json.ToValue(Field(row, "PayDay"))),
                Sql.P("@PDUpdated", Json.ToValue(Field(row, "PDUpdated"))),
                Sql.P("@PDAID", Json.ToValue(Field(row, "PDAID"))),
                Sql.P("@PolicyNumber", Json.Text(Field(row, "PolicyNumber"))),
                Sql.P("@PolicyPlan", Json.Text(Field(row, "PolicyPlan"))));
        }

        private static IEnumerable<long> PagesOf(SqliteConnection cn, JObject transaction)
        {
            return cn.Rows("SELECT DISTINCT PageID FROM Policy WHERE trim(PolicyNumber) = trim(@PolicyNumber) AND trim(PolicyPlan) = trim(@PolicyPlan)",
                    Sql.P("@PolicyNumber", Json.Text(Field(transaction, "PolicyNumber"))),
                    Sql.P("@PolicyPlan", Json.Text(Field(transaction, "PolicyPlan"))))
                .Where(row => row["PageID"] != null)
                .Select(row => Convert.ToInt64(row["PageID"]));
        }

        /// <summary>
        /// The page's collection total as the device works it out: the transactions on the page's
        /// policies that are not paid by EFT.
        /// </summary>
        private static void UpdatePageCollection(SqliteConnection cn, long pageId)
        {
            cn.Execute(@"UPDATE Page SET TotCollection =
                           (SELECT coalesce(sum(Transactions.Amount), 0) FROM Policy
                            LEFT JOIN Transactions ON trim(Transactions.PolicyNumber) = trim(Policy.PolicyNumber)
                                                  AND trim(Transactions.PolicyPlan) = trim(Policy.PolicyPlan)
                            WHERE Policy.PageID = Page.PageID AND Policy.AgentNumber = Page.AgentNumber AND Policy.EFTIndicator = 0)
                         WHERE PageID = @PageID",
                Sql.P("@PageID", pageId));
        }

        private static JToken Field(JObject row, string name)
        {
            var property = row.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return property == null ? null : property.Value;
        }
    }

    public class PushResult
    {
        public int Received;
        public int Stored;
        public int Replaced;
        public int Duplicates;
        public int Rejected;

        public override string ToString()
        {
            return string.Format("received {0}, stored {1}, replaced {2}, duplicates {3}, rejected {4}", Received, Stored, Replaced, Duplicates, Rejected);
        }
    }

    public class ProcessResult
    {
        public int Rows;
        public int Unmatched;
        public int Applications;

        public override string ToString()
        {
            return string.Format("rows {0} (policies not found {1}), applications {2}", Rows, Unmatched, Applications);
        }
    }
}
