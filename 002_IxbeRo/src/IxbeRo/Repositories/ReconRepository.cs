using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Domain.Recon;
using IxbeRo.Mappers;
using PelvoFen;

namespace IxbeRo.Repositories
{
    /// <summary>
    /// Builds the reconciliation list of regular and non-regular collections and answers lookups
    /// used before upload.
    /// </summary>
    public class ReconRepository : IRepository
    {
        private readonly Connection _connection;
        private readonly DataRowToRegTransactionMapper _regTransactionMapper;
        private readonly DataRowToNonRegularTransactionMapper _nonRegularTransactionMapper;
        private readonly ILogger _logger;

        public ReconRepository(Connection connection,
                               DataRowToRegTransactionMapper regTransactionMapper,
                               DataRowToNonRegularTransactionMapper nonRegularTransactionMapper,
                               ILogger logger)
        {
            _connection = connection;
            _regTransactionMapper = regTransactionMapper;
            _nonRegularTransactionMapper = nonRegularTransactionMapper;
            _logger = logger;
        }
        /// <summary>
        /// Agents can appear twice when they have pending rows in both tables; the list is not
        /// deduplicated across them.
        /// </summary>
        public IEnumerable<string> GetAgentsWithNotUploadedTransactions()
        {
            const string query = "select distinct agentnumber from Transactions where UploadDate is null";
            var agentNumbers = new List<string>();

            // Assumes GetData never returns null here; unlike elsewhere, the result is used
            // without a check.
            var recordset = _connection.GetData(query);
            if (recordset.Rows.Count > 0)
            {
                agentNumbers.AddRange(recordset.Rows.Cast<DataRow>().Select(regRow => regRow[0].ToString()));
            }

            var query2 = "select distinct agentnumber from OtherBusiness where UploadDate is null";
            var recordset2 = _connection.GetData(query2);
            if (recordset2.Rows.Count > 0)
            {
                agentNumbers.AddRange(recordset2.Rows.Cast<DataRow>().Select(regRow => regRow[0].ToString()));
            }
            return agentNumbers;
        }

