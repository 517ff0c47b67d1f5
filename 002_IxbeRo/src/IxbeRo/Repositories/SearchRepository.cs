using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Mono.Data.Sqlite;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;
using IxbeRo.Mappers;
using PelvoFen;

namespace IxbeRo.Repositories
{
    /// <summary>
    /// Runs search queries against the local policy and page tables and maps each returned row to a
    /// SearchResult through the injected mapper.
    /// </summary>
    public class SearchRepository : IRepository
    {
        private readonly ILogger _logger;
        private DataRowToSearchResultMapper _searchResultMapper;

        public SearchRepository(Connection connection, ILogger logger,
            DataRowToSearchResultMapper searchResultMapper)
        {
            _logger = logger;
            _searchResultMapper = searchResultMapper;
            Connection = connection;
        }

        public Connection Connection { get; private set; }

        public List<SearchResult> GetResultsFor(SearchCriteria criteriaSet, List<int> pagenumbersToFind)
        {
            var query = GetSearchResultsQuery(criteriaSet, pagenumbersToFind);
            _logger.Info(string.Format("query = {0}",query));
            return PopulateSearchResults(query);
        }

        public List<SearchResult> GetSearchResults(SearchCriteria criteriaSet)
        {
            var qry = GetSearchResultsQuery(criteriaSet);
            _logger.Info(string.Format("query = {0}",qry));
            return PopulateSearchResults(qry);
        }

        /// <summary>
        /// Returns the first row found for the given page and agent number, or null when none
        /// match.
        /// </summary>
        public SearchResult GetFirstSearchResultFor(int pageNumber, string debit)
        {
            var qryFireSearchResult = string.Format(@"
                    SELECT 
                    Policy.FirstName, Policy.LastName, Policy.OrigDLPMult, Policy.AgentNumber, 
                    Policy.DLP, Policy.PolicyNumber, Policy.PolicyPlan, Policy.Premium, Policy.CurDLPMult, 
                    Page.PageNumber, Page.AddressLine1, Page.AddressLine2, Page.AddressLine3, Page.City, 
                    Policy.PayDay, Page.State, Page.Zip, Policy.Phone, Page.TotPremium, Page.TotCollection, 
                    Page.WorstDLP, Page.WorstDLPMult 
                    FROM Page INNER JOIN Policy ON Page.PageID = Policy.PageID 
                    WHERE Page.AgentNumber = @debit AND  ( Page.PageNumber ={0} )",
                pageNumber);
            // A null agent number is bound as an empty string rather than as a null parameter.
            var results = PopulateSearchResults(qryFireSearchResult, new SqliteParameter("@debit", debit ?? string.Empty));
            if (results.Count > 0)
            {
                return results[0];
            }
            return null;
        }

        /// <summary>
        /// Each row of the returned table becomes one SearchResult, in the query's row order. An
        /// empty table gives an empty list.
        /// </summary>
        private List<SearchResult> PopulateSearchResults(string query, params DbParameter[] parameters)
        {
            var dataTable = Connection.GetDataAndThenDisconnect(query, parameters);
            _logger.Info(string.Format("SearchRepository PopulateSearchResults dataTable.Rows.Count = {0}",dataTable.Rows.Count.ToString()));
            var results = dataTable.Rows.Cast<DataRow>().Select(resultRow =>
            {
                return _searchResultMapper.MapFrom(resultRow);
            }).ToList();
            return results;
        }


