using System.Linq;
using IxbeRo.Domain;
using Xunit;

namespace IxbeRo.Tests
{
    public class SearchTests
    {
        [Fact]
        public void ByLastNameFindsEachPolicyOfTheAgent()
        {
            using (var db = new AgentDatabase())
            {
                var results = db.Search.GetSearchResults(new SearchCriteria("1234") { PaidStatus = PaidStatus.All, LastName = "TOR", For = SearchFor.Policy });

                // The policies come in policy-number order, all on page 101.
                Assert.Equal(new[] { "1000101", "1000102", "1000103" }, results.Select(r => r.PolicyNumber).ToArray());
                Assert.All(results, r => Assert.Equal(101, r.PageNumber));
            }
        }

        [Fact]
        public void ByPageGivesOneResultAPageLeavingOutAllEftPages()
        {
            using (var db = new AgentDatabase())
            {
                var results = db.Search.GetSearchResults(new SearchCriteria("1234") { PaidStatus = PaidStatus.All, For = SearchFor.Page });

                // There is one row per page, although page 101 holds three policies.
                Assert.Equal(new[] { 101, 102 }, results.Select(r => r.PageNumber).ToArray());
            }
        }
    }
}
