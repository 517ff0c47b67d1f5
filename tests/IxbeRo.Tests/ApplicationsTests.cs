using PelvoFen;
using Xunit;

namespace IxbeRo.Tests
{
    public class ApplicationsTests
    {
        [Fact]
        public void AReplacementCollectsOnlyWhatTheNewPremiumAddsAndANewPolicyCollectsItAll()
        {
            Assert.Equal(4.75M, new PremiumToCollectCalculator(true, 9.50M, 4.75M).calculate());
            Assert.Equal(0M, new PremiumToCollectCalculator(true, 4.75M, 9.50M).calculate());
            Assert.Equal(9.50M, new PremiumToCollectCalculator(false, 9.50M, 4.75M).calculate());
        }
    }
}