        private string GetSearchResultsQuery(SearchCriteria criteriaSet, List<int> pagenumbersToFind)
        {
            var builder = new QueryBuilder();
            var policyTable = new PolicyTable();
            builder.SelectItem(policyTable, PolicyTable.Columns.FirstName.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.LastName.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.OrigDLPMult.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.AgentNumber.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.DLP.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.PolicyNumber.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.PolicyPlan.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.Premium.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.CurDLPMult.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.PayDay.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.FaceAmount.Name, false);
            var page = new PageTable();
            builder.SelectItem(page, PageTable.Columns.PageNumber.Name, false);
            builder.SelectItem(page, PageTable.Columns.AddressLine1.Name, false);
            builder.SelectItem(page, PageTable.Columns.AddressLine2.Name, false);
            builder.SelectItem(page, PageTable.Columns.AddressLine3.Name, false);
            builder.SelectItem(page, PageTable.Columns.City.Name, false);
            builder.SelectItem(page, PageTable.Columns.State.Name, false);
            builder.SelectItem(page, PageTable.Columns.Zip.Name, false);
            builder.SelectItem(policyTable, PolicyTable.Columns.Phone.Name, false);
            // A policy search sums transaction amounts per policy. Every other selected column
            // must then appear in the GROUP BY list below, so keep both lists in step when adding
            // or removing a column.
            if (criteriaSet.For == SearchFor.Policy)
            {
                builder.SelectItem("Sum(Transactions.Amount)", "Amount", false);
            }
            else
            {
                builder.SelectItem(page, PageTable.Columns.TotPremium.Name, false);
                builder.SelectItem(page, PageTable.Columns.TotCollection.Name, false);
                builder.SelectItem(page, PageTable.Columns.WorstDLP.Name, false);
                builder.SelectItem(page, PageTable.Columns.WorstDLPMult.Name, false);
            }
            AddConditionsToSearchQueryBasedOnSearchCriteria(criteriaSet, ref builder);
            _logger.Info(string.Format("page.AgentNumber = '{0}'", criteriaSet.SelectedAgentNumber));
            // A null or empty list adds no page filter. The page numbers are OR'd together inside
            // one bracket so they don't combine with the ANDed conditions around them. For
            // example, [3, 7] becomes (PageNumber =3 OR PageNumber =7).
            if (pagenumbersToFind != null && pagenumbersToFind.Count > 0)
            {
                builder.BraketStart();
                foreach (var t in pagenumbersToFind)
                {
                    // Every entry but the last carries a trailing OR, so the bracket ends on a
                    // complete condition.
                    if (pagenumbersToFind.IndexOf(t) != (pagenumbersToFind.Count - 1))
                    {
                        builder.AddCondition(page, PageTable.Columns.PageNumber.Name, "=" + t + " OR");
                        _logger.Info(string.Format(" and page.pageNumber = '{0}'", t));
                    }
                    else
                    {
                        builder.AddCondition(page, PageTable.Columns.PageNumber.Name, "=" + t);
                    }
                }
                builder.BraketEnd();
            }
            // A page search returns only the policy rows marked as the page entry. Any other
            // search leaves out policies with EFTIndicator set.
            if (criteriaSet.For == SearchFor.Page)
            {
                builder.AddCondition(policyTable, PolicyTable.Columns.IsPage.Name, "=1");
            }
            else
            {
                builder.AddCondition(policyTable, PolicyTable.Columns.EFTIndicator.Name, "=0");
                _logger.Info(string.Format(" and Policy.EFTIndicator = 0"));
            }
            // These GROUP BY columns mirror the SELECT list above, one-for-one, so each policy
            // gives exactly one row with its summed transaction amount.
            if (criteriaSet.For == SearchFor.Policy)
            {
                builder.GroupBy(policyTable, PolicyTable.Columns.FirstName.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.LastName.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.OrigDLPMult.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.AgentNumber.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.DLP.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.PolicyNumber.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.PolicyPlan.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.Premium.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.CurDLPMult.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.PayDay.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.FaceAmount.Name);
                builder.GroupBy(page, PageTable.Columns.PageNumber.Name);
                builder.GroupBy(page, PageTable.Columns.AddressLine1.Name);
                builder.GroupBy(page, PageTable.Columns.AddressLine2.Name);
                builder.GroupBy(page, PageTable.Columns.AddressLine3.Name);
                builder.GroupBy(page, PageTable.Columns.City.Name);
                builder.GroupBy(page, PageTable.Columns.State.Name);
                builder.GroupBy(page, PageTable.Columns.Zip.Name);
                builder.GroupBy(policyTable, PolicyTable.Columns.Phone.Name);
            }
            else
            {
                // For page searches, a row is kept in two cases. Its premium differs from the page
                // total and the page is not all-EFT, or its premium equals the page total and the
                // policy itself is not EFT.
                builder.AddCondition(@"( 
                        (
                            (Policy.Premium <> Page.TotPremium) and Page.IsAllEFT IS NULL
                        ) 
                        OR 
                        (
                            (Policy.Premium = Page.TotPremium) and Policy.EFTIndicator = 0
                        ) 
                    )");
            }

            // Results are ordered by agent, then page, then policy number, all ascending.
            builder.OrderBy(policyTable, PolicyTable.Columns.AgentNumber.Name, true);
            builder.OrderBy(page, PageTable.Columns.PageNumber.Name, true);
            builder.OrderBy(policyTable, PolicyTable.Columns.PolicyNumber.Name, true);
            // Policy searches select Sum(Transactions.Amount), so they need the join that includes
            // Transactions.
            if (criteriaSet.For == SearchFor.Policy)
            {
                return builder.BuildSelect(Join.PagePolicyTransaction);
            }
            // The reversals filter tests Transactions.Amount, so a page search also needs the
            // transaction join when that filter is on.
            if (criteriaSet.ReversalsOnly)
            {
                return builder.BuildSelect(Join.PagePolicyTransaction);

            }
            return builder.BuildSelect(Join.PagePolicy);
        }

