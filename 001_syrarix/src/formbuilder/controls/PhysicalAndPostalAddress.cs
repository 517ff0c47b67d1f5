using System;
using System.Collections.Generic;
using System.Json;
using formbuilder.validation;
using Android.Widget;
using SyraRix;
using Android.Content;
using Android.Util;
using Android.Views;
using formbuilder.factories;

using syrarix.controls;

namespace formbuilder.controls
{
    /// <summary>
    /// A residential and a postal address block side by side, plus dependent child controls created
    /// from configuration and tagged by id.
    /// </summary>
    public class PhysicalAndPostalAddress : IControl
    {
        private const string ADDRESS_TYPE_1 = "addressType1";
        private const string NUMBER_STREET_1 = "numberStreet1";
        private const string URB_POBOX_HC_RR_1 = "urbPoboxHcRr1";
        private const string CITY_1 = "city1";
        private const string COUNTRY_1 = "country1";
        private const string ZIP_1 = "zip1";

        private const string ADDRESS_TYPE_2 = "addressType2";
        private const string NUMBER_STREET_2 = "numberStreet2";
        private const string URB_POBOX_HC_RR_2 = "urbPoboxHcRr2";
        private const string CITY_2 = "city2";
        private const string COUNTRY_2 = "country2";
        private const string ZIP_2 = "zip2";

        private Button copy;
        private ViewGroup address1;
        private ViewGroup address2;

        private EditText poBox1;
        private EditText streetNumber1;
        private EditText city1;
        private EditText zip1;
        private EditText country1;

        private EditText poBox2;
        private EditText streetNumber2;
        private EditText city2;
        private EditText zip2;
        private EditText country2;

        public bool Required { get; set; }

        /// <summary>
        /// Defaults kept until Configure runs: the first block is residential ("r") and the second
        /// postal ("p").
        /// </summary>
        private string address1Type = "r";
        private string address2Type = "p";
        private readonly Form<EditText> _form = new Form<EditText>();

