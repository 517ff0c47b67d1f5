using System;
using System.Collections.Generic;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Whole life quote: two plans split at a face of 11,000, plus an optional payor benefit
    /// charged per Unit of face.
    /// </summary>
    public class PolicyWholeLife : QuickQuotePolicy
    {
        private const string PlanCode1 = "01B01";
        private const string PlanCode2 = "01B03";
        private static readonly decimal PlanBreak = 11000M;
        private decimal _minFace;
        private decimal _maxFace;
        private int _minAge;
        private int _maxAge;
        private int unit = 1000;
        private decimal basicRate = 0.0M;
        private decimal basicRate1 = 0.0M;
        private decimal basicRate2 = 0.0M;
        private decimal breakPremium = 0.0M;
        private bool _payorBenefit;
        private bool _deathOnly;
        private static readonly decimal DeathOnlyPercentage = 0.9M;

        private decimal round1Premium = 0.0M;
        private decimal round1Face = 0.0M;
        private decimal round5Premium = 0.0M;
        private decimal round5Face = 0.0M;
        private decimal service_fee = 0.0M;

        public PolicyWholeLife(Client MyClient, Person myPerson, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            this._minFace = MinFace;
            this._maxFace = MaxFace;
            this._minAge = MinAge;
            this._maxAge = MaxAge;
            this.MyPerson = myPerson;

            FaceValue = MinFace;
        }

		#region ApplicationForms
		public override string GetFormNumber()
		{
            return EApplicationForm.Form39.Number;
		}

        #endregion
        public override string PlanName
        {
            get { return "Whole Life"; }
        }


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
            GetBasicRateForAllPlans();
            return base.GetRates();
        }

        private void GetBasicRateForAllPlans()
        {
            // The rows are ordered by plan code, so the code below relies on 01B01's rate coming
            // first and 01B03's second.
            string sel = string.Format("Select {0} From {1} Where {2} IN('{3}', '{4}') And {5} = {6} Order By {2}", 
                IxbeRo.PlanRateTable.Columns.BasicRate.Name, 
                IxbeRo.PlanRateTable.TableName,
                IxbeRo.PlanRateTable.Columns.PlanCode.Name,
                PlanCode1,
                PlanCode2,
                IxbeRo.PlanRateTable.Columns.Age.Name,
                MyPerson.AgeAtNearestBDay);
            List<string> l = new List<string>();
            l = DBTransactions.getData(sel, IxbeRo.PlanRateTable.Columns.BasicRate.Name);
            if(l != null && l.Count > 0)
            {
                decimal.TryParse(l[0], out basicRate1);
                // This reads two rows; with only one row found, l[1] throws
                // ArgumentOutOfRangeException.
                decimal.TryParse(l[1], out basicRate2);
            }
            else
                throw new Exception("Whole Life rates could not be found.");
            // The rate is chosen from the current FaceValue; on the first load from the
            // constructor that value is not yet the minimum face.
            if (FaceValue >= 11000)
            {
                basicRate = basicRate2;
            }
            else
                basicRate = basicRate1;

            // This is the premium at a face of exactly 11,000 on the higher-face plan; calcFace
            // uses it to pick a plan from a premium.
            breakPremium = 11000M / Unit * basicRate2;
        }

        public override string PlanCode
        {
            get
            {
                if (FaceValue >= 11000)
                {
                    try
                    {
                        return PlanCode2.Substring(PlanCode2.Length - 3);
                    }
                    catch
                    {
                        return PlanCode2;
                    }
                }
                else
                {
                    try
                    {
                        return PlanCode1.Substring(PlanCode1.Length - 3);
                    }
                    catch
                    {
                        return PlanCode1;
                    }
                }
            }
        }

        public override bool IsEligibleForPayorBenefit()
        {
            // Eligibility requires an eligible child, the primary at least 15 years older than
            // MyPerson, and the primary aged 50 or under.
            if (this.HasEligibleChildForPayorBenefit && (this.MyClient.Primary.AgeAtNearestBDay - this.MyPerson.AgeAtNearestBDay) >= 15 && this.MyClient.Primary.AgeAtNearestBDay <= 50)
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

        public override int Unit
        {
            get { return unit; }
        }

        public override decimal ServiceFee
        {
            get { return service_fee; }
        }

        public override decimal MinFace
        {
            get { return _minFace; }
        }

        public override decimal MaxFace
        {
            get { return _maxFace; }
        }

        public override int MaximumAge
        {
            get { return _maxAge; }
        }

        public override int MinimumAge
        {
            get { return _minAge; }
        }

        public override bool ValidAge
        {
            get
            {
                int age = this.MyPerson.AgeAtNearestBDay;
                if (age < this.MinimumAge || age > this.MaximumAge)
                    return false;
                else
                    return true;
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
                if (FaceValue >= 11000)
                {
                    return basicRate2;
                }
                return basicRate1;
            }
        }

        public override decimal MinPremium
        {
            // MinPremium uses the lower-face rate and MaxPremium the higher-face rate, matching
            // the 11,000 split. Neither adds a service fee.
            get { return this.MinFace / Unit * (basicRate1 + getPBRate()); }
        }

        public override decimal MaxPremium
        {
            get { return this.MaxFace / Unit * (basicRate2 + getPBRate()); }
        }

        public override decimal CalcFace(decimal premium)
        {
            this.FaceValue = calcFace(premium);
            calcRounds(premium);
            return this.FaceValue;
        }

        private decimal calcFace(decimal premium)
        {
            decimal rt = 0.0M;
            if (premium >= breakPremium)
            {
                rt = basicRate2;
            }
            else
                rt = basicRate1;

            // For example, a premium of 55 with a rate of 5 and no payor benefit gives 11 * 1000 =
            // 11,000.
            return (premium - this.ServiceFee) / (rt + getPBRate()) * Unit;
        }

        private decimal getPBRate()
        {
            // Each call runs a database lookup, and a missing payor-benefit row removes the charge
            // instead of failing.
            if (this.HasPayorBenefit && findPayorBenefit())
            {
                if (!this.DeathOnly)
                    return this._payorBenefitRate;
                else
                    return this._payorBenefitRate * (decimal)DeathOnlyPercentage;
            }
            return 0.0M;
        }
        
        protected override decimal calcRate()
        {
            if (FaceValue >= 11000)
            {
                basicRate = basicRate2;
            }
            else
            {
                basicRate = basicRate1;
            }
            decimal rate = adjustFaceValue(basicRate);
            rate += CalcPayorBenefit();
            calcRounds(rate);

            return rate;
        }

        private decimal CalcPayorBenefit()
        {
            if (this.HasPayorBenefit && findPayorBenefit())
            {
                // Death-only cover is charged at 90% of the payor-benefit rate.
                decimal p_Rate = this.DeathOnly ? this._payorBenefitRate * (decimal)DeathOnlyPercentage : this._payorBenefitRate;
                return p_Rate * (this.FaceValue / this.Unit);
            }
            return 0.0M;
        }
        
        private bool _payorBenefitFound;
        private decimal _payorBenefitRate;

        private bool findPayorBenefit()
        {
            _payorBenefitFound = false;
            // This assumes MyClient.Child is set; both ages come from the client, not from
            // MyPerson.
            string sel = string.Format("Select * From PayorBenefit Where ChildAge = {0} And PayorAge = {1}", 
                MyClient.Child.AgeAtNearestBDay,
                MyClient.Primary.AgeAtNearestBDay);
            List<string> l = new List<string>();
            l = DBTransactions.getData(sel, "Rate_Life");
            if (l != null && l.Count > 0)
            {
                decimal.TryParse(l[0], out _payorBenefitRate);
                _payorBenefitFound = true;
            }
            return _payorBenefitFound;
        }

        public override IEnumerable<System.Json.JsonArray> PolicySpecificRiders()
        {
            List<System.Json.JsonArray> jsonRiders = new List<System.Json.JsonArray>();
            // The rider line is added from the flag alone and uses the last rate found, even if no
            // lookup ran or matched.
            if (HasPayorBenefit)
            {
                decimal p_Rate = 0.0M;
                string dtext = string.Empty;
                if (DeathOnly)
                {
                    p_Rate = _payorBenefitRate * (decimal)DeathOnlyPercentage;
                    dtext = "Death Only";
                }
                else
                {
                    p_Rate = _payorBenefitRate;
                    dtext = "Death & disability";
                }
                decimal premium = (this.FaceValue / this.Unit) * p_Rate;

                jsonRiders.Add(new System.Json.JsonArray(new System.Json.JsonValue[] { dtext, premium.ToString("c2") }));
            }
            return jsonRiders;
        }

        protected override decimal PayorBenefitPremium()
        {
            decimal p_Rate = 0.0M;
            if (DeathOnly)
            {
                p_Rate = _payorBenefitRate * (decimal)DeathOnlyPercentage;
            }
            else
            {
                p_Rate = _payorBenefitRate;
            }
            return (this.FaceValue / this.Unit) * p_Rate;
        }

        protected override decimal BasicPremium()
        {
            // calcRate runs again here, so the rounded suggestions are refreshed on each call.
            return (this.calcRate() - this.CalcPayorBenefit());
        }

        public override string Details()
        {
            decimal tot = calcRate();
            string tt = tot.ToString("###,##0.00").PadLeft(10, ' ');
            String fv = FaceValue.ToString("###,##0.00").PadLeft(10, ' ');
            // basicRate was set by the calcRate call above, so it matches the face value.
            String bt = basicRate.ToString("###,##0.00").PadLeft(10, ' ');
            String detStr = "Policy Age: " + MyPerson.AgeAtNearestBDay.ToString();
            detStr += "\r\n\r\n";
            detStr += "Face: \t\t" + fv + "\r\n";
            detStr += "Rate: \t\t" + bt + "\r\n";
            if (this.HasPayorBenefit)
            {
                detStr += "PB"; 
                if (this.DeathOnly)
                {
                    detStr += "-2:\t\t";
                }
                else
                {
                    detStr += "-1:\t\t";
                }
                detStr += this.PayorBenefitPremium().ToString("###,##0.00").PadLeft(10, ' ') + "\r\n";
            }
            detStr += "Total:\t\t" + tt;
            detStr += "\r\n\r\n" +
            "Plan Code: " + this.PlanCode + "\r\n" +
            "Medical: " + this.Medicals(this.MyPerson);
            return detStr;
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
            round1Premium = Math.Floor(premium) + 1;
            round1Face = calcFace(round1Premium); //This is a Face Value
            if (round1Face > MaxFace || round1Face <= 0.0M)
            {
                round1Face = 0.0M;
                round1Premium = 0.0M;
                round5Face = 0.0M;
                round5Premium = 0.0M;
            }
            else
            {
                // Moves up to the next multiple of 5, so 65 becomes 70.
                round5Premium = round1Premium + (5 - (round1Premium % 5));
                round5Face = calcFace(round5Premium);
                if (round5Face > MaxFace || round5Face <= 0.0M)
                {
                    // Unlike living benefits, the round-5 suggestion here is capped at MaxFace
                    // instead of cleared, and its premium leaves out the fee and the payor
                    // benefit.
                    round5Face = MaxFace;
                    round5Premium = round5Face / Unit * basicRate2;
                }
            }
            return;
        }

    }
}