        /// <summary>
        /// Turns the single optional page number on the criteria into the list form used by the
        /// main query builder.
        /// </summary>
        private string GetSearchResultsQuery(SearchCriteria criteriaSet)
        {
            var pageNumbers = new List<int>(1);
            // A null page number, -1 or int.MinValue all mean that no page was chosen, and then
            // the list stays empty.
            if (criteriaSet.PageNumber.HasValue &&
                criteriaSet.PageNumber != -1 &&
                criteriaSet.PageNumber != int.MinValue)
            {
                pageNumbers.Add(criteriaSet.PageNumber.Value);
            }
            return GetSearchResultsQuery(criteriaSet, pageNumbers);
        }

        /// <summary>
        /// Builds a distinct page-number query over the same criteria. The result lets the caller
        /// see how many pages match.
        /// </summary>
        public string GetQueryToCheckIfOnlyOneRecordInResultSet(SearchCriteria criteriaSet)
        {
            var builder = new QueryBuilder();
            builder.SelectItem(new PageTable(), PageTable.Columns.PageNumber.Name, true);
            AddConditionsToSearchQueryBasedOnSearchCriteria(criteriaSet, ref builder, false);
            // Only -1 is treated here as no page chosen.
            if (criteriaSet.PageNumber.HasValue &&
                criteriaSet.PageNumber != -1)
            {
                builder.AddCondition(new PageTable(), PageTable.Columns.PageNumber.Name, "=" + criteriaSet.PageNumber);
            }

            builder.AddCondition(@"( ((Policy.Premium <> Page.TotPremium OR (Page.TotPremium IS NULL AND Page.TotPremium IS NOT NULL) OR (Page.TotPremium IS NOT NULL AND Page.TotPremium IS NULL)) and Page.IsAllEFT IS NULL) or ((Policy.Premium = Page.TotPremium OR (Page.TotPremium IS NULL AND Page.TotPremium IS NULL) OR (Page.TotPremium IS NOT NULL AND Page.TotPremium IS NOT NULL)) and Policy.EFTIndicator = 0) )");
            return builder.BuildSelect(Join.PagePolicyTransaction);
        }

        /// <summary>
        /// Lists the distinct page numbers, ascending, for the agent, paid status and search type
        /// on the criteria. Name, phone and other filters are not applied.
        /// </summary>
        public string GetQueryToRetrieveAllPageNumbersForCriteria(SearchCriteria criteriaSet)
        {
            var qry = string.Empty;
            var builder = new QueryBuilder();
            var page = new PageTable();
            builder.SelectItem(page, PageTable.Columns.PageNumber.Name, true);
            if (!string.IsNullOrWhiteSpace(criteriaSet.SelectedAgentNumber))
            {
                // Single quotes are doubled so the agent number stays inside the SQL literal. For
                // example, O'Neil becomes 'O''Neil'.
                builder.AddCondition(page, PageTable.Columns.AgentNumber.Name, string.Format("='{0}'", criteriaSet.SelectedAgentNumber.Replace("'", "''")));
            }
            var policy = new PolicyTable();
            if (criteriaSet.For == SearchFor.Page)
            {
                builder.AddCondition(policy, PolicyTable.Columns.IsPage.Name, "=1");
            }
            builder.AddCondition(policy, PolicyTable.Columns.EFTIndicator.Name, "=0");
            builder.OrderBy(page, PageTable.Columns.PageNumber.Name, true);
            // The paid-status condition is built with the transaction join. Without a paid-status
            // filter, the cheaper page-to-policy join is enough.
            if (criteriaSet.PaidStatus != PaidStatus.All)
            {
                builder.BraketStart();
                builder.AddCondition(criteriaSet.PaidStatus.GetSearchConditionBy(criteriaSet.For));
                builder.BraketEnd();
                qry = builder.BuildSelect(Join.PagePolicyTransaction);
            }
            else
            {
                qry = builder.BuildSelect(Join.PagePolicy);
            }
            return qry;
        }

