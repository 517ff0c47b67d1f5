using System;

namespace PelvoFen
{
	/**
	 * when it is not a replacment, the premium collected should be the full amount of the new premium
	 * 
	 * when it is a replacement, the premium collected needs to account for existing premium that is already paid
	 * therefore,
	 * 
	 * new premium = 100
	 * old premium = 200
	 * 
	 * 100 - 200 = -100 --> negative means there is already enough premium paid to cover the new premium
	 * 
	 * new premium = 200
	 * old premium = 100
	 * 
	 * 200 - 100 = 100  --> positive means more premium needs to be collected.
	 */
	public class PremiumToCollectCalculator
	{
		private Decimal oldPremium;
		private Decimal newPremium;
		private Boolean isAReplacement;

		public PremiumToCollectCalculator (bool isAReplacement, Decimal newPremium, Decimal oldPremium)
		{
			this.isAReplacement = isAReplacement;
			this.newPremium = newPremium;
			this.oldPremium = oldPremium;
		}

		/// <summary>
		/// A negative difference is clamped to zero. For example new 100 and old 200 gives 0, while
		/// new 200 and old 100 gives 100.
		/// </summary>
		public Decimal calculate () {
			if (!isAReplacement)
				return newPremium;
			var diff = newPremium - oldPremium;
			return (diff <= 0M) ? 0M : diff;
		}
	}
}