        public bool IsNewBusinessCollection(int transactionID)
        {
            var query = string.Format("select CollectionType from OtherBusiness where OtherBusinessID = {0} And CollectionType = 'PRN'", transactionID);
            var records = _connection.GetData(query);
            if (records != null && records.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public List<PaymentTypeDetailsForRecon> GetTransactionsForCriteria(ReconCriteria criteria)
        {
            var query = string.Empty;
            var results = new List<PaymentTypeDetailsForRecon>();
            if (criteria.Status.IsRegularCollectionCompatibleStatus)
            {
                query = GetReconRegularQuery(criteria);

                _logger.Info(string.Format("GetTransactionsForCriteria reg query : {0}", query));

                // Both queries reuse the same @selectedAgent parameter that AddCommonCriteria
                // refers to; with no agent chosen, an empty array is passed and the SQL has no
                // placeholder.
                var empData = _connection.GetData(query, CreateAgentParameters(criteria));

                foreach (DataRow row in empData.Rows)
                {
                    var transaction = _regTransactionMapper.MapFrom(row);
                    // A regular row always has a page through the inner joins, so the page number
                    // is parsed strictly.
                    var pageNumber = int.Parse(row["PageNumber"].ToString());
                    var premium = new Money(Convert.ToDouble(row["PolicyPremium"].ToString()));
                    var result = PaymentTypeDetailsForRecon.CreateFrom(transaction, pageNumber);
                    result.PolicyPremium = premium;
                    results.Add(result);
                }
            }

            if (criteria.Status.IsNewAndOtherCompatibleStatus)
            {
                _logger.Info(string.Format("GetTransactionsForCriteria : reg results count : {0}", results.Count));

                query = GetReconNonRegularQuery(criteria);

                _logger.Info("**************************");
                _logger.Info(string.Format("GetTransactionsForCriteria nonreg query : {0}", query));

                var empData = _connection.GetData(query, CreateAgentParameters(criteria));

                foreach (DataRow row in empData.Rows)
                {
                    var transaction = _nonRegularTransactionMapper.MapFrom(row);
                    var policyApp = row["PolicyAppNumber"].ToString();
                    var pageNumber = 0;
                    // Non-regular rows may have no page; failed parsing leaves 0, which matches
                    // the query's coalesce default.
                    int.TryParse(row["PageNumber"].ToString(), out pageNumber);
                    var result = PaymentTypeDetailsForRecon.CreateFrom(transaction, pageNumber);
                    result.policyAppNumber = policyApp;
                    results.Add(result);
                }
            }
            _logger.Info(string.Format("GetTransactionsForCriteria : number of results : {0}", results.Count));

            return results;
        }

        private DbParameter[] CreateAgentParameters(ReconCriteria criteria)
        {
            if (string.IsNullOrWhiteSpace(criteria.SelectedAgent))
                return new DbParameter[0];

            // Same agent-group rule as the SQL text: an ending of 0 becomes a three-character LIKE
            // prefix, and this must stay in step with AddCommonCriteria choosing LIKE or =.
            var agent = criteria.SelectedAgent.EndsWith("0")
                ? criteria.SelectedAgent.Substring(0, 3) + "%"
                : criteria.SelectedAgent;
            return new DbParameter[] { Connection.CreateParameter("@selectedAgent", agent) };
        }

        private string GetReconRegularQuery(ReconCriteria criteria)
        {
            var where = CreateRegularWhereFrom(criteria);
            var query =
                string.Format(@"select Transactions.*, Page.PageNumber, coalesce(Policy.Premium,0) as PolicyPremium  
                            from Page 
                                INNER JOIN Policy ON Page.PageID = Policy.PageID 
                                INNER JOIN Transactions ON trim(Policy.PolicyNumber) = trim(Transactions.PolicyNumber) 
                            {0} 
                            Order By Transactions.TransactionDate, Transactions.AgentNumber, PageNumber", @where);
            return query;
        }

        private string GetReconNonRegularQuery(ReconCriteria criteria)
        {
            var where = CreateNonRegularWhereFrom(criteria);
            // Only SRO-P collections are joined to a vehicle and its page. The displayed number
            // falls back to Application when the policy number is null or blank.
            var query = string.Format( @"SELECT OtherBusiness.*, coalesce(p.PageNumber, 0) as PageNumber,
                    coalesce(case 
                        when length(trim(OtherBusiness.PolicyNumber)) = 0 or OtherBusiness.PolicyNumber is null 
                        then Application else OtherBusiness.PolicyNumber 
                    end,'') AS PolicyAppNumber
                    FROM OtherBusiness 
                    LEFT JOIN Vehicle v ON OtherBusiness.PolicyNumber = v.PolicyNumber AND OtherBusiness.CollectionType = 'SRO-P'
                    LEFT JOIN Page p ON p.PageId = v.PageId
                    {0}
                    ORDER BY OtherBusiness.TransDate", @where);
            
            return query;
        }

        private string CreateNonRegularWhereFrom(ReconCriteria criteria)
        {
            var whereSoFar = new StringBuilder(" WHERE ");
            AddCommonCriteria(whereSoFar, criteria, OtherBusinessTable.TableName,
                              OtherBusinessTable.Columns.TransDate.Name);

            if (criteria.Status.IsNewAndOtherCompatibleStatus && !string.IsNullOrEmpty(criteria.Status.Condition))
            {
                whereSoFar.Append(criteria.Status.Condition);
            }

            var where = whereSoFar.ToString().Trim();
            where = RemoveIfEndsWith(where.Trim(), "WHERE");
            where = RemoveIfEndsWith(where.Trim(), "and");
            where = RemoveIfEndsWith(where.Trim(), "AND");
            return where;
        }

        /// <summary>
        /// Appends the agent filter and either pending-upload or date-range clauses, each ending in
        /// "and" for the caller to trim.
        /// </summary>
        private void AddCommonCriteria(StringBuilder whereSoFar, ReconCriteria criteria, string tableName, string transactionDateColumnName)
        {
            _logger.Info(string.Format("AddCommonCriteria => criteria.SelectedAgentNumber = {0}",criteria.SelectedAgent));

            if (!string.IsNullOrWhiteSpace(criteria.SelectedAgent))
            {
                var queryAgent = new StringBuilder();
                queryAgent.AppendFormat(" ({0}.AgentNumber",
                    tableName);
                if (criteria.SelectedAgent.EndsWith("0"))
                {
                    queryAgent.Append(" like @selectedAgent) and ");
                }
                else
                {
                    queryAgent.Append(" = @selectedAgent) and ");
                }

                whereSoFar.Append(queryAgent);
            }

            if (!criteria.UseDates)
            {
                whereSoFar.Append(" UploadDate is null and ");
            }
            else
            {
                // The end bound is four seconds before midnight after EndDateTime. For example, an
                // end of the 5th gives "…-05T23:59:56", so the whole end day is included by string
                // comparison of ISO dates.
                whereSoFar.AppendFormat(" {0} BETWEEN '{1}' AND '{2}' and ", transactionDateColumnName,
                               criteria.StartDateTime.ToString("yyyy-MM-dd"), criteria.EndDateTime.AddDays(1).Date.AddSeconds(-4).ToString("s"));
            }
        }

        private string CreateRegularWhereFrom(ReconCriteria criteria)
        {
            var whereSoFar = new StringBuilder(" WHERE ");
            AddCommonCriteria(whereSoFar, criteria, TransactionsTable.TableName, TransactionsTable.Columns.TransactionDate.Name);

            // Policy status conditions apply only to regular collections; the non-regular WHERE
            // never includes them.
            if (criteria.PolicyStatusChosen != PolicyStatus.All)
            {
                whereSoFar.AppendFormat("({0}) and ", criteria.PolicyStatusChosen.GetSearchConditionBy(SearchFor.Policy));
            }

            if (criteria.Status.IsRegularCollectionCompatibleStatus && !string.IsNullOrEmpty(criteria.Status.Condition))
            {
                whereSoFar.Append(criteria.Status.Condition);
            }

            var where = whereSoFar.ToString().Trim();
            where = RemoveIfEndsWith(where.Trim(), "WHERE");
            where = RemoveIfEndsWith(where.Trim(), "and");
            where = RemoveIfEndsWith(where.Trim(), "AND");
            return where;
        }

        private string RemoveIfEndsWith(string query, string end)
        {
            if (query.EndsWith(end))
            {
                query = query.Remove(query.Length - end.Length, end.Length);
            }
            return query;
        }

        public int? GetVehicleCollectionPageNumber(int collectionId, string debit)
        {
            string queryStr1 = string.Format(
                @"SELECT p.PageNumber FROM OtherBusiness t 
                INNER JOIN Vehicle v ON v.PolicyNumber = t.PolicyNumber 
                INNER JOIN Page p ON p.PageID = v.PageId 
                WHERE t.OtherBusinessID = {0} AND t.CollectionType = 'SRO-P' AND p.PageNumber is not NULL",
                collectionId);

            // Takes the first parsable page number; no row gives null.
            return _connection.GetData(queryStr1).Rows.Cast<DataRow>().Select(x =>
            {
                int pn;
                return int.TryParse(x["PageNumber"].ToString(), out pn) ? (int?)pn : null;
            }).FirstOrDefault();
        }
     }
}
