using IxbeRo.Domain;
using IxbeRo.Domain.Statistics;
using Xunit;

namespace IxbeRo.Tests
{
    public class ReconStatisticsTests
    {
        static ReconStatistics Statistics(AgentDatabase db, string agentNumber)
        {
            var statistics = new ReconStatistics(db.Connection, db.Transactions, db.OtherBusiness, db.Policies) { AgentNumber = agentNumber };
            statistics.GenerateStatistics();
            return statistics;
        }

        [Fact]
        public void ADiscountedYearCountsGrossWhileCashLeavesOutTheDiscountAndTheCheque()
        {
            using (var db = new AgentDatabase())
            {
                // Twelve months at 100, gross 1200, with 500 of it paid by cheque.
                var year = new NonRegularTransaction("ROSA PEREZ", "1234", "1000101", "01201", CollectionType.OtherDistrictPremium, 12, new Money(100.0), null, "7875550909");
                year.NonCashOption1 = new NonCashOption(NonCashOptionType.Check, "5521", new Money(500.0));
                Assert.True(db.OtherBusiness.Insert(year));

                var statistics = Statistics(db, "1234");

                Assert.Equal(1200.0, statistics.OtherPaymentsSinceLastUpload.Amount, 2);
                // Twelve months cost 11.11 premiums: 1200 − 1111 = 89, shown as negative.
                Assert.Equal(-89.0, statistics.DiscountTotalSinceLastUpload.Amount, 2);
                // The cheque is also shown as negative.
                Assert.Equal(-500.0, statistics.NonCashTotalSinceLastUpload.Amount, 2);
                Assert.Equal(1200.0, statistics.TotalSinceLastUpload.Amount, 2);
                // Cash is 1200 − 89 − 500 = 611.
                Assert.Equal(611.0, statistics.CashTotalSinceLastUpload.Amount, 2);
                // The month's figure is the net 1111.
                Assert.Equal(1111.0, statistics.OtherPaymentsForThisMonth.Amount, 2);
            }
        }

        [Fact]
        public void TheMonthOfTheWholeDistrictAddsEveryAgent()
        {
            using (var db = new AgentDatabase())
            {
                Assert.Equal(12.0, Statistics(db, "1234").RegularPaymentsForThisMonth.Amount, 2);
                Assert.Equal(18.0, Statistics(db, "1245").RegularPaymentsForThisMonth.Amount, 2);

                // An empty agent number takes the whole district: 12 + 18 = 30. The seed has
                // nothing pending, so the since-upload total is 0.
                var district = Statistics(db, "");
                Assert.Equal(30.0, district.RegularPaymentsForThisMonth.Amount, 2);
                Assert.Equal(30.0, district.NewBusinessPaymentsForThisMonth.Amount, 2);
                Assert.Equal(0.0, district.TotalSinceLastUpload.Amount, 2);
            }
        }
    }
}
