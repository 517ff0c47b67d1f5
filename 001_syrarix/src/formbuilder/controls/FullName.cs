using Android.Content;
using Android.Util;
using Android.Widget;
using formbuilder.validation;
using SyraRix.Controls;
using System.Json;
using System.Collections.Generic;
using Android.Text;
using System;

namespace formbuilder.controls
{
    /// <summary>
    /// Full-name entry of four capitalised fields; only first and last name are checked, and only
    /// when the control is required.
    /// </summary>
    public class FullName : InputControl
    {
        public FullName(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            firstName = FindViewById<EditText>(Resource.Id.firstName);
            initial = FindViewById<EditText>(Resource.Id.initial);
            lastName = FindViewById<EditText>(Resource.Id.lastName);
            mothersLastName = FindViewById<EditText>(Resource.Id.mothersLastName);

            // Required is not yet known here, so the validator is usually built again once
            // Configure has run.
            SetupForm();
        }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);

            // Every handler is attached each time Configure runs, so configuring twice reports
            // each edit twice.
            firstName.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>((s, e) => OnDataEntered(e));
            initial.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>((s, e) => OnDataEntered(e));
            lastName.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>((s, e) => OnDataEntered(e));
            mothersLastName.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>((s, e) => OnDataEntered(e));

            // This sets the whole input type to the text class together with the caps flag.
            firstName.InputType = initial.InputType = lastName.InputType = mothersLastName.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapCharacters;
            SetupForm();
        }

        /// <summary>
        /// Sets-up the validator that validates the fields of this view as a group.
        /// </summary>
        private void SetupForm()
        {
            // When not required the form keeps whatever it held before, which after construction
            // is nothing, so every value passes.
            if (Required)
            {
                form.Clear();
                form.Add(firstName, new NotEmptyValidator("Cannot be empty"));
                form.Add(lastName, new NotEmptyValidator("Cannot be empty"));
            }
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            return form.validate(new Form<EditText>.DisplayErrorDelegate(DisplayErrorMessage));
        }

        public override bool IsValid()
        {
            // A null delegate checks without setting any field's error text.
            return form.validate(null) == ValidationResult.VALID;
        }

        /// <summary>
        /// Displays an error on the field.
        /// </summary>
        /// <param name="field">The <c>EditText</c> field.</param>
        /// <param name="validator">The <c>IValidator</c> instance.</param>
        public void DisplayErrorMessage(EditText field, IValidator<EditText> validator)
        {
            field.Error = validator.Message;
        }

        /// <summary>
        /// Every key must be present and hold a string; a missing key or a null value makes the
        /// cast or ToUpper throw.
        /// </summary>
        public override void Import(JsonValue json)
        {
            firstName.Text = ((string)json[FIRST_NAME]).ToUpper();
            initial.Text = ((string)json[INITIAL]).ToUpper();
            lastName.Text = ((string)json[LAST_NAME]).ToUpper();
            mothersLastName.Text = ((string)json[MOTHERS_LAST_NAME]).ToUpper();
        }

        /// <summary>
        /// Values are upper-cased again on save, so text typed or pasted in lower case is stored in
        /// capitals.
        /// </summary>
        public override JsonValue AsJson()
        {
            return new JsonObject
            (
                new KeyValuePair<string, JsonValue>(FIRST_NAME, firstName.Text.ToUpper()),
                new KeyValuePair<string, JsonValue>(INITIAL, initial.Text.ToUpper()),
                new KeyValuePair<string, JsonValue>(LAST_NAME, lastName.Text.ToUpper()),
                new KeyValuePair<string, JsonValue>(MOTHERS_LAST_NAME, mothersLastName.Text.ToUpper()));
        }

        public override void Clear()
        {
            base.Clear();
            firstName.Text = "";
            initial.Text = "";
            lastName.Text = "";
            mothersLastName.Text = "";
        }

        private const String FIRST_NAME = "firstName", INITIAL = "initial", LAST_NAME = "lastName", MOTHERS_LAST_NAME = "mothersLastName";

        private EditText firstName, initial, lastName, mothersLastName;
        private formbuilder.validation.Form<Android.Widget.EditText> form = new formbuilder.validation.Form<EditText>();
    }
}
