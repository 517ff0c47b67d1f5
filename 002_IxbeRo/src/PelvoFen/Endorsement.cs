using System;

using IxbeRo.Mappers;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Json;

namespace PelvoFen
{
	public class Endorsement
	{
		public EndorsementType Type { get; private set; }

		/// <summary>
		/// For couple, family, single parent or individual cancer types, the type ID gets that
		/// type's first letter as a prefix, for example "F_FC". Any other value gives the bare type
		/// ID.
		/// </summary>
		public string ID {
			get {
				if (CancerType == "NONE")
					return Type.ID;
				// NONE is compared case-sensitively above; other values are matched in uppercase.
				var upper = CancerType.ToUpper ();
				if (upper == "COUPLE" || upper == "FAMILY" || upper == "SINGLE PARENT" || upper == "INDIVIDUAL")
					return String.Format ("{0}_{1}", upper.Substring (0, 1), Type.ID);
				return Type.ID;
			}
		}

		public Decimal Premium { get; private set; }
		public Decimal FaceAmount { get; private set; }
		public String PlanCode { get; private set; }

		public String CancerType { get; private set; }

		private Endorsement (EndorsementType type, Decimal premium, Decimal faceAmount, String planCode, String cancerType = "NONE") {
			Type = type;
			Premium = premium;
			FaceAmount = faceAmount;
			PlanCode = planCode ?? "";
			CancerType = cancerType;
		}

		public override String ToString ()
		{
			// The "###,###.00" format gives ".50" for 0.5, with no leading zero.
			return String.Format ("[Endorsement: Type={0}, Premium={1}, FaceAmount={2}, PlanCode={3}]", Type, Premium.ToString ("###,###.00"), FaceAmount, PlanCode);
		}

		public JsonObject ToJson () {
			var jo = new JsonObject ();
			jo ["endorsement_id"] = ID;
			jo ["endorsement_premium"] = Premium.ToString ("###,###.00");
			// N0 rounds to whole units with group separators, following the current culture.
			jo ["endorsement_face_amount"] = FaceAmount.ToString ("N0");
			jo ["endorsement_plan"] = PlanCode;
			return jo;
		}

		public sealed class Builder
		{
			private EndorsementType Type;
			private Decimal Premium;
			private Decimal FaceAmount;
			private String PlanCode;
			private String CancerType = "NONE";

			public Builder (EndorsementType type) {
				Type = type;
				PlanCode = "";
			}

			public Builder WithPremium (Decimal premium) {
				Premium = premium;
				return this;
			}

			public Builder WithFaceAmount (Decimal faceAmount) {
				FaceAmount = faceAmount;
				return this;
			}

			/// <summary>
			/// Keeps only the last 3 characters, for example "ABC123" becomes "123". A null value
			/// throws.
			/// </summary>
			public Builder withPlanCode (String planCode) {
				if (planCode.Length > 3)
					planCode = planCode.Substring (planCode.Length - 3);
				PlanCode = planCode;
				return this;
			}

			public Builder WithCancerType (String cancerType) {
				CancerType = cancerType;
				return this;
			}

			public Endorsement Build () {
				return new Endorsement (Type, Premium, FaceAmount, PlanCode, CancerType);
			}
		}
	}
}
