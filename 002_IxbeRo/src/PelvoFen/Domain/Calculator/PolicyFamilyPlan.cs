using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;


namespace PelvoFen.Domain.Calculator
{
    public class PolicyFamilyPlan : QuickQuotePolicy
    {
        private enum _MaleRates { unknown, low, high }

        private int _maleFaceValue = 0, _femaleFaceValue = 0, _plan;
        private Person _male, _female;
        private decimal _malePremium, _femalePremium, _maleRate, _femaleRate;
        private _MaleRates _currentRate;

        public override List<Endorsement> Endorsements()
        {
            return new List<Endorsement>()
            {
                new Endorsement.Builder(EndorsementType.BasicPlan).WithFaceAmount(_maleFaceValue).WithPremium(_malePremium).Build(),
                new Endorsement.Builder(EndorsementType.SpouseSupplement).WithPremium(_femalePremium).WithFaceAmount(_femaleFaceValue).Build(),
                new Endorsement.Builder(EndorsementType.ChildSupplement).WithPremium(decimal.Zero).WithFaceAmount(_femaleFaceValue).Build()
            };
        }

        private decimal _minFace = 3000, _maxFace = 20000;

        private int unit = 1000;

        public class FamilyItem
        {
            public string Prompt;
            public int MaleFace;
            public int FemaleFace;
            public string PlanCode;
            public FamilyItem(string prompt, int maleface, int femaleface, string planCode)
            {
                Prompt = prompt;
                MaleFace = maleface;
                FemaleFace = femaleface;
                PlanCode = planCode; 
            }
            public override string ToString()
            { return Prompt; }
        }

        public static FamilyItem[] FamilyMenu = {
            new FamilyItem("3/1/1", 3000, 1000, "B44"), 
            new FamilyItem("5/2/2", 5000, 2000, "B45"),
            new FamilyItem("10/4/4", 10000, 4000, "B48"),
            new FamilyItem("20/8/8", 20000, 8000, "B49")
        };

        private string[] _MalePlans = { "", 
                                          "01B01",
                                          "01B03"
                                      };

        public PolicyFamilyPlan(Client MyClient)
            : base(MyClient)
        {
            // The primary and spouse must be assigned to _male and _female before validation and
            // rate loading, because both read those fields. Without a spouse, both fields point to
            // the primary, and ValidClient then rejects the client.
            separateClient();
            if (!ValidClient())
                throw new ArgumentException("Invalid client specified for Family Plan policy.");
            // _plan defaults to 0, so the first menu entry's rates are loaded at construction
            // time.
            if (!LoadData())
                throw new ArgumentException("Family Plan rates were not found.");
        }

        public override string GetFormNumber()
        { return EApplicationForm.FamilyPlan.Number;}

        public override EApplicationForm GetBaseForm()
        { return EApplicationForm.FamilyPlan; }

        public override string PlanName
        { get { return "Family Plan"; } }

        public override bool SecondaryInsuredRequired
        { get { return true; } }

        public override List<string> FaceMenuItems
        {
            get
            {
                List<string> retVal = new List<string>();
                foreach (var item in FamilyMenu)
                {
                    retVal.Add(item.ToString());
                }
                return retVal;
            }
        }

        public override int FaceMenuChange(string prompt)
        {
            bool found = false;
            // All faces are cleared before the search. A prompt that matches no entry leaves every
            // face at zero and returns 0.
            _maleFaceValue = _femaleFaceValue = 0;
            faceValue = decimal.Zero;
            for (int i = 0; i < FamilyMenu.Length; i++)
            {
                FamilyItem item = FamilyMenu[i];
                if (prompt == item.Prompt)
                {
                    found = true;
                    _maleFaceValue = item.MaleFace;
                    faceValue = _maleFaceValue;
                    // _plan must be set before SetMaleRate, because that method picks the rate
                    // tier from FamilyMenu[_plan]. The female rate is not reloaded here because it
                    // does not depend on the plan.
                    _plan = i;
                    SetMaleRate();
                    _femaleFaceValue = item.FemaleFace;
                    break;
                }
            }
            if (!found)
                return 0;
            return _maleFaceValue;
        }

