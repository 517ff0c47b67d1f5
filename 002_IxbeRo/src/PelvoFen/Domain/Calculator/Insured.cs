using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using PelvoFen.Domain.Calculator;

namespace PelvoFen.Domain.Calculator
{
	/// <summary>
	/// Insured built from a menu description and, optionally, a dash-separated descriptor; rates
	/// are looked up through DBTransactions using this object's fields.
	/// </summary>
	public class Insured
	{
		#region variables
		private string mInsuredType;
		private string mGender;
		private string mSmoker;
		private int mAge;
		private string mDesc;
		private DateTime mDOB;
		private int mMenuId;
		private string mMenuDesc;
		private string mProdDesc;
		private string mCancerPlanType;
		private const string TAG = "Insured/";
		private List<Rider> cancerRiders = new List<Rider>();
		private DBTransactions dbTran = new DBTransactions();
		#endregion

		#region constructors
		public Insured(string menuDesc)
		{
			this.mMenuDesc = menuDesc;
			mMenuId = DBTransactions.getMenuIdByDesc(this.mMenuDesc);
		}
				
		public Insured(string insDesc, string menuDesc)
		{
			this.mDesc = insDesc;
			this.mMenuDesc = menuDesc;
			// The descriptor must hold at least four dash-separated parts in the order type,
			// gender, smoker, age, the same order Desc() writes; fewer parts throw
			// IndexOutOfRangeException.
			string[] arr = mDesc.Split('-');
			this.mInsuredType = arr[0];
			this.mGender = arr[1];
			this.mSmoker = arr[2];
			// Convert.ToInt16 throws on a non-numeric or out-of-range age part, so the whole
			// constructor fails on a malformed descriptor.
			this.mAge = Convert.ToInt16(arr[3]);
			this.mMenuId = DBTransactions.getMenuIdByDesc(this.mMenuDesc);
		}
        #endregion

        #region properties
		public int MenuId {get{return mMenuId;}}
		public string ProductDesc{ get{ return mProdDesc; } set { mProdDesc = value; }}
		public string CancerPlanType{ get{ return mCancerPlanType; } set { mCancerPlanType = value; }}
        /// <summary>
        /// PRIMARY or SPOUSE or CHILD
        /// </summary>
        public string InsuredType
		{
			get { return this.mInsuredType; }
			set { this.mInsuredType = value; }
		}

		public string Gender
		{
			get { return this.mGender; }
			set { this.mGender = value; }
		}

		public string Smoker
		{
			get { return this.mSmoker; }
			set { this.mSmoker = value; }
		}

		public DateTime DOB{set { this.mDOB = value; }}

		public int Age{get { return this.mAge; }}

        #endregion

        #region functions
		public string Desc()
		{
			// Upper-cases each part, so this output only round-trips through the two-argument
			// constructor as upper-case text; throws if type, gender or smoker is null.
			return mInsuredType.ToUpper() + "-" + mGender.ToUpper() + "-" + mSmoker.ToUpper() + "-" + Convert.ToString(mAge);
		}
			
		public decimal computePremium(string planContolDesc, decimal faceValue)
		{
			try
			{
				decimal basicRate = 0; 
				decimal premium = 0;
				int unit = 1;
				// The lookup fills basicRate and unit by ref; if no rate is found basicRate stays
				// 0 and the premium stays 0.
				dbTran.getBasicRateAndUnit(this, planContolDesc, ref basicRate, ref unit);
				if(basicRate>0)
				{
					// Rate is per unit of face, e.g. rate 2.50 per 1000 with face 50000 gives 2.50
					// * 50000 / 1000 = 125.
					premium = (basicRate * faceValue) / unit;
				}
				return premium;
			}
			catch(Exception ex)
			{
				// Any lookup failure is logged and reported as a zero premium, so callers cannot
				// tell "no rate" from "error".
				Console.WriteLine(string.Format("{0}{1} - {2}",TAG,"computePremium",Convert.ToString(ex)));
				return 0;
			}
		}

