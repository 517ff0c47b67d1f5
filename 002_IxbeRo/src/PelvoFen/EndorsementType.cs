using System;

namespace PelvoFen
{
	/// <summary>
	/// Instances exist only as the static fields below. Equality and hashing use ID alone.
	/// </summary>
	public class EndorsementType
	{
		public static readonly EndorsementType BasicPlan = new EndorsementType ("BA", "Basic Plan");

		public static readonly EndorsementType SpouseSupplement = new EndorsementType ("SC", "Spouse Suplement");
		/// <summary>
		/// ChildSupplement and SickHospitalization share ID "SH", so they compare equal and produce
		/// the same endorsement ID.
		/// </summary>
		public static readonly EndorsementType ChildSupplement = new EndorsementType ("SH", "Child Supplement");

		public static readonly EndorsementType DisabilityIncome = new EndorsementType ("DI", "Disability Income");
		public static readonly EndorsementType AccidentalDeath = new EndorsementType ("AD", "Accidental Death");
		public static readonly EndorsementType WaiverOfPremium = new EndorsementType ("WP", "Waiver of Premium");
		public static readonly EndorsementType PayorBenefitWithNoDeathOnly = new EndorsementType ("PB1", "Payor Benefit with death and dissability benefit");
		public static readonly EndorsementType PayorBenefitWithDeathOnly = new EndorsementType ("PB2", "Payor Benefit with only death benefit");

		public static readonly EndorsementType AcceleratedBenefit25 = new EndorsementType ("ABR25", "Accelerated Benefit 25");
		public static readonly EndorsementType AcceleratedBenefit50 = new EndorsementType ("ABR50", "Accelerated Benefit 50");

		public static readonly EndorsementType OrganTransplant = new EndorsementType ("OT", "Organ Transplant");
		public static readonly EndorsementType SickHospitalization = new EndorsementType ("SH", "Sick Hospitalization");
		public static readonly EndorsementType IntensiveCare = new EndorsementType ("IC", "IntensiveCare");
		public static readonly EndorsementType ERCare = new EndorsementType ("ER", "ER Care");
		public static readonly EndorsementType FirstCancerDiagnosis = new EndorsementType ("FC", "First Cancer Diagnosis");
		public static readonly EndorsementType FirstHeartDiagnosis = new EndorsementType ("FH", "First Heart Diagnosis");

		public static readonly EndorsementType IncreaseUnits = new EndorsementType ("IU", "Increase Units");

		public static readonly EndorsementType Radiotherapy = new EndorsementType ("RT", "Radiotherapy");

		public static readonly EndorsementType AccidentalHospitalization = new EndorsementType ("AH", "Accidental Hospitalization");

		public String ID { get; private set; }
		public String Name { get; private set; }

		/// <summary>
		/// cancerType is accepted but not stored.
		/// </summary>
		private EndorsementType (string id, string name, string cancerType = "NONE") {
			ID = id;
			Name = name;
		}

		public override bool Equals (object obj)
		{
			// The == here is reference equality, because the operator is not overloaded.
			if (this == obj)
				return true;
			if (obj == null)
				return false;
			EndorsementType e = obj as EndorsementType;
			return Equals (e);
		}

		public bool Equals (EndorsementType eType) {
			if (eType == null)
				return false;
			return ID.Equals (eType.ID);
		}

		public override int GetHashCode ()
		{
			return ID.GetHashCode ();
		}

		public override String ToString ()
		{
			return String.Format ("[EndorsementType: ID={0}, Name={1}]", ID, Name);
		}
	}
}