        /// <summary>
        /// Adds every criterion that is set as an ANDed condition on the builder. A null builder or
        /// null criteria adds nothing. Empty text fields are skipped, so empty criteria filter on
        /// nothing.
        /// </summary>
        public void AddConditionsToSearchQueryBasedOnSearchCriteria(SearchCriteria criteria, ref QueryBuilder qryBuilder, bool selectMoreThanOneRecord = true)
        {
            if (qryBuilder == null)
            {
                return;
            }
            if (criteria == null)
            {
                return;
            }
            var policy = new PolicyTable();
            // Text fields are matched with LIKE conditions, and only when a value is given.
            QueryBuilder.AddLikeConditionIfValueNotNullOrEmpty(policy, ref qryBuilder, PolicyTable.Columns.FirstName.Name, criteria.FirstName);
            QueryBuilder.AddLikeConditionIfValueNotNullOrEmpty(policy, ref qryBuilder, PolicyTable.Columns.LastName.Name, criteria.LastName);
            QueryBuilder.AddLikeConditionIfValueNotNullOrEmpty(policy, ref qryBuilder, PolicyTable.Columns.Phone.Name, criteria.Telephone);
            QueryBuilder.AddLikeConditionIfValueNotNullOrEmpty(policy, ref qryBuilder, PolicyTable.Columns.PolicyNumber.Name, criteria.PolicyNumber);

            // PaidStatus.All and PolicyStatus.All mean no filter. Any other value supplies its own
            // condition for the current search type, bracketed so it groups as one unit.
            bool policyPayStatusIsSpecified = criteria.PaidStatus != PaidStatus.All;
            if (policyPayStatusIsSpecified)
            {
                qryBuilder.BraketStart();
                qryBuilder.AddCondition(criteria.PaidStatus.GetSearchConditionBy(criteria.For));
                qryBuilder.BraketEnd();
            }
            bool policyActiveStatusIsSpecified = criteria.StatusChosen != PolicyStatus.All;
            if (policyActiveStatusIsSpecified)
            {
                qryBuilder.BraketStart();
                qryBuilder.AddCondition(criteria.StatusChosen.GetSearchConditionBy(criteria.For));
                qryBuilder.BraketEnd();
            }
            // The pay-day range is inclusive at both ends. For example, MinPayDay 5 and MaxPayDay
            // 15 keep pay days 5 through 15.
            if (criteria.UsePayDates)
            {
                qryBuilder.BraketStart();
                qryBuilder.AddCondition(new PolicyTable(), PolicyTable.Columns.PayDay.Name, string.Format(" >= {0} ", criteria.MinPayDay));
                qryBuilder.AddCondition(new PolicyTable(), PolicyTable.Columns.PayDay.Name, string.Format(" <= {0} ", criteria.MaxPayDay));
                qryBuilder.BraketEnd();
            }

            var page = new PageTable();
            if (!string.IsNullOrWhiteSpace(criteria.SelectedAgentNumber))
            {
                qryBuilder.AddCondition(page, PageTable.Columns.AgentNumber.Name, string.Format("='{0}'", criteria.SelectedAgentNumber.Replace("'", "''")));
            }
            // Keeps only negative transaction amounts. The query must therefore be built with a
            // join that includes Transactions.
            if (criteria.ReversalsOnly)
            {
                qryBuilder.AddCondition(new TransactionsTable(), TransactionsTable.Columns.Amount.Name, " < 0 ");
            }
            // LastIssue is matched as a 1 flag.
            if (criteria.LastIssueOnly)
            {
                qryBuilder.AddCondition(new PolicyTable(), PolicyTable.Columns.LastIssue.Name, "=1");
            }
        }
    }
}
