using System;
using System.Json;
using System.Collections.Generic;
using formbuilder.validation;
using Android.Widget;
using SyraRix;
using SyraRix.Controls;
using Android.Content;
using Android.Util;
using Android.Views;
using formbuilder.factories;
using SyraRix.Controls.Criteria;
using syrarix.controls;

namespace formbuilder.controls
{
    /// <summary>
    /// A grid of questions that all share one option list; each question gets its own radio group,
    /// and answers are kept in data keyed by question id.
    /// </summary>
    public class MultiSelect : InputControl 
    {
        private Orientation radioGroupOrientation;
		private JsonValue configuration;
		private JsonObject data;
		private LinearLayout container;
		private TextView Error;

		private readonly List<string> options = new List<string>();
		private readonly List<string> questionIds = new List<string>();

		public MultiSelect(Context context, IAttributeSet attrs) : base(context, attrs) { }

		protected override void OnFinishInflate() {
			base.OnFinishInflate();
			Error = FindViewById<TextView>(Resource.Id.radio_error);
		}

        public override ValidationResult ValidateWithErrorMessages() {
            bool requiredValid = base.ValidateWithErrorMessages() == ValidationResult.VALID;
            bool customValid = iAmValid();
            if ( !customValid )
                Error.Visibility = ViewStates.Visible;
            return requiredValid && customValid ? ValidationResult.VALID : ValidationResult.INVALID;
        }

        /// <summary>
        /// Required means every configured question id has an answer in data; with no items this is
        /// trivially true.
        /// </summary>
        bool iAmValid() {
            if ( !Required ) 
                return true;
            foreach (string id in questionIds)
            {
                if ( !data.ContainsKey(id) )
                    return false;
            }

            return true;
        }

        public override bool IsValid()
        {
            return iAmValid() && base.IsValid();
        }

        /// <summary>
        /// Order matters: options must be read before buildItems, because each radio group is
        /// filled from the options list as it is built.
        /// </summary>
        public override void Configure(JsonValue json) {
			base.Configure(json);
			container = FindViewById<LinearLayout>(Resource.Id.container);
			configuration = json;
			data = new JsonObject();
			initializeOptions();
			initializeOrientation();
			buildItems();
		}

		private MultiSelect initializeOptions() {
			options.Clear();
			foreach (JsonValue value in configuration["options"])
			{
				string item = (string) value["text"];
				options.Add(item);
			}
			return this;
		}

		private MultiSelect initializeOrientation() {
			// Any value other than "horizontal", including a missing key, gives vertical groups.
			string orientation = configuration.Get("option_orientation", "vertical");
			if (orientation == "horizontal")
				radioGroupOrientation = Orientation.Horizontal;
			else
				radioGroupOrientation = Orientation.Vertical;
			return this;
		}

		private MultiSelect buildItems() {
			// Cleared so that reconfiguring does not keep ids from an earlier configuration, which
			// would make the required check fail forever.
			questionIds.Clear();
			foreach (JsonValue item in configuration["items"])
				build(item);
			return this;
		}

		
		private MultiSelect build(JsonValue item) {
			AddText((string) item["text"]);
			AddRadioGroup((string) item["id"]);
			return this;
		}

		private MultiSelect AddText(string text) {
			var view = Context.GetSystemService(Context.LayoutInflaterService).As<LayoutInflater>()
                .Inflate(Resource.Layout.text, this, false).As<TextView>();
		    view.Text = text;
			container.AddView(view);
			return this;
		}

		private MultiSelect AddRadioGroup(string questionId) {
            questionIds.Add(questionId);

			var radioGroup = Context.GetSystemService(Context.LayoutInflaterService).As<LayoutInflater>()
                .Inflate(Resource.Layout.radiogroup, this, false).As<RadioGroup>();

            foreach (var option in options)
			{
				AddRadioButton(radioGroup, option);
			}

			radioGroup.Orientation = radioGroupOrientation;
			// The tag is how a button finds its question id on change and how Import finds the
			// group again.
			radioGroup.Tag = questionId;
			container.AddView(radioGroup);
			return this;
		}

		private MultiSelect AddRadioButton(RadioGroup group, string text) {
			var view = Context.GetSystemService(Context.LayoutInflaterService).As<LayoutInflater>()
                .Inflate(Resource.Layout.radiobutton, this, false).As<RadioButton>();
		    view.Text = text;
			view.CheckedChange += OnCheckedChange;
			group.AddView(view);
			return this;
		}

		/// <summary>
		/// Fires for both the button being unchecked and the one being checked; only the checked
		/// one writes data, so the stored answer is the option text.
		/// </summary>
		private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs args) {
			var radioButton = sender.As<CompoundButton>();
			var radioGroup = radioButton.Parent.As<RadioGroup>();
			var questionId = ((string)radioGroup.Tag);
            if (args.IsChecked)
			    SetDataAttribute(questionId, radioButton.Text);

			var selectionEventArgs = new SelectionEventArgs();
			selectionEventArgs.IsChecked = args.IsChecked;
			selectionEventArgs.Option = radioButton.Text;
			// Any change hides the error shown by validation, even before every question is
			// answered.
			Error.Visibility = ViewStates.Gone;
			OnDataEntered(selectionEventArgs);
		}

		void SetDataAttribute(string key, JsonValue value) {
			if (data.ContainsKey(key))
				data[key] = value;
			else
				data.Add(key, value);
		}

		public override void Import(JsonValue json) {
			base.Import(json);
			// Keys with no matching radio group are skipped, and a value matching no option text
			// leaves the group unchanged.
			var configured_data = json.Get("data", new JsonObject());
			foreach (KeyValuePair<string, JsonValue> keyValuePair in configured_data.As<JsonObject>()) {
                var radioGroup = container.FindViewWithTag(keyValuePair.Key).As<RadioGroup>();
                if ( radioGroup == null )
                    continue;
				for (int i = 0; i < radioGroup.ChildCount; i++) {
					var child = radioGroup.GetChildAt(i);
					if (child is RadioButton) {
						var radioButton = child.As<RadioButton>();
						if (((string)keyValuePair.Value).Equals(radioButton.Text)) {
							// Checking the button raises OnCheckedChange, which is what writes the
							// imported answer into data.
							radioButton.Checked = true;
							break;
						}
					}
				}
			}
		}

        public override JsonValue AsJson()
        {
            // Falls back to a fresh object when the base returns nothing that casts to JsonObject.
            var json = base.AsJson().As<JsonObject>() ?? new JsonObject();
            json.Add("data", data);
            return json;
        }

		public override void Clear() {
			base.Clear();
			// data is emptied first; unchecking through Check(-1) does not write to data, because
			// only checked events store an answer.
			data.Clear();
			for (int i = 0; i < container.ChildCount; ++i) {
				var child = container.GetChildAt(i);
				if (child is RadioGroup) {
					var group = container.GetChildAt(i).As<RadioGroup>();
					ClearSelection(group);
				}
			}
		}

		private void ClearSelection(RadioGroup group) {
			group.Check(-1);
		}
    }
}
