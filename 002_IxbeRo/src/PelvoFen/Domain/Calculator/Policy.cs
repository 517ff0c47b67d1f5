namespace PelvoFen.Domain.Calculator
{
  /// <summary>
  /// Base for quotes: the rate comes out of a fixed pipeline of base rate, riders, spouse, then
  /// payment frequency.
  /// </summary>
  public abstract class Policy
  {
		public enum PayPlans
		{
			Monthly,
			Quarterly,
			SemiAnnually,
			Annually
		};
		protected Client client;
		protected PayPlans plan;
		protected decimal faceValue;
		protected Person person;

		public abstract bool ValidAge { get; }
		public abstract string PlanCode { get; }

    public Policy (Client myClient)
		{
			client = myClient;
		}

		public virtual Client MyClient {
			get { 
				return client;
			}
			set { client = value; }
		}

		/// <summary>
		/// With no person set, or after setting it to null, this falls back to the client's primary
		/// insured.
		/// </summary>
		public virtual Person MyPerson {
			get {
				if (person == null) {
					return client.Primary;
				} else {
					return person;
				}
			}
			set { person = value; }
		}

		/// <summary>
		/// Unknown enum values map to "Monthly", matching PayPlanToken's fallback, so the two
		/// round-trip for the four named plans.
		/// </summary>
		public static string PayPlanString (PayPlans plan)
		{
			switch (plan) {
			case PayPlans.Monthly:
				return "Monthly";
			case PayPlans.Quarterly:
				return "Quarterly";
			case PayPlans.SemiAnnually:
				return "SemiAnnually";
			case PayPlans.Annually:
				return "Annually";
			default:
				return "Monthly";
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive; null or any other text gives Monthly.
		/// </summary>
		public static PayPlans PayPlanToken (string plan)
		{
			if (plan =="Monthly"){
				return PayPlans.Monthly;
			}
			if (plan =="Quarterly"){
				return PayPlans.Quarterly;
			}
			if (plan =="SemiAnnually"){
				return PayPlans.SemiAnnually;
			}
			if (plan =="Annually"){
				return PayPlans.Annually;
			}
			return PayPlans.Monthly;

		}
		public PayPlans PayPlan {
			get { return plan; }
			set { plan = value; }
		}

		public decimal CalcRate ()
		{
			return calcRate ();
		}

		public virtual decimal FaceValue {
			get {
				return faceValue;
			}
			set {
				faceValue = value;
			}
		}

		/// <summary>
		/// Frequency is applied last so riders and spouse adjustments act on the monthly figure
		/// before it is multiplied.
		/// </summary>
		protected virtual decimal calcRate ()
		{
			decimal rate = calcBaseRate ();
			rate = adjustRiders (rate);
			rate = adjustSpouse (rate);
			rate = adjustPlan (rate);
			return rate;
		}

		protected virtual decimal calcBaseRate ()
		{
			return 0;
		}

		protected virtual decimal adjustFaceValue (decimal baseRate)
		{
			// Rates are per thousand of face: a face of 25,000 gives 25 units, so a 2.10 rate
			// becomes 52.50.
			decimal face = FaceValue/1000;
			return baseRate * face;
		}

		protected virtual decimal adjustSpouse(decimal baseRate)
		{
			return baseRate * 1;
		}

		protected virtual decimal adjustRiders(decimal baseRate)
		{
			return baseRate * 1;
		}

		/// <summary>
		/// Multiples are in months: quarterly is 3 times the monthly rate, annual is 12, with no
		/// modal discount.
		/// </summary>
		protected virtual decimal adjustPlan(decimal baseRate)
		{
			switch (plan) {
			case PayPlans.Monthly:
				return baseRate;
			case PayPlans.Quarterly:
				return baseRate * 3;
			case PayPlans.SemiAnnually:
				return baseRate * 6;
			case PayPlans.Annually:
				return baseRate * 12;
			default:
				return baseRate;
			}
		}
	}
}
