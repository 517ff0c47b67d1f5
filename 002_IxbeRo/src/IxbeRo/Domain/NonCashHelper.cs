using System.Collections.Generic;
using System.Linq;

namespace IxbeRo.Domain
{
    /// <summary>
    /// To encapsulate all the paraphernalia associated with NonCash Options
    /// </summary>
    public class NonCashHelper
    {
        /// <summary>
        /// Global singleton instance. (Pattern implemented was taken from: http://msdn.microsoft.com/en-us/library/ff650316.aspx)
        /// </summary>
        public static readonly NonCashHelper i = new NonCashHelper();

        #region This class functions as a Singleton

        /// <summary>
        /// Private constructor
        /// </summary>
        private NonCashHelper()
        {
        }

        #endregion This class functions as a Singleton

        /// <summary>
        /// To ensure that the provided 'NonCashOption' list has atleast 3 non-cash options
        /// </summary>
        /// <param name="nonCashOptions">Non-Cash options that need to be Q'ed for presence or need added (to make a 3-option list)</param>
        public void SetupThreeNonCashOptions(List<NonCashOption> nonCashOptions)
        {
            // A new list made here is local and never reaches the caller, so a null argument has
            // no effect.
            if (nonCashOptions == null)
                nonCashOptions = new List<NonCashOption>(3);

            // Pads the list with None entries of amount 0 up to three. A list that already has
            // three or more entries is left unchanged.
            if(nonCashOptions.Count < 3)
            {
                while (nonCashOptions.Count != 3)
                    nonCashOptions.Add(new NonCashOption(NonCashOptionType.None, string.Empty, new Money(0)));
            }
        }

        /// <summary>
        /// Returns the total amount due by adding premiums from all the provided non-cash option lists
        /// </summary>
        /// <param name="nonCashOptionList">A list having all the packets of non-cash option lists</param>
        /// <returns>The total amount due by adding premiums from all the provided non-cash option lists</returns>
        public Money GetNonCashTotal(IEnumerable<List<NonCashOption>> nonCashOptionList)
        {
            // Sums every option in every inner list. Empty inner lists are skipped; a null inner
            // list or a null Amount throws.
            Money total = new Money(0);

            // Aggregate the premium of all the non-cash options in the provided list
            foreach (List<NonCashOption> list in nonCashOptionList)
            {
                var values = list.Select(x => x.Amount);
                // Aggregate without a seed throws on an empty sequence.
                if (values.Count() > 0) // Required because we can't aggregate on an empty list
                    total = total.Add(values.Aggregate((runningTotal, nextAmount) => runningTotal.Add(nextAmount)));
            }

            return total;
        }
    }

}
