using Android.Content;
using IxbeRo.Domain;
using IxbeRo.Domain.Search;

namespace SyraRix.Bundlers
{
    /// <summary>
    /// Copies a search result to Intent extras and rebuilds it, along with its name and address
    /// objects.
    /// </summary>
    public class SearchResultBundler : IBundler<SearchResult>
    {
        private readonly Intent _intent;

        public SearchResultBundler(Intent intent)
        {
            _intent = intent;
        }

        public void Bundle(SearchResult result)
        {
            _intent.PutExtra("AgentNumber", result.AgentNumber);
            _intent.PutExtra("CollectingAgentNumber", result.CollectionAgentNumber);
            _intent.PutExtra("FirstName", result.InsuredDetails.FirstName);
            _intent.PutExtra("LastName", result.InsuredDetails.LastName);
            _intent.PutExtra("Phone", result.InsuredDetails.Phone);
            _intent.PutExtra("Address1", result.FullAddress.Address1);
            _intent.PutExtra("Address2", result.FullAddress.Address2);
            _intent.PutExtra("Address3", result.FullAddress.Address3);
            _intent.PutExtra("City", result.FullAddress.City);
            _intent.PutExtra("State", result.FullAddress.State);
            _intent.PutExtra("Zip", result.FullAddress.Zip);
            // PageNumber and PayDay are read as int, so they must be stored as int.
            _intent.PutExtra("PageNumber", result.PageNumber);
            _intent.PutExtra("PolicyNumber", result.PolicyNumber);
            _intent.PutExtra("PolicyPlan", result.PolicyPlan);
            _intent.PutExtra("PayDay", result.PayDay);
        }

        public SearchResult UnBundle()
        {
            var agentNumber = _intent.GetStringExtra("AgentNumber");
            var collectingAgentNumber = _intent.GetStringExtra("CollectingAgentNumber");
            var firstName = _intent.GetStringExtra("FirstName");
            var lastName = _intent.GetStringExtra("LastName");
            var phone = _intent.GetStringExtra("Phone");
            var address1 = _intent.GetStringExtra("Address1");
            var address2 = _intent.GetStringExtra("Address2");
            var address3 = _intent.GetStringExtra("Address3");
            var city = _intent.GetStringExtra("City");
            var state = _intent.GetStringExtra("State");
            var zip = _intent.GetStringExtra("Zip");
            // Missing page number and pay day read back as -1.
            var pageNumber = _intent.GetIntExtra("PageNumber", -1);
            var planNumber = _intent.GetStringExtra("PolicyNumber");
            var planType = _intent.GetStringExtra("PolicyPlan");
            var payDay = _intent.GetIntExtra("PayDay", -1);

            var result = new SearchResult()
            {
                AgentNumber = agentNumber,
                CollectionAgentNumber = collectingAgentNumber,
                InsuredDetails = new InsuredDetails(firstName, lastName, phone),
                FullAddress = new Address(address1, address2, address3, city, state, zip),
                PageNumber = pageNumber,
                PolicyNumber = planNumber,
                PolicyPlan = planType,
                PayDay = payDay
            };

            return result;
        }
    }
}
