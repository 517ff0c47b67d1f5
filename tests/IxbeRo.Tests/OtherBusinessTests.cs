using System;
using System.Linq;
using IxbeRo.Domain;
using IxbeRo.Domain.Recon;
using IxbeRo.Mappers;
using IxbeRo.Repositories;
using Xunit;

namespace IxbeRo.Tests
{
    public class OtherBusinessTests
    {
        /// <summary>
        /// Two units of 15, with an application number and no policy number.
        /// </summary>
        static NonRegularTransaction NewBusiness(string name) =>
            new NonRegularTransaction(name, "1234", null, "01201", CollectionType.NewBusiness, 2, new Money(15.0), "A-7001", "787-555-0909");

        [Fact]
        public void RecordedNewBusinessIsListedUntilItIsCancelled()
        {
            using (var db = new AgentDatabase())
            {
                Assert.True(db.OtherBusiness.Insert(NewBusiness("ROSA PEREZ")));
                int id = db.Int("SELECT OtherBusinessID FROM OtherBusiness WHERE Name = 'ROSA PEREZ'");
                // The row holds the whole amount: 2 × 15 = 30.
                Assert.Equal(30.0, Convert.ToDouble(db.Scalar("SELECT Amount FROM OtherBusiness WHERE Name = 'ROSA PEREZ'")));
                // Insert gives the row a PDAID of its own.
                Assert.NotNull(db.Scalar("SELECT PDAID FROM OtherBusiness WHERE Name = 'ROSA PEREZ'"));

                var saved = db.OtherBusiness.GetForID(id);
                // The listed TransactionID is the table's OtherBusinessID.
                Assert.Contains(db.OtherBusiness.GetNonRegularTransactionsDoneSoFar(), t => t.TransactionID == id);

                // A null follow-up is allowed on cancel.
                Assert.True(db.OtherBusiness.CancelNewAndOtherTransaction(saved, null));

                Assert.Equal(0, db.Int("SELECT count(*) FROM OtherBusiness WHERE Name = 'ROSA PEREZ'"));
                Assert.Equal(1, db.Int("SELECT count(*) FROM Audit"));
            }
        }

        [Fact]
        public void CancellingARowThatIsGoneFailsAndWritesNoAudit()
        {
            using (var db = new AgentDatabase())
            {
                var gone = NewBusiness("NOBODY");
                // No row has this ID. Cancel reports false, so there is nothing to audit.
                gone.TransactionID = 999;

                Assert.False(db.OtherBusiness.CancelNewAndOtherTransaction(gone, null));
                Assert.Equal(0, db.Int("SELECT count(*) FROM Audit"));
            }
        }
    }

    public class ReconTests
    {
        /// <summary>
        /// Both mappers share the test database's connection.
        /// </summary>
        static ReconRepository Recon(AgentDatabase db) =>
            new ReconRepository(db.Connection, new DataRowToRegTransactionMapper(db.Connection), new DataRowToNonRegularTransactionMapper(db.Connection), db.Logger);

        [Fact]
        public void DateRangeTakesTheAgentsRegularAndOtherCollections()
        {
            using (var db = new AgentDatabase())
            {
                // Within the range the agent has two collections in the seed: one regular on page
                // 102 and one other for application A5501.
                var criteria = new ReconCriteria("1234") { UseDates = true, StartDateTime = new DateTime(2026, 12, 1), EndDateTime = new DateTime(2026, 12, 3) };

                var results = Recon(db).GetTransactionsForCriteria(criteria);

                Assert.Equal(2, results.Count);
                Assert.Contains(results, r => r.page == 102);
                Assert.Contains(results, r => r.policyAppNumber == "A5501");
            }
        }

        [Fact]
        public void WithoutDatesOnlyRowsNotYetUploadedCount()
        {
            using (var db = new AgentDatabase())
            {
                // Without dates only rows not yet uploaded count. The seed has none, while a fresh
                // insert has not been uploaded.
                Assert.Empty(Recon(db).GetTransactionsForCriteria(new ReconCriteria("1234")));

                Assert.True(db.OtherBusiness.Insert(new NonRegularTransaction("ROSA PEREZ", "1234", null, "01201", CollectionType.NewBusiness, 1, new Money(15.0), "A-7001", "")));
                Assert.Single(Recon(db).GetTransactionsForCriteria(new ReconCriteria("1234")));
            }
        }
        [Fact]
        public void StatisticsAddTheAgentsPendingCollections()
        {
            using (var db = new AgentDatabase())
            {
                var policy = db.Policies.GetPoliciesFor(1).Single(p => p.PolicyNumber == "1000101");
                policy.SetNewDLP(2);
                Assert.True(db.Transactions.SaveTransactionsFor(new System.Collections.Generic.List<PolicyPayment> { new PolicyPayment { Policy = policy, Months = 2 } },
                    "1234", new Money(60.5), 101, new DateTime(2026, 12, 10)));
                Assert.True(db.OtherBusiness.Insert(new NonRegularTransaction("ROSA PEREZ", "1234", null, "01201", CollectionType.NewBusiness, 1, new Money(15.0), "A-7001", "")));

                var statistics = new IxbeRo.Domain.Statistics.ReconStatistics(db.Connection, db.Transactions, db.OtherBusiness, db.Policies) { AgentNumber = "1234" };
                statistics.GenerateStatistics();

                // The pending regular row counts 51, the two months' premium as in the collection
                // test, not the 60.5 passed as the page total.
                Assert.Equal(51.0, statistics.RegularPaymentsSinceLastUpload.Amount, 2);
                Assert.Equal(15.0, statistics.NewBusinessPaymentsSinceLastUpload.Amount, 2);
                // 51 + 15 = 66; with no non-cash part the cash total equals it.
                Assert.Equal(66.0, statistics.TotalSinceLastUpload.Amount, 2);
                Assert.Equal(66.0, statistics.CashTotalSinceLastUpload.Amount, 2);
            }
        }
    }
}
