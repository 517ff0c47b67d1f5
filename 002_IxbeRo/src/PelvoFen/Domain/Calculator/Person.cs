using System;
using System.Text;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using PelvoFen.Domain.Calculator;
using System.Json;

namespace PelvoFen.Domain.Calculator
{
	/// <summary>
	/// Person holds one applicant, the household list and the chosen plan; it is passed between
	/// screens as XML through LocalCommon.Serialize.
	/// </summary>
	[Serializable]
	public class Person
	{
        public JsonArray JsonMetaInfo()
        {
            JsonArray inner0 = new JsonArray();

            JsonArray inner1 = new JsonArray("Date of Birth", this.mDOB.ToShortDateString());
            JsonArray inner2 = new JsonArray("Smoker", (this.mSmoker == true ? "Yes" : "No"));
            JsonArray inner3 = new JsonArray("Sex", (this.mGender == Genders.Male ? "Male" : "Female"));

            inner0.Add(inner1); inner0.Add(inner2); inner0.Add(inner3);
            return inner0;
        }

        #region variables
        private InsuredType mInsuredType;
        [Serializable]
        public enum Genders { Male, Female, MALE = Male };
        private Genders mGender;
        /// <summary>
        /// Default birth date keeps age calculations defined before a real date is set.
        /// </summary>
        private DateTime mDOB = new DateTime(1900, 1, 1);
        private bool mSmoker;
        private string mCancerPlanType;
        private string mMenuDescSelected;
        private string mProdDescSelected;
        private string mPlanControlDescSelected;
        private decimal mMinFaceValue;
        private decimal mMaxFaceValue;
        private decimal mFaceValueSelected;
        private bool mHasSpouse;
        private const string TAG = "Person.class/";
        public const int MAX_MINOR_AGE = 15;
        private DBTransactions dbTran = new DBTransactions();
        private List<Person> mInsuredList = new List<Person>();
        private List<Rider> mCancerRiders = new List<Rider>();
        private List<Endorsement> mCancerEndorsements = new List<Endorsement>();
        public Plan mPlanSelected = new Plan();

        // Events
        public delegate void SelectedPlanChangedEventHandler(Person sender);
        public event SelectedPlanChangedEventHandler SelectedPlanChanged;

        #endregion

        #region constructors
        public Person(string Gender, bool Smoker, DateTime DateOfBirth, InsuredType insuredType)
		{
			// Gender text must match an enum name such as "Male"; on a failed parse mGender is
			// left as the default, Male.
			Enum.TryParse(Gender,out mGender);
			this.mSmoker = Smoker;
			this.mDOB = DateOfBirth;
            this.mInsuredType = insuredType;
		}

        public Person()
        {
        }
        #endregion

        #region properties
        public InsuredType InsuredType
        {
            get { return this.mInsuredType; }
            set { this.mInsuredType = value; }
        }

        public string MenuDescSelected
		{
			get { return this.mMenuDescSelected; }
			set { this.mMenuDescSelected = value; }
		}

		public int MenuIdSelected
		{
			get
			{
				if(this.mMenuDescSelected != null && this.mMenuDescSelected.Length>0)
					return DBTransactions.getMenuIdByDesc(this.mMenuDescSelected);
				else
					return 0;
			}
		}

		public string ProductDescSelected
		{
			get { return this.mProdDescSelected; }
			set { this.mProdDescSelected = value; }
		}

		public string PlanControlDescSelected
		{
			get { return this.mPlanControlDescSelected; }
			set
			{
				// Setting the same control description again skips the plan lookup and the event.
				if (value != this.mPlanControlDescSelected)
				{
					this.mPlanControlDescSelected = value;

					// The plan is reloaded from this object's current state before subscribers are
					// told, so they see the new plan.
					this.mPlanSelected = DBTransactions.getPlanInfo(this);

					if (SelectedPlanChanged != null)
						SelectedPlanChanged(this);
				}
			}
		}

        public Plan GetPlan
        {
            get { return mPlanSelected; }
            // The setter discards the value; the plan changes only through PlanControlDescSelected
            // or mPlanSelected.
            set { }
        }

		public List<Person> InsuredsList
		{
			get { return this.mInsuredList; }
            set { this.mInsuredList = value; }
		}

