using System;
using Newtonsoft.Json;
using System.Json;
using System.Collections.Generic;

namespace PelvoFen.Domain.Calculator
{
    public class PolicyDecrTerm : QuickQuotePolicy, IDecreasingTermPolicy
    {
		private decimal _minFace, _maxFace;
		private int _minAge, _maxAge;
        private decimal service_fee;
        private string plan_code;
        private int term;

        private decimal basicRate;
		private decimal waiverRate;
		private decimal accDeathRate;

		private decimal basicPremium;
		private decimal waiverPremium;
		private decimal accDeathPremium;
        private decimal disabilityIncomePremium;
        private decimal round1Premium;
		private decimal round1Face;
		private decimal round5Premium;
		private decimal round5Face;
		private bool accDeathRider;
		private bool waiverRider;
        private bool diRider;
        private int unit = 1000;

        public PolicyDecrTerm(Client MyClient, Person myPerson, int term,
			decimal MinFace, decimal MaxFace,
			int MinAge, int MaxAge)
            : base(MyClient)
        {
			// Term is set before the person, so the rider age checks, which throw on Term 0, can
			// run once rates are loaded.
			Term = term;
			_minFace = MinFace;
			_maxFace = MaxFace;
			_minAge = MinAge;
			_maxAge = MaxAge;
			MyPerson = myPerson;
            // Rates must be present before FaceValue is set, because setting the face may reprice.
            GetRates();
            FaceValue = _minFace;
        }

        public override string GetFormNumber() => EApplicationForm.Form39.Number;

        public override string PlanName
        {
            get
            {
                return "Decreasing Term";
            }
        }

        /// <summary>
        /// When no person is set, the client's primary person is used, and the setter reloads rates
        /// for the new person.
        /// </summary>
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

        internal override int GetRates()
        {
            DBTransactions dbt = new DBTransactions();

            decimal dueDate = 0; // Just to keep this object so code wouldn't break

            dbt.getBasicRateAndUnitAndRiders(MyPerson, ref basicRate, ref unit, ref service_fee, ref accDeathRate, ref waiverRate, ref dueDate, ref plan_code);

            // Rates are rounded to cents so displayed rates and premiums agree.
            basicRate = Math.Round(basicRate, 2);
            accDeathRate = Math.Round(accDeathRate, 2);
            waiverRate = Math.Round(waiverRate, 2);
            dueDate = Math.Round(dueDate, 2);

            return base.GetRates();
        }

        public override string PlanCode
        {
            get
            {
                // The last three characters of the looked-up code are used. A null or too-short
                // code falls back to the base plan code.
                try { return this.plan_code.Substring(this.plan_code.Length - 3); }
                catch { return base.PlanCode; }
            }
        }

        public override int MaximumAge => this._maxAge;

        public override int MinimumAge => this._minAge;

        public override decimal MinPremium => this.calcRateDelegate(this.MinFace);

        public override decimal MaxPremium => this.calcRateDelegate(this.MaxFace);

        public override int Unit => this.unit;

        public override decimal ServiceFee => service_fee;

        public override decimal MaxFace => _maxFace;

        public override decimal MinFace => _minFace;

        public int Term
        {
            get
            {
                return term;
            }
            set
            {
                term = value;
            }
        }

        public override decimal Rate => basicRate;

