using System;
using System.Collections.Generic;
using System.Linq;
using IxbeRo.Domain;
using IxbeRo.Repositories;
using Xunit;

namespace IxbeRo.Tests
{
    public class CollectionTests
    {
        static readonly DateTime Now = new DateTime(2026, 12, 10, 9, 30, 15);

        /// <summary>
        /// Moves the policy's DLP by the given months on the object first, then saves one payment
        /// of that many months for agent 1234 on page 101, passing the page's total premium.
        /// Returns the save's result.
        /// </summary>
        static bool Collect(AgentDatabase db, Policy policy, int months)
        {
            var page = db.Pages.GetPage(101, "1234");
            policy.SetNewDLP(months);
            return db.Transactions.SaveTransactionsFor(new List<PolicyPayment> { new PolicyPayment { Policy = policy, Months = months } },
                "1234", page.TotalPremium, 101, Now);
        }

        [Fact]
        public void RegularPaymentWritesTheTransactionAndMovesTheDlp()
        {
            using (var db = new AgentDatabase())
            {
                var policy = db.Policies.GetPoliciesFor(1).Single(p => p.PolicyNumber == "1000101");

                Assert.True(Collect(db, policy, 2));

                Assert.Equal(51.0, Convert.ToDouble(db.Scalar("SELECT Amount FROM Transactions WHERE PolicyNumber = '1000101'")));
                Assert.Equal("PRM", db.Scalar("SELECT CollectionType FROM Transactions WHERE PolicyNumber = '1000101'"));
                // Voiding restores 10, so paying two months takes the multiple from 10 to 8.
                Assert.Equal(8, db.Int("SELECT CurDLPMult FROM Policy WHERE PolicyNumber = '1000101'"));
                // The pending row already counts in the policy's collected total.
                Assert.Equal(51.0, db.Policies.GetTotalCollectedOnPolicy(policy).Amount, 2);
            }
        }

        [Fact]
        public void VoidingAPageRemovesItsPendingTransactionsAndRestoresTheDlp()
        {
            using (var db = new AgentDatabase())
            {
                var policy = db.Policies.GetPoliciesFor(1).Single(p => p.PolicyNumber == "1000101");
                Assert.True(Collect(db, policy, 1));
                var pending = db.Transactions.GetAllTransactionsForPage(101, "1234");
                Assert.Single(pending);

                var voiding = new VoidingRepository(db.Connection, db.Transactions, db.OtherBusiness);
                // The void takes the page, the regular rows to remove and the other-business rows,
                // here none.
                Assert.True(voiding.VoidTransactions(new ResultsAgentPage("1234", 101, "", 5), pending, new List<NonRegularTransaction>()));

                Assert.Equal(0, db.Int("SELECT count(*) FROM Transactions WHERE PolicyNumber = '1000101'"));
                // The multiple is back where it stood before the one-month payment.
                Assert.Equal(10, db.Int("SELECT CurDLPMult FROM Policy WHERE PolicyNumber = '1000101'"));
                // One audit row for the void.
                Assert.Equal(1, db.Int("SELECT count(*) FROM Audit"));
            }
        }

        [Fact]
        public void PayDayIsSavedForOnePolicyOrTheWholePage()
        {
            using (var db = new AgentDatabase())
            {
                Assert.True(db.Policies.UpdatePayDay("1000102", "01203", 20));
                Assert.Equal(20, db.Int("SELECT PayDay FROM Policy WHERE PolicyNumber = '1000102'"));
                // Setting one policy's pay day leaves the others of the page on their seeded 5.
                Assert.Equal(5, db.Int("SELECT PayDay FROM Policy WHERE PolicyNumber = '1000101'"));

                Assert.True(db.Pages.UpdatePayDayForAllPolicies(101, "1234", 28));
                // Page number 101 is PageID 1 in the Policy table, and all three of its policies
                // get the new day.
                Assert.Equal(3, db.Int("SELECT count(*) FROM Policy WHERE PageID = 1 AND PayDay = 28"));
            }
        }
    }
}