        public override int PolicyAge(Person p)
        {
            return p.AgeAtNearestBDay; 
        }

        public override decimal MinFace
        {
            get { return _minFace; }
        }

        public override decimal MaxFace
        {
            get { return _maxFace; }
        }

        public override bool SupportsRound
        { get { return false; } }

        public override bool SupportsPremiumMenu
        { get { return false; } }

        public override bool SupportsFaceMenu
        { get { return true; } }

        public override bool ValidAge
        { get { return ValidClient(); } }

        private bool ValidClient()
        {
            if (MyClient.Spouse == null) return false;
            if (_male == null || _female == null) return false;
            if (_male.Gender != Person.Genders.Male) return false;
            if (_female.Gender != Person.Genders.Female) return false;
            int age = _male.AgeAtNearestBDay;
            // The male age must be between 15 and 70 inclusive, and the female age between 18 and
            // 45 inclusive. Both are ages at the nearest birthday.
            if (age > 70 || age < 15) return false;
            age = _female.AgeAtNearestBDay;
            if (age > 45 || age < 18) return false;
            return true;
        }

        private bool separateClient()
        {
            if (MyClient.Spouse == null)
            {
                _male = _female = MyClient.Primary;
                return false;
            }
            // Any primary who is not male is treated as the female, and the spouse becomes the
            // male. ValidClient then checks that the genders actually match.
            if (MyClient.Primary.Gender == Person.Genders.Male)
            { _male = MyClient.Primary; _female = MyClient.Spouse; }
            else
            { _male = MyClient.Spouse; _female = MyClient.Primary; }
            return true;
        }

        public override string PlanCode
        { get { return FamilyMenu[_plan].PlanCode; } }

        protected override decimal calcRate()
        {
            // Integer division: face / unit truncates before the rate multiplies. With unit 1000,
            // a female face of 2000 gives 2 units, so a rate of 4.50 gives 9.00. A face that is
            // not a multiple of unit would lose its remainder.
            _malePremium = ((FamilyMenu[_plan].MaleFace) / unit) * _maleRate;
            _femalePremium = ((FamilyMenu[_plan].FemaleFace) / unit) * _femaleRate;
            return _malePremium + _femalePremium;
        }

        public override JsonArray GetRiderInfo()
        {
            JsonArray Info = new JsonArray();
            Info.Add(new JsonArray { "Policy Age Male", _male.AgeAtNearestBDay.ToString() });
            Info.Add(new JsonArray { "Policy Age Female", _female.AgeAtNearestBDay.ToString() });
            string maleRate = _maleRate.ToString("c2");
            string femaleRate = _femaleRate.ToString("c2");
            string maleFace = FamilyMenu[_plan].MaleFace.ToString("c2");
            string femaleFace = FamilyMenu[_plan].FemaleFace.ToString("c2");
            string malePremium = _malePremium.ToString("c2");
            string femalePremium = _femalePremium.ToString("c2");
            string total = (_malePremium + _femalePremium).ToString("c2");

            Info.Add(new JsonArray { "Male Rate", maleRate });
            Info.Add(new JsonArray { "Male Face Amount", maleFace });
            Info.Add(new JsonArray { "Male Premium", malePremium });
            Info.Add(new JsonArray { "Female Rate", femaleRate });
            Info.Add(new JsonArray { "Female Face Amount", femaleFace });
            Info.Add(new JsonArray { "Female Premium", femalePremium });
            Info.Add(new JsonArray { "Total", total });
            Info.Add(new JsonArray { "Medicals", Medicals(MyPerson) }); 
            return Info;
        }

