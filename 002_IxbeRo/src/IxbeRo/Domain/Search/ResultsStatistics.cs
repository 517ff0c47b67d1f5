using System;
using Object = System.Object;
namespace IxbeRo.Domain.Search
{
    public class ResultsStatistics : Object
    {
        private Money _totalPremium;
        public Money TotalPremium
        {
            get { return _totalPremium; }
        }

        private Money _totalCollected;
        public Money TotalCollected
        {
            get { return _totalCollected; }
        }

        public string Percent
        {
            get
            {
                // Collected divided by premium as a single-precision ratio. For example, 50
                // collected on a premium of 200 gives 0.25, shown by "P" as about 25%.
                Single result = _totalCollected.Amount / _totalPremium.Amount;
                // Zero collected on a zero premium gives NaN, which is shown as 0%; a nonzero
                // amount on a zero premium gives infinity and is not caught here.
                if (Single.IsNaN(result))
                {
                    result = 0f;
                    return result.ToString("P");
                }
                return result.ToString("P");
            }
        }

        public ResultsStatistics(Money totalPremium, Money totalCollected)
        {
            _totalCollected = totalCollected;
            _totalPremium = totalPremium;
        }
    }
}
