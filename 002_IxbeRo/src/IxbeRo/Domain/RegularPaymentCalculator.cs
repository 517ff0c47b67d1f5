using System.Collections.Generic;

namespace IxbeRo.Domain {
    public class RegularPaymentCalculator {
        Money _discount;
        Money _sum;
        Money _amountToPayInCash;

        public Money AmountToPayInCash {
            get { return _amountToPayInCash; }
        }

        public Money Discount {
            get { return _discount; }
        }
        
        public Money NonCashTotal {
            get; set;
        }

        public Money Sum {
            get { return _sum; }
        }

        public IEnumerable<PolicyPayment> SelectedPolicyDurations { get; set; }

        /// <summary>
        /// Starts each run from zero, so calling it again does not add to earlier totals.
        /// </summary>
        public void Calculate() {
            _discount = new Money(0);
            _sum = new Money(0);
            _amountToPayInCash = new Money(0);

            foreach (var durationPair in SelectedPolicyDurations) {
                var premium = durationPair.Policy.Premium;
                // Twelve months are charged as 11.11 premiums, the same rate as
                // Policy.GetDiscountForPremium; keep the two in step.
                if (durationPair.Months == 12) {
                    _sum = _sum.Add(premium.MultiplyBy(11.11));
                    var discount = premium.MultiplyBy(12 - 11.11);
                    _discount = _discount.Add(discount);
                } else {
                    _sum = _sum.Add(premium.MultiplyBy(durationPair.Months));
                }
            }
            // NonCashTotal must be set before this runs; the cash part may come out negative if
            // non-cash payments exceed the sum.
            _amountToPayInCash = _sum.Substract(NonCashTotal);
        }
    }
}
