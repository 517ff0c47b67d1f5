using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Json;

namespace PelvoFen.Domain.Calculator
{
    public class Policy5YearRenTerm : QuickQuotePolicy
    {
		private decimal _minFace, _maxFace;
		private int _minAge, _maxAge;
        private decimal service_fee;
        private DateTime _maxRenewalDateWP, _maxRenewalDateAD;
        private string plan_code;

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

        private int minDIAge = 18;
        private int maxDIAge = 50;
        private int _WPMaxAge = 59;
        private int _ADMaxAge = 69;

        public Policy5YearRenTerm(Client MyClient, Person myPerson,
			decimal MinFace, decimal MaxFace,
			int MinAge, int MaxAge)
            : base(MyClient)
        {
			_minFace = MinFace;
			_maxFace = MaxFace;
			_minAge = MinAge;
			_maxAge = MaxAge;
			MyPerson = myPerson;
            // The rates must be loaded before FaceValue is set, since setting the face may trigger
            // pricing that reads them.
            GetRates();
            FaceValue = _minFace;
        }

        public override string GetFormNumber() => EApplicationForm.Form39.Number;

        public override string PlanName
        {
            get
            {
                return "5 Yrs Renewable Term";
            }
        }

        /// <summary>
        /// When no person was set, the client's primary person is used. Rates are therefore loaded
        /// for the primary person in that case too.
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
                // Setting the person reloads the rates, so basicRate, the rider rates, the fee and
                // the unit always match the current person.
                person = value;
                GetRates();
            }
        }

        internal override int GetRates()
        {
            DBTransactions dbt = new DBTransactions();

            decimal dueDate = 0; // Just to keep this object so code wouldn't break

            dbt.getBasicRateAndUnitAndRiders(MyPerson, ref basicRate, ref unit, ref service_fee, ref accDeathRate, ref waiverRate, ref dueDate, ref plan_code);

            // Rates are rounded to cents so that displayed rates and computed premiums agree.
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
                // Takes the last three characters of the code from the rate lookup. A null code or
                // one shorter than three throws, which falls back to the base plan code.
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

        public override decimal Rate => basicRate;

        public override bool HasWaiverPremium
        {
            get
            {
                // Waiver is offered up to age 59 inclusive, matching the WP limit used in the
                // renewal schedule.
                if (MyPerson.Age > this._WPMaxAge)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Disability income is offered only from age 18 to 50 inclusive, and plan 3 is excluded
        /// for females.
        /// </summary>
        public override bool HasDisabilityIncome
        {
            get
            {

                if (MyPerson == null)
                {
                    throw new ArgumentException("Client has not been set.");
                }

                if (MyPerson.Age < this.minDIAge)
                {
                    return false;
                }

                if (MyPerson.Age > this.maxDIAge)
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

        public override bool HasAccDeath
        {
            get
            {
                // Accidental death is offered up to age 69 inclusive.
                if (MyPerson.Age > this._ADMaxAge)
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
            // FaceValue must be assigned first: calcRounds and the rider premiums that follow read
            // it. The rounds are based on the requested premium, not on the premium the new face
            // would produce.
            FaceValue = this.calcFace(premium);
            calcRounds(premium);
            basicPremium = adjustFaceValue(basicRate);
            adjustRiders(basicPremium);
            return FaceValue;
        }
        public decimal calcFace(decimal premium)
        {
            return deepCalcFace(MinFace, MaxFace, premium, calcRateDelegate);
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
        /// Rows of (label, premium) for the summary, with one row per selected rider and the PF fee
        /// row always last.
        /// </summary>
        public override IEnumerable<JsonArray> PolicySpecificRiders()
        {
            List<JsonArray> result = new List<JsonArray>();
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
            // The running total starts with the basic premium without the fee. The fee is added
            // once as its own line further down.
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

            // The header column widths must match the padding in FormatRenewalString.
            det += "\r\n\r\n              RENEWAL PREMIUMS DETAIL";
            det += "\r\n              ------- -------- ------";
            det += "\r\nRENEWAL DATE   AGE    BASIC     AD      WP    TOTAL";
            det += "\r\n------------   ---   ------   -----   -----   ------";

            det += GetRenewalPremiumsDetail();

            return det;
        }

        protected override decimal calcRate()
        {
            // A zero rate means no rate row applied to this person. The round options are cleared
            // through calcRounds(0), and 0 is returned instead of pricing riders on a zero basic
            // premium.
            if (basicRate == 0)
            {
                calcRounds(basicRate);
                return 0;
            }

            // The basic premium must be set before adjustRiders, which adds it to the rider
            // premiums priced on FaceValue.
            basicPremium = adjustFaceValue(basicRate);
            decimal result = adjustRiders(basicPremium);
            // The fee is added before calcRounds so the rounded options are searched on the same
            // fee-inclusive total that calcRateDelegate produces.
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

        private decimal calcRateDelegate(decimal face)
        {
            // Premium for an arbitrary face, used by the face search and by the min/max premium.
            // It includes the service fee and, when selected, the AD, WP and DI riders. Example: face
            // 50,000 at unit 1000 and rate 4.20 gives 210.00 plus the fee.
            decimal result = face / Unit * Rate + ServiceFee;
            if (AccDeathRider)
                result += accDeathCalc(face, accDeathRate);

            if (WaiverPremium)
                result += waiverPremiumCalc(face, waiverRate);

            if (DisabilityIncome)
                result += disabilityIncomeCalc(face);

            return result;
        }

        private decimal calcRate(decimal BasicRate)
        {
            // Basic renewal premium at the current FaceValue for a given rate, fee included. The
            // AD and WP amounts are added separately by the caller.
            return FaceValue / Unit * BasicRate + ServiceFee;
        }

        private void calcRounds(decimal premium)
        {
            // A zero premium (for example when no rate was found) clears all four round values
            // without running the face search.
            if (premium == 0)
            {
                round1Premium = 0;
                round1Face = 0;
                round5Premium = 0;
                round5Face = 0;
                return;
            }

            // The next whole dollar strictly above the premium. If that is within a cent of it,
            // step one more dollar so the option is a real increase: 41.995 gives 42, and 42 <=
            // 42.005, so 43 is used; 41.50 gives 42.
            round1Premium = Math.Floor(premium) + 1;
            if (round1Premium <= premium + 0.01m)
                round1Premium = round1Premium + 1;

            round1Face = calcFace(round1Premium);
            // A one-dollar option whose face falls outside (0, MaxFace] clears both options,
            // because the five-dollar option is always higher and so cannot fit either.
            if (round1Face > MaxFace || round1Face <= 0)
            {
                round1Premium = 0;
                round1Face = 0;
                round5Premium = 0;
                round5Face = 0;
                return;
            }

            // The next multiple of 5 above the premium, pushed past round1Premium so the two
            // options never coincide. For example, 44.30 gives round1 45 and a first round5 of 45,
            // so the loop raises round5 to 50.
            round5Premium = Math.Floor(premium / 5) * 5 + 5;
            while (round5Premium <= round1Premium)
                round5Premium = round5Premium + 5.00m;

            round5Face = calcFace(round5Premium);
            // Only the five-dollar option is cleared here; the one-dollar option already fitted
            // and is kept.
            if (round5Face > MaxFace || round5Face <= 0)
            {
                round5Face = 0;
                round5Premium = 0;
                return;
            }
        }

        /// <summary>
        /// Builds one schedule row per renewal date. It works on a copy of the person whose birth
        /// date is shifted back by the years between dates, so each row is priced at the age
        /// reached on that date.
        /// </summary>
        private string GetRenewalPremiumsDetail()
        {
            string details = string.Empty;
            DateTime nextBirthday;
            DBTransactions dbt = new DBTransactions();
            decimal dueDate = 0;
            decimal renewalBasicRate = 0;
            decimal renewalServiceFee = 0;
            decimal accDeathRate = 0;
            decimal waiverPremRate = 0;
            int unit = 1000;
            Person renewalPerson = MyPerson.Copy();
            List<RenewalDate> TenYearPolicyRenewalDates = GetRenewalsDate(MyPerson.Age);
            if (TenYearPolicyRenewalDates != null && TenYearPolicyRenewalDates.Count > 0)
            {
                nextBirthday = GetFirstDayOfNextMonth();

                for (int i = 0; i <= (TenYearPolicyRenewalDates.Count - 1); i++)
                {
                    // The shift is relative to the previous row's date, not cumulative from today.
                    // The first row moves from F to F+5, a shift of -5 years, so the age goes up
                    // by 5. Each later row adds only the gap since the previous row.
                    renewalPerson.DateOfBirth = renewalPerson.DateOfBirth.AddYears(nextBirthday.Year - TenYearPolicyRenewalDates[i].Date.Year);

                    // A rider-only date in the first position has no new basic rate yet, so the
                    // current rates are reused. A rider's own rate is zeroed on its end date.
                    if (i == 0 && TenYearPolicyRenewalDates[i].IsForRider)
                    {
                        renewalBasicRate = Rate;
                        unit = Unit;
                        renewalServiceFee = ServiceFee;
                        accDeathRate = (AccDeathRider && _maxRenewalDateAD != TenYearPolicyRenewalDates[i].Date) ? this.accDeathRate : 0;
                        waiverPremRate = (WaiverPremium && _maxRenewalDateWP != TenYearPolicyRenewalDates[i].Date) ? waiverRate : 0;
                    }
                    else if (!TenYearPolicyRenewalDates[i].IsForRider)
                    {
                        dbt.getBasicRateAndUnitAndRiders(renewalPerson, ref renewalBasicRate, ref unit, ref renewalServiceFee, ref accDeathRate, ref waiverPremRate, ref dueDate); // Fee isn't really needed here
                    }

                    decimal renewalBasPremium = calcRate(renewalBasicRate);
                    // On a rider's end date its premium is 0 (and after it for WP), which
                    // FormatRenewalString prints as a blank column.
                    decimal renewalADPremium = AccDeathRider && _maxRenewalDateAD != TenYearPolicyRenewalDates[i].Date ? accDeathCalc(FaceValue, accDeathRate) : 0;
                    decimal renewalWPPremium = WaiverPremium && _maxRenewalDateWP > TenYearPolicyRenewalDates[i].Date ? waiverPremiumCalc(FaceValue, waiverPremRate) : 0;

                    details += FormatRenewalString(TenYearPolicyRenewalDates[i].Date, renewalPerson.Age, renewalBasPremium, renewalADPremium, renewalWPPremium);

                    // This row's date becomes the base for the next birth-date shift.
                    nextBirthday = TenYearPolicyRenewalDates[i].Date;
                }
            }

            return details;
        }

        private string FormatRenewalString(DateTime renewalDate, int PersonAge, decimal Basic, decimal AccDeath, decimal WaiverPrem)
        {
            string result = " " + renewalDate.ToString("MM/dd/yyyy").PadRight(14, ' ');
            result = "\r\n" + result;
            result += PersonAge.ToString().PadLeft(3, ' ').PadRight(6, ' ');
            result += Basic.ToString("N2").PadLeft(6, ' ').PadRight(9, ' ');

            // A blank of the same width keeps the later columns aligned under the header in
            // Details.
            if (AccDeath == 0)
                result += new string(' ', 8);
            else
                result += AccDeath.ToString("N2").PadLeft(5,' ').PadRight(8, ' ');

            if (WaiverPrem == 0)
                result += new string(' ', 8);
            else
                result += WaiverPrem.ToString("N2").PadLeft(5, ' ').PadRight(8, ' ');

            result += (Basic + AccDeath + WaiverPrem).ToString("N2").PadLeft(6, ' ');

            return result;
        }

        /// <summary>
        /// Builds the sorted renewal schedule, starting from the first day of next month (F).
        /// Example for age 42: basic renewals fall on F+5, F+10 … up to F+5*floor(27/5)+1 = F+26
        /// years, so the last one is F+25. The WP end date is F+(59-42+1) = F+18.
        /// </summary>
        private List<RenewalDate> GetRenewalsDate(int PersonAge)
        {
            int MaxRenewalAge = 69;
            int MaxAgeWaiverPremium = 59;
            int MaxAgeAccDeath = 69;

            DateTime nextFYear = GetFirstDayOfNextMonth();
            DateTime currentRenewalDate = nextFYear.AddYears(5);
            DateTime maxBasicRenedalDate;
            List<RenewalDate> renewal = new List<RenewalDate>();

            // This sets _maxRenewalDateWP, which GetRenewalPremiumsDetail compares against. The
            // schedule must be built before those comparisons run.
            if (WaiverPremium)
            {
                _maxRenewalDateWP = nextFYear.AddYears((MaxAgeWaiverPremium - PersonAge) + 1);
                renewal.Add(new RenewalDate() { Date = _maxRenewalDateWP, IsForRider = true });
            }

            if (AccDeathRider)
            {
                // With both limits at 69 this condition is false, so no AD date is added and
                // _maxRenewalDateAD keeps its previous value.
                if (MaxAgeAccDeath < MaxRenewalAge)
                {
                    _maxRenewalDateAD = nextFYear.AddYears((MaxAgeAccDeath - PersonAge) + 1);
                    renewal.Add(new RenewalDate() { Date = _maxRenewalDateAD, IsForRider = true });
                }
            }

            // The +1 year ends the range just after the last five-year step, so the final step is
            // included even when the date arithmetic lands on it exactly.
            maxBasicRenedalDate = nextFYear.AddYears(5 * Convert.ToInt32(Math.Floor((decimal)(MaxRenewalAge - PersonAge) / 5)) + 1);
            while (currentRenewalDate <= maxBasicRenedalDate)
            {
                renewal.Add(new RenewalDate() { Date = currentRenewalDate, IsForRider = false });
                currentRenewalDate = currentRenewalDate.AddYears(5);
            }

            // Entries on the same date are merged. Min over the bools yields false when any entry
            // on that date is a basic renewal, so such a date counts as a basic renewal and gets a
            // rate lookup.
            return renewal.OrderBy(d => d.Date).Cast<RenewalDate>().GroupBy(d => d.Date).Select(grp => new RenewalDate() { Date = grp.Key, IsForRider = grp.Min(g => g.IsForRider) }).ToList();
        }

        /// <summary>
        /// Uses the device's local clock. December rolls over to January 1 of the next year,
        /// because month 13 would throw.
        /// </summary>
        public static System.DateTime GetFirstDayOfNextMonth()
        {
            DateTime result = DateTime.Now;
            if (result.Month == 12)
                result = new DateTime(result.Year + 1, 1, 1);
            else
                result = new DateTime(result.Year, result.Month + 1, 1);

            return result;
        }

        /// <summary>
        /// One schedule entry. IsForRider is true when the date only marks a rider's end, not a
        /// basic renewal.
        /// </summary>
        private class RenewalDate
        {
            internal DateTime Date { get; set; }

            internal bool IsForRider { get; set; }
        }
    }
}
