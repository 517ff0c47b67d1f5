using System;
using System.Collections.Generic;
using System.Linq;
using IxbeRo.Domain;
using IxbeRo.Repositories;
using Xunit;

namespace IxbeRo.Tests
{
    public class VoidingTests
    {
        [Fact]
        public void RegularAndVehiclePaymentsAreVoidedTogetherOrNotAtAll()
        {
            using (var db = new AgentDatabase())
            {
                var policy = db.Policies.GetPoliciesFor(1).Single(p => p.PolicyNumber == "1000101");
                // SetNewDLP(1) is set before one month is saved. While the payment is pending
                // CurDLPMult reads 9, and voiding it brings it back to 10.
                policy.SetNewDLP(1);
                Assert.True(db.Transactions.SaveTransactionsFor(new List<PolicyPayment> { new PolicyPayment { Policy = policy, Months = 1 } },
                    "1234", new Money(60.5), 101, DateTime.Now));
                var page = new ResultsAgentPage("1234", 101, "", 5);
                var life = db.Transactions.GetAllTransactionsForPage(101, "1234");
                var vehicle = db.OtherBusiness.GetVehicleTransactionsForPage(101, "1234").Single();
                // Both repositories go in together because the asserts below need the life and
                // vehicle payments removed in one call, or both left as they were.
                var voiding = new VoidingRepository(db.Connection, db.Transactions, db.OtherBusiness);

                // The vehicle payment listed twice cannot be cancelled the second time: nothing is voided.
                Assert.False(voiding.VoidTransactions(page, life, new[] { vehicle, vehicle }));
                Assert.Equal(1, db.Int("SELECT count(*) FROM Transactions WHERE PolicyNumber = '1000101'"));
                Assert.Equal(1, db.Int("SELECT count(*) FROM OtherBusiness WHERE PolicyNumber = '7000301'"));
                Assert.Equal(9, db.Int("SELECT CurDLPMult FROM Policy WHERE PolicyNumber = '1000101'"));
                // A refused void writes no Audit row. The accepted one writes two, matching the
                // two payments it removes.
                Assert.Equal(0, db.Int("SELECT count(*) FROM Audit"));

                Assert.True(voiding.VoidTransactions(page, life, new[] { vehicle }));
                Assert.Equal(0, db.Int("SELECT count(*) FROM Transactions WHERE PolicyNumber = '1000101'"));
                Assert.Equal(0, db.Int("SELECT count(*) FROM OtherBusiness WHERE PolicyNumber = '7000301'"));
                Assert.Equal(10, db.Int("SELECT CurDLPMult FROM Policy WHERE PolicyNumber = '1000101'"));
                Assert.Equal(2, db.Int("SELECT count(*) FROM Audit"));
            }
        }
    }
}
