/*
 * Defines a fixed set of application forms, each pairing a display name with a form number kept as
 * text. The constructors are private, so the static fields are the only instances. Integer numbers
 * become strings, so plain numbers and suffixed ones such as "294S" are stored and compared alike.
 * Equals and GetHashCode let the forms serve as keys in hashed collections.
 */
using System;

namespace PelvoFen.Domain.Calculator
{
	public class EApplicationForm
	{
		public static readonly EApplicationForm Consent = new EApplicationForm ("Consent", 486);
		public static readonly EApplicationForm Patriot = new EApplicationForm ("Patriot Act", 1106);
		public static readonly EApplicationForm Form39 = new EApplicationForm ("Ordinary Monthly Debit", 39);
		public static readonly EApplicationForm JointDecrTerm = new EApplicationForm ("Joint Decreasing Term", 38);
		public static readonly EApplicationForm FamilyPlan = new EApplicationForm ("Family Plan", 37);
		public static readonly EApplicationForm EndowmentWithPB = new EApplicationForm ("Endowment With PB", 36);
		public static readonly EApplicationForm CancerBase = new EApplicationForm ("Cancer Benefits", 294);
		public static readonly EApplicationForm CancerSecondary = new EApplicationForm ("Cancer Benefits.", "294S");
		public static readonly EApplicationForm SideFund = new EApplicationForm ("Side Fund", 112);
		public static readonly EApplicationForm GuaranteedIssue = new EApplicationForm ("Guaranteed Issue", 253);
		public static readonly EApplicationForm FuneralAndAccident = new EApplicationForm ("Funeral & Accident Plan", 233);
		public static readonly EApplicationForm HabitsOfTheFamily = new EApplicationForm ("Habits of the Family", 35);
		public static readonly EApplicationForm CancerReplacementPolicy = new EApplicationForm ("Cancer Replacement Policy", 159);
		public static readonly EApplicationForm SupplementalForm = new EApplicationForm ("Supplement to Application for Insurance", 600);
		public static readonly EApplicationForm ElectronicDeliveryConsent = new EApplicationForm ("Electronic Delivery of Documents Consent", 140);
		/// <summary>
		/// These four forms share one name and differ only in the letter after 241, so they have
		/// equal hash codes and only Equals tells them apart.
		/// </summary>
		public static readonly EApplicationForm CancerFirstDiagInd = new EApplicationForm ("Cancer First Diagnosis", "241I");
		public static readonly EApplicationForm CancerFirstDiagCouple = new EApplicationForm ("Cancer First Diagnosis", "241C");
		public static readonly EApplicationForm CancerFirstDiagSP = new EApplicationForm ("Cancer First Diagnosis", "241S");
		public static readonly EApplicationForm CancerFirstDiagFamily = new EApplicationForm ("Cancer First Diagnosis", "241F");
		public static readonly EApplicationForm HeartCareInd = new EApplicationForm ("Heart Care", "223I");
		public static readonly EApplicationForm HeartCareFamily = new EApplicationForm ("Heart Care", "223F");
		public static readonly EApplicationForm RadiotherapyInd = new EApplicationForm ("Radiotherapy", "303I");
		public static readonly EApplicationForm RadiotherapyCouple = new EApplicationForm ("Radiotherapy", "303C");
		public static readonly EApplicationForm RadiotherapySP = new EApplicationForm ("Radiotherapy", "303S");
		public static readonly EApplicationForm RadiotherapyFamily = new EApplicationForm ("Radiotherapy", "303F");
		public static readonly EApplicationForm VehicleApplicantForm = new EApplicationForm("Auto Liability Policy", 564);
		public static readonly EApplicationForm VehicleProspectForm = new EApplicationForm("Auto Liability Prospect", 987);

		/// <summary>
		/// Name feeds GetHashCode, so changing it while an instance is a key in a dictionary or set
		/// leaves it unfindable there.
		/// </summary>
		public string Name { get; set; }

		public string Number { get; set; }

		private EApplicationForm (string name, string number)
		{
			Name = name;
			Number = number;
		}

		private EApplicationForm (string name, int number)
		{
			Name = name;
			// For example, 39 becomes "39", so Form39 is compared by the same string rule as
			// "294S".
			Number = number.ToString();
		}

		/// <summary>
		/// Equality uses Name and Number, so the variants of one form that share a name (Cancer
		/// First Diagnosis, Heart Care, Radiotherapy) stay distinct; the hash uses Name only.
		/// </summary>
		public override bool Equals(object obj)
		{
			EApplicationForm form = obj as EApplicationForm;
			if (form == null) {
				return false;
			}
			// When both references point to one instance, this returns at once without comparing
			// the strings.
			if( object.ReferenceEquals(this, form) ){
				return true;
			}
			// Because form is typed as EApplicationForm, this calls the typed overload below
			// rather than recursing into this method.
			return Equals (form);
		}

		public bool Equals(EApplicationForm other)
		{
			if (other == null) {
				return false;
			}
			// Both string comparisons are ordinal and case-sensitive, so Radiotherapy "303I" and
			// "303C" are unequal even though their names match.
			return Name.Equals (other.Name) && Number.Equals (other.Number);
		}

		public override int GetHashCode()
		{
			// This agrees with Equals because any two equal forms have the same Name.
			return Name.GetHashCode ();
		}

		public override string ToString ()
		{
			// For example, Consent prints as "[EApplicationForm: Name=Consent, Number=486]".
			return string.Format ("[EApplicationForm: Name={0}, Number={1}]", Name, Number);
		}
	}
}