		public decimal FaceValueSelected
		{
			get { return this.mFaceValueSelected; }
			set{this.mFaceValueSelected = value;}
		}

		public bool HasSpouse
		{
			get 
			{
                if (mInsuredList == null)
                    return false;

                int z = mInsuredList.Count(P => P.InsuredType == InsuredType.Spouse);
			    return z > 0; 
			}
		}

		public Genders Gender
		{
			get { return this.mGender; }
			set { this.mGender = value; }
		}

        public string GenderString
        {
            get
            {
                switch (this.Gender)
                {
                    case Genders.Male:
                        return "Male";

                    case Genders.Female:
                        return "Female";

                    default:
                        return "Unknown";
                }
            }
        }

        public string GenderAbbr
        {
            get
            {
                switch (this.Gender)
                {
                    case Genders.Male:
                        return "M";

                    case Genders.Female:
                        return "F";

                    default:
                        // Unknown genders fall back to "M" here, unlike GenderString which says
                        // "Unknown".
                        return "M";
                }
            }
        }

		public bool Smoker
		{
			get { return this.mSmoker; }
			set { this.mSmoker = value; }
		}

		public string SmokerAbbr
		{
			get
			{
				if (this.mSmoker)
					return "S";
				else
					return "N";
			}
		}

		public string CombineSmokerAbbr
		{
			get
			{
                // For a couple the smoker code is "S" when either partner smokes; without a
                // matching partner in the list only this person's flag counts.
                if ((this.InsuredType == InsuredType.Spouse) || this.HasSpouse)
                {
                    Person insuredSpouse = null;
                    if (this.InsuredType == InsuredType.Primary)
                        insuredSpouse = mInsuredList.Where(P => P.InsuredType == InsuredType.Spouse).FirstOrDefault();
                    else
                        insuredSpouse = mInsuredList.Where(P => P.InsuredType == InsuredType.Primary).FirstOrDefault();


                    if (insuredSpouse != null)
                    {
                        if (this.mSmoker || insuredSpouse.mSmoker)
                            return "S";
                        else
                            return "N";
                    }
                    else
                    {
                        if (this.mSmoker)
                            return "S";
                        else
                            return "N";
                    }
                }
                else
                {
                    if (this.mSmoker)
                        return "S";
                    else
                        return "N";
                }
			}
		}

        public DateTime DateOfBirth
        {
            get { return this.mDOB; }
            set { this.mDOB = value; }
        }

