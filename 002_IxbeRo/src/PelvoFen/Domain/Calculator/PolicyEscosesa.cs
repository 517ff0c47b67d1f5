using System;
using System.Collections.Generic;
using System.Json;
using System.Data;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Quick quote for a savings plan: the total premium is fixed at basePremium per Unit of face,
    /// and whatever the basic cover and riders do not use becomes a deposit that accrues interest
    /// in the guaranteed values table.
    /// </summary>
    public class PolicyEscosesa : QuickQuotePolicy
    {
        int unit = 1000;
        decimal _minFace;
        decimal _maxFace;
        int _minAge;
        int _maxAge;
        decimal service_fee;
        int minADage = 5;
        int maxADage = 65;
        int minWPage = 15;
        int maxWPage = 59;
        string plan_code;
        decimal presentValue;
        decimal basicRate;
        decimal _interestRate = 0.025m;
        decimal waiverRate;
        decimal accDeathRate;
        decimal basicPremium;
        decimal waiverPremium;
        decimal accDeathPremium;
        decimal basePremium = 25.0m;
        bool accDeathRider;
        bool waiverRider;

        /// <summary>
        /// Assigning MyPerson loads the rates before FaceValue is set, but MinFace and MaxFace are
        /// then derived from Unit and the passed limits are not read by those properties.
        /// </summary>
        public PolicyEscosesa(Client MyClient, Person myPerson,decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            _minFace = MinFace;
            _maxFace = MaxFace;
            _minAge = MinAge;
            _maxAge = MaxAge;
            MyPerson = myPerson;
            FaceValue = MinFace;
        }

        public override string GetFormNumber() 
        {
            return EApplicationForm.Form39.Number;
        }
        public override String PlanName
        {
            get
            {
                return "Escosesa";
            }
        }

        public override Person MyPerson
        {
            get
            {
                if (person == null) return client.Primary;
                else return person;
            }
            set
            {
                person = value;
                this.GetRates();
            }
        }

        internal override int GetRates()
        {
            // this method is called from property MyPerson.set
            // and it does not seem right to do this, but it works fine.
            decimal pbf = 0;
            DBTransactions dbt = new DBTransactions();
            // Overwrites unit along with the rider rates, so MinFace, MaxFace and the face menu
            // all depend on this call having run.
            dbt.getBasicRateAndUnitAndRiders(MyPerson, ref basicRate, ref unit, ref service_fee, ref accDeathRate, ref waiverRate, ref pbf, ref plan_code);
            return base.GetRates();
        }

        public override string PlanCode
        {
            get
            {
                try
                {
                    return plan_code.Substring(plan_code.Length - 3);
                }catch { return base.PlanCode; }
            }
        }
        public override int Unit
        {
            get
            {
                return unit;
            }
        }

        public override decimal MinFace
        {
            get
            {
                // With a unit of 1000 the face range is 500 to 2000 for ages up to 18 and 500 to
                // 4000 above, matching premiums of 12.50 to 50 or 100 at 25 per unit.
                return Unit * 0.5m;
            }
        }

        public override decimal MaxFace
        {
            get
            {
                if (PolicyAge(MyPerson) <= 18) return Unit * 2.0m;
                else return Unit * 4.0m;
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

        public override bool ValidAge
        {
            get
            {
                int age = MyPerson.AgeAtNearestBDay;
                if (age < MinimumAge || age > MaximumAge) return false;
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
                return basicRate;
            }
        }
        public override decimal MinPremium
        {
            get
            {
                return basePremium * .5m;
            }
        }

        public override decimal MaxPremium
        {
            get
            {
                if (PolicyAge(MyPerson) <= 18) return basePremium * 2.0m;
                else return basePremium * 4.0m;
            }
        }

        public override bool HasWaiverPremium
        {
            get
            {
                if (MyPerson == null) throw new ArgumentException("Client has not been set.");
                if (MyPerson.Age < minWPage) return false;
                if (MyPerson.Age > maxWPage) return false;
                return true;
            }
        }
        public override bool HasAccDeath
        {
            get
            {
                if (MyPerson == null) throw new ArgumentException("Client has not been set.");
                if (MyPerson.Age < minADage) return false;
                if (MyPerson.Age > maxADage) return false;
                return true;
            }
        }
        public override bool SupportsFaceMenu
        {
            get { return true; }
        }
        public override List<String> FaceMenuItems
        {
            get
            {
                return ValidFaceValuesForPolicy();
            }
        }
        public override int FaceMenuChange(string prompt)
        {
            // The menu offers strings formatted with thousands separators, such as "1,500", which
            // decimal.Parse accepts under the current culture; the returned int truncates any
            // fraction.
            decimal face = decimal.Parse(prompt);
            FaceValue = face;
            return (int)face;
        }
        public override bool SupportsPremiumMenu
        {
            get { return false; }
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

        public override decimal CalcFace(decimal premium)
        {
            FaceValue = calcFace(premium);
            basicPremium = adjustFaceValue(basicRate);
            adjustRiders(basicPremium);
            return FaceValue;
        }
        private decimal calcFace(decimal premium)
        {
            // Example: premium 50 at 25 per 1000 unit gives a face of 2000.
            return premium / basePremium * (decimal)Unit;
        }

        protected override decimal calcRate()
        {
            basicPremium = adjustFaceValue(basicRate);
            adjustRiders(basicPremium);
            // The total premium depends only on face; rider premiums are worked out here only to
            // be subtracted later as part of the deposit. Example: 2000 / 1000 * 25 = 50.0.
            return Math.Round(FaceValue / (decimal)Unit * basePremium, 1);
        }

        protected override decimal adjustRiders(decimal baseRate)
        {
            if (AccDeathRider)
                accDeathPremium = accDeathCalc(FaceValue, accDeathRate, true);
            else
                accDeathPremium = default(decimal);

            if (WaiverPremium)
                waiverPremium = waiverPremiumCalc(FaceValue, waiverRate, true);
            else
                waiverPremium = default(decimal);

            return baseRate + accDeathPremium + waiverPremium;
        }

        protected override decimal accDeathCalc(decimal face, decimal rate, bool keeper)
        {
            // Accidental death cover is capped at a face of 150000, and the capped face is what
            // gets shown.
            if (face > 150000m) face = 150000m;
            if (keeper) accDeathFace = face;
            face = face / 1000m;
            return face * rate;
        }

        protected override decimal waiverPremiumCalc(decimal face, decimal rate, bool keeper)
        {
            if (keeper) waiverPremiumFace = face;
            face = face / 1000m;
            return face * rate;
        }

        public override List<Endorsement> Endorsements()
        {
            List<Endorsement> endList = new List<Endorsement>();
            // The basic plan premium includes the deposit, so the listed endorsements sum to the
            // total premium.
            Endorsement e = new Endorsement.Builder(EndorsementType.BasicPlan).WithFaceAmount(FaceValue).WithPremium(BasicPremium() + GetDeposit()).Build();
            endList.Add(e);

            if (HasWaiverPremium && WPPremium() > decimal.Zero)
                endList.Add(new Endorsement.Builder(EndorsementType.WaiverOfPremium).WithFaceAmount(waiverPremiumFace).WithPremium(WPPremium()).Build());
            if (HasAccDeath && AccidentalDeathPremium() > decimal.Zero)
                endList.Add(new Endorsement.Builder(EndorsementType.AccidentalDeath).WithFaceAmount(accDeathFace).WithPremium(AccidentalDeathPremium()).Build());

            return endList;
        }

        public override IEnumerable<JsonArray> PolicySpecificRiders()
        {
            var list = new List<JsonArray>();

            if (AccDeathRider)
            {
                string amt = this.accDeathPremium.ToString("c2");
                string desc = "AD (" + this.accDeathFace.ToString("###,##0") + ")";
                list.Add(new JsonArray(desc, amt));
            }

            if (WaiverPremium)
            {
                string amt = this.waiverPremium.ToString("c2");
                string desc = "WP (" + this.waiverPremiumFace.ToString("###,##0") + ")";
                list.Add(new JsonArray(desc, amt));
            }
            return list;
        }

        private decimal GetDeposit(bool ageIs60Plus = false)
        {
            // From the year past age 60 the waiver premium stops being charged, so it is left in
            // the deposit; this is driven by GestCashValueDetailsString.
            if (ageIs60Plus) 
                return calcRate() - basicPremium - accDeathPremium;
            else
                return calcRate() - basicPremium - accDeathPremium - waiverPremium;
        }

        protected override decimal BasicPremium()
        {
            return basicPremium;
        }

        protected override decimal WPPremium()
        {
            return waiverPremium;
        }

        protected override decimal AccidentalDeathPremium()
        {
            return accDeathPremium;
        }

        public override string Details()
        {
            int lenOfStr = 16;
            int padding = 10;
            decimal totalToBeDisplayed = 0.0M;
            string rate = Rate.ToString("###,##0.00");
            rate = rate.PadLeft(padding, ' ');
            string face = FaceValue.ToString("###,##0");
            face = face.PadLeft(padding, ' ');
            string prem = basicPremium.ToString("###,##0.00");
            prem = prem.PadLeft(padding, ' ');

            // Only basic premium and deposit are rounded before being totalled; the displayed
            // TOTAL line comes from calcRate instead.
            totalToBeDisplayed += Math.Round(basicPremium, 2, MidpointRounding.AwayFromZero);

            decimal deposit = GetDeposit();
            string depStr = deposit.ToString("###,##0.00");
            depStr = depStr.PadLeft(padding, ' ');
            totalToBeDisplayed += Math.Round(deposit, 2, MidpointRounding.AwayFromZero);

            string s = "Policy Age: " + MyPerson.AgeAtNearestBDay;
            s += "\r\n";
            s += "Face:".PadRight(lenOfStr, ' ') + face + "\r\n";
            s += "Rate:".PadRight(lenOfStr, ' ') + rate + "\r\n";
            s += "\r\n";
            s += "Life Insurance:".PadRight(lenOfStr, ' ') + prem + "\r\n";
            s += "Deposit Premium:".PadRight(lenOfStr, ' ') + depStr + "\r\n";


            if (AccDeathRider)
            {
                string amt = this.accDeathPremium.ToString("###,##0.00");
                amt = amt.PadLeft(padding, ' ');
                string desc = "AD (" + this.accDeathFace.ToString("###,##0") + "): ";
                desc = desc.PadRight(lenOfStr, ' ');
                s += desc + amt + "\r\n";
                totalToBeDisplayed += this.accDeathPremium;
            }

            if (WaiverPremium)
            {
                string amt = this.waiverPremium.ToString("###,##0.00");
                amt = amt.PadLeft(padding, ' ');
                string desc = "WP (" + this.waiverPremiumFace.ToString("###,##0") + "): ";
                desc = desc.PadRight(lenOfStr, ' ');
                s += desc + amt + "\r\n";
                totalToBeDisplayed += this.waiverPremium;
            }

            s += "\r\n";
            string total = calcRate().ToString("###,##0.00");
            total = total.PadLeft(padding, ' ');
            string lblTotal = "TOTAL:   ".PadRight(lenOfStr, ' ');
            s += lblTotal + total;
           
            s += "\r\n\r\nPlan Code: " + PlanCode;
            s += "\r\nMedical:   " + this.Medicals(MyPerson);
            s += "\r\n\r\n               GUARANTEED VALUES";
            s += "\r\nEND OF   --------------------------------";
            s += "\r\n YEAR    INSURANCE    DEPOSITS     TOTAL\r\n";
            
            s += GetCashValuesData();

            

            return s;
        }

        private string FormatCashValueString(string Duration, decimal Insurance, decimal Deposits, decimal Total)
        {
            string thisValue;
            // Pads the duration label so one and two digit years line up under the header, while
            // longer labels such as "AGE 60" start at the margin.
            switch (Duration.Length)
            {
                case 1:
                    thisValue = Duration.PadRight(8, ' ').PadLeft(10, ' ');
                    break;
                case 2:
                    thisValue = Duration.PadRight(9, ' ').PadLeft(10, ' ');
                    break;
                default:
                    thisValue = Duration.PadRight(10, ' ');
                    break;
            }

            string s = "\r\n" + thisValue;
            thisValue = Insurance.ToString("###,##0").PadLeft(7, ' ').PadRight(10, ' ');
            s += thisValue;
            thisValue = Deposits.ToString("###,##0").PadLeft(9, ' ').PadRight(12, ' ');
            s += thisValue;
            thisValue = Total.ToString("###,##0").PadLeft(7, ' ');
            s += thisValue;
            return s;
        }

        private string GetCashValuesData()
        {
            DBTransactions dbt = new DBTransactions();
            DataTable dt = dbt.getCashValuesData(plan_code, MyPerson.AgeAtNearestBDay);
            return GestCashValueDetailsString(dt);
        }

        private decimal CalculateDeposit(decimal InterestRate, int Duration, decimal Deposit)
        {
            decimal F = 0.00M;

            // H is the monthly growth factor, the twelfth root of (1 + annual rate); at 2.5% it is
            // about 1.00206.
            decimal H = (decimal)Math.Pow(Convert.ToDouble(1.0M + InterestRate), 0.08333333333333333);
            // Each year carries the running balance forward one year at interest and adds that
            // year's deposit paid monthly, so the call order across rows matters and presentValue
            // must be reset before the first row.
            F = presentValue * (1.0M + InterestRate) + ((Deposit * H * InterestRate) / (H - 1.0M));
            presentValue = F;
            // The balance still accumulates in the first two years but is shown as zero.
            if (Duration < 3) return 0.0M;

            return Math.Round(F, 0, MidpointRounding.AwayFromZero);
        }

        private string GestCashValueDetailsString(DataTable dt)
        {
            decimal FaceFactor = FaceValue / 1000.0M;
            string retValue = string.Empty;
            // Number of policy years until ages 60 and 65; 0 when the person is already that age
            // or older, which never matches a duration.
            int atAge60 = this.MyPerson.AgeAtNearestBDay < 60 ? 60 - MyPerson.AgeAtNearestBDay : 0;
            int atAge65 = this.MyPerson.AgeAtNearestBDay < 65 ? 65 - MyPerson.AgeAtNearestBDay : 0;
            string SixtyString = string.Empty;
            string SixtyFiveString = string.Empty;

            presentValue = 0;

            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    decimal Insurance;
                    decimal Deposit;
                    int Duration;
                    for (int i = 0; i <= dt.Rows.Count - 1; i++)
                    {
                        Duration = Convert.ToInt32(dt.Rows[i][IxbeRo.CashValuesTable.Columns.Duration.Name].ToString());
                        // The table's cash value is per 1000 of face and is shown only from year
                        // 3.
                        Insurance = (Duration < 3) ? 0.0M : (Convert.ToDecimal(dt.Rows[i][IxbeRo.CashValuesTable.Columns.CashValue.Name].ToString()) * FaceFactor);
                        Deposit = CalculateDeposit(_interestRate, Duration, Convert.ToDecimal(GetDeposit(atAge60 < Duration)));

                        // Only the first 20 rows are printed year by year; later rows are still
                        // read to keep the deposit balance running and to find the age 60 and 65
                        // lines.
                        if (i <= 19) retValue += FormatCashValueString(Duration.ToString(), Insurance, Deposit, Insurance + Deposit);
                        if (atAge60 == Duration)
                            SixtyString = FormatCashValueString("AGE 60", Insurance, Deposit, Insurance + Deposit);
                        if (atAge65 == Duration)
                        {
                            SixtyFiveString = FormatCashValueString("AGE 65", Insurance, Deposit, Insurance + Deposit);
                            // Stops once the age 65 row is reached and the 20 printed years are
                            // done, so rows beyond both are skipped.
                            if (i >= 19) break;
                        }

                        Insurance = 0.0M;
                        Deposit = 0.0M;
                    }
                    retValue += "\r\n";
                    if (SixtyString != string.Empty) retValue += SixtyString;
                    if (SixtyFiveString != string.Empty) retValue += SixtyFiveString;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Offers multiples of half a unit: four choices up to age 18 and eight above, matching
        /// MaxFace.
        /// </summary>
        List<string> ValidFaceValuesForPolicy()
        {
            List<string> stringList = new List<string>();
            stringList.Add(MinFace.ToString("N0"));
            stringList.Add((MinFace * 2).ToString("N0"));
            stringList.Add((MinFace * 3).ToString("N0"));
            stringList.Add((MinFace * 4).ToString("N0"));
            if (MyPerson.AgeAtNearestBDay > 18)
            {
                stringList.Add((MinFace * 5).ToString("N0"));
                stringList.Add((MinFace * 6).ToString("N0"));
                stringList.Add((MinFace * 7).ToString("N0"));
                stringList.Add((MinFace * 8).ToString("N0"));
            }
            return stringList;
        }
    }
}
