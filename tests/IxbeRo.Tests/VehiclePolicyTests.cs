using System.Linq;
using IxbeRo.Domain;
using IxbeRo.Mappers;
using PelvoFen.Repositories;
using Xunit;

namespace IxbeRo.Tests
{
    public class VehiclePolicyTests
    {
        /// <summary>
        /// Reads agent 1234's page 101 afresh on each call, so rows changed through Exec are mapped
        /// again. Single fails the test unless the page holds exactly one vehicle policy.
        /// </summary>
        static Policy Corolla(AgentDatabase db)
        {
            var page = db.Pages.GetPage(101, "1234");
            return new VehicleRepository(db.Connection, new DataRowVechicleToPolicyMapper(db.Connection), db.Logger).GetPoliciesFor(page).Single();
        }

        [Fact]
        public void ThePremiumIsTheNextInstalmentThenTheBalanceThenNothing()
        {
            using (var db = new AgentDatabase())
            {
                var policy = Corolla(db);
                Assert.Equal(45.0, policy.Premium.Amount, 2);
                Assert.Equal(90.0, policy.TotalCollected.Amount, 2);

                AgentDatabase.Exec(db.Path_, "UPDATE Vehicle SET PaidAmount = 480 WHERE PolicyNumber = '7000301'");
                Assert.Equal(15.0, Corolla(db).Premium.Amount, 2);
                // What is paid and pending together covers the policy: nothing is due.
                AgentDatabase.Exec(db.Path_, "UPDATE Vehicle SET PaidAmount = 500 WHERE PolicyNumber = '7000301'");
                Assert.Equal(0.0, Corolla(db).Premium.Amount, 2);

                // An instalment that is whole cents is not rounded up a cent.
                AgentDatabase.Exec(db.Path_, "UPDATE Vehicle SET PolicyAmount = 300.48, PaidAmount = 0 WHERE PolicyNumber = '7000301'");
                // 300.48 / 12 = 25.04 exactly.
                Assert.Equal(25.04, Corolla(db).Premium.Amount, 2);

                // PaidAmount 540 is above the 300.48 policy amount and no pending row is left. The
                // premium stays at zero and does not go negative.
                AgentDatabase.Exec(db.Path_, "UPDATE Vehicle SET PaidAmount = 540 WHERE PolicyNumber = '7000301'; DELETE FROM OtherBusiness WHERE PolicyNumber = '7000301'");
                Assert.Equal(0.0, Corolla(db).Premium.Amount, 2);
            }
        }
    }
}
