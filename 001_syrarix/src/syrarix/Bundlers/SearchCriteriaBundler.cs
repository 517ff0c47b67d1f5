using Android.Content;
using IxbeRo.Domain;

namespace SyraRix.Bundlers
{
    /// <summary>
    /// Search filters are passed as Intent extras. Null values and enums are encoded so that they
    /// survive the round trip.
    /// </summary>
    public class SearchCriteriaBundler : IBundler<SearchCriteria>
    {
        private Intent _intent;

        public SearchCriteriaBundler(Intent intent)
        {
            _intent = intent;
        }

        public void Bundle(SearchCriteria options)
        {
            _intent.PutExtra("Agent", options.SelectedAgentNumber);
            _intent.PutExtra("FirstName", options.FirstName);
            _intent.PutExtra("LastName", options.LastName);
            _intent.PutExtra("PolicyNumber", options.PolicyNumber);
            // A null page number is stored as int.MinValue and turned back into null when read.
            _intent.PutExtra("PageNumber", options.PageNumber.HasValue ? options.PageNumber.Value : int.MinValue);
            _intent.PutExtra("LastIssueOnly", options.LastIssueOnly);
            _intent.PutExtra("ReversalsOnly", options.ReversalsOnly);
            _intent.PutExtra("PaidStatus", options.PaidStatus.StatusText);
            _intent.PutExtra("PolicyStatus", options.StatusChosen.StatusText);
            _intent.PutExtra("Phone", options.Telephone);
            // The For value is stored as a bool, where true means Agent. Every other value reads
            // back as Collector.
            _intent.PutExtra("ResultType", options.For == SearchFor.Page);
            _intent.PutExtra("UsePayDates", options.UsePayDates);
            _intent.PutExtra("MinPayDay", (int)options.MinPayDay);
            _intent.PutExtra("MaxPayDay", (int)options.MaxPayDay);
        }

        public SearchCriteria UnBundle()
        {
            var selectedAgentNumber = _intent.GetStringExtra("Agent");
            var firstName = _intent.GetStringExtra("FirstName");
            var lastName = _intent.GetStringExtra("LastName");
            var policyNumber = _intent.GetStringExtra("PolicyNumber");
            var policyStatus = _intent.GetStringExtra("PolicyStatus");
            var paidStatus = _intent.GetStringExtra("PaidStatus");
            var telephone = _intent.GetStringExtra("Phone");
            var forResult = _intent.GetBooleanExtra("ResultType", false);
            var lastIssue = _intent.GetBooleanExtra("LastIssueOnly", false);
            var reversalOnly = _intent.GetBooleanExtra("ReversalsOnly", false);
            var pageN = _intent.GetIntExtra("PageNumber", int.MinValue);
            var usePayDates = _intent.GetBooleanExtra("UsePayDates", false);
            var minPayDay = _intent.GetIntExtra("MinPayDay", 1);
            // Pay days are stored as int and cut back to a byte. Missing values become 1.
            var maxPayDay = _intent.GetIntExtra("MaxPayDay", 1);

            var sc = new SearchCriteria(selectedAgentNumber)
                {
                    FirstName = firstName,
                    LastName = lastName,
                    PolicyNumber = policyNumber,
                    Telephone = telephone
                };
            sc.PageNumber = pageN != int.MinValue ? pageN : (int?)null;
            sc.LastIssueOnly = lastIssue;
            sc.ReversalsOnly = reversalOnly;
            sc.For = forResult ? SearchFor.Page : SearchFor.Policy;
            sc.PaidStatus = PaidStatus.GetStatusFromString(paidStatus);
            sc.StatusChosen = PolicyStatus.GetPolicyStatus(policyStatus);
            sc.UsePayDates = usePayDates;
            sc.MinPayDay = (byte) minPayDay;
            sc.MaxPayDay = (byte) maxPayDay;

            return sc;
        }
    }
}