        protected override decimal PayorBenefitFaceAmount()
        {
            return _maleFaceValue;
        }
        protected override decimal BasicPremium()
        { return _malePremium; }

        public override string Details()
        {

            string retVal = "Policy Age Male:   " + _male.AgeAtNearestBDay.ToString() + "\r\n"
                + "Policy Age Female: " + _female.AgeAtNearestBDay.ToString() + "\r\n"
                + "Plan Code:   " + PlanCode.PadLeft(9, ' ') + "\r\n\r\n";
            string maleRate = _maleRate.ToString("##,##0.00");
            string femaleRate = _femaleRate.ToString("##,##0.00");
            string maleFace = FamilyMenu[_plan].MaleFace.ToString("##,##0.00");
            string femaleFace = FamilyMenu[_plan].FemaleFace.ToString("##,##0.00");
            string malePremium = _malePremium.ToString("##,##0.00");
            string femalePremium = _femalePremium.ToString("##,##0.00");
            string total = (_malePremium + _femalePremium).ToString("##,##0.00");
            retVal += "Male Rate:   " + maleRate.PadLeft(9, ' ') + "\r\n"
                + "Male Face:   " + maleFace.PadLeft(9, ' ') + "\r\n"
                + "Male Prem:   " + malePremium.PadLeft(9, ' ') + "\r\n"
                + "Female Rate: " + femaleRate.PadLeft(9, ' ') + "\r\n"
                + "Female Face: " + femaleFace.PadLeft(9, ' ') + "\r\n"
                + "Female Prem: " + femalePremium.PadLeft(9, ' ') + "\r\n\r\n"
                + "Total:       " + total.PadLeft(9, ' ');
            return retVal;
        }

        private bool LoadData()
        {
            if (!SetMaleRate()) return false;
            if (!SetFemaleRate()) return false;
            return true;

        }


        private bool SetMaleRate()
        {
            if (_male == null) return false;
            if (_plan < 0) return false;
            // Faces of 10000 and up use the high male table, and smaller faces use the low one.
            // 3000 and 5000 give "01B01", and 10000 and 20000 give "01B03".
            _MaleRates rate = FamilyMenu[_plan].MaleFace >= 10000 ? _MaleRates.high : _MaleRates.low;
            // The rate is reloaded only when the tier changes. _currentRate starts at unknown, so
            // the first call always queries. Because only the tier is compared, the cached
            // _maleRate is kept as long as the male's age and the tier stay the same.
            if (rate == _currentRate)
                return true;
            _currentRate = rate;
            string age = _male.AgeAtNearestBDay.ToString();
            // The enum value indexes _MalePlans, so the enum order (unknown, low, high) must match
            // the array order. Index 0 is the empty entry for unknown.
            string plan = _MalePlans[(int)_currentRate];
            string sql = "SELECT * FROM PlanRate WHERE PlanCode = '" + plan + "' AND \t\t" +
                 "AGE = " + age;
            _maleRate = GetRate(sql);
            // A rate of zero means no row was found or the value did not parse, because GetRate
            // returns 0 in both cases. Rates above 100 are rejected as out of range.
            if (_maleRate > 100 || _maleRate <= decimal.Zero)
                return false;
            return true;
        }

        private bool SetFemaleRate()
        {
            if (_female == null) return false;
            if (_plan < 0) return false;
            string age = _female.AgeAtNearestBDay.ToString();
            string plan = "88FAM";
            string sql = "SELECT * FROM PlanRate WHERE PlanCode = '" + plan + "' AND \t\t" +
             "AGE = " + age;
            _femaleRate = GetRate(sql);
            // Unlike the male lookup, a bad female rate throws here instead of returning false.
            // The constructor therefore reports this as a rate error, not as "rates were not
            // found".
            if (_femaleRate > 100 || _femaleRate <= decimal.Zero)
                throw new ArgumentException("Invalid female rate of <" + _femaleRate.ToString() + ">.  ");
            return true;
        }

