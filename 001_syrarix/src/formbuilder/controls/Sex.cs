/*
 * Two-option radio control that stores "female" or "male" in _sex and exports it under "sex". A
 * Required control is valid only once something is selected, and validation here never calls the
 * base validation.
 */
using System;
using Android.Util;
using SyraRix.Controls;
using System.Json;

using formbuilder.validation;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace formbuilder.controls
{
	public class Sex : InputControl
	{
		public const string SEX = "sex";


		private string _sex;

        TextView error;

		public Sex(Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            error = FindViewById<TextView>(Resource.Id.form_control_sentence_error);
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            // The message text is set on every failure, and the error is hidden again on success.
            if (IsValid())
            {
                error.Visibility = ViewStates.Gone;
                return ValidationResult.VALID;
            }
            else
            {
                error.Visibility = ViewStates.Visible;
                error.Text = "Selection Required";
			    return ValidationResult.INVALID;
			}
		}

		public override bool IsValid()
		{
			return !Required || !string.IsNullOrWhiteSpace(_sex);
		}

		
		public override void Configure(JsonValue json)
		{
			base.Configure(json);
			// The handler is attached in Configure, so selections made before Configure do not
			// update _sex.
			FindViewById<RadioGroup>(Resource.Id.form_control_sex_options).CheckedChange += Sex_CheckedChange;
		}

		private void Sex_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
		{
			// Any checked id other than the female button maps to "male".
			_sex = (e.CheckedId == Resource.Id.form_control_sex_options_female) ? "female" : "male";
            error.Visibility = ViewStates.Gone;

            OnDataEntered(e);
        }

		public override void Import(JsonValue jsonData)
		{
			base.Import(jsonData);
			_sex = (string)jsonData.Get(SEX, "");
			// A missing or blank "sex" value leaves both buttons as they are. _sex is still set to
			// the empty string.
			if (string.IsNullOrWhiteSpace(_sex)) return;
			// The comparison ignores case, and every other non-blank value checks the male button.
			// Once Configure has attached the handler, checking a button here raises it, which
			// rewrites _sex in lower case and raises OnDataEntered.
			if (_sex.ToLower () == "female") {
				FindViewById<RadioButton>(Resource.Id.form_control_sex_options_female).Checked = true;
			} else {
				FindViewById<RadioButton>(Resource.Id.form_control_sex_options_male).Checked = true;
			}
		}

		public override JsonValue AsJson()
		{
			var retVal = base.AsJson ().As<JsonObject> ();
			retVal.Add (SEX, _sex);
			return retVal;

		}

		public override void Clear()
		{
			base.Clear();
			FindViewById<RadioButton> (Resource.Id.form_control_sex_options_female).Checked = false;
			FindViewById<RadioButton> (Resource.Id.form_control_sex_options_male).Checked = false;
			// Assigned last so _sex ends empty even if unchecking the buttons raised
			// CheckedChange.
			_sex = "";
		}
    }
}