		public decimal computeFaceVal(string planControlDesc, decimal prem)
		{
			try
			{
				decimal basicRate = 0; 
				decimal faceVal = 0;
				int unit = 1;
				dbTran.getBasicRateAndUnit(this, planControlDesc, ref basicRate, ref unit);
				if(basicRate>0)
				{
					// Inverse of computePremium: premium 125 at rate 2.50 per 1000 gives 125 /
					// 2.50 * 1000 = 50000.
					faceVal = prem / basicRate * unit;
				}
				return faceVal;
			}
			catch(Exception ex)
			{
				Console.WriteLine(string.Format("{0}{1} - {2}",TAG,"computeFaceVal",Convert.ToString(ex)));
				return 0;
			}
		}

		public decimal computePremiumOnerYearAfter(string planContolDesc, decimal faceValue)
		{
			// The age is bumped only for the duration of the rate lookup and restored on both the
			// success and the exception path, so the object's age is unchanged afterwards.
			int temp = this.mAge;
			this.mAge += 1;
			try
			{
				decimal basicRate = 0; 
				decimal premium = 0;
				int unit = 1;
				dbTran.getBasicRateAndUnit(this, planContolDesc, ref basicRate, ref unit);
				if(basicRate>0)
				{
					premium = (basicRate * faceValue) / unit;
				}
				this.mAge = temp;
				return premium;
			}
			catch(Exception ex)
			{
				Console.WriteLine(string.Format("{0}{1} - {2}",TAG,"computePremium",Convert.ToString(ex)));
				this.mAge = temp;
				return 0;
			}
		}

		public decimal computePremiumTwoYearAfter(string planContolDesc, decimal faceValue)
		{
			int temp = this.mAge;
			this.mAge += 2;
			try
			{
				decimal basicRate = 0; 
				decimal premium = 0;
				int unit = 1;
				dbTran.getBasicRateAndUnit(this, planContolDesc, ref basicRate, ref unit);
				if(basicRate>0)
				{
					premium = (basicRate * faceValue) / unit;
				}
				this.mAge = temp;
				return premium;
			}
			catch(Exception ex)
			{
				Console.WriteLine(string.Format("{0}{1} - {2}",TAG,"computePremium",Convert.ToString(ex)));
				this.mAge = temp;
				return 0;
			}
		}

		public void addCancerRider(Rider rider)
		{
			decimal prem = 0;
			// The rate lookup key is the rider's plan and rider name joined by a single space.
			string control = rider.Plan + " " + rider.RiderName;
			prem = this.computePremium(control,rider.FaceValue);
			rider.Premium = prem;
			cancerRiders.Add(rider);
		}

		public void deleteCancerRider(Rider rider)
		{
			if(this.cancerRiders.Count>0)
			{
				// Riders match on Plan and RiderName only, and only the first match is removed;
				// Remove(null) on no match leaves the list unchanged.
				Rider r = this.cancerRiders.Find(delegate(Rider x){
					return x.Plan == rider.Plan && x.RiderName == rider.RiderName;
				});
				this.cancerRiders.Remove(r);
			}
		}

		public string getCancerDetail()
		{
			StringBuilder sb = new StringBuilder();
			decimal total = 0;
			foreach(Rider r in cancerRiders)
			{
				// The plan header is written once, from the first rider, so all riders are shown
				// under that first plan name.
				if(sb.Length == 0)
				{
					sb.AppendLine(string.Format("{0}",r.Plan));
					sb.AppendLine("");
				}
				sb.AppendLine(string.Format("   {0}: {1}",r.RiderName, r.Premium.ToString("c2")));
				total += r.Premium;
			}
			// With no riders the result is just a blank line and a zero total.
			sb.AppendLine("");
			sb.AppendLine(string.Format("Total = {0}",total.ToString("c2")));
			return sb.ToString();
		}

		public List<Rider> getCancerRiders()
		{
			// Returns the live list, so changes made by the caller alter this insured's riders.
			return this.cancerRiders;
		}

		public void clearCancerRiders()
		{
			this.cancerRiders.Clear();
		}


		public decimal computeCancerPremium()
		{
			decimal prem = 0;
			foreach(Rider r in cancerRiders)
			{
				prem += r.Premium;
			}
			return prem;
		}


		#endregion
	}
}
