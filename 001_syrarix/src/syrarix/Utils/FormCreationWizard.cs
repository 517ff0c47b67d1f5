using Android.App;
using Android.Content;
using Android.Widget;
using System;
using System.Collections.Generic;
using PelvoFen.Domain.Calculator;
using SyraRix.Adapters;
using Dialog = Android.App.Dialog;
using SyraRix.Fragments;
using SyraRix.Events;
using Android.Views;
using System.Linq;
using Android.Database;
using formbuilder.repositories;
using Android.Graphics;
using Android.OS;
using SyraRix.Controls.Events;
using System.Json;
using formbuilder;
using SignaturePad.Android;

namespace SyraRix.Utils
{
	/// <summary>
	/// Runs a chain of dialogs: policy holder arrangement, form selection, replacement question,
	/// then import. Each step opens the next from its callback, so the flags set earlier are read
	/// later by MergeForms.
	/// </summary>
	public class FormCreationWizard
	{
		static readonly string CONSENT_FORM_NUMBER = EApplicationForm.Consent.Number;
		Context context;
		FragmentManager fragmentManager;
		string calculatorInput;
		string name;
		List<ApplicableForm> forms;
		bool needsPolicyHolderPage;
		bool insuredIsMinor;
		bool needsConsentPage;

		public FormCreationWizard(Context context, FragmentManager manager, string calculatorInput, string name, List<ApplicableForm> forms, bool insuredIsMinor)
		{
			this.context = context;
			fragmentManager = manager;
			this.calculatorInput = calculatorInput;
			this.name = name;
			this.forms = forms;
			this.insuredIsMinor = insuredIsMinor;
		}

		public FormCreationWizard(Activity activity, string calculatorInput, string name, List<ApplicableForm> forms, bool insuredIsMinor)
			: this(activity, activity.FragmentManager, calculatorInput, name, forms, insuredIsMinor) { }

		public void Show()
		{
			// A minor always gets a policy holder page, so the yes/no same-as-insured question is
			// skipped.
			if (insuredIsMinor)
			{
				needsPolicyHolderPage = true;
				ShowPolicyHolderForMinorDialog();
			}
			else
			{
				ShowPolicyHolderSameIsSameAsInsuredDialog();
			}
		}

		void ShowPolicyHolderForMinorDialog()
		{
			var adapter = ArrayAdapter.CreateFromResource(context, Resource.Array.minorsVwPolicyHolderOptions, global::Android.Resource.Layout.SelectDialogSingleChoice);

			new AlertDialog.Builder(context)
				.SetTitle("Policy Holder for Minor")
				.SetAdapter(adapter, (s, e) =>
				{
					// Only the last option in minorsVwPolicyHolderOptions adds the consent form
					// and sends disclaimers to the legal guardian signature; reordering that array
					// changes which choice does this.
					if (e.Which == adapter.Count - 1) needsConsentPage = true;
					ShowSelectFormsDialog();
				})
			.Show();
		}

		void ShowPolicyHolderSameIsSameAsInsuredDialog()
		{
			new AlertDialog.Builder(context)
				.SetTitle(Resource.String.wizardDialog_policyHolder_title)
				.SetMessage(Resource.String.wizardDialog_policyHolder_message)
				.SetPositiveButton(Resource.String.wizardDialog_policyHolder_button_positive, (s, e) =>
				{
					needsPolicyHolderPage = false;
					ShowSelectFormsDialog();
				})
				.SetNegativeButton(Resource.String.wizardDialog_policyHolder_button_negative, (s, e) =>
				{
					needsPolicyHolderPage = true;
					ShowSelectFormsDialog();
				})
				.Show();
		}

