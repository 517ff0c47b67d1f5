/*
 * An agreement control made of a checkbox, a title and collapsible text, whose state goes to and
 * from JSON as a boolean "value". Configure fills the texts, wires the checkbox and the expand
 * toggle, and leaves the checkbox unclickable until the text has been opened. Import locks it
 * again when an unchecked value arrives while the text is hidden. The control is valid when it is
 * not Required or the box is checked, and only then are the base checks consulted.
 */
using System;
using Android.Util;
using Android.Widget;
using SyraRix.Controls;
using System.Json;
using Android.Content;
using Android.Views;


using formbuilder.validation;

namespace formbuilder.controls
{
	public class Disclaimer : InputControl
	{
		private CheckBox CheckBox { get; set; }
		private TextView Title { get; set; }
		private TextView Text { get; set; }
        private TextView Error { get; set; }
        private ImageView ExpandCollapseImage { get; set; }

        public Disclaimer(Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			// These lookups must run before Configure, Import or validation, which all use these
			// views without checking for null.
			CheckBox = FindViewById<CheckBox>(Resource.Id.form_control_sentence_checkbox);
			Title = FindViewById<TextView>(Resource.Id.form_control_title);
			Text = FindViewById<TextView>(Resource.Id.form_control_text);
		    Error = FindViewById<TextView>(Resource.Id.form_control_required_error);
		    ExpandCollapseImage = FindViewById<ImageView>(Resource.Id.form_control_expandCollapseImage);
        }

        /// <summary>
        /// The control's own rule runs first. When it fails, the error is shown and INVALID is
        /// returned without calling the base validation.
        /// </summary>
        public override ValidationResult ValidateWithErrorMessages()
        {
            var iAmValid = IamValid();
            if (iAmValid)
            {
                Error.Visibility = ViewStates.Invisible;
            }
            else
            {
                Error.Visibility = ViewStates.Visible;
            }

            if (!iAmValid) return ValidationResult.INVALID;

            return base.ValidateWithErrorMessages();
        }

        public override bool IsValid()
        {
            return IamValid() && base.IsValid();
        }

        private bool IamValid()
        {
            // When not Required this is always true; when Required it is true only for a ticked
            // box.
            return !Required || CheckBox.Checked;
        }

		public override void Configure(JsonValue json)
		{
			base.Configure(json);
			// The current layout text is the default, so a missing "title" or "text" key keeps
			// whatever the layout already shows.
			Title.Text = (string) json.Get("title", Title.Text);
			Text.Text = (string) json.Get("text", Text.Text);
		    // Ticking the box hides the required error, but unticking does not show it again. Both
		    // directions raise OnDataEntered.
		    CheckBox.CheckedChange += (sender, e) => {
                if (e.IsChecked) {
                    Error.Visibility = ViewStates.Invisible;
                }
		        OnDataEntered(e);
		    };

			FindViewById(Resource.Id.form_control_disclaimer_expandCollapseContainer).Click += (sender, e) => {
				if (Text.Visibility == ViewStates.Gone) {
					Text.Visibility = ViewStates.Visible;
					ExpandCollapseImage.SetImageResource(Resource.Drawable.ic_expand_less_grey_900_24dp);
					FindViewById<TextView>(Resource.Id.form_control_disclaimer_expandCollapseText).Text = "Close";
				    // Opening the text is what unlocks the checkbox set unclickable at the end of
				    // Configure. Closing the text again does not lock it.
				    if (!CheckBox.Clickable) {
				        CheckBox.Clickable = true;
				    }
				} else {
					Text.Visibility = ViewStates.Gone;
                    ExpandCollapseImage.SetImageResource(Resource.Drawable.ic_expand_more_grey_900_24dp);
                    FindViewById<TextView>(Resource.Id.form_control_disclaimer_expandCollapseText).Text = "Read";
                }
            };

		    CheckBox.Clickable = false;
        }

		public override void Clear()
		{
			base.Clear();
			CheckBox.Checked = false;
		}

		public override void Import(JsonValue jsonData)
		{
			base.Import(jsonData);
			CheckBox.Checked = (bool)jsonData.Get("value", false);
            // An imported checked value leaves the checkbox as it is. An unchecked one behind
            // hidden text is locked again, as it is after Configure.
            if (!CheckBox.Checked && Text.Visibility != ViewStates.Visible)
            {
                CheckBox.Clickable = false;
            }
        }

		public override JsonValue AsJson()
		{
			var retVal = base.AsJson().As<JsonObject>();
			retVal.Add("value", CheckBox.Checked);
			return retVal;
		}
	}
}
