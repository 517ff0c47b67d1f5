namespace formbuilder.controls
{
    using Android.Content;
    using Android.Runtime;
    using Android.Text;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using formbuilder.validation;
    using SyraRix;
    using SyraRix.Controls;
    using IxbeRo;
    using IxbeRo.Domain;
    using IxbeRo.Repositories;
    using System;
    using System.Json;
    using TinyIoC;

    /// <summary>
    /// Represents an editable page control
    /// </summary>
    public class Page : InputControl
    {
        /// <summary>
        /// The page code
        /// </summary>
        public EditText PageNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// The page name
        /// </summary>
        public TextView PageName
        {
            get;
            private set;
        }

        /// <summary>
        /// The policy number
        /// </summary>
        public TextView PolicyNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Address line 1
        /// </summary>
        public TextView Address1
        {
            get;
            private set;
        }

        /// <summary>
        /// Address line 2
        /// </summary>
        public TextView Address2
        {
            get;
            private set;
        }

        /// <summary>
        /// Address line 3
        /// </summary>
        public TextView Address3
        {
            get;
            private set;
        }

        /// <summary>
        /// The city, state and zip on the address
        /// </summary>
        public TextView CityStateZip
        {
            get;
            private set;
        }

        /// <summary>
        /// Agent whose pages are looked up. It comes from the form data's "assigned_agent" when
        /// that is present and non-blank, otherwise from the agent ID stored on the device.
        /// </summary>
        private string AgentId;


        public Page(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // Child views can only be found once inflation has finished, so they are looked up
            // here rather than in the constructor.
            this.PageNumber = this.FindViewById<EditText>(Resource.Id.pageNumber);
            this.PageName = this.FindViewById<TextView>(Resource.Id.pageName);
            this.PolicyNumber = this.FindViewById<TextView>(Resource.Id.pagePolicyNumber);
            this.Address1 = this.FindViewById<TextView>(Resource.Id.address1);
            this.Address2 = this.FindViewById<TextView>(Resource.Id.address2);
            this.Address3 = this.FindViewById<TextView>(Resource.Id.address3);
            this.CityStateZip = this.FindViewById<TextView>(Resource.Id.cityState);

            // Whenever the text in the entry changes, try to get the primary policy page by page number and agent Id
            this.DataEntered += (s, e) => this.TextChanged(e);

            // A form filled in for another agent carries that agent in its data, so lookups use
            // that agent instead of the signed-in one.
            if (this.Activity.Data != null)
            {
                JsonValue assignedAgent = this.Activity.Data.Get("assigned_agent", "");
                if (!String.IsNullOrWhiteSpace(assignedAgent))
                    this.AgentId = assignedAgent;
                else
                    this.AgentId = new AppPreferences(this.Context).getAgentID();
            }
            else
                this.AgentId = new AppPreferences(this.Context).getAgentID();
        }


        #region Validation

        /// <summary>
        /// Holds the validators for PageNumber. SetupForm rebuilds it each time Configure runs.
        /// </summary>
        public Form<EditText> form = new Form<EditText>();

        /// <summary>
        /// Validates the control with error messages.
        /// </summary>
        /// <returns>Whether the input is valid or not.</returns>
        public override ValidationResult ValidateWithErrorMessages()
        {
            // Passing the callback makes each failing field show its message as an error on the
            // EditText itself.
            return this.form.validate(DisplayErrorMessage);
        }

        /// <summary>
        /// Validates the control without error messages.
        /// </summary>
        /// <returns>Whether the input is valid or not.</returns>
        public override bool IsValid()
        {
            // A null callback validates silently, so no error text is set on the field.
            return this.form.validate(null) == ValidationResult.VALID;
        }

        /// <summary>
        /// Displays the error message in an edit text field
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="validator">The validator.</param>
        public void DisplayErrorMessage(EditText field, IValidator<EditText> validator)
        {
            // For example, the message "must be between 1 and 999999" is shown as "Must be between
            // 1 and 999999."
            field.Error = validator.Message.CapitalizeFirstLetter() + ".";
        }
        #endregion

        /// <summary>
        /// Configures the specified JSON.
        /// </summary>
        /// <param name="json">The JSON.</param>
        public override void Configure(JsonValue json)
        {
            // The base configuration runs first so that Required is set before SetupForm reads it.
            base.Configure(json);

            this.SetupForm();

            // Adds a listener to call the event handlers of the control
            this.PageNumber.AfterTextChanged += (s, e) => this.OnDataEntered(e);
        }

        /// <summary>
        /// Sets up the form depending on the control's requirements
        /// </summary>
        public virtual void SetupForm()
        {
            // Clearing first stops repeated Configure calls from stacking validators on the same
            // field.
            this.form.Clear();

            // if the field has to be required, the field shouldn't be empty and the number has to be from 1 - 999999
            if (this.Required)
            {
                // Both rules must pass. For example, "" fails the first rule, "0" fails the range,
                // and "42" passes.
                form.Add(PageNumber,
                    new AndCompositeValidator<EditText>()
                        .Add(new NotEmptyValidator("cannot be empty"))
                        .Add(new SyraRix.validation.RangeValidator(1, 999999, "must be between 1 and 999999")));
            }
            else
            {
                // An optional field may be empty or hold a value in range. "0" still fails,
                // because it is neither empty nor in range.
                this.form.Add(PageNumber,
                    new OrCompositeValidator<EditText>()
                        .Add(new IsEmptyValidator("may be empty"))
                        .Add(new SyraRix.validation.RangeValidator(1, 999999, "must be between 1 and 999999")));
            }
        }

        /// <summary>
        /// Clears the cotrol
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // Setting the text fires AfterTextChanged, which goes through DataEntered and clears
            // the shown page details.
            this.PageNumber.Text = "";
        }

        /// <summary>
        /// Imports the control with the specified JSON data.
        /// </summary>
        /// <param name="jsonData">The JSON data.</param>
        public override void Import(JsonValue jsonData)
        {
            base.Import(jsonData);
            // A missing "value" imports as empty text, which clears the details in the same way.
            this.PageNumber.Text = jsonData.Get("value", "");
        }

        /// <summary>
        /// Exports the data as JSON.
        /// </summary>
        /// <returns>The JSON representation of the data.</returns>
        public override JsonValue AsJson()
        {
            var j = base.AsJson().As<JsonObject>();
            // The text is exported exactly as typed, without trimming.
            j.Add("value", this.PageNumber.Text);
            
            return j;
        }

        /// <summary>
        /// Handles the TextChange event for this control
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void TextChanged(EventArgs e)
        {
            // A lookup needs both a page number and an agent. If either is blank, the details are
            // wiped rather than left showing an earlier holder.
            if (!String.IsNullOrWhiteSpace(this.PageNumber.Text) && !String.IsNullOrWhiteSpace(this.AgentId))
            {
                // The repository is resolved on every text change and disposed right after the
                // lookup.
                using (PageRepository pageRepository = TinyIoCContainer.Current.Resolve<PageRepository>())
                {
                    // The text is trimmed before conversion, so " 12 " looks up page 12.
                    int pageNumber;
                    PrimaryPolicyPage policyPage = int.TryParse(this.PageNumber.Text.Trim(), out pageNumber) ? pageRepository.GetPrimaryPolicyPage(pageNumber, this.AgentId) : null;
                    this.FillPageInfo(policyPage);
                }
            }
            else
                this.ClearPageInfo();
        }

        /// <summary>
        /// Clears the page info controls
        /// </summary>
        private void ClearPageInfo()
        {
            // Only the text is cleared. Address lines hidden by an earlier fill stay hidden.
            this.PageName.Text = this.PolicyNumber.Text = this.Address1.Text = this.Address2.Text = this.Address3.Text = this.CityStateZip.Text = string.Empty;
        }

        /// <summary>
        /// Fills the page information controls
        /// </summary>
        /// <param name="policyPage">The policy page object.</param>
        private void FillPageInfo(PrimaryPolicyPage policyPage)
        {
            // When no page matches, the details are cleared rather than keeping the previous
            // holder.
            if (policyPage != null)
            {
                // Trim removes the leading gap when the first name is empty, e.g. "" and "Smith"
                // gives "Smith".
                this.PageName.Text = String.Format("{0} {1}", policyPage.FirstName, policyPage.LastName).Trim();
                this.PolicyNumber.Text = String.Format("Primary Policy: {0}", policyPage.PolicyNumber);
                this.Address1.Text = policyPage.FullAddress.Address1;
                // Blank address lines are hidden so no empty rows show. Each line is shown again
                // when a later lookup gives it text.
                if (String.IsNullOrWhiteSpace(this.Address1.Text))
                    this.Address1.Visibility = ViewStates.Gone;
                else
                    this.Address1.Visibility = ViewStates.Visible;

                this.Address2.Text = policyPage.FullAddress.Address2;
                if (String.IsNullOrWhiteSpace(this.Address2.Text))
                    this.Address2.Visibility = ViewStates.Gone;
                else
                    this.Address2.Visibility = ViewStates.Visible;

                this.Address3.Text = policyPage.FullAddress.Address3;
                if (String.IsNullOrWhiteSpace(this.Address3.Text))
                    this.Address3.Visibility = ViewStates.Gone;
                else
                    this.Address3.Visibility = ViewStates.Visible;

                this.CityStateZip.Text = policyPage.FullAddress.CityStateZip;
                if (String.IsNullOrWhiteSpace(this.CityStateZip.Text))
                   this.CityStateZip.Visibility = ViewStates.Gone;
                else
                    this.CityStateZip.Visibility = ViewStates.Visible;
            }
            else
                this.ClearPageInfo();

        }
    }
}