        public int Age
        {
            get
            {
                try
                {
                    return LocalCommon.ComputeAge(this.mDOB);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public bool IsMinor
        {
            get
            {
                return LocalCommon.ComputeAge(this.mDOB) < MAX_MINOR_AGE;
            }
        }

        public int AgeAtNearestBDay
        {
            get
            {
                try
                {
                    return LocalCommon.ComputeAgeAtNearestBDay(this.mDOB);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Joint age for a couple: each female age is lowered by 3, then the higher age is reduced
        /// by a step that grows with the age gap. Children get 0.
        /// </summary>
        public int CombinedAge
        {
			get
            {
				int insuredAge = 0;
				int spouseAge = 0;

				//reset to zero on a child
				if (this.InsuredType == InsuredType.Child)
					return 0;

				if (this.InsuredType == InsuredType.Primary)
                {
					insuredAge = this.Age;
					if (this.GenderAbbr.ToUpper().Equals("F"))
						insuredAge = insuredAge - 3;

                    Person insureSpouse = InsuredsList.Where(P => P.InsuredType == InsuredType.Spouse).FirstOrDefault();
                    // A primary with no spouse in the list gets 0.
                    if (insureSpouse == null)
                        return 0;
     
                    spouseAge = insureSpouse.Age;
					if (insureSpouse.GenderAbbr.ToUpper().Equals("F"))
						spouseAge = spouseAge - 3;
				}
				else
                {
					spouseAge = this.Age;
					if (this.GenderAbbr.ToUpper().Equals("F"))
						spouseAge = spouseAge - 3;

					Person insuredSpouse = InsuredsList.Where(P => P.InsuredType == InsuredType.Primary).FirstOrDefault();
					// A spouse whose list holds no primary gets 0.
					if (insuredSpouse == null)
						return 0;
					insuredAge = insuredSpouse.Age;
					if (insuredSpouse.GenderAbbr.ToUpper().Equals("F"))
						insuredAge = insuredAge - 3;

				}


				// E.g. primary male 50, spouse female 48 counted as 45: gap 5, so 50 - 2 = 48.
				int higherRate = insuredAge >= spouseAge ? insuredAge : spouseAge; //get the higher age of the two
				int ageDifference = Math.Abs(insuredAge - spouseAge);

				// Gap bands: up to 1, 3, 5, 8, 12, 17, 25 take off 0 to 6 years; beyond 25 take
				// off 7.
				if (ageDifference <= 1)
					return higherRate;

				if (ageDifference <= 3)
					return higherRate-1;

				if (ageDifference <= 5)
					return higherRate-2;

				if (ageDifference <= 8)
					return higherRate-3;

				if (ageDifference <= 12)
					return higherRate-4;

				if (ageDifference <= 17)
					return higherRate-5;

				if (ageDifference <= 25)
					return higherRate-6;

				return higherRate-7;
			}
        }

        public string CancerPlanType{ get{ return mCancerPlanType; } set { mCancerPlanType = value; }}

        public string PolicyPlanCode
        {
            get { return this.policyPlanCode; }
        }
        #endregion

        #region functions
        string policyPlanCode = string.Empty;

        public decimal Premium(decimal faceValue)
        {
            try
            {
                decimal basicRate = 0;
                decimal premium = 0;
                decimal unit = Decimal.One;
                decimal serviceFee = 0;

                // Fills rate, unit, service fee and the policy plan code by ref; policyPlanCode
                // keeps the last value returned, which addCancerRider reads.
                dbTran.getRateInfo(this, ref basicRate, ref unit, ref serviceFee, ref policyPlanCode);

				if (basicRate > Decimal.Zero)
                {
					// Plans whose control code starts with "FUN" take the rate itself as the
					// premium, with no face scaling and no service fee.
					if (this.mPlanSelected.ControlCode.ToUpper().StartsWith("FUN"))
					{
						premium = basicRate; //for some reason, property funds are treated with segregated premiums
					}
					else
                    {
						// E.g. rate 3 per 1000, face 20000, fee 2: 3 * 20000 / 1000 + 2 = 62.
						premium = ((basicRate * faceValue) / unit) + serviceFee;
                    }
                }

                // The looked-up rate and fee are stored on the plan even when the rate is 0.
                if (this.mPlanSelected != null)
				{
                    this.mPlanSelected.Rate = basicRate;
                    this.mPlanSelected.ServiceFee = serviceFee;
                }

				return premium;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}{1} - {2}", TAG, "computePremium", Convert.ToString(ex)));
                return 0;
            }
        }

        public decimal FaceValue(decimal prem)
        {
            try
            {
                decimal basicRate = 0;
                decimal faceVal = 0;
                int unit = 1;
                decimal serviceFee = 0;

				dbTran.getBasicRateAndUnit(this, ref basicRate, ref unit, ref serviceFee);
                if (basicRate > 0)
                {
                    // The service fee is removed before inverting: premium 62, fee 2, rate 3 per
                    // 1000 gives 60 / 3 * 1000 = 20000.
                    faceVal = (prem - serviceFee) / basicRate * unit;
                }
                return faceVal;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}{1} - {2}", TAG, "FaceValue", Convert.ToString(ex)));
                return 0;
            }
        }

        /// <summary>
        /// Suggests the next whole premium and the next multiple of 5 above it, each with its face
        /// value; all outputs are 0 when the start is 0, there is no plan, or a face falls outside
        /// (0, max].
        /// </summary>
        public void computeEstimatePremAndFace(decimal original_premium, ref decimal new_premium1, ref decimal new_face1,
            ref decimal new_premium5, ref decimal new_face5)
        {
            if (original_premium == Decimal.Zero || this.mPlanSelected == null)
            {
                new_premium1 = Decimal.Zero;
                new_face1 = Decimal.Zero;
                new_premium5 = Decimal.Zero;
                new_face5 = Decimal.Zero;
                return;
            }

            decimal mMinFaceValue = this.mPlanSelected.MinFaceValue;
            decimal mMaxFaceValue = this.mPlanSelected.MaxFaceValue;

            // E.g. 47.30 becomes 48; an exact 47 still becomes 48.
            new_premium1 = Math.Floor(original_premium) + Decimal.One;
            new_face1 = Math.Round(this.FaceValue(new_premium1), 2);

            if (new_face1 > mMaxFaceValue || new_face1 <= Decimal.Zero) //only Max is considered.
            {
                new_premium1 = Decimal.Zero;
                new_face1 = Decimal.Zero;
                new_premium5 = Decimal.Zero;
                new_face5 = Decimal.Zero;
                return;
            }
            else
            {
                // Always moves up to the next multiple of 5, even from one: 48 gives 50, but 50
                // gives 55.
                new_premium5 = new_premium1 + (new Decimal(5) - (new_premium1 % new Decimal(5)));
                new_face5 = Math.Round(this.FaceValue(new_premium5), 2);

				// Only the multiple-of-5 pair is cleared here; the whole-number suggestion is
				// kept.
				if (new_face5 > mMaxFaceValue || new_face5 <= Decimal.Zero)
                {
                    new_face5 = Decimal.Zero;
                    new_premium5 = Decimal.Zero;
                    return;
                }
            }
        }

        public decimal computePremiumOnerYearAfter(string planContolDesc, decimal faceValue)
		{
			int currentAge = this.Age; //save current age;
			int currentPolicyAge = this.Age;
			try
			{
				decimal basicRate = 0; 
				decimal premium = 0;
				int unit = 1;
                decimal serviceFee = 0;

                dbTran.getBasicRateAndUnit(this, ref basicRate, ref unit, ref serviceFee);

				if (basicRate > 0)
				{
					premium = (basicRate * faceValue) / unit;
				}
				return premium;
			}
			catch(Exception ex)
			{
				Console.WriteLine(string.Format("{0}{1} - {2}",TAG,"computePremium",Convert.ToString(ex)));
				return 0;
			}
		}

		public decimal computePremiumTwoYearAfter(string planContolDesc, decimal faceValue)
		{
			try
			{
				decimal basicRate = 0; 
				decimal premium = 0;
				int unit = 1;
                decimal serviceFee = 0;

                dbTran.getBasicRateAndUnit(this, ref basicRate, ref unit, ref serviceFee);
				if(basicRate > 0)
				{
					premium = (basicRate * faceValue) / unit;
				}
				return premium;
			}
			catch(Exception ex)
			{
				Console.WriteLine(string.Format("{0}{1} - {2}",TAG,"computePremium",Convert.ToString(ex)));
				return 0;
			}
		}

		public string getHomeServiceDetail()
		{
			StringBuilder sb = new StringBuilder();

			decimal total = 0;

			Plan plan = this.GetPlan;

			if (plan == null)
				return null;

				switch (plan.AgeCalcMethod)
				{
					case "A":
						{
							sb.AppendFormat("Policy Age: {0}", this.Age);
							sb.AppendLine();
							sb.AppendLine();
							break;
						}
					case "N":
						{
							sb.AppendFormat("Policy Age: {0}", this.AgeAtNearestBDay);
							sb.AppendLine();
							sb.AppendLine();
							break;
						}
					case "F":
						{
							sb.AppendFormat("Combine Age: {0}", this.CombinedAge);
							sb.AppendLine();
							sb.AppendLine();
							break;
						}
				}

			sb.AppendFormat("Face: {0}", this.mFaceValueSelected.ToString("N2"));
			sb.AppendLine();
			sb.AppendFormat("Rate: {0}", this.mFaceValueSelected.ToString("N2"));

			sb.AppendFormat("Prem: {0}", this.mFaceValueSelected.ToString("N2"));
			sb.AppendLine();
			sb.AppendLine();

			sb.AppendFormat("PF: {0}", this.mFaceValueSelected.ToString("N2"));
			sb.AppendLine();
			sb.AppendLine();

			total = 0;
			sb.AppendFormat("Total: {0}", total.ToString("N2"));
			sb.AppendLine();
			return sb.ToString();
		}

        public void addCancerRider(Rider rider)
        {
            decimal prem = 0;
            string control = rider.Plan + " " + rider.RiderName;
            // The control description must be set first, since it reloads the plan that Premium
            // reads.
            this.PlanControlDescSelected = control;//First, select control_desc
            prem = this.Premium(rider.FaceValue);
            rider.Premium = prem;
            // The plan code is taken after Premium, which refreshes policyPlanCode.
            rider.PlanCode = this.policyPlanCode;//Second, take the plan code returned with the rate
            mCancerRiders.Add(rider);
        }

        
        public void addCancerEndorsement(Endorsement endorsement)
        {
            this.mCancerEndorsements.Add(endorsement);
        }

        public void deleteCancerRider(Rider rider)
        {
            if (this.mCancerRiders.Count > 0)
            {
                Rider r = this.mCancerRiders.Find(delegate(Rider x)
                {
                    return x.Plan == rider.Plan && x.RiderName == rider.RiderName;
                });
                this.mCancerRiders.Remove(r);
            }
        }

        public void deleteCancerEndorsement(Endorsement endorsement)
        {
            if (this.mCancerEndorsements.Count > 0)
            {
                // Endorsements match by ID only; only the first match is removed.
                Endorsement r = this.mCancerEndorsements.Find(delegate(Endorsement x)
                {
                    return x.ID == endorsement.ID;
                });
                this.mCancerEndorsements.Remove(r);
            }
        }

        public string getCancerDetail()
        {
            StringBuilder sb = new StringBuilder();
            decimal total = 0;
            foreach (Rider r in this.mCancerRiders)
            {
                if (sb.Length == 0)
                {
                    sb.AppendLine(string.Format("{0}", r.Plan));
                    sb.AppendLine("");
                }
                sb.AppendLine(string.Format("   {0}: {1}", r.RiderName, r.Premium.ToString("c2")));
                total += r.Premium;
            }
            sb.AppendLine("");
            sb.AppendLine(string.Format("Total = {0}", total.ToString("c2")));
            return sb.ToString();
        }

        public List<Rider> getCancerRiders()
        {
            return this.mCancerRiders;
        }

        public List<Endorsement> getCancerEndorsements()
        {
            return this.mCancerEndorsements;
        }

        public void clearCancerRiders()
        {
            this.mCancerRiders.Clear();
        }

        public void clearCancerEndorsements()
        {
            this.mCancerEndorsements.Clear();
        }

        public decimal computeCancerPremium()
        {
            decimal prem = 0;
            foreach (Rider r in mCancerRiders)
            {
                prem += r.Premium;
            }
            return prem;
        }

        public override string ToString()
        {
            string s = "";
            switch (mInsuredType)
            { 
                case InsuredType.Primary:
                    s = "INS";
                    break;
                case InsuredType.Spouse:
                    s = "SPS";
                    break;
                case InsuredType.Child:
                    s = "CHD";
                    break;
            }

            // E.g. a male non-smoking primary of policy age 40 gives "INS-M-N-40"; an unrecognised
            // insured type leaves the first part empty.
            return String.Format("{0}-{1}-{2}-{3}", s, this.GenderAbbr, this.SmokerAbbr, Convert.ToString(PolicyAge()));
        }

        public int PolicyAge()
        {
            return DBTransactions.AgeMethod(this);
        }

        public Person Copy()
        {
            // Gender goes through GenderString and is parsed back by the constructor.
            Person p = new Person(this.GenderString, this.Smoker, this.DateOfBirth, this.InsuredType);
            p.mMenuDescSelected = this.mMenuDescSelected;
            // The household list is shared, not copied, so changes through either person show in
            // both.
            p.InsuredsList = this.InsuredsList;
            // Setting this on the new object runs the plan lookup once; the plan is then
            // overwritten with this person's plan on the next line.
            p.PlanControlDescSelected = this.PlanControlDescSelected;
            p.ProductDescSelected = this.ProductDescSelected;
            p.mPlanSelected = this.mPlanSelected;

            // Handlers are attached after the control description is set, so the copy raises no
            // change event while it is built.
            if (this.SelectedPlanChanged != null)
                p.SelectedPlanChanged += this.SelectedPlanChanged;

            return p;
        }

		#endregion
 	}
}