        public PhysicalAndPostalAddress(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        public void DisplayErrorMessage(EditText field, IValidator<EditText> validator)
        {
            field.Error = validator.Message;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            address1 = FindViewById<ViewGroup>(Resource.Id.address1);
            address2 = FindViewById<ViewGroup>(Resource.Id.address2);
            
            // Both blocks come from the same layout, so the same ids are looked up inside each
            // group to keep the fields apart.
            poBox1 = address1.FindViewById<EditText>(Resource.Id.file);
            streetNumber1 = address1.FindViewById<EditText>(Resource.Id.text);
            city1 = address1.FindViewById<EditText>(Resource.Id.sub_text);
            zip1 = address1.FindViewById<EditText>(Resource.Id.sub2_text);
            country1 = address1.FindViewById<EditText>(Resource.Id.poblacionName1);

            poBox2 = address2.FindViewById<EditText>(Resource.Id.file);
            streetNumber2 = address2.FindViewById<EditText>(Resource.Id.text);
            city2 = address2.FindViewById<EditText>(Resource.Id.sub_text);
            zip2 = address2.FindViewById<EditText>(Resource.Id.sub2_text);
            country2 = address2.FindViewById<EditText>(Resource.Id.poblacionName1);
            
            copy = FindViewById<Button>(Resource.Id.copy);
            copy.Click += (s, e) => Copy();
        }

        /// <summary>
        /// Copies the first address into the second, error markers included, so the second block
        /// shows the same validation state as the first.
        /// </summary>
        void Copy()
        {
            poBox2.Text = poBox1.Text;
            streetNumber2.Text = streetNumber1.Text;
            city2.Text = city1.Text;
            zip2.Text = zip1.Text;
            country2.Text = country1.Text;
            
            poBox2.Error = poBox1.Error;
            streetNumber2.Error = streetNumber1.Error;
            city2.Error = city1.Error;
            zip2.Error = zip1.Error;
            country2.Error = country1.Error;
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            // Both validations always run, without short-circuiting, so error messages appear on
            // the fields and on the dependencies in one pass.
            ValidationResult SecondaryControlsValidationResult = ValidateDependenciesWithErrorMessages();
            ValidationResult bothValidationResult = _form.validate(this.DisplayErrorMessage);
            if (!BothAreValid(SecondaryControlsValidationResult, bothValidationResult))
            {
                return ValidationResult.INVALID;
            }
            return ValidationResult.VALID;
        }

        public bool BothAreValid(ValidationResult a, ValidationResult b)
        {
            return a == ValidationResult.VALID && b == ValidationResult.VALID;
        }

        public override bool IsValid() 
        {
            // No display callback is passed, so this checks validity without marking any field.
            return _form.validate(null) == ValidationResult.VALID && DependenciesAreValid();
        }

        public override void Configure(JsonValue jsonConfiguration)
        {
            base.Configure(jsonConfiguration);
            // Must be read before SetupForm, which adds validators only when required.
            Required = jsonConfiguration.Get("required", false);
            this.Tag = (string)jsonConfiguration.Get("id", null);
            ConfigureLabelsAndAddressType(jsonConfiguration);
            // Dependencies must exist before any Import or AsJson, since both find them among this
            // control's children.
            ConfigureDependencies(jsonConfiguration);
            SetupForm();
            this.RequestLayout();
        }
        
        void SetupForm()
        {
            if (Required)
            {
                // Only cleared here, so with Required false any validators kept in the form
                // remain.
                _form.Clear();
                _form.Add(poBox1, new NotEmptyValidator("Cannot be empty"));
                _form.Add(city1, new NotEmptyValidator("Cannot be empty"));
                // Only the length is checked for the zip; with 5, "00901" passes and "901" fails.
                _form.Add(zip1, new LengthValidator(5, "5 digit zip expected"));
                _form.Add(country1, new NotEmptyValidator("Cannot be empty"));

                _form.Add(poBox2, new NotEmptyValidator("Cannot be empty"));
                _form.Add(city2, new NotEmptyValidator("Cannot be empty"));
                _form.Add(zip2, new LengthValidator(5, "5 digit zip expected"));
                _form.Add(country2, new NotEmptyValidator("Cannot be empty"));
            }
            
            // Handlers are added on every Configure, so configuring twice raises OnDataEntered
            // twice per edit.
            poBox1.AfterTextChanged += (s, e) => OnDataEntered(e);
            streetNumber1.AfterTextChanged += (s, e) => OnDataEntered(e);
            city1.AfterTextChanged += (s, e) => OnDataEntered(e);
            zip1.AfterTextChanged += (s, e) => OnDataEntered(e);
            country1.AfterTextChanged += (s, e) => OnDataEntered(e);
            
            poBox2.AfterTextChanged += (s, e) => OnDataEntered(e);
            streetNumber2.AfterTextChanged += (s, e) => OnDataEntered(e);
            city2.AfterTextChanged += (s, e) => OnDataEntered(e);
            zip2.AfterTextChanged += (s, e) => OnDataEntered(e);
            country2.AfterTextChanged += (s, e) => OnDataEntered(e);

            // One input type value is assigned to all text fields except the zips, which keep their
            // layout input type.
            streetNumber1.InputType =
                city1.InputType =
                    country1.InputType =
                        poBox1.InputType =
                        streetNumber2.InputType =
                            city2.InputType =
                                country2.InputType =
                                    poBox2.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapCharacters;
        }

        private void ConfigureLabelsAndAddressType(JsonValue json)
        {
            ConfigureLabel(address1, json.Get("label1", ""));
            ConfigureAddressType(true ,json.Get("addresstype1", ""), json.Get("label1", ""));
            ConfigureLabel(address2, json.Get("label2", ""));
            ConfigureAddressType(false, json.Get("addresstype2", ""), json.Get("label2", ""));
        }

        private void ConfigureLabel(ViewGroup group, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var label = group.FindViewById<TextView>(Resource.Id.headerReside);
                label.Text = text;
            }else
            {
                var labelRF = group.FindViewById<RelativeLayout>(Resource.Id.RelativeHeaderById);
                // Invisible rather than Gone, so the header still takes its space and both blocks
                // stay aligned.
                labelRF.Visibility = Android.Views.ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Reduces the configured type to "r" or "p". "Postal box" begins with p and gives "p";
        /// "Home residential" gives "r"; unknown text falls back to the label, then to position.
        /// </summary>
        private void ConfigureAddressType(bool IsAddress1, string value, string labelValue)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = value.ToLower();

                if (value.Length > 1)
                {
                    // Only the first letter is checked, so any word starting with p or r is taken
                    // as that type.
                    if( value.ToLower().StartsWith("p") || value.ToLower().StartsWith("r"))
                    {
                        value = value.Substring(0, 1);
                    }
                    else if (value.ToLower().Contains("residential") || value.ToLower().Contains("residencial"))
                    {
                        value = "r";
                    }
                    else if (value.ToLower().Contains("postal"))
                    {
                        value = "p";
                    }
                    else
                    {
                        value = GetAddressTypeFromLabel(IsAddress1, labelValue);
                    }
                }
                else
                {
                    if (value != "p" && value != "r")
                    {
                        value = GetAddressTypeFromLabel(IsAddress1, labelValue);
                    }
                }
            }
            else
            {
                value = GetAddressTypeFromLabel(IsAddress1, labelValue);
            }

            if (IsAddress1)
                address1Type = value;
            else
                address2Type = value;
        }

        /// <summary>
        /// Label words decide first; without one, the first block is residential and the second
        /// postal.
        /// </summary>
        private string GetAddressTypeFromLabel(bool IsAddress1, string labelValue)
        {
            if (labelValue.ToLower().Contains("residential") || labelValue.ToLower().Contains("residencial"))
            {
                return "r";
            }
            else if (labelValue.ToLower().Contains("postal"))
            {
                return "p";
            }
            else
            {
                if (IsAddress1)
                    return "r";
                else
                    return "p";
            }
        }

