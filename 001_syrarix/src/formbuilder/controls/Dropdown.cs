/*
 * Shows a spinner whose first entry is a hint with an empty value, followed by the options from
 * the JSON configuration. Configure builds the option list and adapter, and must run after
 * OnFinishInflate has found the spinner and error views. Changing the selection hides the error
 * text and raises DataEntered twice, first to deselect the old option and then to select the new
 * one. Import and AsJson map between the selected position and that option's value string.
 */
using System;
using System.Collections.Generic;
using System.Json;
using Android.Content;
using Android.Util;
using Android.Widget;
using formbuilder.validation;
using SyraRix.Controls;
using SyraRix.Controls.Criteria;

namespace formbuilder.controls
{
    public class Dropdown : InputControl
    {
        protected Spinner spinner;
        protected DropdownAdapter adapter;
        protected List<DropdownItem> options;
        TextView error;
        /// <summary>
        /// Starts at 0, the hint's position, and is updated only after the deselect event for the
        /// old position has been raised.
        /// </summary>
        int selectedPosition;

        public Dropdown(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            error = FindViewById<TextView>(Resource.Id.error);
            spinner = FindViewById<Spinner>(Resource.Id.spinner);

            spinner.ItemSelected += (s, e) =>
            {
                error.Visibility = Android.Views.ViewStates.Gone;

                if (selectedPosition != e.Position)
                {
                    // Handlers get the old option with IsChecked false before the new one with
                    // IsChecked true; moving from index 1 to 3 reports option 1 unchecked, then
                    // option 3 checked.
                    var previousSelection = new SelectionEventArgs();
                    previousSelection.IsChecked = false;
                    previousSelection.Option = adapter.GetItem(selectedPosition).Value;
                    OnDataEntered(previousSelection);

                    selectedPosition = e.Position;

                    var newSelection = new SelectionEventArgs();
                    newSelection.IsChecked = true;
                    newSelection.Option = adapter.GetItem(selectedPosition).Value;
                    OnDataEntered(newSelection);
                }

            };
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            if (!IsValid())
            {
                DisplayErrorMessage();
                return ValidationResult.INVALID;
            }
            return ValidationResult.VALID;
        }

        public override bool IsValid()
        {
            // Index 0 is the hint added by Configure, so a required dropdown fails while the hint
            // is shown; an optional one always passes.
            return !Required || spinner.SelectedItemPosition != 0;
        }

        public void DisplayErrorMessage()
        {
            error.Visibility = Android.Views.ViewStates.Visible;
        }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);

            // Replacing options
            options = new List<DropdownItem>();
            // The hint's empty value is also what AsJson reports while nothing has been chosen.
            options.Add(new DropdownItem((string)json.Get("hint", ""), ""));
            options.AddRange(GetDropdownItems(json));

            adapter = new DropdownAdapter(Context, options);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            spinner.Prompt = (string)json.Get("label", null);
            spinner.Adapter = adapter;
        }

        protected virtual List<DropdownItem> GetDropdownItems(JsonValue json)
        {
            List<DropdownItem> items = new List<DropdownItem>();
            var jsonOptions = json["options"].As<JsonArray>();
            foreach (var option in jsonOptions)
            {
                var label = (string)option.Get("label", "");
                var value = (string)option.Get("value", "");
                // An option with value b and no label is shown as b.
                label = string.IsNullOrEmpty(label) ? value : label;
                items.Add(new DropdownItem(label, value));
            }
            return items;
        }

        public override void Clear()
        {
            base.Clear();
            spinner.SetSelection(0);
        }

        public override void Import(JsonValue jsonData)
        {
            base.Import(jsonData);

            // A missing value defaults to the empty string, which matches the hint at index 0; a
            // value matching no option leaves the selection unchanged, and with duplicate values
            // the first match wins.
            string value = (string)jsonData.Get("value", "");

            for (int i = 0; i < options.Count; i++)
            {
                if (options[i].Value.Equals(value))
                {
                    spinner.SetSelection(i);
                    break;
                }
            }
        }

        public override JsonValue AsJson()
        {
            JsonObject obj = base.AsJson().As<JsonObject>();
            DropdownItem selected = adapter.GetItem(spinner.SelectedItemPosition);
            obj.Add("value", selected.Value);
            return obj;
        }
    }
}
