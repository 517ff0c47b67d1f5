using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Mappers;
using PelvoFen;

namespace IxbeRo.Repositories
{
    /// <summary>
    /// Reads and updates Policy rows and reads premium totals for an agent or an agent group.
    /// </summary>
    public class PolicyRepository:IRepository
    {
        public Connection Connection { get; private set; }
        private readonly DataRowToPolicyMapper _policyMapper;
        private readonly ILogger _logger;

        public PolicyRepository(Connection connection, DataRowToPolicyMapper policyMapper, PelvoFen.ILogger logger)
        {
            Connection = connection;
            _policyMapper = policyMapper;
            _logger = logger;
        }

        /// <summary>
        /// Only non-EFT policies are returned, and each one runs an extra query for its collected
        /// total.
        /// </summary>
        public List<Policy> GetPoliciesFor(int pageID)
        {
            var policies = new List<Policy>();

            var query = new StringBuilder("SELECT ");
            query.Append("P.* FROM ");
            query.Append(PolicyTable.TableName + " P ");
            query.Append(" WHERE P.");
            query.Append(PolicyTable.Columns.PageID);
            query.Append("= @pageID and ");
            query.Append(PolicyTable.Columns.EFTIndicator.Name);
            query.Append("= 0 ");

            var data = Connection.GetData(query.ToString(),
                Connection.CreateParameter("@pageID", pageID));

            if (data != null && data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    var policy = _policyMapper.MapFrom(row);
                    policy.TotalCollected = GetTotalCollectedOnPolicy(policy);

                    policies.Add(policy);
                }
            }
            return policies;
        }

        /// <summary>
        /// A null policy or one with no transactions gives a total of zero.
        /// </summary>
        public Money GetTotalCollectedOnPolicy(Policy policy)
        {
            var collection = new Money(0);

            if (policy == null)
                return collection;

            var query = new StringBuilder("SELECT Sum(Amount) AS TotalCollected FROM ");
            // Matches on the trimmed policy number only, so transactions under every plan of that
            // number are summed together.
            query.AppendFormat("{0} WHERE PolicyNumber = @policyNumber", TransactionsTable.TableName);

            var total = Connection.ExecuteScalar(query.ToString(),
                Connection.CreateParameter("@policyNumber", policy.PolicyNumber.Trim()));

            if (total != DBNull.Value && total != null)
                collection = new Money(Convert.ToDouble(total));

            return collection;
        }

        private void AttachNonCashPaymentsToTransaction(Transaction transaction ,List<NonCashOption> nonCashOptions)
        {
            if (transaction == null)
                return;

            if (nonCashOptions != null && nonCashOptions.Count > 0)
            {
                if (nonCashOptions.Count == 1)
                {
                    transaction.NonCashOption1 = nonCashOptions[0];
                }
                if (nonCashOptions.Count == 2)
                {
                    transaction.NonCashOption1 = nonCashOptions[0];
                    transaction.NonCashOption2 = nonCashOptions[1];
                }
                if (nonCashOptions.Count == 3)
                {
                    transaction.NonCashOption1 = nonCashOptions[0];
                    transaction.NonCashOption2 = nonCashOptions[1];
                    transaction.NonCashOption3 = nonCashOptions[2];
                }
            }
        }

        /// <summary>
        /// The connection is passed in rather than using the repository's own, so the update can
        /// run on a connection the caller controls.
        /// </summary>
        public bool UpdatePolicyDLPwith(Connection connection, int newDLPMult, string policyNumber, string policyPlan,
            bool voidingPolicyCollection)
        {
            var query = GetQueryToUpdatePolicyDLP(policyNumber, policyPlan, newDLPMult, voidingPolicyCollection);

            _logger.Info(string.Format("about to execute : {0}", query));

            // Anything but exactly one row changed counts as failure, including a number and plan
            // pair that matches several rows.
            if (connection.ExecuteNonQueryIntResult(query,
                    new SqliteParameter("@policyNumber", policyNumber.Trim()),
                    new SqliteParameter("@policyPlan", policyPlan.Trim())) != 1)
                return false;

            return true;
        }

        private string GetQueryToUpdatePolicyDLP(string policyNumber, string policyPlan, int newDLPMult, bool voidingPolicyCollection)
        {
            var query = new StringBuilder();
            query.Append("Update ");
            query.Append(PolicyTable.TableName);
            query.Append(" set ");
            query.Append(PolicyTable.Columns.CurDLPMult.Name);
            query.Append(" = ");
            query.Append(PolicyTable.Columns.CurDLPMult.Name);
            // A normal collection lowers CurDLPMult by newDLPMult, and voiding a collection adds
            // it back. For example, 3 with a multiplier of 1 becomes 2, and a void returns it to
            // 3.
            if (!voidingPolicyCollection)
            {
                query.Append(" - ");
            }
            else
            {
                query.Append(" + ");
            }
            query.Append(newDLPMult);
            query.Append(" Where ");
            query.AppendFormat("TRIM({0})", PolicyTable.Columns.PolicyNumber.Name);
            query.Append(" = @policyNumber AND ");
            query.AppendFormat("TRIM({0})", PolicyTable.Columns.PolicyPlan.Name);
            query.Append(" = @policyPlan");
            return query.ToString();
        }