        private decimal GetRate(string sql)
        {
            List<string> list = new List<string>();
            list = DBTransactions.getData(sql, "BasicRate");
            decimal retVal = new decimal();
            // Only the first row's BasicRate column is used. Extra rows are ignored. A null list,
            // an empty list or an unparsable value leaves retVal at 0.
            if (list != null && list.Count > 0)
                Decimal.TryParse(list[0], out retVal);
            return retVal;
        }
    }

    public class PolicyFamilyProvider : QuickQuotePolicy
    {
        const string planCode = "01243";

        private decimal _minFace;
        private decimal _maxFace;
        private int _minAge;
        private int _maxAge;

        private decimal service_fee;
        private decimal basicRate;

        private decimal round1Premium;
        private decimal round1Face;
        private decimal round5Premium;
        private decimal round5Face;

        public PolicyFamilyProvider(Client MyClient, Person myPerson, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            _minFace = MinFace;
            _maxFace = MaxFace;
            _minAge = MinAge;
            _maxAge = MaxAge;
            MyPerson = myPerson;
            // The face is set after MyPerson, so the rates are already loaded when the face is
            // first assigned.
            FaceValue = MinFace;
        }

        public override string GetFormNumber()
        { return EApplicationForm.Form39.Number; }

        public override string PlanName
        { get { return "Family Provider"; } }


        public override Person MyPerson
        {
            get { return person == null ? client.Primary : person; }
            // Setting the person reloads the rates right away, so the rate, unit and fee always
            // belong to the current person.
            set { person = value; GetRates(); }
        }

        internal override int GetRates()
        {
            DBTransactions trans = new DBTransactions();
            trans.getBasicRateAndUnit(MyPerson, ref basicRate, ref unit, ref service_fee);
            return base.GetRates();
        }

        public override decimal MinFace
        { get { return _minFace; } }

        public override decimal MaxFace
        { get { return _maxFace; } }

        public override bool HasAccDeath
        { get { return false; } }

        public override bool HasWaiverPremium
        { get { return false; } }

        private int unit = 1000;
        public override int Unit
        { get { return unit; } }

        public override decimal ServiceFee
        {
            get { return service_fee; }
        }

        public override int MinimumAge
        { get { return _minAge; } }

        public override int MaximumAge
        { get { return _maxAge; } }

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

        public override string PlanCode
        {
            // Only the last three characters are returned, so "01243" gives "243".
            get
            { return planCode.Substring(planCode.Length - 3); }
        }

        public override decimal CalcFace(decimal premium)
        {
            // The face is set first. calcRounds then uses the same premium to derive the rounded
            // alternatives.
            FaceValue = calcFace(premium);
            calcRounds(premium);
            return FaceValue;
        }

        public override decimal Round1Premium
        {
            get
            { return round1Premium; }
        }

        public override decimal Round1Face
        {
            get
            {
                return round1Face;
            }
        }

        public override decimal Round5Premium
        {
            get
            { return round5Premium; }
        }

        public override decimal Round5Face
        {
            get
            {
                return round5Face;
            }
        }

        protected override decimal BasicPremium()
        { return calcRate(); }

        public override string Details()
        {
            return "Policy Age: " + MyPerson.AgeAtNearestBDay.ToString() + "\r\n\r\n" 
                + "Face:\t\t" + FaceValue.ToString("###,##0.00").PadLeft(10, ' ') + "\r\n" 
                + "Rate:\t\t" + Rate.ToString("###,##0.00").PadLeft(10, ' ') + "\r\n"
                + "Prem:\t\t" + CalcRate().ToString("###,##0.00").PadLeft(10, ' ') + "\r\n"
                + "Plan:\t\t" + PlanCode.PadLeft(10, ' ') + "\r\n"
                + "\r\n" 
                + "Medical: " + Medicals(MyPerson)
                + "\r\n\r\n\t\t\t\tCOMMUTED VALUES TABLE"
                + "\r\n\t\t---------------------------"
                + "\r\n\t\t YEAR    \t\tCOMMUTED VALUE"
                + "\r\n\t\t---------------------------\r\n"
                + GetCommutedValuesDetails();
        }

