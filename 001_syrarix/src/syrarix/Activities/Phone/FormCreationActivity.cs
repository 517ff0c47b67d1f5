using System.Collections.Generic;
using Android.App;
using PelvoFen.Domain.Calculator;
using SyraRix.Utils;

namespace SyraRix.Activities.Phone
{
    /// <summary>
    /// Entry of the calculator screens into the form creation wizard: gathers its arguments and shows it.
    /// </summary>
    public static class FormCreationActivity
    {
        public static Builder With(Activity activity)
        {
            return new Builder(activity);
        }

        /// <summary>
        /// Collects the calculator input, form name, applicable forms and insured for FormCreationWizard.
        /// </summary>
        public class Builder
        {
            private readonly Activity _activity;
            private string _data;
            private string _name;
            private List<ApplicableForm> _forms = new List<ApplicableForm>();
            private Person _insured;

            public Builder(Activity activity)
            {
                this._activity = activity;
            }

            public Builder WithData(string data)
            {
                this._data = data;
                return this;
            }

            public Builder WithName(string name)
            {
                this._name = name;
                return this;
            }

            public Builder WithForms(List<ApplicableForm> forms)
            {
                this._forms = forms;
                return this;
            }

            public Builder ForClient(Person insured)
            {
                this._insured = insured;
                return this;
            }

            /// <summary>
            /// The policy gives the form data, its applicable forms and the insured it quotes.
            /// </summary>
            public Builder ForPolicy(QuickQuotePolicy policy)
            {
                var formData = policy.GetFormInputData();
                policy.AddDataElements(formData);
                this._data = formData.ToString();
                this._forms = policy.ApplicableForms;
                this._insured = policy.MyPerson;
                return this;
            }

            public void Show()
            {
                var insuredIsMinor = this._insured != null && this._insured.IsMinor;
                new FormCreationWizard(this._activity, this._data, this._name, this._forms, insuredIsMinor).Show();
            }
        }
    }
}
