using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using formbuilder.validation;
using SyraRix.Controls;
using System.Json;
using SyraRix.validation;
using Android.Text;
using System;

namespace formbuilder.controls
{
    /// <summary>
    /// Height in feet and inches; empty fields are allowed only when the control is not required.
    /// </summary>
    public class Height : InputControl
    {
        public EditText Feet { get; private set; }
        public EditText Inches { get; private set; }

        public formbuilder.validation.Form<EditText> form = new formbuilder.validation.Form<EditText>();

        public Height(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Unlike FullName, the validator is not built here, so it stays empty until Configure
        /// runs.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            Feet = FindViewById<EditText>(Resource.Id.heightFeet);
            Inches = FindViewById<EditText>(Resource.Id.heightInches);
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            return form.validate(new Form<EditText>.DisplayErrorDelegate(DisplayErrorMessage));
        }

        public override bool IsValid()
        {
            return form.validate(null) == ValidationResult.VALID;
        }

        /// <summary>
        /// Displays an error on the field. The icon for an error icon in the box is styled in the
        /// main theme XML.
        /// </summary>
        /// <param name="field">The <c>EditText</c> field.</param>
        /// <param name="validator">The <c>IValidator</c> instance.</param>
        public void DisplayErrorMessage(EditText field, IValidator<EditText> validator)
        {
            // Messages are written in lower case for this, e.g. "cannot be empty" is shown as
            // "Cannot be empty.".
            field.Error = validator.Message.CapitalizeFirstLetter() + ".";
        }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);

            // SetupForm must run after base.Configure so that Required already holds its
            // configured value.
            SetupForm();

            Feet.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>((s, e) => OnDataEntered(e));

            Inches.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>((s, e) => OnDataEntered(e));
        }

        public virtual void SetupForm()
        {
            // Clearing first lets SetupForm be called again without stacking validators on the
            // same field.
            form.Clear();
            if (Required)
            {
                // Required: the value must be present and also within 0 to 8 feet and 0 to 11
                // inches, so 12 inches has to be entered as one more foot.
                form.Add(Feet, new AndCompositeValidator<EditText>()
                    .Add(new NotEmptyValidator("cannot be empty"))
                    .Add(new RangeValidator(0, 8, "must be between 0 and 8")));

                form.Add(Inches, new AndCompositeValidator<EditText>()
                    .Add(new NotEmptyValidator("cannot be empty"))
                    .Add(new RangeValidator(0, 11, "must be between 0 and 11")));
            }
            else
            {
                // Optional: either an empty field or an in-range value passes, so only
                // out-of-range text fails.
                form.Add(Feet, new OrCompositeValidator<EditText>()
                    .Add(new IsEmptyValidator("may be empty"))
                    .Add(new RangeValidator(0, 8, "must be between 0 and 8")));

                form.Add(Inches, new OrCompositeValidator<EditText>()
                    .Add(new IsEmptyValidator("may be empty"))
                    .Add(new RangeValidator(0, 11, "must be between 0 and 11")));
            }
        }

        public override void Clear()
        {
            base.Clear();

            Feet.Text = "";

            Inches.Text = "";
        }

        public override void Import(JsonValue jsonData)
        {
            base.Import(jsonData);

            // Missing keys fall back to an empty field rather than throwing.
            Feet.Text = jsonData.Get("feet", "");

            Inches.Text = jsonData.Get("inches", "");
        }

        public override JsonValue AsJson()
        {
            JsonObject json = base.AsJson().As<JsonObject>();
            // Text is saved as entered, so feet and inches are strings in the JSON, and empty when
            // left blank.
            json.Add("feet", Feet.Text);
            json.Add("inches", Inches.Text);
            return json;
        }
    }
}
