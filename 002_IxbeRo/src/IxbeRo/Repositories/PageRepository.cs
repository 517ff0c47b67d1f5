using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data;
using Mono.Data.Sqlite;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Mappers;
using PelvoFen;
using Android.Util;

namespace IxbeRo.Repositories
{
    /// <summary>
    /// Reads and updates pages and their policies for one agent. Dispose disconnects the shared
    /// connection, so the connection is not usable by other holders afterwards.
    /// </summary>
    public class PageRepository:IRepository,IDisposable
    {
        public Connection Connection { get; private set; }
        private readonly DataRowToPageMapper _pageMapper;
        private readonly ILogger _logger;

        public PageRepository(Connection connection,DataRowToPageMapper pageMapper, ILogger logger)
        {
            Connection = connection;
            _pageMapper = pageMapper;
            _logger = logger;
        }

        public Page GetPage(int pageNumber, string agentNumber)
        {
            Page _page = null;

            // Page numbers of zero or below are never looked up and give null without touching the
            // database.
            if (pageNumber <= 0)
                return _page;

            var query = new StringBuilder("SELECT ");
            query.Append(PageTable.TableName + ".* from ");
            query.Append(PageTable.TableName);
            query.Append(" where ");
            query.Append(PageTable.Columns.PageNumber.Name);
            query.Append("=  @pageNumber AND ");
            query.Append(PageTable.Columns.AgentNumber.Name);
            query.Append("= @agentNumber");

            var data = Connection.GetData(query.ToString(), 
                Connection.CreateParameter("@pageNumber", pageNumber), 
                Connection.CreateParameter("@agentNumber", agentNumber));

            // Only an exact single match is mapped; no row or duplicate rows for the same page and
            // agent both give null.
            if (data != null && data.Rows.Count == 1)
            {
                _page = _pageMapper.MapFrom(data.Rows[0]);
            }

            return _page;
        }

        /// <summary>
        /// Looks up the page first so that an unknown page number and agent pair is logged and
        /// reported as false instead of running an update that touches nothing.
        /// </summary>
        public bool UpdatePayDayForAllPolicies(int pageNumber, string agentNumber, int newPayDay)
        {
            var page = GetPage(pageNumber, agentNumber);
            if (page != null)
            {
                _logger.Info("renrelio", "about to update pay day for policies in page number: {0} and agent number: {1}", pageNumber.ToString(), agentNumber);

                var builder = new StringBuilder("UPDATE Policy SET ");
                builder.Append(PolicyTable.Columns.PayDay.Name);
                builder.Append(" = ");
                builder.Append(newPayDay);
                builder.Append(", ");
                builder.Append(PolicyTable.Columns.PDUpdated.Name);
                builder.Append(" = 1 ");
                builder.Append(", ");
                builder.Append("PDAID ");
                // One new GUID is generated per call and written only into rows whose PDAID is
                // null or empty, so every policy on the page that had none shares the same value,
                // and existing values are kept.
                builder.AppendFormat(" = Case When IFNULL(PDAID, '') = '' Then '{0}' Else PDAID End ", Guid.NewGuid().ToString());
                builder.Append(" WHERE ");
                builder.Append(PolicyTable.Columns.PageID.Name);
                builder.Append(" = ");
                // The filter is by page ID alone, so policies on that page are updated whatever
                // their own agent number is.
                builder.Append(page.PageID);

                var rowsAffected = Connection.ExecuteNonQueryIntResult(builder.ToString());
                _logger.Info("renrelio", "update pay day success = {0}; records affected: {1}", (rowsAffected >= 1).ToString(), rowsAffected);

                page = null;

                // True means at least one policy row changed; a page with no policies returns
                // false even though the page exists.
                return rowsAffected >= 1;
            }
            else
            {
                _logger.Error("renrelio", "page not found for page number: {0} and agent number: {1}", pageNumber.ToString(), agentNumber);
                return false;
            }
        }

