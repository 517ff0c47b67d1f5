using System.Collections.Generic;

namespace IxbeRo.Domain {
    /// <summary>
    /// Links a policy to the number of months being paid and the non-cash options used for it.
    /// </summary>
    public class PolicyPayment {
        public Policy Policy { get; set; }
        public int Months { get; set; }
        public List<NonCashOption> NonCashOptions { get; set; }
    }
}