        public override void Import(JsonValue json)
        {
            // Dependencies are read from the same flat object as the address keys, matched by
            // their view tags.
            ImportDependencies(json);

            // Missing keys give empty fields; text is uppercased to match what AsJson writes, and
            // the zips are kept as given.
            poBox1.Text = ((string)json.Get(URB_POBOX_HC_RR_1, "")).ToUpper();
            streetNumber1.Text = ((string)json.Get(NUMBER_STREET_1, "")).ToUpper();
            city1.Text = ((string)json.Get(CITY_1, "")).ToUpper();
            zip1.Text = json.Get(ZIP_1, "");
            country1.Text = ((string)json.Get(COUNTRY_1, "")).ToUpper();

            poBox2.Text = ((string)json.Get(URB_POBOX_HC_RR_2, "")).ToUpper();
            streetNumber2.Text = ((string)json.Get(NUMBER_STREET_2, "")).ToUpper();
            city2.Text = ((string)json.Get(CITY_2, "")).ToUpper();
            zip2.Text = json.Get(ZIP_2, "");
            country2.Text = ((string)json.Get(COUNTRY_2, "")).ToUpper();
        }

        public override JsonValue AsJson()
        {
            // Address keys are added into the dependencies' object; a dependency tagged with one
            // of these key names would collide with it.
            var json = DependenciesAsJson().As<JsonObject>();
            json.AddRange(new JsonObject {
                { ADDRESS_TYPE_1, address1Type },
                { URB_POBOX_HC_RR_1, poBox1.Text.ToUpper() },
                { NUMBER_STREET_1, streetNumber1.Text.ToUpper() },
                { CITY_1, city1.Text.ToUpper() },
                { ZIP_1, zip1.Text },
                { COUNTRY_1, country1.Text.ToUpper() },
                { ADDRESS_TYPE_2, address2Type },
                { URB_POBOX_HC_RR_2, poBox2.Text.ToUpper() },
                { NUMBER_STREET_2, streetNumber2.Text.ToUpper() },
                { CITY_2, city2.Text.ToUpper() },
                { ZIP_2, zip2.Text },
                { COUNTRY_2, country2.Text.ToUpper() }
            });

            return json;
        }

        public override void Clear()
        {
            base.Clear();

            poBox1.Text = "";
            streetNumber1.Text = "";
            city1.Text = "";
            zip1.Text = "";
            country1.Text = "";

            poBox2.Text = "";
            streetNumber2.Text = "";
            city2.Text = "";
            zip2.Text = "";
            country2.Text = "";
        }

        private ValidationResult ValidateDependenciesWithErrorMessages()
        {

            ValidationResult anyInvalid = ValidationResult.VALID;
            for (int i = 0; i < ChildCount; ++i)
            {
                View view = GetChildAt(i);
                // Dependencies set to Gone are skipped, so hidden conditional fields never block
                // validation.
                if (view is Dependency && view.Visibility != ViewStates.Gone)
                {
                    ValidationResult result = ((Dependency)view).ValidateWithErrorMessages();
                    // Keeps INVALID once any dependency fails, yet still validates the rest so
                    // every one shows its messages.
                    anyInvalid = result == ValidationResult.INVALID ? result : anyInvalid;
                }
            }
            return anyInvalid;
        }

        private bool DependenciesAreValid()
        {
            for (int i = 0; i < ChildCount; ++i)
            {
                View view = GetChildAt(i);
                if (view is Dependency && view.Visibility != ViewStates.Gone)
                {
                    if (!((Dependency)view).IsValid())
                        return false;
                }
            }
            return true;
        }

        private void ConfigureDependencies(JsonValue json)
        {
            foreach (JsonValue dependency in json.Get("dependencies", new JsonArray()))
                ControlFactory.Instance.CreateDependency(LayoutInflater.From(Context), this, dependency);
        }

        private void ImportDependencies(JsonValue json)
        {
            foreach (KeyValuePair<string, JsonValue> keyValuePair in json)
            {
                View v = FindViewWithTag(keyValuePair.Key);
                if (v != null && v is Dependency)
                    ((Dependency)v).Import(keyValuePair.Value);
            }
        }

        private JsonValue DependenciesAsJson()
        {
            var dict = new Dictionary<string, JsonValue>();
            for (int i = 0; i < ChildCount; ++i)
            {
                View view = GetChildAt(i);
                // Only Visible dependencies are saved, stricter than validation, which also counts
                // Invisible ones.
                if (view.Tag != null && view is Dependency && view.Visibility == ViewStates.Visible)
                    dict.Add((string)view.Tag, ((Dependency)view).AsJson());
            }
            return new JsonObject(dict);
        }
    }
}