        /// <summary>
        /// Recalculates the page's collection total, lowest DLP and highest DLP multiplier from its
        /// non-EFT policies and their transactions, then writes them back onto the page.
        /// </summary>
        public bool UpdatePageAfterCollectionMade(int pageNumber, string agentNumber)
        {
            // The left join keeps policies with no transactions, and coalesce turns a page with no
            // payments into a total of 0 rather than null. Policy number and plan are trimmed on
            // both sides because stored values may carry padding.
            var query = string.Format(
@"select 
                        page.agentnumber, 
                        coalesce(sum(Transactions.Amount),0) as TotCollection, 
                        min(policy.DLP) as WorstDLP, 
                        max(policy.CurDLPMult) as WorstDLPMult 
                        from 
                        Policy INNER JOIN Page ON Page.PageID = Policy.PageID and page.agentnumber = policy.agentnumber
                        LEFT JOIN 
                        Transactions ON trim(Transactions.PolicyNumber) = trim(Policy.PolicyNumber) AND  
                        trim(Transactions.PolicyPlan) =  trim(Policy.PolicyPlan)
                        Where 
                        Page.Pagenumber = {0} AND 
                        Policy.EFTIndicator =0 AND 
                        Page.agentnumber = @agentNumber 
                        group by page.pagenumber, page.agentnumber", pageNumber);
            
		    _logger.Info(string.Format("pagerepo : query = {0}",query));
            var data = Connection.GetData(query, Connection.CreateParameter("@agentNumber", agentNumber));
            // Grouping by page number and agent means one row per page; no row, when the page has
            // no non-EFT policies, leaves the page unchanged and returns false.
            if (data != null && data.Rows.Count == 1)
            {
                var row = data.Rows[0];
                var collTotal = 0.0d;
                if (row[1] != null && row[1] != DBNull.Value)
                {
                    // The sum is read back through its text form, so it depends on the string form
                    // of the number parsing in the current culture.
                    collTotal = double.Parse(row[1].ToString());
                }
                // The total and the multiplier are written into the SQL text, while the DLP and
                // agent go in as parameters. The DLP is passed as text, and a null minimum becomes
                // an empty string.
                query = string.Format(CultureInfo.InvariantCulture,
@" Update Page 
set TotCollection = {0}, 
WorstDLP = @worstDLP, 
WorstDLPMult = {1} 
Where 
PageNumber = {2} AND AgentNumber = @agentNumber", collTotal, row[3], pageNumber);

                Log.Info("renrelio", "page update query is : {0}", query);

                // Success requires exactly one page row for the number and agent.
                return Connection.ExecuteNonQueryIntResult(query,
                    new SqliteParameter("@worstDLP", row[2].ToString()),
                    new SqliteParameter("@agentNumber", agentNumber)) == 1;
            }
            return false;
        }

        /// <summary>
        /// Returns the address and name details of the policy flagged as the page's own (IsPage =
        /// 1); any count other than one row gives null.
        /// </summary>
        public PrimaryPolicyPage GetPrimaryPolicyPage(int pageNumber, string agentNumber)
        {
            try
            {
            var query = string.Format(
@"	select 	g.AgentNumber, 
									PageNumber, 
									FirstName,
									LastName,
									PolicyNumber,
									AddressLine1,
									AddressLine2,
									AddressLine3,
									City,
									[State],
									Zip
							from page g
							inner join policy p on p.pageId = g.pageid
							Where IsPage = 1 And g.PageNumber = {0} And g.AgentNumber = @agentNumber ", pageNumber);
            Log.Info("renrelio",string.Format("pagerepo : query = {0}",query));
            var data = Connection.GetData(query, Connection.CreateParameter("@agentNumber", agentNumber));
            
            if (data != null && data.Rows.Count == 1)
            {
                Log.Info("renrelio", "primary policy page info retrieved");
                return new DataRowToPrimaryPolicyPageMapper(null, null).MapFrom(data.Rows[0]);
            }
            return null;
            }
            catch (Exception e)
            {
                // Any failure, including a mapping failure, is rethrown wrapped so the original
                // stays available as the inner exception.
                throw new Exception("IxbeRo.Repositories.",e);
            }
        }

        public void Dispose()
        {
            if (Connection != null)
            {
                Connection.Disconnect();
            }
        }
    }
}
