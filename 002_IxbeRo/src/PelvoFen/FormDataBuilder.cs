using System.Json;
using System;

namespace PelvoFen
{
	public class FormDataBuilder
	{

		private JsonObject data;

		const string IS_A_NEW_APPLICATION = "is_a_new_application";
		public const string DATA_KEY = "data";
		public const string META_KEY = "meta";
		public const string RIDERS_KEY = "riders";
		public const string ENDORSEMENTS_KEY = "endorsements";
		public const string PRIMARY_INSURED_SEX_KEY = "primary_insured_sex";
		public const string SEX_KEY = "sex";
		public const string PRIMARY_INSURED_DOB_KEY = "primary_insured_dob";
		public const string PRIMARY_INSURED_AGE_KEY = "primary_insured_age";
		public const string PREMIUM_KEY = "premium";
		public const string PREMIUM_TO_COLLECT_KEY = "premium_to_collect";
		public const string PLAN_KEY = "plan";
		public const string NEW_PLAN_KEY = "new_plan";
		public const string PLAN_NAME_KEY = "planName";
		public const string SECONDARY_INSURED_SEX_KEY = "secondary_insured_sex";
		public const string SECONDARY_INSURED_DOB_KEY = "secondary_insured_dob";
		public const string SECONDARY_INSURED_AGE_KEY = "secondary_insured_age";
		public const string AMOUNT_PAID_WITH_APPLICATION = "amount_paid_with_application";
		public const string PAYMENT_TYPE = "payment_type";
		public const string PAYMENT_CHECK_OR_CASH = "payment_check_or_cash";
		public const string INSTALLMENTS_KEY = "installments";
		public const string NEW_USED_KEY = "new_used";
		public const string PERSONAL_COMMERCIAL_KEY = "personal_commercial";
		public const string POLICY_HOLDER_IS_OWNER_KEY = "policy_holder_is_owner";
		public const string IS_PROSPECT_KEY = "is_prospect";
		public const string COMPLETION_STATUS_KEY = "completion_status";
		public const string COLLECTION_TYPE_KEY = "collection_type";

		/// <summary>
		/// Makes sure a data object exists, and defaults the new-application flag to true when it
		/// is absent. It returns the inner data object, which every setter writes to.
		/// </summary>
		private JsonObject Sanitize (JsonObject form) {
			if (!form.ContainsKey (DATA_KEY))
				form [DATA_KEY] = new JsonObject ();
			if (!form [DATA_KEY].ContainsKey (IS_A_NEW_APPLICATION))
				form[DATA_KEY][IS_A_NEW_APPLICATION] = true;
			return ((JsonObject)form [DATA_KEY]);
		}

		public FormDataBuilder (JsonObject form) {
			data = Sanitize (form);
		}

		public FormDataBuilder setReplacementStatus (bool isAReplacement) {
			data [IS_A_NEW_APPLICATION] = !isAReplacement;
			return this;
		}

		public FormDataBuilder addMetaInfo(JsonArray metaInfo)
		{
			// Add throws if the key already exists, so each add or set method using Add may be
			// called only once per form. Only methods assigning through the indexer can overwrite.
			data.Add (META_KEY, metaInfo);
			return this;
		}

		public FormDataBuilder addRiders (JsonArray riders) {
			data.Add (RIDERS_KEY, riders);
			return this;
		}

		public FormDataBuilder addEndorsements (JsonArray endorsements) {
			data.Add (ENDORSEMENTS_KEY, endorsements);
			return this;
		}

		public FormDataBuilder primaryInsuredSex (bool isMale)  {
			data.Add (PRIMARY_INSURED_SEX_KEY, new JsonObject {
				{ SEX_KEY, isMale ? "male" : "female" }
			});
			return this;
		}

		public FormDataBuilder primaryInsuredDOB (DateTime dob)  {
			data.Add (PRIMARY_INSURED_DOB_KEY, new JsonObject {
				{ "date", dob.ToString ("o") }
			});
			return this;
		}

		public FormDataBuilder primaryInsuredPolicyAge (int policyAge) {
			data.Add (PRIMARY_INSURED_AGE_KEY, new JsonObject {
				{ "age", policyAge }
			});
			return this;
		}

		public FormDataBuilder setPremium (decimal premium) {
			// Stored as a string in the current culture's format, not as a JSON number.
			data [PREMIUM_KEY] = premium.ToString ();
			return this;
		}

		/**
		 * in the case of a replacement, the premium to collect is what needs to be collected to cover the difference
		 */
		public FormDataBuilder setPremiumToCollect(decimal premiumToCollect) {
			data [PREMIUM_TO_COLLECT_KEY] = premiumToCollect.ToString ();
			return this;
		}

		public FormDataBuilder addPlan (string plan) {
			data.Add (PLAN_KEY, plan);
			return this;
		}

		public FormDataBuilder addNewPlan (string newPlan) {
			data.Add (NEW_PLAN_KEY, new JsonObject {
				{ "value", newPlan }
			});
			return this;
		}

		public FormDataBuilder addPlanName (string planName) {
			data.Add (PLAN_NAME_KEY, planName);
			return this;
		}

		public FormDataBuilder addSecondaryInsured (bool isMale, DateTime dob, int policyAge) {
			// The secondary age is stored as a string, whereas the primary age is stored as a
			// number.
			data.AddRange(new JsonObject {
				{ SECONDARY_INSURED_SEX_KEY, new JsonObject { {"sex", isMale ? "male" : "female" }}},
				{ SECONDARY_INSURED_DOB_KEY, new JsonObject { {"date", dob.ToString ("o") }}},
				{ SECONDARY_INSURED_AGE_KEY, new JsonObject { {"age", policyAge.ToString() }}}
			});
			return this;
		}

		public FormDataBuilder addKeyValuePair (string key, string value) {
			data.Add (key, value);
			return this;
		}

		public FormDataBuilder setInstallments (int installments) {
			data.Add (INSTALLMENTS_KEY, installments);
			return this;
		}

		public FormDataBuilder setNewUsed (String s) {
			data.Add (NEW_USED_KEY, s);
			return this;
		}

		public FormDataBuilder setPersonalCommercial (String s) {
			data.Add (PERSONAL_COMMERCIAL_KEY, s);
			return this;
		}

		public FormDataBuilder setPolicyHolderIsOwner (bool isPolicyHolderSameAsOwner) {
			data.Add (POLICY_HOLDER_IS_OWNER_KEY, isPolicyHolderSameAsOwner);
			return this;
		}

		public FormDataBuilder setIsProspect (bool isProspect) {
			data.Add (IS_PROSPECT_KEY, isProspect);
			return this;
		}

		public FormDataBuilder setCompletionStatus (int completionStatus) {
			data.Add (COMPLETION_STATUS_KEY, completionStatus);
			return this;
		}

		public FormDataBuilder setCollectionType (String code) {
			data.Add (COLLECTION_TYPE_KEY, code);
			return this;
		}
	}
}
