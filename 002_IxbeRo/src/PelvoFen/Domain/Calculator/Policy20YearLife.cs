using System;
using System.Collections.Generic;
using System.Json;

namespace PelvoFen.Domain.Calculator
{
	/// <summary>
	/// Twenty-year term quote; rates, unit, service fee and plan code load from the database
	/// whenever the insured person changes.
	/// </summary>
	public class Policy20YearLife : QuickQuotePolicy
	{
		decimal _minFace;
		decimal _maxFace;
		int _minAge;
		decimal service_fee;
		string plan_code;
		int _maxAge;
		bool _payorBenefit, _deathOnly;
		decimal basicRate;
		bool _payorBenefitFound;
		decimal _payorBenefitRate;
		int unit = 1000;

		private const decimal DeathOnlyPercentage = 0.85m;
		/// <summary>
		/// GetRates runs before FaceValue is set, and setting MyPerson also reloads rates, so the
		/// constructor queries the rates twice.
		/// </summary>
		public Policy20YearLife(Client MyClient, Person myPerson, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
			:base (MyClient)
		{
			_minFace = MinFace;
			_maxFace = MaxFace;

			_minAge = MinAge;
			_maxAge = MaxAge;
			MyPerson = myPerson;
		    GetRates();
			FaceValue = MinFace;
		}
		public override string GetFormNumber()
		{
			return EApplicationForm.Form39.Number;
		}
		public override string PlanName
		{
			get
			{
				return "20 Year Life";
			}
		}
		public int FormNumber { get;  private set; }

		public override Person MyPerson
		{
			get
			{
				if (person == null)
				{
					return client.Primary;
				}
				else
				{
					return person;
				}
			}
			set
			{
				person = value;
				GetRates();
			}
		}
		/// <summary>
		/// Fills basicRate, unit, service_fee and plan_code by reference for the current MyPerson;
		/// unit starts at 1000 until loaded.
		/// </summary>
		internal override int GetRates()
		{
            var dbtrx = new DBTransactions ();			
			dbtrx.getBasicRateAndUnit(MyPerson, ref	basicRate, ref  unit, ref service_fee, ref plan_code);
			return base.GetRates();
		}

		public override bool IsEligibleForPayorBenefit()
		{
			// Needs an eligible child, a primary insured at most 50, and at least 15 years between
			// the primary's age and MyPerson's age.
			if(HasEligibleChildForPayorBenefit && MyClient.Primary.AgeAtNearestBDay - MyPerson.AgeAtNearestBDay >= 15 && MyClient.Primary.AgeAtNearestBDay <= 50)
			{

				return true;
			}
			else
				return false;

		}

		public override bool HasPayorBenefit
		{
			get { return _payorBenefit; }
			set
			{
				_payorBenefit = value;
			}
		}
		public override bool DeathOnly
		{
			get { return _deathOnly; }
			set
			{
				_deathOnly = value;
			}
		}

		public override bool HasAccDeath
		{
			get
			{
				return false;
			}
		}

		public override bool HasWaiverPremium
		{
			get
			{
				return false;
			}
		}

		public override int Unit
		{
			get
			{
				return unit;
			}
		}

		public override decimal ServiceFee
		{
			get
			{
				return service_fee;
			}
		}

		public override decimal MaxFace {
			get { return _maxFace; }
		}

		public override decimal MinFace {
			get { return _minFace; }
		}


		public override int MaximumAge {
			get { return _maxAge; }
		}

		public override int MinimumAge {
			get { return _minAge; }
		}

		/// <summary>
		/// Bounds use the rider rate too, e.g. face 10,000, unit 1000, rate 3 plus rider 0.5 gives
		/// 35.
		/// </summary>
		public override decimal MinPremium {
			get {
				return MinFace / Unit * (basicRate + getPBRate ());
			}
		}

		public override decimal MaxPremium {
			get {
				return MaxFace / Unit * (basicRate + getPBRate ());
			}
		}
		public override bool ValidAge {
			get {
				int thisAge = MyPerson.AgeAtNearestBDay;
				// Both limits are inclusive; ages come from the nearest birthday.
				if ((thisAge > MaximumAge) || (thisAge < MinimumAge)) {
					return false;
				} else {
					return true;
				}
			}
		}

		public override int PolicyAge(Person p)
		{
			
			return p.AgeAtNearestBDay;
			
		}

		public override decimal Rate
		{
				
			get
			{
                return basicRate;
			}
		}

		/// <summary>
		/// The face is stored on the policy, and the rounded premiums are computed from the premium
		/// the caller passed, not from the new face.
		/// </summary>
		public override decimal CalcFace(decimal premium)
		{

			FaceValue = calcFace(premium);
            calcRounds(premium); 
			return FaceValue;
		}
	    public override string PlanCode {
	        get { 
	            try {
	                // Takes the last three characters of the plan code; a code that is too short
	                // or null throws, and then the base class's PlanCode is used.
	                return plan_code.Substring (plan_code.Length - 3);
	            } catch {
	                return base.PlanCode;	
	            }	            
	        }
	    }
		decimal calcFace(decimal premium)
		{
			// Inverts the premium: 35 / (3 + 0.5) * 1000 gives a face of 10,000. A zero total rate
			// makes this throw on division.
			return premium / (Rate + getPBRate()) * Unit;
        }

		decimal getPBRate()
		{
            
			// The rider rate counts only when the flag is set and a table row exists; death-only
			// cover is priced at 85%.
			if (HasPayorBenefit && findPayorBenefit())
			{
				
				if (DeathOnly)
				{
					return _payorBenefitRate * DeathOnlyPercentage;
				}
				else
					return _payorBenefitRate;
			}
			else
				return 0.0m;
		}
		#region "Calc Premium"
		protected override decimal calcRate()
		{
			decimal rate = adjustFaceValue(Rate) + CalcPayorBenefit();
            // Recomputes the rounded premiums on every rate calculation, so reading Details or
            // BasicPremium also changes Round1 and Round5 values.
            calcRounds(rate); 
			return rate;
		}


		decimal CalcPayorBenefit()
		{
			if (HasPayorBenefit && findPayorBenefit())
			{
				return (DeathOnly ? _payorBenefitRate * 0.85m : _payorBenefitRate) * (FaceValue / Unit);
			}
			else
				return 0.0m;
			
		}

		bool findPayorBenefit()
		{
            _payorBenefitFound = false;
            _payorBenefitRate = 0.0m;
            // Age-keyed lookup of the rider rate by the child's and the primary's ages; with no
            // row, the rate in the field is zero.
            string criteria = string.Format ("Select * From PayorBenefit Where ChildAge = {0} And PayorAge = {1}",
                                             MyClient.Child.AgeAtNearestBDay, MyClient.Primary.AgeAtNearestBDay);
		    var couldFind =  DBTransactions.getData (criteria, "Rate_20YrLife");   
            if (couldFind != null && couldFind.Count > 0)
            {
                // Only the first column of the first row is used; a failed parse leaves the rate
                // at zero but still counts as found.
                Decimal.TryParse(couldFind[0], out _payorBenefitRate);
                _payorBenefitFound = true;
            }
            return _payorBenefitFound;
		}
		#endregion

		#region "Details for static tables"
		public override IEnumerable<JsonArray> PolicySpecificRiders()
		{
			List<JsonArray> details = new List<JsonArray>();
			if (HasPayorBenefit)
			{
				
				Decimal riderPremium;
				riderPremium = default(Decimal);
	    		string descriptor = string.Empty;
				if (DeathOnly)
				{
					riderPremium = _payorBenefitRate * DeathOnlyPercentage;
					descriptor = "Death Only";
				}
				else
				{
					riderPremium = _payorBenefitRate;
					descriptor = "Death & disability";
				}
				var riderFace = (FaceValue/Unit)*riderPremium;
				details.Add(new JsonArray(descriptor, riderFace.ToString("c2")));

			}
			return details;
		}

		/// <summary>
		/// Uses the stored rider rate without checking HasPayorBenefit or looking the rate up
		/// again.
		/// </summary>
		protected override decimal PayorBenefitPremium()
		{
			decimal riderPremium;
			riderPremium = default(Decimal);
			if (DeathOnly)
			{
				riderPremium = _payorBenefitRate * 0.85m;
			}
			else
			{
				riderPremium = _payorBenefitRate;
			}
			var riderFace = (FaceValue / Unit) * riderPremium;
			return riderFace;
            
        }

		protected override decimal BasicPremium()
		{
            return calcRate() - CalcPayorBenefit();
		}

		public override string Details()
		{
			string details = "Policy Age: " + MyPerson.AgeAtNearestBDay.ToString();
			details += "\r\n\r\n";
            
			details = details + ("Face:\t\t" + FaceValue.ToString("###,##0.00").PadLeft(10, ' ') + "\r\n");
			details = details + ("Rate:\t\t" + Rate.ToString("###,##0.00").PadLeft(10,' ')+ "\r\n");
			if (HasPayorBenefit)
			{
				details += "PB";
				if (DeathOnly)
				{
					details += "-2:\t\t";
				}
				else
				{
					details += "-1:\t\t";
				}
				details = details + PayorBenefitPremium().ToString("###,##0.00").PadLeft(10, ' ') + "\r\n";
			}

			details = details + ("Prem:\t\t" + calcRate().ToString("###,##0.00").PadLeft(10, ' ') + "\r\n\r\n");

			details = details + "Plan Code: " + PlanCode.PadLeft (10, ' ') + "\r\n";
            details = details + ("Medical: " + Medicals(MyPerson));

            return details;
		}

		#endregion

		#region For Quick Quotes - Rounds up premium and provides its corresponding face values
		public override decimal Round1Premium {
			get {
				return round1Premium;
			}
		}

		public override decimal Round1Face {
			get {
				return round1Face;
			}
		}

		public override decimal Round5Premium {
			get {
				return round5Premium;
			}
		}

		public override decimal Round5Face {
			get {
				return round5Face;
			}
		}

        decimal round1Premium;
        decimal round1Face;
        decimal round5Premium;
        decimal round5Face;
        
		void calcRounds(decimal premium)
		{
			if (premium == 0) {
				round1Premium = 0;
				round1Face = 0;
				round5Premium = 0;
				round5Face = 0;

				return;
			}

			// Always steps up, so 42.00 becomes 43 and 42.30 becomes 43.
			round1Premium = Math.Floor (premium) + 1;

			round1Face = calcFace (round1Premium);
			// A face above MaxFace, or zero, clears both rounded options; the five-step value is
			// never shown without the one-step value.
			if ((round1Face > MaxFace) || (round1Face == 0)) {
				round1Face = 0;
				round1Premium = 0;
				round5Face = 0;
				round5Premium = 0;
				return;
			}

			// Jumps to the next multiple of five even when already on one: 43 becomes 45, and 45
			// becomes 50.
			round5Premium = round1Premium + (5 - (round1Premium % 5));
			round5Face = calcFace (round5Premium);
			if ((round5Face > MaxFace) || (round5Face == 0)) {
				round5Face = 0;
				round5Premium = 0;
			}
		}
		#endregion
	}
}
