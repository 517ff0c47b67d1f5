using System;
using System.Data;
using System.Linq;
using System.Json;

namespace PelvoFen.Domain.Calculator
{
    /// <summary>
    /// Guaranteed issue plan: one insured, rate and fee from the person's age, maximum face from
    /// the GI plan control rows, and no riders.
    /// </summary>
    public class PolicyGuarIssue : QuickQuotePolicy
    {

        decimal _minFace;
        decimal basicRate;
        int _minAge = 0;
        int _maxAge = 0;
        int unit = 1000;
        decimal service_fee;
        string plan_code;
        DataTable myTable = null;
        bool _maxCalculated = false;
        decimal _maxFace;
        decimal round1Premium;
        decimal round1Face;
        decimal round5Premium;
        decimal round5Face;
        bool _rateCalculated;
        decimal _rate;

        #region constructor

        public PolicyGuarIssue(Client myClient, Person myPerson, decimal MinFace, int MinAge, int MaxAge)
            : base(myClient)
        {
            _minFace = MinFace;
            _minAge = MinAge;
            _maxAge = MaxAge;
            MyPerson = myPerson;
            this.FaceValue = MinFace;
        }

        #endregion

        public override string GetFormNumber()
        {
            return EApplicationForm.GuaranteedIssue.Number;
        }

        public override string PlanName { get { return "Guaranteed Issue"; } }

        public override EApplicationForm GetBaseForm()
        {
            return EApplicationForm.GuaranteedIssue;
        }

        public bool Initialize()
        {
            // The plan control table is loaded once per instance. Later calls reuse it even after
            // the person changes, and Maximum filters it by control code.
            if (myTable != null)
            {
                return true;
            }
            // Only GI control rows whose termination date is today or later are read, ordered by
            // age band.
            string sqlString = "Select ControlCode, ToAge, FromAge, MaxFaceValue From PlanControl Where ControlCode Like 'GI%' and Date(TerminationDate) >= date('now') Order By FromAge, ToAge, ControlCode";

            try
            {
                Connections c = new Connections(LocalCommon.DB_PATH_AND_NAME);
                myTable = c.ExecDataTable(sqlString, null, false, 15);
            }
            catch (Exception ex)
            {
                throw new InvalidParameterOnQuickQuotePolicyException("Guaranteed Issue rates not found. ", ex);
            }
            // No matching rows is treated the same as a failed query, so callers get one exception
            // type either way.
            if (myTable.Rows.Count <= 0)
            {
                throw new InvalidParameterOnQuickQuotePolicyException("Guaranteed Issue rates not found.");
            }
            return true;
        }

        public override Client MyClient
        {
            get { return base.MyClient; }
            set
            {
                base.MyClient = value;
                // A new client can change the person and the plan control row, so the cached
                // maximum face and the rate flag are both cleared.
                _maxCalculated = false;
                _rateCalculated = false;
            }
        }

        public override Person MyPerson
        {
            get
            {
                if (this.person == null)
                {
                    this.person = this.client.Primary;
                }
                return this.person;
            }
            set
            {
                // Setting the person clears both cached flags and reloads the rate, unit, fee and
                // plan code at once, so Rate and Unit follow the new person's age.
                this.person = value;
                _maxCalculated = false;
                _rateCalculated = false;
                GetRates();
            }
        }

        internal override int GetRates()
        {
            DBTransactions dbTrans = new DBTransactions();
            dbTrans.getBasicRateAndUnit(this.MyPerson, ref this.basicRate, ref this.unit, ref this.service_fee, ref this.plan_code);
            this._rateCalculated = true;
            return base.GetRates();
        }

        public override string PlanCode
        {
            get
            {
                try
                {
                    // The plan code is the last three characters of the code from the database. A
                    // null or shorter code throws, and the base plan code is used instead.
                    return this.plan_code.Substring(this.plan_code.Length - 3);
                }
                catch
                {
                    return base.PlanCode;
                }
            }
        }

        public override int Unit { get { return unit; } }
        public override decimal Rate { get { return basicRate; } }

        public decimal Maximum()
        {
            if (_maxCalculated)
            {
                return _maxFace;
            }
            if (this.myTable == null)
            {
                if (!this.Initialize())
                {
                    return 0M;
                }
            }

            // The control code comes from the person's plan. If no row matches, the maximum is 0
            // and is not cached, so the lookup is tried again on the next call.
            string queryString = string.Format("ControlCode = '{0}'", this.MyPerson.GetPlan.ControlCode);
            DataRow[] foundRows;
            foundRows = this.myTable.Select(queryString);
            if (foundRows.Length == 0)
            {
                return 0M;
            }
            DataRow thisRow;
            thisRow = foundRows[0];
            try
            {
                // The cast needs the column to come back as decimal. Any other type is wrapped in
                // the quick quote exception.
                _maxFace = (decimal)thisRow["MaxFaceValue"];
            }
            catch (Exception ex)
            {
                throw new InvalidParameterOnQuickQuotePolicyException("Error getting maximum.", ex);
            }
            _maxCalculated = true;
            return (_maxFace);
        }

        public override decimal MinFace { get { return _minFace; } }
        public override decimal MaxFace { get { return Maximum(); } }
        public int MaxAge { get { return _maxAge; } }
        public int MinAge { get { return _minAge; } }
        public override int MinimumAge { get { return MinAge; } }
        public override int MaximumAge { get { return MaxAge; } }

