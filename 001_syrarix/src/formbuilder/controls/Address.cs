using System;
using System.Collections.Generic;
using formbuilder.validation;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Json;
using formbuilder.adapters;
using Android.App;
using Java.Interop;

namespace formbuilder.controls {
    /// <summary>
    /// Address input made of five text fields, validated as a group and saved and loaded as
    /// upper-case JSON.
    /// </summary>
    public class Address :  SyraRix.Controls.InputControl {
        const string NUMBER_STREET = "numberStreet";
        const string URB_POBOX_HC_RR = "urbPoboxHcRr";
        const string CITY = "city";
        const string COUNTRY = "country";
        const string ZIP = "zip";

        /// <summary>
        /// Form fields are found in OnFinishInflate, so they are null until inflation finishes.
        /// </summary>
        private string copiedElement;
        private ViewGroup container;
        private EditText poBox;
        private EditText streetNumber;
        private EditText city;
        private EditText zip;
        private EditText country;
        readonly Form<EditText> _form = new Form<EditText>();

        public Address (Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
        protected override void OnFinishInflate() {
            base.OnFinishInflate();
            container = FindViewById<ViewGroup>(Resource.Id.StreetAddressContainer);
            poBox = container.FindViewById<EditText>(Resource.Id.EDIT_URB_POBOXHCRR);
            streetNumber = container.FindViewById<EditText>(Resource.Id.EDIT_NUMBERSTREET);
            city = container.FindViewById<EditText>(Resource.Id.EDIT_CITY);
            zip = container.FindViewById<EditText>(Resource.Id.EDIT_ZIP);
            country = container.FindViewById<EditText>(Resource.Id.EDIT_COUNTRY);
        }

        void Copy()
        {
            //not implemented
        }

        private void SetupForm() {
            // Rules are added only when Required; the street-number field is never validated.
            if (Required) {
                // Clearing first keeps repeated Configure calls from stacking duplicate
                // validators, though the text listeners below are still added again each time.
                _form.Clear();
                _form.Add(poBox, new NotEmptyValidator("Cannot be empty"));
                _form.Add(city, new NotEmptyValidator("Cannot be empty"));
                // A length check on zip: for example "0091" fails and "00918" passes.
                _form.Add(zip, new LengthValidator(5, "5 digit pin expected"));
                _form.Add(country, new NotEmptyValidator("Cannot be empty"));
            }
            poBox.AfterTextChanged += (s, e) => OnDataEntered(e);
            streetNumber.AfterTextChanged += (s, e) => OnDataEntered(e);
            city.AfterTextChanged += (s, e) => OnDataEntered(e);
            zip.AfterTextChanged += (s, e) => OnDataEntered(e);
            country.AfterTextChanged += (s, e) => OnDataEntered(e);
            // The text class with the capitalization flag, so typed input is only suggested
            // upper-case; saving upper-cases it anyway.
            country.InputType = poBox.InputType = zip.InputType = city.InputType = streetNumber.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapCharacters;
        }

        public void DisplayErrorMessage(EditText field, IValidator<EditText> validator) {
            field.Error = validator.Message;
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            // Both validations run before combining, so field errors are always displayed even
            // when the base check already failed.
            var baseResult = base.ValidateWithErrorMessages();
            var formResult = _form.validate(DisplayErrorMessage);

            if (!BothAreValid(baseResult, formResult)) {
                return ValidationResult.INVALID;
            }

            return ValidationResult.VALID;
        }

        public bool BothAreValid(ValidationResult a, ValidationResult b) {
            return a == ValidationResult.VALID && b == ValidationResult.VALID;
        }

        public override bool IsValid() {
            // A null callback validates without showing any errors.
            return (_form.validate(null) == ValidationResult.VALID) && base.IsValid();
        }

        public override void Configure(System.Json.JsonValue json)
        {
            base.Configure(json);
            // Validators depend on Required, which base.Configure sets from the JSON, so this call
            // must come second.
            SetupForm();
        }

        public override void Import(System.Json.JsonValue json) {
            base.Import(json);
            // Every key must be present and a string, or the cast or ToUpper fails; zip is taken
            // as stored, without upper-casing.
            poBox.Text = ((string)json[URB_POBOX_HC_RR]).ToUpper();
            streetNumber.Text = ((string)json[NUMBER_STREET]).ToUpper();
            city.Text = ((string)json[CITY]).ToUpper();
            zip.Text = (string)json[ZIP];
            country.Text = ((string)json[COUNTRY]).ToUpper();
        }

        public override JsonValue AsJson()
        {
            // Base output must be a JsonObject so the address keys can be merged into it.
            var json = base.AsJson().As<JsonObject>();
            json.AddRange(new Dictionary<String, JsonValue>
            {
                { URB_POBOX_HC_RR, poBox.Text.ToUpper() },
                { NUMBER_STREET, streetNumber.Text.ToUpper() },
                { CITY, city.Text.ToUpper() },
                { ZIP, zip.Text.ToUpper() },
                { COUNTRY, country.Text.ToUpper()}
            });
            return json;
        }

        public override void Clear()
        {
            base.Clear();
            poBox.Text = "";
            streetNumber.Text = "";
            city.Text = "";
            zip.Text = "";
            country.Text = "";
        }
    }
}
