/*
 * One row of a rider table: plan, rider name, face amount and premium. JsonInfo emits these in the
 * column order of DEFAULT_HEADER_ARRAY, with amounts as currency strings.
 */
using System;
using System.Json;

namespace PelvoFen.Domain.Calculator
{
	public class Rider
	{
		public static JsonValue[] DEFAULT_HEADER_ARRAY = new JsonValue[] {
			"Plan", "Rider", "Face Amount", "Premium"
		};

		private string mPlan = string.Empty;
		private string mRiderName = string.Empty;
		private decimal mFaceVal = 0.00m;
		private decimal mPrem = 0.00m;
		private string mPlanCode  = string.Empty;

		public JsonArray JsonInfo()
		{
			return new JsonArray (new JsonValue[] {
				mPlan, mRiderName, mFaceVal.ToString ("c2"), mPrem.ToString ("c2")
			});
		}

		/// <summary>
		/// This constructor leaves the premium at 0.00, and the next one leaves the rider name
		/// empty.
		/// </summary>
		public Rider (string plan, string rider_name, decimal faceValue)
		{
			this.mPlan = plan;
			this.mRiderName = rider_name;
			this.mFaceVal = faceValue;
		}

		public Rider (string plan, decimal faceValue, decimal prem)
		{
			this.mPlan = plan;
			this.mFaceVal = faceValue;
			this.mPrem = prem;
		}

		public string Plan{ 
			get{ 
				return this.mPlan;
			}
		}

		public string PlanCode{
			get{
				return this.mPlanCode;
			}
			set{
				this.mPlanCode = value;
			}
		}

		public string RiderName{ 
			get{ 
				return this.mRiderName;
			}
			set{
				this.mRiderName = value;
			}
		}

		public decimal FaceValue{ 
			get{ 
				return this.mFaceVal;
			}

			set {
				mFaceVal = value;
			}
		}

		public decimal Premium{ 
			get{ 
				return this.mPrem;
			}

			set {
				mPrem = value;
			}
		}

		/// <summary>
		/// Case-insensitive: the name "transplant" or a name starting with "sick " or "ic "
		/// (trailing space included) requires the supplemental form.
		/// </summary>
		public bool SupplementalFormIsRequired {
			get {
				if (RiderName.ToLower ().Equals ("transplant") ||
				   RiderName.ToLower ().StartsWith ("sick ") ||
				   RiderName.ToLower ().StartsWith ("ic ")) {
					return true;
				}
				return false;
			}
		}
	}
}