        /// <summary>
        /// The WP age bounds come from the lookup entry for this person and term, and both bounds
        /// are inclusive. An unset Term or person throws instead of answering.
        /// </summary>
        public override bool HasWaiverPremium
        {
            get {

                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                }

                if (MyPerson == null)
                {
                    throw new ArgumentException("Client has not been set.");
                }

                int tableEntry = findTableEntry(MyPerson, Term);

                if (MyPerson.Age < lookupTable[tableEntry].minDPAge)
                {
                    return false;
                }
                if (MyPerson.Age > lookupTable[tableEntry].maxDPAge)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The DI age bounds depend on the term entry and are inclusive. Plan 3 is excluded for
        /// females.
        /// </summary>
        public override bool HasDisabilityIncome
        {
            get
            {

                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                }

                if (MyPerson == null)
                {
                    throw new ArgumentException("Client has not been set.");
                }

                int tableEntry = findTableEntry(MyPerson, Term);

                if (MyPerson.Age < lookupTable[tableEntry].minDIAge)
                {
                    return false;
                }
                if (MyPerson.Age > lookupTable[tableEntry].maxDIAge)
                {
                    return false;
                }

                if (MyPerson.Gender == Person.Genders.Female && DisabilityIncomePlan == 3)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The AD age bounds depend on the term entry and are inclusive. The same preconditions as
        /// the other rider checks apply.
        /// </summary>
        public override bool HasAccDeath
        {
            get {

                if (Term == 0)
                {
                    throw new ArgumentException("Term has not been set.");
                }

                if (MyPerson == null)
                {
                    throw new ArgumentException("Client has not been set.");
                }

                int tableEntry = findTableEntry(MyPerson, Term);

                if (MyPerson.Age < lookupTable[tableEntry].minADBAge)
                {
                    return false;
                }
                if (MyPerson.Age > lookupTable[tableEntry].maxADBAge)
                {
                    return false;
                }

                return true;
            }
        }

        public override bool AccDeathRider
        {
            get
            {
                return accDeathRider;
            }
            set
            {
                accDeathRider = value;
            }
        }
        public override bool WaiverPremium
        {
            get
            {
                return waiverRider;
            }
            set
            {
                waiverRider = value;
            }
        }

        public override bool DisabilityIncome
        {
            get
            {
                return diRider;
            }
            set
            {
                diRider = value;
            }
        }

        public override decimal CalcFace(decimal premium)
        {
            // FaceValue is set before calcRounds and the rider pricing read it. The rounds follow
            // the requested premium.
            FaceValue = this.calcFace(premium);
            calcRounds(premium);
            basicPremium = adjustFaceValue(basicRate);
            adjustRiders(basicPremium);
            return FaceValue;
        }
        public decimal calcFace(decimal premium)
        {
            return deepCalcFace(MinFace, MaxFace, premium, this.calcRateDelegate);
        }

        /// <summary>
        /// Premium for an arbitrary face, used by the face search and the min/max premium. It
        /// includes the fee and every selected rider, DI included. Example: face 20,000 at unit
        /// 1000 and rate 3.10 gives 62.00 plus the fee and riders.
        /// </summary>
        private decimal calcRateDelegate(decimal face)
        {
            decimal result = face / Unit * Rate + ServiceFee;
            if (AccDeathRider)
                result += accDeathCalc(face, accDeathRate);

            if (WaiverPremium)
                result += waiverPremiumCalc(face, waiverRate);

            if (DisabilityIncome)
                result += disabilityIncomeCalc(face);

            return result;
        }

        public override int PolicyAge(Person p)
        {
            return p.Age;
        }

        public override decimal Round1Face => round1Face;

        public override decimal Round1Premium => round1Premium;

        public override decimal Round5Face => round5Face;

        public override decimal Round5Premium => round5Premium;

        /// <summary>
        /// Term is listed first, then one row per selected rider, and the PF fee row is always
        /// last.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<JsonArray> PolicySpecificRiders()
        {
            List<JsonArray> result = new List<JsonArray>();

            result.Add(new JsonArray("Term", Term.ToString()));

            if (AccDeathRider)
            {
                string premiumStr = accDeathPremium.ToString("c2");
                string riderStr = "AD (" + accDeathFace.ToString("###,##0") + ")";
                result.Add(new JsonArray(riderStr, premiumStr));
            }


            if (WaiverPremium)
            {
                string premiumStr = waiverPremium.ToString("c2");
                string riderStr = "WP (" + waiverPremiumFace.ToString("###,##0") + ")";
                result.Add(new JsonArray(riderStr, premiumStr));
            }

            if (DisabilityIncome)
            {
                string premiumStr = disabilityIncomePremium.ToString("c2");
                string riderStr = "DI (" + disabilityIncomeFace.ToString("###,##0") + ", " + DisabilityIncomePlan.ToString() + ")";
                result.Add(new JsonArray(riderStr, premiumStr));
            }

            result.Add(new JsonArray("PF", ServiceFee.ToString("c2")));

            return result;
        }

        /// <summary>
        /// The term is added to the "data" object only when both the form and its data object
        /// exist. Otherwise the form is returned unchanged.
        /// </summary>
        public override JsonObject GetFormInputData()
        {
            var jsonForm = base.GetFormInputData();

            if (jsonForm != null)
            {
                JsonObject jsonData = (JsonObject)jsonForm["data"];

                if (jsonData != null)
                    jsonData.Add("decreasing_term", Term.ToString());
            }

            return jsonForm;
        }

        #region "Premium Calculation Functions"

        protected override decimal BasicPremium()
        {
            return basicPremium + ServiceFee;
        }

        protected override decimal WPPremium()
        {
            return waiverPremium;
        }

        protected override decimal AccidentalDeathPremium()
        {
            return accDeathPremium;
        }

        protected override decimal DisabilityIncomePremium()
        {
            return disabilityIncomePremium;
        }

        public override string Details()
        {
            int LabelWidth = 14;
            int ValueWidth = 10;

            decimal totRate = 0;

            string basicRateStr = Rate.ToString("###,##0.00");
            basicRateStr = basicRateStr.PadLeft(ValueWidth, ' ');
            string faceStr = FaceValue.ToString("###,##0");
            faceStr = faceStr.PadLeft(ValueWidth, ' ');
            string basicPremStr = basicPremium.ToString("###,##0.00");
            basicPremStr = basicPremStr.PadLeft(ValueWidth, ' ');
            // The total starts with the basic premium without the fee, which is added once on its
            // own PF line.
            totRate += basicPremium;

            string det = "Face:".PadRight(LabelWidth, ' ') + faceStr + "\r\n";
            det += "Rate:".PadRight(LabelWidth, ' ') + basicRateStr + "\r\n";
            det += "     ".PadRight(LabelWidth, ' ') + basicPremStr + "\r\n\r\n";

            if (AccDeathRider)
            {
                string riderPremStr = accDeathPremium.ToString("###,##0.00");
                riderPremStr = riderPremStr.PadLeft(ValueWidth, ' ');
                string riderLabel = "AD (" + accDeathFace.ToString("###,##0") + ")";
                riderLabel = riderLabel.PadRight(LabelWidth, ' ');
                det = det + riderLabel + riderPremStr + "\r\n";
                totRate += accDeathPremium;
            }

            if (WaiverPremium)
            {
                string riderPremStr = waiverPremium.ToString("###,##0.00");
                riderPremStr = riderPremStr.PadLeft(ValueWidth, ' ');
                string riderLabel = "WP (" + waiverPremiumFace.ToString("###,##0") + ")";
                riderLabel = riderLabel.PadRight(LabelWidth, ' ');
                det = det + riderLabel + riderPremStr + "\r\n";
                totRate += waiverPremium;
            }

            if (DisabilityIncome)
            {
                string riderPremStr = disabilityIncomePremium.ToString("###,##0.00").PadLeft(10, ' ');
                string riderLabel = "DI (" + disabilityIncomeFace.ToString("###,##0") + ", " + DisabilityIncomePlan.ToString() + ")";
                riderLabel = riderLabel.PadRight(LabelWidth, ' ');
                det = det + riderLabel + riderPremStr + "\r\n";
                totRate += disabilityIncomePremium;
            }

            string svcFeeStr = ServiceFee.ToString("###,##0.00");
            svcFeeStr = svcFeeStr.PadLeft(10, ' ');
            det += "PF  :".PadRight(LabelWidth, ' ') + svcFeeStr + "\r\n";
            det += "\r\n";
            totRate += ServiceFee;
            string totRateStr = totRate.ToString("###,##0.00");
            totRateStr = totRateStr.PadLeft(ValueWidth, ' ');
            string totRateLabel = "TOTAL:".PadRight(LabelWidth, ' ');
            det = det + totRateLabel + totRateStr;

            det = det + "\r\n\r\nPlan Code: " + this.PlanCode;
            det = det + "\r\nMedical: " + Medicals(MyPerson);

            return det;
        }

        protected override decimal calcRate()
        {
            // A zero rate means no rate applied for this person and term. Rounds are cleared and
            // no riders are priced.
            if (basicRate == 0)
            {
                calcRounds(basicRate);
                return 0;
            }
            // The basic premium is set first because adjustRiders adds it to the rider premiums
            // computed on FaceValue.
            basicPremium = adjustFaceValue(basicRate);
            decimal result = adjustRiders(basicPremium);
            // The fee is added before calcRounds so the rounded options match calcRateDelegate,
            // which also includes the fee.
            result += ServiceFee;
            calcRounds(result);
            return result;
        }
        protected override decimal adjustRiders(decimal baseRate)
        {
            if (AccDeathRider)
            {
                accDeathPremium = accDeathCalc(FaceValue, accDeathRate, true);
            }
            else
            {
                accDeathPremium = 0;
            }
            if (WaiverPremium)
            {
                waiverPremium = waiverPremiumCalc(FaceValue, waiverRate, true);
            }
            else
            {
                waiverPremium = 0;
            }

            if (DisabilityIncome)
            {
                disabilityIncomePremium = disabilityIncomeCalc(FaceValue, true);
            }
            else
            {
                disabilityIncomePremium = 0;
            }

            decimal result = baseRate + accDeathPremium + waiverPremium + disabilityIncomePremium;
            return result;
        }
        #endregion

        private void calcRounds(decimal premium)
        {
            // A zero premium clears every round value and skips the face search.
            if (premium == 0)
            {
                round1Premium = 0;
                round1Face = 0;
                round5Premium = 0;
                round5Face = 0;
                return;
            }

            // The next whole dollar above the premium, bumped once more if within a cent: 58.999
            // gives 59, then 60.
            round1Premium = Math.Floor(premium) + 1;
            if (round1Premium <= premium + 0.01m)
                round1Premium = round1Premium + 1;

            round1Face = calcFace(round1Premium);
            // If the one-dollar option's face is out of range, both options are cleared, since the
            // five-dollar option is always higher.
            if (round1Face > MaxFace || round1Face <= 0)
            {
                round1Premium = 0;
                round1Face = 0;
                round5Premium = 0;
                round5Face = 0;
                return;
            }

            // The next multiple of 5 above the premium, then raised until it exceeds
            // round1Premium. For example, 59.40 gives round1 60 and a first round5 of 60, which is
            // raised to 65.
            round5Premium = Math.Floor(premium / 5) * 5 + 5;
            while (round5Premium <= round1Premium)
                round5Premium = round5Premium + 5.00m;

            round5Face = calcFace(round5Premium);
            // Only the five-dollar option is dropped; a valid one-dollar option stays.
            if (round5Face > MaxFace || round5Face <= 0)
            {
                round5Face = 0;
                round5Premium = 0;
                return;
            }
        }
    }
}