        public decimal calcFace(decimal premium)
        {
            // This inverts calcRate: face = (premium − fee) × unit / rate. For example, with a
            // rate of 5, a fee of 2 and a unit of 1000, a premium of 52 gives (50 × 1000) / 5 =
            // 10000. basicRate must be nonzero, or the division throws.
            return ((premium - service_fee) * unit) / basicRate;
        }

        public override decimal Rate
        {
            get { return basicRate; }
        }

        protected override decimal calcRate()
        {
            // premium = rate × face / unit + fee. With a rate of 5, a face of 10000 and a unit of
            // 1000, that is 50 + 2 = 52. Computing the premium also refreshes the round options as
            // a side effect.
            decimal p = ((basicRate * faceValue) / unit) + service_fee;
            calcRounds(p);
            return p;
        }

        
        //class to store commuted values to be used in the calculations
        class CommutedValue
        {
            public int Year;
            public decimal CommutedAmount;

            private CommutedValue(int year, decimal commutedAmount)
            {
                Year = year;
                CommutedAmount = commutedAmount;
            }

            public static List<CommutedValue> GetListOfValues()
            {
                return new List<CommutedValue>()
                {
                    Year1, Year2, Year3, Year4, Year5, Year6, Year7,
                    Year8, Year9, Year10, Year11, Year12, Year13, Year14, Year15,
                    Year16, Year17, Year18, Year19, Year20, Year21Up
                };
            }

            public static CommutedValue GetValue(int year)
            {
                // Returns null for a year that is not in the list. Year 21 stands for every year
                // from 21 onward, so a caller must clamp later years to 21 before looking them up.
                return (from v in GetListOfValues() where v.Year == year select v).FirstOrDefault();
            }

            public static CommutedValue Year1 = new CommutedValue(1, 3448.00m);
            public static CommutedValue Year2 = new CommutedValue(2, 3374.00m);
            public static CommutedValue Year3 = new CommutedValue(3, 3296.00m);
            public static CommutedValue Year4 = new CommutedValue(4, 3215.00m);
            public static CommutedValue Year5 = new CommutedValue(5, 3129.00m);
            public static CommutedValue Year6 = new CommutedValue(6, 3039.00m);
            public static CommutedValue Year7 = new CommutedValue(7, 2945.00m);
            public static CommutedValue Year8 = new CommutedValue(8, 2845.00m);
            public static CommutedValue Year9 = new CommutedValue(9, 2741.00m);
            public static CommutedValue Year10 = new CommutedValue(10, 2632.00m);
            public static CommutedValue Year11 = new CommutedValue(11, 2517.00m);
            public static CommutedValue Year12 = new CommutedValue(12, 2396.00m);
            public static CommutedValue Year13 = new CommutedValue(13, 2270.00m);
            public static CommutedValue Year14 = new CommutedValue(14, 2137.00m);
            public static CommutedValue Year15 = new CommutedValue(15, 1997.00m);
            public static CommutedValue Year16 = new CommutedValue(16, 1851.00m);
            public static CommutedValue Year17 = new CommutedValue(17, 1697.00m);
            public static CommutedValue Year18 = new CommutedValue(18, 1535.00m);
            public static CommutedValue Year19 = new CommutedValue(19, 1365.00m);
            public static CommutedValue Year20 = new CommutedValue(20, 1187.00m);
            public static CommutedValue Year21Up = new CommutedValue(21, 1000.00m);
        }

