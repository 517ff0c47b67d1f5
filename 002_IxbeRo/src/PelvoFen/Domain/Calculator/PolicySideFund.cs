using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Side fund quote: premium is a fixed 20.00 per Unit of face, and face choices are fixed
    /// multiples of half a Unit.
    /// </summary>
    public class PolicySideFund : QuickQuotePolicy
    {
        private static readonly decimal FUND_AMOUNT_PER_UNIT = 1000M;

        private decimal basePremium = 20.0M;
        private decimal _minFace;
        private decimal _maxFace;
        private int _minAge;
        private int _maxAge;
        private int unit;
        private decimal service_fee;
        private string plan_code;
        private decimal basicRate = 0;
        private double _interestrate = .05;

        public PolicySideFund(Client MyClient, Person myPerson, decimal MinFace, decimal MaxFace, int MinAge, int MaxAge)
            : base(MyClient)
        {
            this._minFace = MinFace;
            this._maxFace = MaxFace;
            this._minAge = MinAge;
            this._maxAge = MaxAge;
            // Setting MyPerson loads unit, which MinFace is computed from; the base-class
            // FaceValue below is then set from the constructor argument, not from MinFace.
            this.MyPerson = myPerson;

            FaceValue = MinFace;
        }

		#region ApplicationForms
		public override string GetFormNumber()
		{
            return EApplicationForm.SideFund.Number;
		}

        public override string PlanName
        {
            get { return "Side Fund"; }
        }

        public override EApplicationForm GetBaseForm()
        {
			return EApplicationForm.SideFund;
        }
        #endregion
        public override Person MyPerson
        {
            get
            {
                if (person == null)
                {
                    return this.client.Primary;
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
            dbt.getBasicRateAndUnit(this.MyPerson, ref basicRate, ref unit, ref service_fee, ref plan_code);
            return base.GetRates();
        }

        public override string PlanCode
        {
            get
            {
                try
                {
                    return plan_code.Substring(plan_code.Length - 3);
                }
                catch
                {
                    return base.PlanCode;
                }
            }
        }

        public override int Unit
        {
            get { return unit; }
        }

        public override decimal MinFace
        {
            // For example, with a Unit of 1000 the face ranges from 500 to 2,500, and the
            // constructor bounds are not used.
            get { return this.Unit * .5M; }
        }

        public override decimal MaxFace
        {
            get { return this.Unit * 2.5M; }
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
            get { return basicRate; }
        }

        public override decimal MinPremium
        {
            // These premium bounds, 10.00 and 50.00, are fixed and do not depend on the rates
            // loaded.
            get { return basePremium * (decimal).5; }
        }

        public override decimal MaxPremium
        {
            get { return basePremium * (decimal)2.5; }
        }

        public override bool SupportsFaceMenu
        {
            get
            {
                return true;
            }
        }

        public override List<string> FaceMenuItems
        {
            get { return this.ValidFaceValuesForPolicy(); }
        }

        public override int FaceMenuChange(string prompt)
        {
            // The prompt must be a plain decimal string; any text that does not parse throws
            // FormatException.
            decimal fv = decimal.Parse(prompt);
            this.FaceValue = fv;
            return (int)fv;
        }

        public override bool SupportsPremiumMenu
        {
            get { return false; }
        }

        public override decimal CalcFace(decimal premium)
        {
            this.FaceValue = calcFace(premium);
            return this.FaceValue;
        }

        private decimal calcFace(decimal premium)
        {
            // With basePremium 20 and a unit of 1000, a premium of 30 gives a face of 1,500.
            return premium / basePremium * (decimal)this.Unit;
        }

        protected override decimal calcRate()
        {
            // Rounded to whole currency: a face of 1,500 gives 1.5 * 20 = 30.
            return Math.Round((FaceValue / (decimal)Unit) * basePremium, 0);
        }

		protected override decimal BasicPremium()
		{
			return this.calcRate();
		}

        public override string Details()
        {
            int lw = 16;
            int lv = 10;
            String fv = FaceValue.ToString("###,##0").PadLeft(lv, ' ');
            String rt = calcRate().ToString("###,##0.00").PadLeft(lv, ' ');

            string det =
				  "Policy Age: " + MyPerson.AgeAtNearestBDay.ToString() + "\r\n" +
				  "Face:".PadRight(lw, ' ') + fv + "\r\n" +
				  "" + "" +
				  "\r\n" +
				  "Premium:".PadRight(lw, ' ') + rt + "\r\n" +
				  "" + "" +
				  "\r\nPlan Code: " + this.PlanCode +
				  "\r\nMedical:   " + this.Medicals(this.MyPerson) + "\r\n" +
				  "" + "\r\n" +
				  "  AMOUNT OF INSURANCE" +
				  "\r\n" + "-----------------------" +
				  "\r\nFirst 5 Years:    " +
				  (FaceValue).ToString("###,##0.00") +
				  "\r\n6th Year Onward: " +
				  (FaceValue * 10).ToString("###,##0.00") +
				  "\r\n" +

				  "\r\nVALUE (" + GetFundAmount().ToString("$###,##0") + " WITHDRAWAL AT THE END OF 5 YEARS)" +
				  "\r\n" + "-----------------------------------------------" +
				  "\r\n" + " 5 YEARS     " + "10 YEARS     " +
				  "20 YEARS     " + "AGE 65" + "";

            DataRow[] dr = GetCashValuesData();

            return det + GetCashValueDetailsString(dr, true);
        }

		private string FormatCashValueString(bool withWithdrawal, decimal Year5, decimal Year10, decimal Year20, decimal Age65)
		{
			string strReturn;
			string strTemp = "\r\n";
			if (withWithdrawal)
			{
				strReturn = Year5.ToString("###,##0").PadLeft(7, ' ').PadRight(12, ' ');
				strTemp += strReturn;
			}
			strReturn = Year10.ToString("###,##0").PadLeft(7, ' ').PadRight(14, ' ');
			strTemp += strReturn;
			strReturn = Year20.ToString("###,##0").PadLeft(7, ' ').PadRight(12, ' ');
			strTemp += strReturn;
			strReturn = Age65.ToString("###,##0").PadLeft(7, ' ').PadRight(12, ' ');
			strTemp += strReturn;

			return strTemp;
		}

		private DataRow[] GetCashValuesData()
		{
            DBTransactions dbt = new DBTransactions();
            // This keeps durations 10 and 20 plus the duration that reaches age 65; at age 45
            // those are 10, 20 and 20.
            return dbt.getCashValuesData(this.plan_code, this.MyPerson.AgeAtNearestBDay)
                .Select("Duration = 10 Or Duration = 20 Or Duration = " + (65 - this.MyPerson.AgeAtNearestBDay).ToString());
		}

		private double CalculateFutureValue(double InterestRate, int Duration, double Deposit)
		{
			double fureVal = 0;
			if (Duration >= 3)
			{
				double DepositsPerYear = 12 * Duration;
				double TempInterestperYear = InterestRate / 12;
				double Powings = Math.Pow((1 + TempInterestperYear), DepositsPerYear) - 1;
				fureVal = Deposit * Powings / TempInterestperYear;
				fureVal = fureVal * (1 + TempInterestperYear);
			}
			// The result is scaled by premium over basePremium, so a 30 premium multiplies the
			// value by 1.5. Durations under 3 years give zero.
			return Math.Round(Convert.ToDouble(this.calcRate() / this.basePremium) * fureVal, 0);
		}

		private string GetCashValueDetailsString(DataRow[] drs, bool withWithdrawal)
		{
			// The cash values are taken per 1000 of face, so a face of 1,500 scales them by 1.5.
			decimal Volume = FaceValue / 1000;

			string temp = string.Empty;

			decimal Year5 = (decimal)this.GetFundAmount();
			decimal Year10, Year20, Year65;
			Year10 = Year20 = Year65 = 0;
		
			// FirstOrDefault returns null when no row has that duration, and indexing the result
			// then throws NullReferenceException.
			Decimal.TryParse(drs.Where(r => r[IxbeRo.CashValuesTable.Columns.Duration.Name].ToString() == "10").FirstOrDefault()[IxbeRo.CashValuesTable.Columns.CashValue.Name].ToString(), out Year10);
			Year10 = Year10 * Volume;
			Decimal.TryParse(drs.Where(r => r[IxbeRo.CashValuesTable.Columns.Duration.Name].ToString() == "20").FirstOrDefault()[IxbeRo.CashValuesTable.Columns.CashValue.Name].ToString(), out Year20);
			Year20 = Year20 * Volume;
			// The age-65 value is the row whose duration reaches age 65, which may also be the
			// year-20 row or an earlier one.
			Decimal.TryParse(drs.Where(r => Convert.ToInt32(r[IxbeRo.CashValuesTable.Columns.Duration.Name].ToString()) == 65 - this.MyPerson.AgeAtNearestBDay).FirstOrDefault()[IxbeRo.CashValuesTable.Columns.CashValue.Name].ToString(), out Year65);
			Year65 = Year65 * Volume;

			temp = FormatCashValueString(withWithdrawal, Year5, Year10, Year20, Year65);
			return temp;
		}

		private List<string> ValidFaceValuesForPolicy()
		{
			return new List<string>() { 
                MinFace.ToString("N0"), 
                (MinFace * 2).ToString("N0"), 
                (MinFace * 3).ToString("N0"), 
                (MinFace * 4).ToString("N0"), 
                (MinFace * 5).ToString("N0") };
		}

		private int GetFundAmount()
		{
			// For example, a premium of 30 gives 1.5 * 1000 = 1,500 as the fund amount.
			return (int)(Math.Round(this.calcRate() / this.basePremium, 1) * 1000);
		}
	}
}