        public override bool ValidAge
        {
            get
            {
                //check age is in max->min
                int age = MyPerson.AgeAtNearestBDay;
                // Both bounds are inclusive and use age at nearest birthday.
                if ((age >= this.MinimumAge) && (age <= this.MaximumAge))
                    return true;
                return false;
            }
        }

        public override int PolicyAge(Person p)
        {
            return p.AgeAtNearestBDay;
        }

        public override bool SupportsRound { get { return true; } }

        public override JsonArray GetRiderInfo()
        {
            JsonArray coverages = new JsonArray();

            coverages.Add(new JsonArray("Rate", this.Rate.ToString("c2")));
            coverages.Add(new JsonArray("Face Amount", this.faceValue.ToString("c2")));
            // Premium per 1000 of face, with no service fee added: 10,000 face at 4.20 shows
            // 42.00.
            string basic_premium = (this.FaceValue / 1000M * this.Rate).ToString("c2");
            coverages.Add(new JsonArray("Total/Premium", basic_premium));

            return coverages;
        }

        protected override decimal BasicPremium()
        {
            return calcRate();
        }

        public override string Details()
        {
            string rs;

            rs = "Policy Age:  " + MyPerson.AgeAtNearestBDay.ToString() + "\r\n\r\n";

            string Frate;
            Frate = Rate.ToString("###,##0.00");
            Frate = Frate.PadLeft(10, ' ');
            rs = rs + "Rate: \t\t" + Frate + "\r\n";

            string Fface;
            Fface = FaceValue.ToString("###,##0.00");
            Fface = Fface.PadLeft(10, ' ');
            rs = rs + "Face: \t\t" + Fface + "\r\n";

            string Ftotal;

            Ftotal = (this.FaceValue / 1000M * this.Rate).ToString("###,##0.00");
            Ftotal = Ftotal.PadLeft(10, ' ');
            rs = rs + "Total:\t\t" + Ftotal + "\r\n";

            rs = rs + "Plan:\t\t" + this.PlanCode + "\r\n";

            return rs;
        }

        public override decimal CalcFace(decimal premium)
        {
            // FaceValue is set before the rounds are worked out so that it holds the face for the
            // entered premium, not for either rounded option.
            FaceValue = calcFace(premium);
            calcRounds(premium);
            return FaceValue;
        }
        private decimal calcFace(decimal premium)
        {
            // Straight proportion with no fee or riders: a premium of 42 at a rate of 4.20 per
            // unit of 1000 buys 42 / 4.20 * 1000 = 10,000 face. A zero Rate throws
            // DivideByZeroException.
            return premium / this.Rate * this.Unit;
        }

        public override decimal Round1Premium { get { return this.round1Premium; } }
        public override decimal Round1Face { get { return this.round1Face; } }
        public override decimal Round5Premium { get { return this.round5Premium; } }
        public override decimal Round5Face { get { return this.round5Face; } }

        private void calcRounds(decimal premium)
        {
            // A zero premium gives no round options; the rest of the method divides by Rate and
            // would throw if the rate is still zero.
            if (premium == Convert.ToDecimal(0))
            {
                this.round1Premium = 0m;
                this.round1Face = 0m;
                this.round5Premium = 0m;
                this.round5Face = 0m;

                return;
            }
            // Next whole dollar above the premium: 12.40 becomes 13 and an exact 12.00 becomes 13,
            // so the round-up option is always strictly higher than the entered premium.
            this.round1Premium = Math.Floor(premium) + Convert.ToDecimal(1);

            this.round1Face = calcFace(this.round1Premium);

            // If the one-dollar step already exceeds the maximum face or gives no face, both
            // options are zeroed, because the five-dollar step can only be larger.
            if (this.round1Face > this.MaxFace || this.round1Face <= 0.0M)
            {
                this.round1Face = 0m;
                this.round1Premium = 0m;
                this.round5Face = 0.0M; //NA
                this.round5Premium = 0.0M;
                return;
            }

            // Next multiple of five above the premium: 12.40 gives 15 and 15.00 gives 20. If that
            // equals the one-dollar option (14.50 gives 15 for both), it moves up one more step of
            // five.
            this.round5Premium = Math.Floor(premium / Convert.ToDecimal(5)) * Convert.ToDecimal(5) + Convert.ToDecimal(5);
            if (this.round5Premium == this.round1Premium) this.round5Premium = this.round5Premium + Convert.ToDecimal(5);

            this.round5Face = calcFace(this.round5Premium);

            // Unlike the one-dollar option, an out-of-range five-dollar option is capped to the
            // maximum face with the premium that face costs rather than zeroed. With MaxFace
            // 25,000, Unit 1000 and Rate 4.20, that is 25 * 4.20 = 105.00.
            if (this.round5Face > this.MaxFace || this.round5Face <= 0.0M)
            {
                this.round5Face = this.MaxFace;
                this.round5Premium = (this.MaxFace / this.Unit) * this.Rate;
            }
        }

        protected override decimal calcRate()
        {
            decimal retval;
            // The premium from the face and rate is worked out first and then adjusted for the
            // plan; the rounded options come from that final premium.
            retval = adjustFaceValue(this.Rate);
            retval = adjustPlan(retval);
            calcRounds(retval);
            return retval;
        }
    }
}
