using System;
using System.Collections.Generic;
using System.Json;
using System.Data;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Living-benefits quote: the basic rate and the accelerated-benefit rider rate are both
    /// charged per Unit of face, and a flat service fee is added once per premium.
    /// </summary>
    public class PolicyLivingBenefits : QuickQuotePolicy
    {
        private decimal _minFace;
        private decimal _maxFace;
        private int _minAge;
        private int _maxAge;
        private decimal service_fee = 0.0M;
        private string plan_code;
        private decimal basicRate = 0.0M;
        private decimal basicRate25 = 0.0M;
        private decimal basicRate50 = 0.0M;

        private decimal round1Premium = 0.0M;
        private decimal round1Face = 0.0M;
        private decimal round5Premium = 0.0M;
        private decimal round5Face = 0.0M;
        private int unit = 1000;
        private bool acceleratedBenefit = true;

        /// <summary>
        /// Setting MyPerson here loads the rates, so MyClient must already be stored by the base
        /// constructor before this line runs.
        /// </summary>
        public PolicyLivingBenefits(Client MyClient, Person myPerson, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            this._minFace = MinFace;
            this._maxFace = MaxFace;
            this._minAge = MinAge;
            this._maxAge = MaxAge;
            this.MyPerson = myPerson;
            this.FaceValue = _minFace;
        }

        public override List<Endorsement> Endorsements()
        {
            List<Endorsement> endorsements = base.Endorsements();
            // The rider is always charged, so it always adds an endorsement; any value that is not
            // ABR25, including the default, is treated as the 50% rider.
            if (HasAcceleratedBenefit)
            {
                EndorsementType endorsementType = AcceleratedBenefitPlan == AcceleratedBenefitRider.ABR25 ? EndorsementType.AcceleratedBenefit25 : EndorsementType.AcceleratedBenefit50;
                endorsements.Add(new Endorsement.Builder(endorsementType).WithPremium(AcceleratedBenefitPremium).WithFaceAmount(FaceValue).Build());
            }
            return endorsements;
        }

		#region ApplicationForms
		public override string GetFormNumber()
		{
            return EApplicationForm.Form39.Number;
		}
        #endregion
		public override string PlanName
		{
			get
			{
				return string.Format("Living Benefit Plus - {0}%",acceleratedBenefitPlan == AcceleratedBenefitRider.ABR25 ? "25" : "50");
			}
		}

        public override Person MyPerson
        {
            get
            {
                //if we don't have a person set, default to the primary
                if (person == null)
                {
                     person = this.client.Primary;
                     return person;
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
			// The age is formatted straight into the SQL, so the rider rates always follow the
			// person's age at nearest birthday.
			string selAbr =
				string.Format("SELECT Rate25, Rate50 FROM AcceleratedBenefit WHERE Age = {0}", this.MyPerson.AgeAtNearestBDay);
			
            try
            {
                DBTransactions dbt = new DBTransactions();
                // This fills basicRate, unit, service_fee and plan_code by ref; they keep their
                // earlier values if the call leaves them untouched.
                dbt.getBasicRateAndUnit(this.MyPerson, ref basicRate, ref unit, ref service_fee, ref plan_code);
                Connections conn = new Connections(LocalCommon.DB_PATH_AND_NAME);
                DataTable dtAbr = conn.ExecDataTable(selAbr, null);
                if (dtAbr.Rows.Count > 0)
                {
                    // A value that does not parse leaves the rider rate at zero, and the premium
                    // is then quoted without a rider charge.
                    Decimal.TryParse(dtAbr.Rows[0]["Rate25"].ToString(), out basicRate25);
                    Decimal.TryParse(dtAbr.Rows[0]["Rate50"].ToString(), out basicRate50);
                }
                else
                {
                    // If no row matches the age, the rider rates are zeroed so that rates from a
                    // previous person do not carry over.
                    basicRate25 = 0.0M;
                    basicRate50 = 0.0M;
                }
            }
            catch(Exception e)
            {
                // Any failure in the rate lookup surfaces as a single quote exception, with the
                // cause kept as the inner exception.
                throw new InvalidParameterOnQuickQuotePolicyException("Living Benefits Plus rates not found. ",e);
            }
            return base.GetRates();
        }

        public override string PlanCode 
        {
            get 
            {
                try
                {
                    // Only the last three characters are used; a null or too-short plan_code falls
                    // back to the base plan code.
                    return plan_code.Substring(plan_code.Length - 3);
                }
                catch
                {
                    return base.PlanCode; }
            }
        }

        public override int MaximumAge
        {
            get { return _maxAge; }
        }

        public override int MinimumAge
        {
            get { return _minAge; }
        }

        public override decimal MinPremium
        {
            // For example, basic 10.00 plus rider 2.00 at face 5,000 with unit 1000 and fee 3.00
            // gives 12 * 5 + 3 = 63.00.
            get { return (basicRate + riderRate) * this.MinFace / (decimal)unit + service_fee; }
        }

        public override decimal MaxPremium
        {
            get { return (basicRate + riderRate) * this.MaxFace / (decimal)unit + service_fee; }
        }

        public override int Unit
        {
            get { return unit; }
        }

        public override decimal ServiceFee
        {
            get { return service_fee; }
        }

        public override decimal MaxFace
        {
            get { return _maxFace; }
        }

        public override decimal MinFace
        {
            get { return _minFace; }
        }

        public override bool AcceleratedBenefit
        {
            get
            {
                return acceleratedBenefit;
            }
            // The setter ignores the value given, so the flag always stays true.
            set
            {
				//can't turned off
				acceleratedBenefit = true;
            }
        }
		public override AcceleratedBenefitRider AcceleratedBenefitPlan
		{
			get
			{
				return acceleratedBenefitPlan;
			}
			set
			{
				acceleratedBenefitPlan = value;
			}
		}

        public override decimal Rate
        {
            get { return basicRate; }
        }
        private decimal riderRate
        {
            get {
                // Any plan other than ABR25, including the default, is priced with the 50% rate.
                return (acceleratedBenefitPlan == AcceleratedBenefitRider.ABR25) ? basicRate25 : basicRate50; 
            }
        }

        public override bool HasAcceleratedBenefit
        {
            get { return acceleratedBenefit; }
        }

        public decimal AcceleratedBenefitPremium
        {
            get
            {
                // The rider premium carries no service fee; it is the rider share of calcRate.
                return (this.FaceValue / this.Unit) * riderRate;
            }
        }

        public override decimal CalcFace(decimal premium)
        {
            this.FaceValue = calcFace(premium);
            // The rounded suggestions are worked out from the premium the caller asked for, not
            // from the new face value.
            calcRounds(premium);
            return this.FaceValue;
        }

        public decimal calcFace(decimal premium)
        {
            // This inverts calcRate: with premium 63, fee 3, unit 1000 and a combined rate of 12,
            // it gives 60 * 1000 / 12 = 5,000. A combined rate of zero throws
            // DivideByZeroException.
            return ((premium - service_fee) * unit) / (this.basicRate + this.riderRate);
        }

        public override int PolicyAge(Person p)
        {
            return p.AgeAtNearestBDay;
        }

        public override decimal Round1Face
        {
            get { return round1Face; }
        }

        public override decimal Round1Premium
        {
            get { return round1Premium; }
        }

        public override decimal Round5Face
        {
            get { return round5Face; }
        }

        public override decimal Round5Premium
        {
            get { return round5Premium; }
        }

        public override JsonArray GetRiderInfo()
        {
            JsonArray jsonRiders = new JsonArray();
            jsonRiders.Add(new JsonArray(new JsonValue[]{"Face Amount", faceValue.ToString("c2")}));
            jsonRiders.Add(new JsonArray(new JsonValue[]{"Rate", Rate.ToString("c2")}));

            jsonRiders.Add(new JsonArray(new JsonValue[]{" ", basicPremium.ToString("c2")}));
            String rt = riderRate.ToString("c2");
            decimal riderPrem = AcceleratedBenefitPremium;
            String rp = riderPrem.ToString("c2");
            String planId;
            if(acceleratedBenefitPlan == AcceleratedBenefitRider.ABR25){
                planId = "ABR 25(" + FaceValue.ToString("###,##0") + ")";
            }
            else
            {
                planId = "ABR 50(" + FaceValue.ToString("###,##0") + ")";
            }
            jsonRiders.Add(new JsonArray(new JsonValue[]{planId, rt}));
            jsonRiders.Add(new JsonArray(new JsonValue[]{"", rp}));

            // calcRate also recomputes the rounded suggestions, so building the rider lines
            // changes the Round fields.
            jsonRiders.Add(new JsonArray(new JsonValue[]{"Total", calcRate().ToString("c2")}));
            
            jsonRiders.Add(new JsonArray(new JsonValue[]{"Medical", Medicals(this.MyPerson)}));
            return jsonRiders;
        }

        protected override decimal BasicPremium()
        {
            return calcRate();
        }

        public override string Details()
        {
            int lw = 14;
            int lv = 10;
            decimal premiumTotals = 0;
            decimal rt = this.Rate;
            String s_Rate = rt.ToString("###,##0.00").PadLeft(lv, ' ');
            String fv = FaceValue.ToString("###,##0").PadLeft(lv, ' ');
            String bs = basicPremium.ToString("###,##0.00").PadLeft(lv, ' ');
            premiumTotals += basicPremium;
            String detStr = "Policy Age: " + MyPerson.AgeAtNearestBDay.ToString() + "\r\n\r\n";
            String detStr1 =
                "Face:".PadRight(lw, ' ') + fv + "\r\n" +
                "Rate:".PadRight(lw, ' ') + s_Rate + "\r\n" +
                "     ".PadRight(lw, ' ') + bs + "\r\n\r\n";
            String r = riderRate.ToString("###,##0.00").PadLeft(lv, ' ');
            decimal riderPrem = AcceleratedBenefitPremium;
            String rp = riderPrem.ToString("###,##0.00").PadLeft(lv, ' ');
            string planId;
            if(acceleratedBenefitPlan == AcceleratedBenefitRider.ABR25){
                planId = "ABR 25(" + FaceValue.ToString("###,##0") + ")";
            }
            else
            {
                planId = "ABR 50(" + FaceValue.ToString("###,##0") + ")";
            }
            planId = planId.PadRight(lw, ' ');
            String LBP = detStr1 + planId + r + "\r\n" +
                "     ".PadRight(lw, ' ') + rp + "\r\n\r\n";
            premiumTotals += riderPrem;
            String PF = ServiceFee.ToString("###,##0.00").PadLeft(10, ' ');
            String SF = LBP + "PF  :".PadRight(lw, ' ') + PF + "\r\n" + "\r\n";
            premiumTotals += ServiceFee;
            String tt = premiumTotals.ToString("###,##0.00").PadLeft(lv, ' ');
            String ttl = "TOTAL:".PadRight(lw, ' ');
            return SF + ttl + tt + "\r\n" + "\r\n" +
            "Plan Code: " + this.PlanCode + "\r\n" +
            "Medical: " + this.Medicals(this.MyPerson);
        }

        protected override decimal calcRate()
        {
			//calcRate=basicrate*FV/Unit+riderPremium*FV/Unit+ServiceFee
            decimal rate = (basicRate + riderRate) * faceValue / Unit + service_fee;
            // Every premium calculation refreshes the rounded suggestions from the premium just
            // computed.
            calcRounds(rate);
            return rate;
        }

        private decimal basicPremium 
        {
            get 
            {                
                // The basic premium is the basic rate per 1000 of face, without the rider and
                // without the fee.
                return adjustFaceValue();
            }
        }

        private void calcRounds(decimal premium)
        {
            if (premium == 0.0M)
            {
                round1Premium = 0.0M;
                round1Face = 0.0M;
                round5Premium = 0.0M; 
                round5Face = 0.0M;
                return;
            }
			// The next whole premium is always strictly higher: 63.00 becomes 64 and 63.40 also
			// becomes 64.
			round1Premium = Math.Floor(premium) + 1;
            round1Face = calcFace(round1Premium); //This is a Face Value
            // A suggestion whose face would exceed MaxFace is dropped, and the round-5 suggestion
            // goes with it.
            if (round1Face > MaxFace || round1Face == 0.0M)
            {
                round1Face = 0.0M;
                round1Premium = 0.0M;
                round5Face = 0.0M;
                round5Premium = 0.0M;
            }
            else
            {
                // This moves up to the next multiple of 5: 64 becomes 65, and 65 becomes 70 rather
                // than staying at 65.
                round5Premium = round1Premium + (5 - (round1Premium % 5));
                round5Face = calcFace(round5Premium);
                if (round5Face > MaxFace || round5Face == 0.0M)
                {
                    round5Face = 0.0M;
                    round5Premium = 0.0M;
                }
            }
        }

        protected virtual decimal adjustFaceValue()
        {
            // The divisor here is Unit, so this matches calcRate for any unit.
            decimal fv = this.FaceValue/this.Unit;
            return (Rate * fv);
        }
    }
}
