using System.Json;
using PelvoFen;
using Xunit;

namespace IxbeRo.Tests
{
    public class ApplicationsTests
    {
        [Fact]
        public void AReplacementCollectsOnlyWhatTheNewPremiumAddsAndANewPolicyCollectsItAll()
        {
            // A replacement from 4.75 to 9.50 collects the 4.75 difference. A new premium below
            // the old one collects 0, not a negative amount. A new policy collects the full 9.50.
            Assert.Equal(4.75M, new PremiumToCollectCalculator(true, 9.50M, 4.75M).calculate());
            Assert.Equal(0M, new PremiumToCollectCalculator(true, 4.75M, 9.50M).calculate());
            Assert.Equal(9.50M, new PremiumToCollectCalculator(false, 9.50M, 4.75M).calculate());
        }

        [Fact]
        public void ANewPolicyIsStoredAsANewApplicationAndAReplacementIsNot()
        {
            JsonObject newPolicy = new JsonObject(), replacement = new JsonObject();
            new FormDataBuilder(newPolicy).setPremiumToCollect(9.50M).setReplacementStatus(false);
            new FormDataBuilder(replacement).setPremiumToCollect(4.75M).setReplacementStatus(true);
            Assert.True((bool)newPolicy["data"]["is_a_new_application"]);
            Assert.False((bool)replacement["data"]["is_a_new_application"]);
        }
    }
}