        public Money GetTotalDebitFor(string agentNumber)
        {
            var parameters = new List<DbParameter>();
            var query = new StringBuilder(" SELECT SUM(Premium) ");
            query.Append(" From ");
            query.Append(PolicyTable.TableName);
            if (!string.IsNullOrEmpty(agentNumber))
            {
                query.Append(" WHERE ");
                query.Append(PolicyTable.Columns.AgentNumber.Name);
                // An agent number ending in 0 stands for a group: its first three characters
                // become a LIKE prefix. For example, "1230" matches every agent starting "123".
                // The number must be at least three characters long, or Substring throws.
                if (agentNumber.EndsWith("0"))
                {
                    query.Append(" like @agentNumber ");
                    parameters.Add(Connection.CreateParameter("@agentNumber", agentNumber.Substring(0, 3) + "%"));
                }
                else
                {
                    query.Append(" = @agentNumber ");
                    parameters.Add(Connection.CreateParameter("@agentNumber", agentNumber));
                }
            }

            var total = Connection.ExecuteScalar(query.ToString(), parameters.ToArray());

            var debit = new Money(0);
            // The cast assumes SQLite returns a double for SUM. An all-integer Premium column
            // would give a long and throw here.
            if (total != DBNull.Value && total != null)
                debit = new Money((double)total);

            return debit;
        }

        /// <summary>
        /// Sums premiums of policies whose CurDLPMult is at least 2, for one agent, an agent group
        /// or all agents; with no rows the result is 0.0.
        /// </summary>
        public Money GetEvenDateBy(string agentNumber)
        {
            var parameters = new List<DbParameter>();
            var query = new StringBuilder();
            query.AppendFormat("Select Coalesce(SUM({0}), 0.0) From {1} As P",
                PolicyTable.Columns.Premium.Name, PolicyTable.TableName);
            query.Append(" WHERE ");

            if (!string.IsNullOrWhiteSpace(agentNumber))
            {
                query.AppendFormat(" P.{0} ",
                    PolicyTable.Columns.AgentNumber.Name);
                if (agentNumber.EndsWith("0"))
                {
                    query.Append(" like @agentNumber and ");
                    parameters.Add(Connection.CreateParameter("@agentNumber", agentNumber.Substring(0, 3) + "%"));
                }
                else
                {
                    query.Append(" = @agentNumber and ");
                    parameters.Add(Connection.CreateParameter("@agentNumber", agentNumber));
                }
            }

            query.AppendFormat("P.{0} >= 2 AND ",
                PolicyTable.Columns.CurDLPMult.Name);

            // Each clause ends with a dangling "and"/"AND" or a bare WHERE, which is trimmed from
            // the end so the SQL is valid for any filter combination.
            var sql = query.ToString();
            sql = RemoveIfEndsWith(sql, " WHERE ");
            sql = RemoveIfEndsWith(sql, " and ");
            sql = RemoveIfEndsWith(sql, " AND ");

            var evendate = new Money(0);
            // This call disconnects afterwards, so the repository's connection is closed once it
            // returns.
            var total = Connection.ExecuteScalarThenDisconnect(sql, parameters.ToArray());
            if (total != DBNull.Value && total != null)
                evendate = new Money((double)total);
            return evendate;
        }

        private string RemoveIfEndsWith(string query, string end)
        {
            if (query.EndsWith(end))
            {
                query = query.Remove(query.Length - end.Length, end.Length);
            }
            return query;
        }

        public bool UpdatePayDay(string policyNumber, string policyPlan, int newPayDay)
        {
            var query = new StringBuilder("UPDATE Policy SET ");
            query.Append(PolicyTable.Columns.PayDay.Name);
            query.Append(" = ");
            query.Append(newPayDay);
            query.Append(", ");
            query.Append(PolicyTable.Columns.PDUpdated.Name);
            query.Append(" = 1 ");
            query.Append(", ");
            query.Append("PDAID ");
            query.AppendFormat(" = Case When IFNULL(PDAID, '') = '' Then '{0}' Else PDAID End ", Guid.NewGuid().ToString());
            query.Append(" WHERE ");
            // Only the right side is trimmed on both the column and the parameter, so leading
            // spaces still have to match exactly. The plan is compared untrimmed.
            query.AppendFormat("Rtrim({0})", PolicyTable.Columns.PolicyNumber.Name);
            query.Append(" = Rtrim(@policyNumber)");            
            query.Append(" AND ");
            query.Append(PolicyTable.Columns.PolicyPlan.Name);
            query.Append(" = @policyPlan ");

            var rows = Connection.ExecuteNonQueryIntResult(query.ToString(),
                new SqliteParameter("@policyNumber", policyNumber),
                new SqliteParameter("@policyPlan", policyPlan));
            // Only a single updated row counts as success.
            return rows == 1;
        }

        public bool UpdatePayDayForEntirePagePolicies(int PageID, int newPayDay)
        {
            var query = new StringBuilder("UPDATE Policy SET ");
            query.Append(PolicyTable.Columns.PayDay.Name);
            query.Append(" = ");
            query.Append(newPayDay);
            query.Append(", ");
            query.Append(PolicyTable.Columns.PDUpdated.Name);
            query.Append(" = 1 ");
            query.Append(", ");
            query.Append("PDAID ");
            query.AppendFormat(" = Case When IFNULL(PDAID, '') = '' Then '{0}' Else PDAID End ", Guid.NewGuid().ToString());
            query.Append(" WHERE ");
            query.Append(PolicyTable.Columns.PageID.Name);
            query.AppendFormat(" = {0}",
                PageID);

            var rows = Connection.ExecuteNonQueryIntResult(query.ToString());
            // True when at least one policy on the page was updated; an empty page gives false.
            return rows >= 1;
        }
    }
}