		/// <summary>
		/// Forms keep their Selected flag across openings because the flag lives on the shared
		/// ApplicableForm list.
		/// </summary>
		void ShowSelectFormsDialog()
		{
			var adapter = new SelectableFormAdapter(context, forms);
			ListItemListener listener = new ListItemListener();

			listener.ItemClick += (s, e) =>
			{
				var selectableForm = adapter.GetItem(e.Position);
				selectableForm.Selected = !selectableForm.Selected;
				adapter.NotifyDataSetChanged();
			};

			listener.PositiveButtonClick += (s, e) =>
			{
				// Selection order follows the forms list, not click order, and this order sets the
				// merge order. An empty selection still merges, and MergeForms is then fed only
				// the consent form, if any.
				var formNumbers = forms.Where(x => x.Selected).Select(x => x.Form.Number).ToList();

				if (needsConsentPage) formNumbers.Add(CONSENT_FORM_NUMBER);

				JsonObject form = MergeForms(formNumbers);
				ShowReplacementQuestionDialog(form.ToString(), string.Join(",", formNumbers));
			};

			var dialog = new AlertDialog.Builder(context)
				.SetTitle("Select Forms")
				.SetAdapter(adapter, listener)
				.SetPositiveButton("Proceed", listener)
				.SetNegativeButton(global::Android.Resource.String.Cancel, listener)
				.Create();

			// The adapter passed to SetAdapter would close the dialog on tap; this listener
			// toggles selection in place instead.
			dialog.ListView.OnItemClickListener = listener;
			dialog.Show();
		}

		/// <summary>
		/// The blank form of the chosen templates, that a new policy starts from in the import
		/// list; it replaces the one of an earlier run, and the app deletes it at the next launch.
		/// </summary>
		void CreateBlankForm(string form, string commaSeperatedFormNumbers)
		{
			var cv = new ContentValues();
			cv.Put("json", form);
			cv.Put("status", FormProvider.Constants.STATUS_BLANK);
			cv.Put("name", name);
			cv.Put("number", commaSeperatedFormNumbers);
			cv.Put("description", "Blank");
			context.ContentResolver.Delete(FormProvider.Constants.CONTENT_URI, "status=?", new[] { FormProvider.Constants.STATUS_BLANK.ToString() });
			context.ContentResolver.Insert(FormProvider.Constants.CONTENT_URI, cv);
		}

		void ShowReplacementQuestionDialog(string mergedForms, string commaSeperatedFormNumbers)
		{
			new AlertDialog.Builder(context)
				.SetTitle(Resource.String.replacementDialog_title)
				.SetMessage(Resource.String.replacementDialog_message)
				.SetPositiveButton(Resource.String.wizardDialog_policyHolder_button_positive, (s,e) =>
				{
					CreateBlankForm(mergedForms, commaSeperatedFormNumbers);
					ShowImportDialog(mergedForms, commaSeperatedFormNumbers, false);
				})
				.SetNegativeButton(Resource.String.wizardDialog_policyHolder_button_negative, (s,e) =>
				{
					ShowImportDialog(mergedForms, commaSeperatedFormNumbers, true);
				})
				.Show();
		}

		void ShowImportDialog(string form, string commaSeperatedFormNumbers, bool isAReplacement)
		{
			var importDialog = FormImportDialogFragment.From(form, calculatorInput, name, commaSeperatedFormNumbers, isAReplacement);

			importDialog.FinishImport += (s, e) =>
			{
				// The import data is handed over through a static field, set before the activity
				// starts so it can read it.
				FormBuilderActivity.ImportData = e.ImportData;
				FormBuilderActivity.Start(context, e.FormId);
			};

			var dialogDisplay = new DialogDisplay(fragmentManager);
			dialogDisplay.Show(importDialog, "import");
		}

		/// <summary>
		/// Forms merge in the order given, then the policy holder form goes in at index 1.
		/// Disclaimers move last so they see the final set of signatures.
		/// </summary>
		JsonObject MergeForms(IEnumerable<string> formNumbers)
		{
			var merger = new FormMerger(new JsonMerger());
			foreach (string number in formNumbers)
			{
				JsonValue formJson = GetFormJson(number);
				merger.Merge(formJson);
			}

			if (needsPolicyHolderPage)
			{
				JsonValue policyHolderForm = CreatePolicyHolderForm();
				merger.Merge(policyHolderForm, 1);
			}

			// A minor always has a policy holder page. Disclaimers go to the guardian when consent
			// is needed, otherwise to the policy holder. An adult who is the policy holder signs
			// as the primary insured.
			if (insuredIsMinor)
			{
				if(needsConsentPage)
				{
					merger.MoveDisclaimers("primary_insured_signature", "legal_guardian_signature");
				}
				else
				{
					merger.MoveDisclaimers("primary_insured_signature", "policy_holder_signature");
				}
			}
			else if(!needsPolicyHolderPage)
			{
				merger.MoveDisclaimers("policy_holder_signature", "primary_insured_signature");
			}

			return merger.Build();
		}

