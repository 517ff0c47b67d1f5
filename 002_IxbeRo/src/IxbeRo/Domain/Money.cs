using System;
using System.Linq;

namespace IxbeRo.Domain {
    /// <summary>
    /// Holds both a rounded double and whole cents. Arithmetic goes through the rounded double, then
    /// is rounded again to the penny.
    /// </summary>
    public struct Money : IEquatable<Money> {
        private readonly int cents;
        private double roundedAmount;

        /// <summary>
        /// Any parse failure, including a null string, gives null rather than an exception.
        /// </summary>
        public static Money? TryParseOrNull(string amount) {
            try {
                return new Money(amount);
            } catch{
            }
            return null;
        }

        public Money(string amount)
            : this(double.Parse(amount, System.Globalization.NumberStyles.Any)) {
        }

        public Money(double amount) {
            roundedAmount = RoundToNearestPenny(amount);
            cents = ToPennies(roundedAmount);
        }

        public Money(float amount)
            : this(Convert.ToDouble(amount)) {

        }

        private static int ToPennies(double amount) {
            return Convert.ToInt32(amount * 100); ;
        }

        /// <summary>
        /// Rounds halves away from zero on the positive side; e.g. 1.005 gives 1.01 if the division
        /// lands at or above 100.5.
        /// </summary>
        private static double RoundToNearestPenny(double amount) {
            var moneyAmountInPennies = amount / .01;
            var moneyAmountInPennies_AsInt = (int)(moneyAmountInPennies);

            var difference = (decimal)moneyAmountInPennies - moneyAmountInPennies_AsInt;

            double result = 0;

            // A fraction of .5 or more rounds up; any smaller positive fraction is cut off.
            if (difference >= .5m){
                result = (moneyAmountInPennies_AsInt + 1) * .01;
            } else if (difference > 0) {
                result = moneyAmountInPennies_AsInt * .01;
            } else if (.5m + difference > 0) {
                result = moneyAmountInPennies_AsInt * .01;
            } else {
                result = (moneyAmountInPennies_AsInt - 1) * .01;

            }                 

            return result;
        }

        public float Amount {
            get { return Convert.ToSingle(roundedAmount); }
        }

        public int Cents {
            get { return cents; }

        }

        public bool IsZero {
            get {
                // Compares the float amount, so values that round to zero cents are still zero.
                return Amount == 0;
            }
        }

        public override string ToString() {
            return string.Format("{0:c}", roundedAmount);
        }

        /// <summary>
        /// The flag is ignored; negative amounts always get a leading minus sign instead of the
        /// currency format's own negative style.
        /// </summary>
        public string ToString(bool withNegativeSign) {
            if (Amount < 0) {
                return "-" + MultiplyBy(-1).ToString();
            }
            return ToString();
        }

        public Money Add(Money other) {
            return new Money(roundedAmount + other.roundedAmount);
        }

        public Money Add(params Money[] monies){
            return new Money(roundedAmount + monies.Sum(money => money.roundedAmount));
        }

        public Money Substract(Money other){
            return new Money(roundedAmount - other.roundedAmount);
        }

        public Money MultiplyBy(float multiplicationFactor){
            return new Money(roundedAmount * multiplicationFactor);
        }

        public Money MultiplyBy(double multiplicationFactor){
            return new Money(roundedAmount * multiplicationFactor);
        }

        public override int GetHashCode() {
            return Amount.GetHashCode();
        }

        /// <summary>
        /// Comparing with anything that is not Money throws instead of returning false.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is Money))
                throw new ArgumentException("Not Money type.");

            return Equals((Money)obj);
        }


        public bool Equals(Money other) {
            return Amount == other.Amount;
        }
    }
}
