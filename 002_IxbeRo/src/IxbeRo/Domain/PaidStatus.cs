using System;
using System.Collections.Generic;

namespace IxbeRo.Domain {
    /// <summary>
    /// Paid filters for search; each one holds its SQL condition for page searches and for policy
    /// searches.
    /// </summary>
    public class PaidStatus  {
        public static readonly PaidStatus All;
        public static readonly PaidStatus Collected;
        public static readonly PaidStatus UnCollected;
        public static readonly List<PaidStatus> StatusList;
        private string _statusText;
        private string _conditionIfSearchingForPage;
        private string _conditionIfSearchingForPolicy;

        /// <summary>
        /// Case-sensitive after trimming; any other text, or a null, throws.
        /// </summary>
        public static PaidStatus GetStatusFromString(string paidStatusStr) {
            if(All.StatusText.Equals(paidStatusStr.Trim())) {
                return All;
            }
            if (Collected.StatusText.Equals(paidStatusStr.Trim())) {
                return Collected;
            }
            if (UnCollected.StatusText.Equals(paidStatusStr.Trim())) {
                return UnCollected;
            }
            throw new Java.Lang.IllegalArgumentException("paid status passed in is not a valid value");
        }
        static PaidStatus() {
            // All has empty conditions, so it adds no filter.
            All = new PaidStatus("All", string.Empty, string.Empty);
            // These conditions are built from table and column names in IxbeRo.Data, so a
            // renamed column changes the SQL here.
            Collected = new PaidStatus("Collected", PageTotalcollections + " IS NOT NULL AND Page.TotCollection <> 0", TransactionsAmountColumn + " IS NOT NULL");
            // The OR is not wrapped in brackets; a caller that joins it with AND must add them
            // itself or precedence changes the result.
            UnCollected = new PaidStatus("UnCollected", PageTotalcollections + " IS NULL OR Page.TotCollection = 0", TransactionsAmountColumn + " IS NULL ");

            StatusList = new List<PaidStatus>(3);
            StatusList.Add(All);
            StatusList.Add(Collected);
            StatusList.Add(UnCollected);
        }

        public string StatusText {
            get { return _statusText; }
        }

        string ConditionIfSearchingForPage {
            get { return _conditionIfSearchingForPage; }
        }

        string ConditionIfSearchingForPolicy {
            get { return _conditionIfSearchingForPolicy; }
        }

        /// <summary>
        /// Any value other than Page gets the policy condition.
        /// </summary>
        public string GetSearchConditionBy (SearchFor searchingFor) {
            return searchingFor == SearchFor.Page ? ConditionIfSearchingForPage : ConditionIfSearchingForPolicy;
        }
        
        public PaidStatus(string statusText, string conditionIfSearchingForPage, string conditionIfSearchingForPolicy) {
            _statusText = statusText;
            _conditionIfSearchingForPage = conditionIfSearchingForPage;
            _conditionIfSearchingForPolicy = conditionIfSearchingForPolicy;
        }

        /// <summary>
        /// Builds the qualified column name once, on first use, and caches it.
        /// </summary>
        static string TransactionsAmountColumn {
            get {
                if (string.IsNullOrEmpty(_transactionsAmountcolumn)) {
                    var transAmountColumn = new System.Text.StringBuilder(TransactionsTable.TableName);
                    transAmountColumn.Append(".")
                        .Append(TransactionsTable.Columns.Amount.Name);
                    _transactionsAmountcolumn = transAmountColumn.ToString();
                }
                return _transactionsAmountcolumn;
            }
        }

        static string _transactionsAmountcolumn;

        static string PageTotalcollections {
            get {
                if (string.IsNullOrEmpty(_pageTotalcollections)) {
                    var pageTotalCols = new System.Text.StringBuilder(PageTable.TableName);
                    pageTotalCols.Append(".")
                        .Append(PageTable.Columns.TotCollection.Name);
                    _pageTotalcollections = pageTotalCols.ToString();
                }
                return _pageTotalcollections;
            }
        }

        static string PageWorstDLP {
            get {
                if (string.IsNullOrEmpty(_pageWorstDLP)) {
                    var pageWorstDLPCols = new System.Text.StringBuilder(PageTable.TableName);
                    pageWorstDLPCols.Append(".")
                        .Append(PageTable.Columns.WorstDLPMult.Name);
                    _pageWorstDLP = pageWorstDLPCols.ToString();
                }
                return _pageWorstDLP;
            }
        }

        static string PolicyCurDLP {
            get {
                if (string.IsNullOrEmpty(_policyCurDLP)) {
                    var policyCurDLPCol = new System.Text.StringBuilder(PolicyTable.TableName);
                    policyCurDLPCol.Append(".")
                        .Append(PolicyTable.Columns.CurDLPMult.Name);
                    _policyCurDLP = policyCurDLPCol.ToString();
                }
                return _policyCurDLP;
            }
        }

        static string _pageTotalcollections;
        static string _pageWorstDLP;
        static string _policyCurDLP;
    }
}