		/// <summary>
		/// Ids here must match the ids MergeForms passes to MoveDisclaimers, such as
		/// policy_holder_signature.
		/// </summary>
		JsonValue CreatePolicyHolderForm()
		{
			var phName = new JsonObject
			{
				{ "type", "FullName" },
				{ "id", "policy_holder_name" },
				{ "label", "Full Name" },
				{ "required", true }
			};

			var phSsn = new JsonObject
			{
				{ "type", "SocialSecurity" },
				{ "id", "policy_holder_ssn" },
				{ "label", "SSN" },
				{ "required", true }
			};

			var phPhone = new JsonObject
			{
				{ "type", "PhoneNumber" },
				{ "id", "policy_holder_phone" },
				{ "label", "Phone" },
				{ "required", true }
			};

			var phAddress = new JsonObject
			{
				{ "type", "Address" },
				{ "id", "policy_holder_address" },
				{ "label", "Address" },
				{ "required", true }
			};

			var phSignature = new JsonObject
			{
				{ "type", "Signature" },
				{ "label", "Policy Holder Signature" },
				{ "required", true },
				{ "id", "policy_holder_signature" },
			};

			var phSection = new JsonObject
			{
				{ "title", "Policy Holder" },
				{ "elements", new JsonArray
					{
						phName,
						phSsn,
						phPhone,
						phAddress,
						phSignature
					}
				}
			};

			var phSectionArray = new JsonArray
			{
				phSection
			};

			var phForm = new JsonObject
			{
				{ "controls", phSectionArray },
				{ "data", new JsonObject() }
			};
			return phForm;
		}

		JsonValue CreateJointInsuredForm()
		{
			var piName = new JsonObject
			{
				{ "type", "FullName" },
				{ "id", "secondary_insured_name" },
				{ "label", "Full Name" },
				{ "required", true }
			};

			var piSsn = new JsonObject
			{
				{ "type", "SocialSecurity" },
				{ "id", "secondary_insured_ssn" },
				{ "label", "SSN" },
				{ "required", true }
			};

			var piHeight = new JsonObject
			{
				{ "type", "Height" },
				{ "id", "secondary_insured_height" },
				{ "label", "Height" },
				{ "required", true }
			};

			var piWeight = new JsonObject
			{
				{ "type", "number" },
				{ "id", "secondary_insured_weight" },
				{ "label", "Weight" },
				{ "required", true }
			};

			var piBirthplace = new JsonObject
			{
				{ "type", "TextField" },
				{ "id", "secondary_insured_birthplace" },
				{ "label", "Place of Birth" },
				{ "required", true }
			};

			var piOccupation = new JsonObject
			{
				{ "type", "TextField" },
				{ "id", "secondary_insured_occupation" },
				{ "label", "Occupation" },
				{ "required", true }
			};

			var piSection = new JsonObject
			{
				{ "title", "Joint Proposed Insured" },
				{ "elements", new JsonArray
					{
						piName,
						piSsn,
						piHeight,
						piWeight,
						piBirthplace,
						piOccupation,
					}
				}
			};

			var piSectionArray = new JsonArray
			{
				piSection
			};

			var piForm = new JsonObject
			{
				{ "controls", piSectionArray },
				{ "data", new JsonObject() }
			};
			return piForm;
		}

		/// <summary>
		/// Takes the first active row (status 1) by _id. With no match the json stays empty, and
		/// JsonValue.Parse fails on an empty string.
		/// </summary>
		JsonValue GetFormJson(string formNumber)
		{
			var cursor = context.ContentResolver.Query(FormProvider.Constants.CONTENT_URI, new[] { "json" }, "number=? and status=?", new[] { formNumber, 1.ToString() }, "_id");
			string json = "";

			if (cursor.MoveToNext())
			{
				json = cursor.GetString(cursor.GetColumnIndex("json"));
			}

			cursor.Close();

			return JsonValue.Parse(json);
		}
	}
}