        //make commuted value table with details
        private string GetCommutedValuesDetails()
        {
            var commutedValueString = new System.Text.StringBuilder();
            foreach (var v in CommutedValue.GetListOfValues())
            {
                string toString = string.Empty;
                // The padding depends on how many digits the year has. This keeps one-digit and
                // two-digit years lined up under the YEAR header.
                switch (v.Year.ToString().Length)
                {
                    case 1:
                        toString = "\t\t" + v.Year.ToString().PadRight(8, ' ').PadLeft(10, ' ');
                        break;
                    case 2:
                        toString = "\t\t" + v.Year.ToString().PadRight(9, ' ').PadLeft(10, ' ');
                        break;
                    default:
                        toString = "\t\t" + v.Year.ToString().PadRight(10, ' ');
                        break;

                }
                // Commuted amounts in the table are per unit of face, so each one is scaled by the
                // number of units. A 5000 face with a unit of 1000 gives 5 × 3448 = 17,240 in year
                // 1. This uses decimal division, so a partial unit is kept.
                toString += "\t\t" + (v.CommutedAmount *
                    (faceValue / unit)).ToString("###,##0").PadLeft(7, ' ').PadRight(10, ' ');
                commutedValueString.AppendLine(toString);
            }
            return commutedValueString.ToString();

        }

        private void calcRounds(decimal premium)
        {
            if (premium == decimal.Zero)
            {
                round1Premium = decimal.Zero;
                round1Face = decimal.Zero;
                round5Premium = decimal.Zero;
                round5Face = decimal.Zero;
                return;
            }
            // This rounds up to the next whole unit and always adds 1, even when the premium is
            // already whole. So 22.40 becomes 23 and 22.00 becomes 23.
            round1Premium = Math.Floor(premium) + 1m;
            round1Face = calcFace(round1Premium);
            // If the rounded-up premium would buy more than MaxFace, or buys nothing, both round
            // options are cleared together. Round5 is always higher, so it would fail as well.
            if (round1Face > MaxFace || round1Face == decimal.Zero)
            {
                round1Face = decimal.Zero;
                round1Premium = decimal.Zero;
                round5Face = decimal.Zero;
                round5Premium = decimal.Zero;
                return;
            }
            // This rounds up to the next multiple of 5, strictly above round1Premium. For example,
            // 23 becomes 25. When round1Premium is already a multiple of 5, it adds a full 5, so
            // 25 becomes 30.
            round5Premium = round1Premium + (5m - (round1Premium % 5m));
            round5Face = calcFace(round5Premium);
            if (round5Face > MaxFace || round5Face == decimal.Zero)
            {
                round5Face = decimal.Zero;
                round5Premium = decimal.Zero;
            }

        }

    }

    public class PolicyFuneral : QuickQuotePolicy
    {
        public enum FuneralPlans { Life, FiveYears, TenYears }

        private decimal _minFace;
        private decimal _maxFace;
        private int _minAge;
        private int _maxAge;

        private decimal service_fee;
        private decimal basicRate;

        private string plan_code;
        private FuneralPlans funeralPlan;

        private int unit = 1000;

        public PolicyFuneral(Client MyClient, Person myPerson, string ControlCode, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            _minFace = MinFace;
            _maxFace = MaxFace;
            _minAge = MinAge;
            _maxAge = MaxAge;
            switch (ControlCode.ToUpper())
            {
                case "FUNLIFE150":
                    FuneralPlan = FuneralPlans.Life;
                    break;
                case "FUNLIFE350":
                    FuneralPlan = FuneralPlans.Life;
                    break;
                case "FUNLIFE450":
                    FuneralPlan = FuneralPlans.Life;
                    break;
                case "FUN5YR1500":
                    FuneralPlan = FuneralPlans.FiveYears;
                    break;
                case "FUN5YR3500":
                    FuneralPlan = FuneralPlans.FiveYears;
                    break;
                case "FUN5YR4500":
                    FuneralPlan = FuneralPlans.FiveYears;
                    break;
                case "FUN10YR1500":
                    FuneralPlan = FuneralPlans.TenYears;
                    break;
                case "FUN10YR3500":
                    FuneralPlan = FuneralPlans.TenYears;
                    break;
                case "FUN10YR4500":
                    FuneralPlan = FuneralPlans.TenYears;
                    break;
            }
            // The plan is assigned first and the person afterwards, because that assignment
            // triggers the rate load. A control code that matches no case leaves the plan at Life,
            // the enum default.
            MyPerson = myPerson;
            FaceValue = MinFace;
        }

