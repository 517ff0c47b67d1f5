/*
 * Abstract base for quick-quote policies on top of Policy. It supplies default answers that
 * subclasses override: face and premium limits, rate, age range, rider flags and premium parts.
 * From those virtual members it builds the applicable forms list, the rider summary rows, the
 * endorsements and the form input JSON. The rider calculation helpers store the capped rider face
 * in protected fields when called with keeper true, and Endorsements later reads those fields, so
 * the helpers must run before endorsements are built. deepCalcFace turns a face-to-premium
 * function into a face-for-premium search, and FindPlanCode resolves plan codes from the static
 * lookup table.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using PelvoFen.Domain.Applications;

namespace PelvoFen.Domain.Calculator
{
	public abstract class QuickQuotePolicy : Policy
	{
        /// <summary>
        /// Plan1 and Plan2 are aliases with the same values as ABR25 and ABR50, so comparisons and
        /// switches cannot tell an alias from its original.
        /// </summary>
        public enum AcceleratedBenefitRider{ None, ABR25, ABR50, Plan1 = ABR25, Plan2 = ABR50 };
        /// <summary>
        /// Maps a face amount to a premium; deepCalcFace searches over any such function.
        /// </summary>
        protected delegate decimal premiumCalcDelegate(decimal face);
        public const string PATRIOT_ACT_FORM = "Patriot Act Form";
        public const string CONSENT_FORM = "Consent Form";
        public static readonly decimal MIN_VALUE_TO_REQUIRE_PATRIOT_ACT = 50000m;

        /// <summary>
        /// One row of the plan code table, keyed by gender, risk abbreviation and term, with
        /// minimum and maximum ages for each rider.
        /// </summary>
        protected struct tableEntry
        {
            public string planCode;
            public Person.Genders gender;
            public string risk;
            public int term;
            public int maxDPAge, minDPAge, maxADBAge, minADBAge, minDIAge, maxDIAge;
            /// <summary>
            /// The constructor takes each maximum before its minimum, including for disability
            /// income, even though the fields declare the disability income minimum first.
            /// </summary>
            public tableEntry(string pc, Person.Genders gn, string rs, int t, int mawa, int miwa,
                int maaa, int miaa, int mada, int mida)
            {
                planCode = pc;
                gender = gn;
                risk = rs;
                term = t;
                maxDPAge = mawa;
                minDPAge = miwa;
                maxADBAge = maaa;
                minADBAge = miaa;
                maxDIAge = mada;
                minDIAge = mida;
            }
        }

        /// <summary>
        /// Twenty rows: two genders, each with risks "N" and "S" and terms 10 to 30 in steps of 5.
        /// Within each gender and risk the rows run in ascending term, and every row carries the
        /// same age limits.
        /// </summary>
        protected static tableEntry[] lookupTable = new tableEntry[]
        {
				// plancode, gender, risk, term, wmax, wmin, amax, amin, dimax, dimin
				new tableEntry("67690", Person.Genders.Male, "N", 10, 59, 15, 65, 15, 50, 18),
                new tableEntry("67692", Person.Genders.Male, "N", 15, 59, 15, 65, 15, 50, 18),
                new tableEntry("67694", Person.Genders.Male, "N", 20, 59, 15, 65, 15, 50, 18),
                new tableEntry("67696", Person.Genders.Male, "N", 25, 59, 15, 65, 15, 50, 18),
                new tableEntry("67698", Person.Genders.Male, "N", 30, 59, 15, 65, 15, 50, 18),

                new tableEntry("77691", Person.Genders.Male, "S", 10, 59, 15, 65, 15, 50, 18),
                new tableEntry("77693", Person.Genders.Male, "S", 15, 59, 15, 65, 15, 50, 18),
                new tableEntry("77695", Person.Genders.Male, "S", 20, 59, 15, 65, 15, 50, 18),
                new tableEntry("77697", Person.Genders.Male, "S", 25, 59, 15, 65, 15, 50, 18),
                new tableEntry("77699", Person.Genders.Male, "S", 30, 59, 15, 65, 15, 50, 18),

                new tableEntry("F7E90", Person.Genders.Female, "N", 10, 59, 15, 65, 15, 50, 18),
                new tableEntry("F7E92", Person.Genders.Female, "N", 15, 59, 15, 65, 15, 50, 18),
                new tableEntry("F7E94", Person.Genders.Female, "N", 20, 59, 15, 65, 15, 50, 18),
                new tableEntry("F7E96", Person.Genders.Female, "N", 25, 59, 15, 65, 15, 50, 18),
                new tableEntry("F7E98", Person.Genders.Female, "N", 30, 59, 15, 65, 15, 50, 18),

                new tableEntry("G7E91", Person.Genders.Female, "S", 10, 59, 15, 65, 15, 50, 18),
                new tableEntry("G7E93", Person.Genders.Female, "S", 15, 59, 15, 65, 15, 50, 18),
                new tableEntry("G7E95", Person.Genders.Female, "S", 20, 59, 15, 65, 15, 50, 18),
                new tableEntry("G7E97", Person.Genders.Female, "S", 25, 59, 15, 65, 15, 50, 18),
                new tableEntry("G7E99", Person.Genders.Female, "S", 30, 59, 15, 65, 15, 50, 18)
        };

        public abstract string GetFormNumber();
		public abstract string PlanName{get;}
		public abstract int PolicyAge(Person p);

		/// <summary>
		/// Starts at ABR25 unless a subclass or caller assigns another plan.
		/// </summary>
		protected AcceleratedBenefitRider acceleratedBenefitPlan = AcceleratedBenefitRider.ABR25;

		/// <summary>
		/// Both fields stay 0 until the DisabilityIncomePlan setter runs; only the setter keeps the
		/// plan code in step with the plan.
		/// </summary>
		protected int disabilityIncomePlan = 0;
		protected int disabilityIncomePlanCode = 0;

		/// <summary>
		/// These faces are written only by the calc helpers below when keeper is true, and
		/// Endorsements reports them as the rider face amounts.
		/// </summary>
		protected decimal accDeathFace = 0.0m;
		protected decimal waiverPremiumFace = 0.0m;
		protected decimal disabilityIncomeFace = 0.0m;

		public QuickQuotePolicy(Client myClient) : base(myClient)
		{
		}

		public override string ToString ()
		{
			return string.Format ("{0} - {1}", PlanName, MyPerson.ToString ());
		}

		public virtual EApplicationForm GetBaseForm ()
		{
				return EApplicationForm.Form39;
		}

		/// <summary>
		/// Builds a fresh list on every read: the base form is required and the Patriot Act form
		/// starts optional.
		/// </summary>
		public virtual List<ApplicableForm> ApplicableForms {
			get {
				List<ApplicableForm> forms = new List<ApplicableForm> ();
				forms.Add (ApplicableForm.GetRequiredForm (GetBaseForm ()));
				forms.Add (ApplicableForm.GetOptionalForm (EApplicationForm.Patriot));

				// When the validator reports the Patriot Act form is needed, First finds the entry
				// added just above and marks it selected and required.
				if(PatriotActRequirementValidator.Instance().NeededFor(this))
				{
					forms.Where (x => x.Form.Equals(EApplicationForm.Patriot)).First().SelectAndRequire();
				}

				// A minor primary client gets the consent form as an optional entry.
				if(client.Primary.IsMinor){
					forms.Add (ApplicableForm.GetOptionalForm (EApplicationForm.Consent));
				}

				return forms;
			}
		}

		public virtual bool SecondaryInsuredRequired {
			get {
				return false;
			}
		}

		public virtual bool SupportsFaceMenu{
			get{ 
				return false;
			}
		}

		public virtual List<string> FaceMenuItems{
			get{ 
				return new List<string> ();
			}
		}

		public virtual int FaceMenuChange(string prompt){
			return 0;
		}

		public virtual bool SupportsPremiumMenu{
			get{ 
				return true;
			}
		}

		public virtual bool SupportsRound{
			get{ 
				return true;
			}
		}

		public virtual decimal Round1Premium{ 
			get{ 
				return 0.00m;
			}
		}

		public virtual decimal Round1Face{ 
			get{ 
				return 0.00m;
			}
		}

		public virtual decimal Round5Premium{ 
			get{ 
				return 0.00m;
			}
		}

		public virtual decimal Round5Face{ 
			get{ 
				return 0.00m;
			}
		}

		public virtual decimal MaxFace{ get{ return 0.00m;} }

		public virtual decimal MinFace{ get{ return 0.00m;} }

		/// <summary>
		/// Premium for the minimum face, priced per Unit; for example MinFace 10000, Unit 1000 and
		/// Rate 4.50 give 10 × 4.50 = 45.00. The base Rate is 0, so this throws unless a subclass
		/// overrides Rate.
		/// </summary>
		public virtual decimal MinPremium{ 
			get{ 
				if (Rate <= 0) {
					throw new Exception ("a: Rate <= 0");
				}
				return MinFace / Unit * Rate;
			}
		}

		public virtual decimal MaxPremium{ 
			get{ 
				if (Rate <= 0) {
					throw new Exception ("MaxPremium: Rate <= 0");
				}
				return MaxFace / Unit * Rate;
			}
		}

		public virtual decimal Rate {
			get{ 
				return 0.00m;
			}
		}

		internal virtual int GetRates(){ 
			return 0;
		}

		public virtual decimal CalcFace(decimal premium){
			return 0.00m;
		}

		public virtual int MaximumAge{ 
			get{ 
				return 100;
			}
		}

		public virtual int MinimumAge{
			get{ 
				return 0;
			}
		}

		/// <summary>
		/// Both bounds are inclusive and use the person's plain Age, whereas ValidPerson uses
		/// PolicyAge.
		/// </summary>
		public override bool ValidAge{
			get{ 
				if (MyClient == null) {
					throw new Exception ("Client not set for ValidAge.");
				}
				if (MyPerson == null) {
					throw new Exception ("Person not set for ValidAge.");
				}

				return ( ((MyPerson.Age >= MinimumAge) &&
					(MyPerson.Age <= MaximumAge)) ? true : false);
			}
		}

		public override string PlanCode{ 
			get{ 
				return string.Empty;
			}
		}

		public virtual int Unit{ 
			get{ 
				return 1000;
			}
		}

		public virtual decimal ServiceFee{ 
			get{ 
				return 0.00m;
			}
		}

		/// <summary>
		/// Checks the age returned by the subclass's PolicyAge against the inclusive
		/// MinimumAge–MaximumAge range.
		/// </summary>
		public virtual bool ValidPerson(Person p){
			int age = PolicyAge (p);
			if (age > MaximumAge || age < MinimumAge) {
				return false;
			}
			return true;
		}

		//payor rider knockouts
        public virtual bool HasAccDeath
        {
            get
            {
                return false;
            }
        }

        public virtual bool HasWaiverPremium
        {
            get
            {
                return false;
            }
        }

        public virtual bool HasDisabilityIncome
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsEligibleForPayorBenefit()
        {
            return false;
        }

        public virtual bool HasAcceleratedBenefit
        {
            get
            {
                return false;
            }
        }

        public virtual bool AccDeathRider
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual bool WaiverPremium
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual bool DisabilityIncome
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual bool HasPayorBenefit
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual bool HasEligibleChildForPayorBenefit
        {
            get
            {
                // the insured must be the client's child and at most 14 at nearest birthday
                return this.MyClient.HasChild 
                    && this.MyPerson.ToString() == this.MyClient.Child.ToString() 
                    && (this.MyPerson.AgeAtNearestBDay <= 14);
            }
        }

        public virtual bool DeathOnly
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// The setter maps plan 1, 2 and 3 to codes 758, 759 and 760; any other value, 0 included,
        /// keeps the plan number as given but sets code 758.
        /// </summary>
        public virtual int DisabilityIncomePlan
        {
            get
            {
                return this.disabilityIncomePlan;
            }
            set
            {
                this.disabilityIncomePlan = value;
                switch (value)
                {
                    case 1:
                        this.disabilityIncomePlanCode = 758;
                        break;
                    case 2:
                        this.disabilityIncomePlanCode = 759;
                        break;
                    case 3:
                        this.disabilityIncomePlanCode = 760;
                        break;
                    default:
                        this.disabilityIncomePlanCode = 758;
                        break;
                }
            }
        }

        public virtual bool AcceleratedBenefit
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public virtual AcceleratedBenefitRider AcceleratedBenefitPlan
        {
            get
            {
                return this.acceleratedBenefitPlan;
            }
            set
            {
                this.acceleratedBenefitPlan = value;
            }
        }

        public virtual IEnumerable<JsonArray> PolicySpecificRiders()
        {
            return new JsonArray[] { };
        }

		/// <summary>
		/// Rows are face amount, rate, any policy-specific riders, total premium and then the
		/// medical requirement code, with the money values formatted as currency.
		/// </summary>
		public virtual JsonArray GetRiderInfo()
		{
			JsonArray riders = new JsonArray ();
			riders.Add (new JsonArray (new JsonValue[] { "Face Amount", this.faceValue.ToString ("c2") }));
			riders.Add (new JsonArray (new JsonValue[] { "Rate", this.Rate.ToString ("c2") }));
			riders.AddRange (PolicySpecificRiders ());
			riders.Add (new JsonArray (new JsonValue[] { "Total/Premium", this.calcRate().ToString ("c2") }));
			riders.Add (new JsonArray (new JsonValue[] { "Medicals", Medicals (MyPerson) }));

			return riders;
		}

        public JsonArray EndorsementsJsonArray()
        {
            JsonArray endJsonArray = new JsonArray();
            var endorsementsList = Endorsements();
            foreach (var endorsement in endorsementsList)
            {
                endJsonArray.Add(endorsement.ToJson());
            }
            return endJsonArray;
        }

        /// <summary>
        /// Combines the person's meta rows, the plan label, the rider rows and the endorsements
        /// with the insured's sex, date of birth and policy age. The premium is rounded to 2 places
        /// with midpoints away from zero and sent both as premium and as premium to collect.
        /// </summary>
        public virtual JsonObject GetFormInputData()
        {
            JsonObject formData = new JsonObject();

            JsonArray meta = MyPerson.JsonMetaInfo();
            meta.Add(new JsonArray(new JsonValue[] { "Plan", this.ToString() }));
            var riders = GetRiderInfo();
            var endorsements = EndorsementsJsonArray();
            var builder = new FormDataBuilder(formData);
            builder
                .addMetaInfo(meta)
                .addRiders(riders)
                .addEndorsements(endorsements)
                .primaryInsuredSex(MyPerson.Gender == Person.Genders.Male)
                .primaryInsuredDOB(MyPerson.DateOfBirth)
                .primaryInsuredPolicyAge(PolicyAge(MyPerson))
                .setPremium(Math.Round(CalcRate(), 2, MidpointRounding.AwayFromZero))
                .setPremiumToCollect(Math.Round(CalcRate(), 2, MidpointRounding.AwayFromZero))
                .addPlan(PlanCode)
                .addPlanName(PlanName)
                .addKeyValuePair("policy_face_amount", FaceValue.ToString());

            // The spouse is read only when a subclass reports a secondary insured, and is then
            // sent with their own policy age.
            if (SecondaryInsuredRequired)
            {
                builder
                    .addSecondaryInsured(
                        MyClient.Spouse.Gender == Person.Genders.Male,
                        MyClient.Spouse.DateOfBirth,
                        PolicyAge(MyClient.Spouse));
            }
            return formData;
        }

        /// <summary>
        /// The basic plan endorsement is always first; the payor benefit follows when eligible, and
        /// its type depends on DeathOnly.
        /// </summary>
        public virtual List<Endorsement> Endorsements()
        {
            var endorsements = new List<Endorsement>();

            endorsements.Add(new Endorsement.Builder(EndorsementType.BasicPlan)
                .WithFaceAmount(this.FaceValue)
                .WithPremium(BasicPremium())
                .Build());

            if(IsEligibleForPayorBenefit())
            {
                var payorBenefitBuilder = DeathOnly ? EndorsementType.PayorBenefitWithDeathOnly : EndorsementType.PayorBenefitWithNoDeathOnly;
                endorsements.Add(new Endorsement.Builder(payorBenefitBuilder)
                        .WithFaceAmount(PayorBenefitFaceAmount())
                        .WithPremium(PayorBenefitPremium())
                        .Build());
            }
            // Waiver, accidental death and disability income riders are added only when the flag
            // is set and the premium is positive. The premium method runs once for the check and
            // again for the value.
            if(HasWaiverPremium && WPPremium() > 0)
            {
                endorsements.Add(new Endorsement.Builder(EndorsementType.WaiverOfPremium)
                    .WithFaceAmount(this.waiverPremiumFace)
                    .WithPremium(WPPremium())
                    .Build());
            }
            if(HasAccDeath && AccidentalDeathPremium() > 0)
            {
                endorsements.Add(new Endorsement.Builder(EndorsementType.AccidentalDeath)
                    .WithFaceAmount(this.accDeathFace)
                    .WithPremium(AccidentalDeathPremium())
                    .Build());
            }
            if(HasDisabilityIncome && DisabilityIncomePremium() > 0)
            {
                endorsements.Add(new Endorsement.Builder(EndorsementType.DisabilityIncome)
                    .WithFaceAmount(this.disabilityIncomeFace)
                    .WithPremium(DisabilityIncomePremium())
                    .withPlanCode(this.disabilityIncomePlanCode.ToString())
                    .Build());
            }
            return endorsements;
        }

        protected virtual decimal BasicPremium()
        {
            return 0;
        }

        protected virtual decimal WPPremium()
        {
            return 0;
        }

        protected virtual decimal AccidentalDeathPremium()
        {
            return 0;
        }

        protected virtual decimal DisabilityIncomePremium()
        {
            return 0;
        }

        protected virtual decimal PayorBenefitFaceAmount()
        {
            return FaceValue;
        }

        protected virtual decimal PayorBenefitPremium()
        {
            return 0;
        }

        public virtual void AddDataElements(JsonObject formData)
        {
        }

		public virtual string Details(){
			return "Details not implemented.";
		}

		/// <summary>
		/// Picks a medical requirement code from the age band (up to 30, 40, 50, 65, then older)
		/// and the face band. For example, age 45 with face 400000 gives "MEDS-PS-EKGD", while age
		/// 35 with the same face gives "PMED-PS".
		/// </summary>
		public virtual string Medicals(Person p)
		{
			if (p.Age <= 30)
			{
				if (FaceValue <= 100000)
					return "NM";
				if (FaceValue <= 300000)
					return "PMED-PS";
				if (FaceValue <= 500000)
					return "PMED-PS";
				if (FaceValue <= 1000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 2000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 3000000)
					return "MEDS-PS-EKGD";
				return "MEDS-PS-EKGE-XRAY";
			}
			if (p.Age <= 40)
			{
				if (FaceValue <= 100000)
					return "NM";
				if (FaceValue <= 300000)
					return "PMED-PS";
				if (FaceValue <= 500000)
					return "PMED-PS";
				if (FaceValue <= 1000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 2000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 3000000)
					return "MEDS-PS-EKGD";
				return "MEDS-PS-EKGE-XRAY";
			}
			if (p.Age <= 50)
			{
				if (FaceValue <= 100000)
					return "NM";
				if (FaceValue <= 300000)
					return "PMED-PS";
				if (FaceValue <= 500000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 1000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 2000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 3000000)
					return "MEDS-PS-EKGE";
				return "MEDS-PS-EKGE-XRAY";
			}
			if (p.Age <= 65)
			{
				if (FaceValue <= 100000)
					return "NM";
				if (FaceValue <= 300000)
					return "PMED-PS";
				if (FaceValue <= 500000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 1000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 2000000)
					return "MEDS-PS-EKGD";
				if (FaceValue <= 3000000)
					return "MEDS-PS-EKGE";
				return "MEDS-PS-EKGE-XRAY";
			}

			if (FaceValue <= 100000)
				return "PMED";
			if (FaceValue <= 300000)
				return "MEDS-PS-EKGD";
			if (FaceValue <= 500000)
				return "MEDS-PS-EKGD";
			if (FaceValue <= 1000000)
				return "MEDS-PS-EKGD";
			if (FaceValue <= 2000000)
				return "MEDS-PS-EKGE";
			if (FaceValue <= 3000000)
				return "MEDS-PS-EKGE";
			return "MEDS-PS-EKGE-XRAY";

		}

		/// <summary>
		/// Accidental death face is capped at 150000 before pricing per Unit; for example face
		/// 200000 at rate 0.90 becomes 150 units × 0.90 = 135.
		/// </summary>
		protected virtual decimal accDeathCalc (decimal face, decimal rate, bool keeper)
		{
			if (face > 150000m) {
				face = 150000m;
			}
			if (keeper) {
				accDeathFace = face;
			}
			face /= Unit;
			return face * rate;
		}

		protected virtual decimal accDeathCalc (decimal face, decimal rate)
		{
			return accDeathCalc (face, rate, false);
		}

		/// <summary>
		/// Unlike accidental death, the waiver face has no cap; with keeper true the full face is
		/// kept for the endorsement.
		/// </summary>
		protected virtual decimal waiverPremiumCalc(decimal face, decimal rate, bool keeper)
		{
			if (keeper) {
				waiverPremiumFace = face;
			}
			face /= Unit;
			return face * rate;
		}

		protected virtual decimal waiverPremiumCalc(decimal face, decimal rate)
		{
			return waiverPremiumCalc (face, rate, false);
		}

		/// <summary>
		/// The face is divided by 100 and capped at 500, then priced per 10 at the plan's rate. For
		/// example face 30000 on plan 2 gives 300 / 10 × 0.38 = 11.40, and face 80000 on plan 3 is
		/// capped to 500 and gives 50 × 0.50 = 25. Plan 0 or an unknown plan prices at 0.
		/// </summary>
		protected virtual decimal disabilityIncomeCalc (decimal face, bool keeper)
		{
			face = face / 100;
			if (face > 500m) {
				face = 500m;
			}
			if (keeper) {
				disabilityIncomeFace = face;
			}
			decimal rate;
			switch (DisabilityIncomePlan) {
			case 1:
				rate = 0.35m;
				break;
			case 2:
				rate = 0.38m;
				break;
			case 3:
				rate = 0.50m;
				break;
			case 0:
			default:
				rate = 0.0m;
				break;
			}
			return (face / 10m) * rate;
		}

		protected virtual decimal disabilityIncomeCalc (decimal face)
		{
			return disabilityIncomeCalc (face, false);
		}

		/// <summary>
		/// Bisection search for the face whose premium from proc matches desiredPremium, which
		/// assumes proc rises with face. It returns 0 when the target lies outside the premium
		/// range of the rounded bounds.
		/// </summary>
		protected virtual decimal deepCalcFace (decimal minFace, decimal maxFace, decimal desiredPremium, premiumCalcDelegate proc)
		{
			minFace = Math.Ceiling (minFace);
			if (proc (minFace) > desiredPremium) {
				return 0m;
			}
			maxFace = Math.Floor (maxFace);
			if (proc (maxFace) < desiredPremium) {
				return 0m;
			}

			// The target is rounded to cents because each midpoint premium is also rounded to
			// cents before comparing.
			desiredPremium = Math.Round (desiredPremium, 2);

			const int maxIter = 20;

			decimal midFace = 0m;
			decimal midCalc = 0m;

			// Up to 20 halvings; for example bounds 1000 and 100000 first test 50500, then 25750
			// or 75250 depending on the side.
			for (int i = 0; i < maxIter; i++) {
				midFace = minFace + ((maxFace - minFace) / 2);
				midCalc = Math.Round (proc (midFace), 2);

				if (midCalc == desiredPremium) {
					return midFace;
				}
				if (midCalc < desiredPremium) {
					minFace = midFace;
				}
				if (midCalc > desiredPremium) {
					maxFace = midFace;
				}
				// With a proc that rises with face the bounds never cross, so this throws only
				// when proc is not monotonic.
				if (maxFace < minFace) {
					throw new Exception ("Convergence error calculating face");
				}
			}
			// With no exact cent match after 20 steps, the last midpoint tried is returned.
			return midFace;
		}
			
		/// <summary>
		/// Returns the plan code for the person's gender, risk and term, or an empty string when no
		/// row matches; for example a female "S" risk on term 20 gives "G7E95".
		/// </summary>
		protected string FindPlanCode (Person p, int term)
		{
			int tableNum = findTableEntry (p, term);
			if (tableNum == -1) {
				// should not get here
				return "";
			}
			return lookupTable [tableNum].planCode;
		}

		/// <summary>
		/// Linear scan that returns the index of the first row matching gender, smoker abbreviation
		/// and term, or -1 when none matches.
		/// </summary>
		protected virtual int findTableEntry (Person p, int term)
		{
			for (int i = 0; i < lookupTable.Length; i++) {
				if ((lookupTable [i].gender == p.Gender) && (lookupTable [i].risk == p.SmokerAbbr) && (lookupTable [i].term == term)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Without a term, the first match is the 10-year row for that gender and risk, because
		/// terms are ascending in the table.
		/// </summary>
		protected virtual int findTableEntry (Person p)
		{
			for (int i = 0; i < lookupTable.Length; i++) {
				if ((lookupTable [i].gender == p.Gender) && (lookupTable [i].risk == p.SmokerAbbr)) {
					return i;
				}
			}

			return -1;
		}
	}
}
