/*
 * A single-line text input control whose EditText is located after inflation and set to upper-case
 * entry. Configuration sets the hint, builds the validation form and raises data-entered events on
 * each text change. Values are uppercased both when imported and when exported as JSON.
 */
using System;

using Android.Content;
using Android.Util;

using formbuilder.validation;

using SyraRix.Controls;
using System.Json;
using Android.Text;
using Android.Widget;
using formbuilder.controls;
using SyraRix;

namespace syrarix.controls
{
    public class TextControl : SyraRix.Controls.InputControl
	{
		public EditText TextBox { get; private set; }

        public Form<EditText> form = new Form<EditText>();


        public TextControl(Context context, IAttributeSet attrs)
			:base(context, attrs)
		{			
		}
		
		/// <summary>
		/// Raises the finish inflate event.
		/// </summary>
		protected override void OnFinishInflate ()
		{
			base.OnFinishInflate ();
            // The layout must contain a view with id textbox, since every other member uses
            // TextBox.
            TextBox = FindViewById<EditText>(Resource.Id.textbox);
			TextBox.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
        }


        #region IStateable implementation
		
		public override ValidationResult ValidateWithErrorMessages() 
		{
			// Clears the previous error before validating, so a field that now passes shows no
			// stale message.
			TextBox.Error = null;
            return form.validate(DisplayErrorMessage);
		}

        public override Boolean IsValid() 
		{
            return form.validate() == ValidationResult.VALID;
		}
		
		public void DisplayErrorMessage(EditText field, IValidator<EditText> validator) 
		{
			// Appends a period to the validator's message after StringEx.CapitalizeFirstLetter
			// processes it.
			field.Error = StringEx.CapitalizeFirstLetter(validator.Message) + ".";
		}

        public override void Configure(JsonValue json)
        {
 	        base.Configure(json);

            // Passing the current hint as the default keeps the layout's hint when the JSON has no
            // "hint".
            TextBox.Hint = json.Get("hint", TextBox.Hint);

            SetupForm();

            TextBox.AfterTextChanged += (s, e) => { this.OnDataEntered(e); };
        }

        public virtual void SetupForm()
        {
            // Only required controls get the not-empty check. Clearing the form first means
            // reconfiguring does not stack duplicate validators.
            if (this.Required)
            {
                form.Clear();
                form.Add(TextBox, new NotEmptyValidator("Cannot be empty"));
            }
        }

        #endregion

        public override void Clear ()
        {
			base.Clear();
            TextBox.Text = "";
        }

        public override void Import(JsonValue jsonData)
        {
            base.Import(jsonData);
			// A missing "value" imports as an empty string. The text is uppercased to match the
			// all-caps input type.
			TextBox.Text = ((string)jsonData.Get("value", "")).ToUpper();
        }

        public override JsonValue AsJson()
        {
            var jsonObject = base.AsJson().As<JsonObject>();
            // Adds the uppercased text under "value" to the fields that base.AsJson produces.
            jsonObject.Add("value", TextBox.Text.ToUpper());
            return jsonObject as JsonValue;
        }
    }
}
