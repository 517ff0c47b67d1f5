using System;
using System.Collections.Generic;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Quick quote for an endowment plan; the premium is the basic rate per unit of face plus a
    /// flat service fee plus an optional payor benefit charge, and both the premium and face can be
    /// solved from the other.
    /// </summary>
    public class PolicyEndowment : QuickQuotePolicy
    {
        decimal _minFace;
        decimal _maxFace;
        int _minAge;
        int _maxAge;
        decimal service_fee;
        string plan_code;
        int unit = 1000;
        bool _payorBenefit;
        bool _deathOnly;
        EndowmentTypes _endowmentType;
        decimal basicRate;
        bool _payorBenefitFound = false;
        decimal _payorBenefitRate;
        decimal round1Premium;
        decimal round1Face;
        decimal round5Premium;
        decimal round5Face;
        public enum EndowmentTypes { TwentyYear, AtEighteen, AtSixtyFive, Endowment20yr = TwentyYear, Endowment18 = AtEighteen, Endowment65 = AtSixtyFive };
        private static readonly decimal DeathOnlyPercentage = 0.8m;


        /// <summary>
        /// Assigning MyPerson loads the rates, so the rate fields are filled before FaceValue is
        /// set to the minimum face.
        /// </summary>
        public PolicyEndowment(Client MyClient, Person myPerson, EndowmentTypes et, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            _endowmentType = et;
            _minFace = MinFace;
            _maxFace = MaxFace;
            _minAge = MinAge;
            _maxAge = MaxAge;
            MyPerson = myPerson;
            FaceValue = MinFace;
        }

        public override string GetFormNumber()
        {
            // The payor benefit form is used only when the plan is eligible and the benefit is
            // also selected; either condition failing falls back to Form39.
            if (!IsEligibleForPayorBenefit() || !HasPayorBenefit)
                return EApplicationForm.Form39.Number;
            else
                return EApplicationForm.EndowmentWithPB.Number;
        }
        public override EApplicationForm GetBaseForm()
        {
            if (!IsEligibleForPayorBenefit() || !HasPayorBenefit)
                return EApplicationForm.Form39;
            else
                return EApplicationForm.EndowmentWithPB;
        }
        public override String PlanName
        {
            get
            {
                switch (EndowmentType)
                {
                    case EndowmentTypes.TwentyYear:
                        return "20 Year Endow";
                    case EndowmentTypes.AtEighteen:
                        return "Endow at Age 18";
                    case EndowmentTypes.AtSixtyFive:
                        return "Endow at Age 65";
                    default:
                        return "Endowment";
                }
            }
        }

        public override Person MyPerson
        {
            get
            {
                // Falls back to the client's primary person when no insured person has been
                // assigned.
                if (person == null) return client.Primary;
                else return this.person;
            }
            set
            {
                this.person = value;
                this.GetRates();
            }
        }
        internal override int GetRates()
        {
            // this method is called from property MyPerson.set
            // and it does not seem right to do this, but it works fine.
            DBTransactions dbt = new DBTransactions();
            // Overwrites basicRate, unit, service_fee and plan_code, so the field default unit of
            // 1000 applies only until this call.
            dbt.getBasicRateAndUnit(MyPerson, ref basicRate, ref unit, ref service_fee, ref plan_code);
            return base.GetRates();

        }



        public override string PlanCode
        {
            get
            {
                try
                {
                    // Keeps the last three characters of the plan code; a null or shorter code
                    // throws and the base plan code is used instead.
                    return plan_code.Substring(plan_code.Length - 3);
                }
                catch { return base.PlanCode; }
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
        public override bool IsEligibleForPayorBenefit()
        {
            // Eligibility needs an eligible child, a 20 year or age 18 endowment, and a primary
            // person aged 50 or less at nearest birthday; age 65 endowments never qualify.
            if (base.HasEligibleChildForPayorBenefit)
                if (EndowmentType == EndowmentTypes.AtEighteen || EndowmentType == EndowmentTypes.TwentyYear)
                    if (base.MyClient.Primary.AgeAtNearestBDay <= 50)
                        return true;
            return false;
        }

        public override bool HasPayorBenefit
        {
            get { return _payorBenefit; }
            set { _payorBenefit = value; }
        }
        public override bool DeathOnly
        {
            get { return _deathOnly; }
            set { _deathOnly = value; }
        }
        public EndowmentTypes EndowmentType
        {
            get { return _endowmentType; }
            set { _endowmentType = value; }
        }

        public override bool ValidAge
        {
            get
            {
                int a = MyPerson.AgeAtNearestBDay;
                if (a > MaximumAge) return false;
                if (a < MinimumAge) return false;
                return true;
            }
        }
        public override int MaximumAge
        {
            get
            {
                return _maxAge;
            }
        }
        public override int MinimumAge
        {
            get
            {
                return _minAge;
            }
        }
        public override decimal MinPremium
        {
            get
            {
                return calcRate(MinFace);
            }
        }
        public override decimal MaxPremium
        {
            get
            {
                return calcRate(MaxFace);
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

        public override int PolicyAge(Person person)
        {
            return person.AgeAtNearestBDay;
        }

        public override decimal MaxFace
        {
            get
            {
                return _maxFace;
            }
        }

        public override decimal MinFace
        {
            get
            {
                return _minFace;
            }
        }

        public override Client MyClient
        {
            get { return base.MyClient; }
            set { base.MyClient = value; }
        }

        public string EndowmentString(EndowmentTypes type)
        {
            return type.ToString();
        }

        public override decimal Rate
        {
            get
            {
                return basicRate;
            }
        }


        /// <summary>
        /// Sets FaceValue from the premium and refreshes the rounded premium suggestions for that
        /// same premium.
        /// </summary>
        public override decimal CalcFace(decimal premium)
        {
            FaceValue = calcFace(premium);
            calcRounds(premium);
            return FaceValue;
        }
        public decimal calcFace(decimal premium)
        {
            // Inverts the premium formula, face = (premium - fee) * unit / (basic rate + payor
            // benefit rate). Example: premium 60, fee 10, unit 1000, rate 25 and no payor benefit
            // give 50 * 1000 / 25 = 2000. A zero combined rate divides by zero.
            return ((premium - service_fee) * (decimal)unit) / (basicRate + getPBRate());
        }

        private decimal getPBRate()
        {
            if (HasPayorBenefit && IsEligibleForPayorBenefit())
                if (findPayorBenefit())
                    return DeathOnly ? _payorBenefitRate * DeathOnlyPercentage : _payorBenefitRate;
            return decimal.Zero;
        }

        protected override decimal calcRate()
        {
            // Recalculating the premium also recomputes the rounded suggestions as a side effect.
            decimal r = basicRate * faceValue / (decimal)unit + service_fee + CalcPayorBenefit();
            calcRounds(r);
            return r;
        }
        protected decimal calcRate(decimal theFaceValue)
        {
            return basicRate * theFaceValue / (decimal)unit + service_fee + CalcPayorBenefit(theFaceValue);
        }
        private decimal CalcPayorBenefit()
        {
            if (HasPayorBenefit && IsEligibleForPayorBenefit())
                if (findPayorBenefit())
                    return (DeathOnly ? _payorBenefitRate * DeathOnlyPercentage : _payorBenefitRate) * (FaceValue / (decimal)Unit);
            return decimal.Zero;
        }

        private decimal CalcPayorBenefit(decimal Face)
        {
            if (HasPayorBenefit && IsEligibleForPayorBenefit())
                if (findPayorBenefit())
                    return (DeathOnly ? _payorBenefitRate * DeathOnlyPercentage : _payorBenefitRate) * (Face / (decimal)Unit);
            return decimal.Zero;
        }
        protected override decimal PayorBenefitPremium()
        {
            decimal rate;
            if (DeathOnly)
                rate = _payorBenefitRate * DeathOnlyPercentage;
            else
                rate = _payorBenefitRate;

            // Scales by a fixed 1000 rather than Unit, unlike CalcPayorBenefit, so the two agree
            // only while Unit is 1000.
            return FaceValue / 1000m * rate;
        }
        protected override decimal BasicPremium()
        {
            return (basicRate * faceValue) / (decimal)unit + ServiceFee;
        }

        public override string Details()
        {
            // person age
            string s = "Policy Age: " + MyPerson.AgeAtNearestBDay;
            s += "\r\n\r\n";

            s += "Face:" + "\t\t" + FaceValue.ToString("###,##0.00").PadLeft(10, ' ') + "\r\n";
            s += "Rate:" + "\t\t" + Rate.ToString("###,##0.00").PadLeft(10, ' ') + "\r\n";

            if (HasPayorBenefit && IsEligibleForPayorBenefit())
            {
                s += "PB";
                if (DeathOnly) s += "-2:" + "\t\t"; else s += "-1:" + "\t\t";
                s += PayorBenefitPremium().ToString("###,##0.00").PadLeft(10, ' ') + "\r\n";
            }
            s += "Prem:" + "\t\t" + calcRate().ToString("###,##0.00").PadLeft(10, ' ') + "\r\n";
            s += "Plan:" + "\t\t" + PlanCode.PadLeft(10, ' ') + "\r\n";
            s += "\r\n";
            s += "Medical: " + this.Medicals(MyPerson);
            return s;
        }

        private bool findPayorBenefit()
        {
            _payorBenefitFound = false;
            // Both ages come from the client's child and primary person, not from MyPerson, so a
            // missing child or primary person fails here.
            string sql = string.Format("Select * From PayorBenefit Where ChildAge = {0} And PayorAge = {1}", MyClient.Child.AgeAtNearestBDay, MyClient.Primary.AgeAtNearestBDay);
            List<string> results = new List<string>();
            results = DBTransactions.getData(sql, "Rate_Endow");
            if (results != null)
                if (results.Count > 0)
                {
                    // A value that does not parse leaves the rate at zero but still counts as
                    // found.
                    decimal.TryParse(results[0], out _payorBenefitRate);
                    _payorBenefitFound = true;
                }
            return _payorBenefitFound;
        }

        public override decimal Round1Premium
        {
            get { return round1Premium; }
        }

        public override decimal Round1Face
        {
            get { return round1Face; }
        }

        public override decimal Round5Premium
        {
            get { return round5Premium; }
        }

        public override decimal Round5Face
        {
            get { return round5Face; }
        }

        /// <summary>
        /// Suggests the next whole premium above the given one and the next multiple of 5 above
        /// that, each with the face it buys; a zero premium clears all four values.
        /// </summary>
        private void calcRounds(decimal premium)
        {
            if (premium == decimal.Zero)
            {
                round1Premium = default(decimal);
                round1Face = default(decimal);
                round5Premium = default(decimal);
                round5Face = default(decimal);
                return;
            }
            // Always moves strictly upward: 42.30 becomes 43 and 42 becomes 43.
            round1Premium = Math.Floor(premium) + 1;
            round1Face = calcFace(round1Premium);
            // When the rounded premium buys more than the maximum face, or no face at all, both
            // suggestions are cleared, since the 5 rounding would be larger still.
            if (round1Face > MaxFace || round1Face == decimal.Zero)
            {
                round1Face = default(decimal);
                round1Premium = default(decimal);
                round5Face = default(decimal);
                round5Premium = default(decimal);
                return;
            }
            // Always adds at least 1 and at most 5: 43 gives 45, and 45 gives 50 rather than
            // staying at 45.
            round5Premium = round1Premium + (5m - round1Premium % 5m);
            round5Face = calcFace(round5Premium);
            if (round5Face > MaxFace || round5Face == decimal.Zero)
            {
                round5Face = default(decimal);
                round5Premium = default(decimal);
            }
        }
    }
}