        public override string GetFormNumber()
        { return EApplicationForm.FuneralAndAccident.Number; }

        public override string PlanName
        { get { return "Funeral"; } }

        public override EApplicationForm GetBaseForm()
        { return EApplicationForm.FuneralAndAccident; }

        public override Person MyPerson
        {
            get { return person == null ? client.Primary : person; }
            set { person = value; GetRates(); }
        }

        internal override int GetRates()
        {
            DBTransactions trans = new DBTransactions();
            trans.getBasicRateAndUnit(MyPerson, ref basicRate, ref unit, ref service_fee, ref plan_code);
            return base.GetRates();
        }

        public override string PlanCode
        {
            get
            {
                try
                {
                    // This takes the last three characters of the plan code. A null plan code, or
                    // one shorter than three characters, throws, and the catch then falls back to
                    // the base plan code.
                    return plan_code.Substring(plan_code.Length - 3);
                }
                catch
                {
                    return base.PlanCode;
                }
            }

        }

        public override bool SupportsRound
        { get { return false; } }

        public override bool ValidAge
        {
            get
            {
                if (MyPerson.AgeAtNearestBDay > MaxAge)
                    return false;
                if (MyPerson.AgeAtNearestBDay < MinAge)
                    return false;
                return true;
            }
        }

        public override int PolicyAge(Person p)
        {
            return p.AgeAtNearestBDay; 
        }

        public override decimal MaxFace
        { get { return _maxFace; } }

        public override decimal MinFace
        { get { return _minFace; } }

        public int MaxAge
        { get { return _maxAge; } }
        public int MinAge
        { get { return _minAge; } }

        public override decimal Rate
        {
            get { return basicRate; }
        }

        public string PlanString(FuneralPlans plan)
        {
            switch (plan)
            {
                case FuneralPlans.Life:
                    return "Life";
                case FuneralPlans.FiveYears:
                    return "5 Year";
                case FuneralPlans.TenYears:
                    return "10 Year";
                default:
                    return "Life";
            }
        }

        public FuneralPlans FuneralPlan { get { return funeralPlan; } set { funeralPlan = value; } }

        public override IEnumerable<JsonArray> PolicySpecificRiders()
        {
            var list = new List<JsonArray>();
            list.Add(new JsonArray { "Period", PlanString(FuneralPlan) });
            return list;
        }

        public override JsonArray GetRiderInfo()
        {
            JsonArray Info = new JsonArray();
            Info.Add(new JsonArray { "Period", PlanString(FuneralPlan) });
            Info.Add(new JsonArray { "Face Amount", faceValue.ToString("c2") });
            Info.Add(new JsonArray { "Total/Premium", calcRate().ToString("c2") });

            return Info;
        }
        
        protected override decimal BasicPremium()
        { return calcRate(); }

        public override string Details()
        {
             return "Funeral Plan\r\n\r\n"
                + "Period:\t\t" + PlanString(FuneralPlan) + "\r\n"
                + "Face:\t\t" + FaceValue.ToString("###,##0.00") + "\r\n"
                + "Prem:\t\t" + Rate.ToString("###,##0.00") + "\r\n"
                + "Plan:\t\t" + PlanCode + "\r\n";
        }

        /// <summary>
        /// For funeral plans, the rate loaded from the table is used directly as the premium, with
        /// no face, unit or fee scaling. Details therefore prints Rate as the premium.
        /// </summary>
        protected override decimal calcRate()
        {
            return Rate;
        }
    }
}
