using System.Linq;
using IxbeRo.Domain;
using Xunit;

namespace IxbeRo.Tests
{
    public class SearchQueryTests
    {
        // One filter of the search screen at a time, on agent 1234's seed with the given change.
        [Theory]
        [InlineData("Policy", "FirstName", "ROS", "", "1000103")]
        [InlineData("Policy", "PolicyNumber", "1000201", "", "1000201")]
        [InlineData("Policy", "PageNumber", "102", "", "1000201")]
        [InlineData("Policy", "Paid", "Collected", "", "1000201")]
        [InlineData("Policy", "Paid", "UnCollected", "", "1000101 1000102 1000103")]
        [InlineData("Policy", "Status", "C = DLP", "UPDATE Policy SET CurDLPMult = 0 WHERE PolicyNumber = '1000102'", "1000102")]
        [InlineData("Policy", "Status", "O -2 DLP", "UPDATE Policy SET OrigDLPMult = 1 WHERE PolicyNumber <> '1000102'", "1000102")]
        [InlineData("Policy", "PayDays", "10-20", "", "1000201")]
        [InlineData("Policy", "LastIssue", "", "", "1000101 1000201")]
        [InlineData("Policy", "Reversals", "", "INSERT INTO Transactions (Amount, AgentNumber, PolicyNumber, PolicyPlan) VALUES (-20, '1234', '1000102', '01203')", "1000102")]
        [InlineData("Page", "Paid", "Collected", "", "102")]
        [InlineData("Page", "Paid", "UnCollected", "", "101")]
        [InlineData("Page", "Status", "C -1 DLP", "UPDATE Page SET WorstDLPMult = 1 WHERE PageNumber = 101", "101")]
        [InlineData("Page", "PayDays", "1-10", "", "101")]
        public void EachFilterKeepsOnlyTheMatchingRows(string resultsBy, string filter, string value, string change, string expected)
        {
            using (var db = new AgentDatabase())
            {
                // The change is SQL run on the database file before the search, so that one row
                // alone meets the filter.
                if (change != "")
                    AgentDatabase.Exec(db.Path_, change);
                // PaidStatus.All is the base so only the filter under test narrows the rows; the
                // Paid cases overwrite it.
                var criteria = new SearchCriteria("1234") { PaidStatus = PaidStatus.All, For = resultsBy == "Page" ? SearchFor.Page : SearchFor.Policy };
                switch (filter)
                {
                    case "FirstName": criteria.FirstName = value; break;
                    case "PolicyNumber": criteria.PolicyNumber = value; break;
                    case "PageNumber": criteria.PageNumber = int.Parse(value); break;
                    case "Paid": criteria.PaidStatus = PaidStatus.GetStatusFromString(value); break;
                    case "Status": criteria.StatusChosen = PolicyStatus.GetPolicyStatus(value); break;
                    case "PayDays":
                        criteria.UsePayDates = true;
                        // "10-20" gives a pay-day range from 10 to 20.
                        criteria.MinPayDay = byte.Parse(value.Split('-')[0]);
                        criteria.MaxPayDay = byte.Parse(value.Split('-')[1]);
                        break;
                    case "LastIssue": criteria.LastIssueOnly = true; break;
                    case "Reversals": criteria.ReversalsOnly = true; break;
                }

                var results = db.Search.GetSearchResults(criteria);

                // Results are joined in the order returned, so the expected list also checks the
                // order.
                Assert.Equal(expected, string.Join(" ", results.Select(r => resultsBy == "Page" ? r.PageNumber.ToString() : r.PolicyNumber)));
            }
        }
    }
}
