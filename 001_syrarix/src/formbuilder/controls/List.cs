/*
 * Holds a repeatable group of child controls, building each item from the controls array in its
 * configuration. The container always ends with one trailing item being filled in: when any of its
 * controls raises DataEntered, that item gets a visible delete button and divider, and a fresh
 * trailing item is appended and watched instead. Validation, counting and AsJson skip the trailing
 * item, so entries number ChildCount minus one. Configure must run first, since it stores the
 * configuration and creates the first item that Import, Clear and the tracker methods rely on.
 */
using System;
using System.Collections.Generic;
using System.Json;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using formbuilder.factories;
using formbuilder.validation;
using SyraRix.Controls;

namespace formbuilder.controls
{
    public class List : InputControl
    {
        /// <summary>
        /// Kept from Configure so every new item is built from the same controls array.
        /// </summary>
        JsonValue configuration;

        int minItems;
        /// <summary>
        /// Bounds on completed entries; missing keys give 0 and int.MaxValue.
        /// </summary>
        int maxItems;

        protected LinearLayout container;
        protected TextView error;

        public List(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            container = FindViewById<LinearLayout>(Resource.Id.list_container);
            error = FindViewById<TextView>(Resource.Id.error);
        }

        void AddNewItem()
        {
            var item = LayoutInflater.From(Context).Inflate(Resource.Layout.list_item, this, false);
            var itemContainer = item.FindViewById<ViewGroup>(Resource.Id.item_container);

            var controls = configuration["controls"];
            var viewInflater = LayoutInflater.From(Context);
            foreach (JsonValue control in controls)
            {
                ControlFactory.Instance.createView(viewInflater, itemContainer, control);
            }

            container.AddView(item);

            // Wired on every item, but only AddDeleteToLastItem makes the button visible, and the
            // trailing item gets that call only once it stops being last.
            item.FindViewById(Resource.Id.delete_button).Click += (s, e) =>
            {
                container.RemoveView(item);
            };
        }

        public override ValidationResult ValidateWithErrorMessages()
        {
            // Hidden first so a message from an earlier failed check does not linger after the
            // count is fixed.
            error.Visibility = ViewStates.Gone;

            var result = base.ValidateWithErrorMessages();

            // A wrong item count returns at once without validating the items; otherwise every
            // item is validated so each shows its own errors, and the base result is returned only
            // when all items pass.
            if (!HasCorrectNumberOfItems())
            {
                error.Visibility = ViewStates.Visible;
                return ValidationResult.INVALID;
            }
            else if (ValidateItemsInListWithErrorMessages() == ValidationResult.VALID)
            {
                return result;
            }
            return ValidationResult.INVALID;
        }

        public override bool IsValid()
        {
            return base.IsValid() && HasCorrectNumberOfItems() && AreItemsInListValid();
        }

        private bool HasCorrectNumberOfItems()
        {
            // With minItems 2 and maxItems 3, three children (two entries plus the trailing item)
            // pass, while two children give one entry and fail the first test.
            return container.ChildCount > minItems && container.ChildCount - 1 <= maxItems;
        }

        private ValidationResult ValidateItemsInListWithErrorMessages()
        {
            ValidationResult res = ValidationResult.VALID;

            for (int i = 0; i < container.ChildCount - 1; i++)
            {
                ViewGroup itemContainer = container.GetChildAt(i).FindViewById<ViewGroup>(Resource.Id.item_container);

                for (int c = 0; c < itemContainer.ChildCount; c++)
                {
                    View view = itemContainer.GetChildAt(c);
                    if (view is InputControl)
                    {
                        var itemRes = ((InputControl)view).ValidateWithErrorMessages();
                        // Once any control reports INVALID the result stays INVALID, but the loop
                        // keeps going so later controls still display their messages.
                        res = res == ValidationResult.INVALID ? res : itemRes;
                    }
                }
            }

            return res;
        }

        private bool AreItemsInListValid()
        {
            for (int i = 0; i < container.ChildCount - 1; i++)
            {
                ViewGroup itemContainer = container.GetChildAt(i).FindViewById<ViewGroup>(Resource.Id.item_container);

                for (int c = 0; c < itemContainer.ChildCount; c++)
                {
                    View view = itemContainer.GetChildAt(c);
                    if (view is InputControl && !((InputControl)view).IsValid())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);
            configuration = json;
            minItems = (int)json.Get("minItems", 0);
            maxItems = (int)json.Get("maxItems", int.MaxValue);
            error.Text = (string)json.Get("errorMessage", "");

            AddNewItem();
            AddDataEntryTracker();
        }

        private void AddDataEntryTracker()
        {
            var lastItemContainer = GetLastView().FindViewById<ViewGroup>(Resource.Id.item_container);

            for (int i = 0; i < lastItemContainer.ChildCount; i++)
            {
                lastItemContainer.GetChildAt(i).As<IControl>().DataEntered += OnNewElementNeeded;
            }
        }

        private void RemoveDataEntryTracker()
        {
            var lastItemContainer = GetLastView().FindViewById<ViewGroup>(Resource.Id.item_container);

            for (int i = 0; i < lastItemContainer.ChildCount; i++)
            {
                lastItemContainer.GetChildAt(i).As<IControl>().DataEntered -= OnNewElementNeeded;
            }
        }

        private View GetLastView()
        {
            return container.GetChildAt(container.ChildCount - 1);
        }

        void AddDeleteToLastItem()
        {
            if (container.ChildCount == 0) return;

            var lastView = GetLastView();
            lastView.FindViewById(Resource.Id.delete_button).Visibility = ViewStates.Visible;
            lastView.FindViewById(Resource.Id.divider).Visibility = ViewStates.Visible;
        }

        private void OnNewElementNeeded(object sender, EventArgs args)
        {
            // The tracker is moved off the old last item before a new one is appended, so further
            // input into the old item adds no more items.
            RemoveDataEntryTracker();
            AddDeleteToLastItem();
            AddNewItem();
            AddDataEntryTracker();
        }

        public override void Import(JsonValue data)
        {
            // Detached before the views are removed so the discarded trailing item no longer
            // triggers new items.
            RemoveDataEntryTracker();
            container.RemoveAllViews();

            // Data is an array with one object per entry; each entry gets its own item with a
            // delete button, and because the container was emptied, index c is that item.
            for (int c = 0; c < data.Count; c++)
            {
                AddNewItem();
                AddDeleteToLastItem();

                var itemContainer = container.GetChildAt(c).FindViewById<ViewGroup>(Resource.Id.item_container);

                foreach (KeyValuePair<string, JsonValue> value in data[c])
                {
                    // Keys are matched to child views by tag; unknown keys are ignored and
                    // controls with no matching key keep their defaults.
                    IControl control = (IControl)itemContainer.FindViewWithTag(value.Key);
                    if (control != null)
                    {
                        control.Import(value.Value);
                    }
                }
            }
            // The trailing empty item is added last and is the only one watched.
            AddNewItem();
            AddDataEntryTracker();
        }

        public override JsonValue AsJson()
        {
            List<JsonValue> jsonItems = new List<JsonValue>();
            for (int i = 0; i < container.ChildCount - 1; i++)
            {
                var itemContainer = container.GetChildAt(i).FindViewById<ViewGroup>(Resource.Id.item_container);

                Dictionary<string, JsonValue> jsonItem = new Dictionary<string, JsonValue>();
                for (int c = 0; c < itemContainer.ChildCount; c++)
                {
                    // Untagged children are skipped; two children with the same tag make
                    // Dictionary.Add throw ArgumentException.
                    var key = itemContainer.GetChildAt(c).Tag?.ToString();
                    if (!string.IsNullOrEmpty(key))
                    {
                        jsonItem.Add(key, itemContainer.GetChildAt(c).As<IControl>().AsJson());
                    }
                }

                jsonItems.Add(new JsonObject(jsonItem));
            }
            return new JsonArray(jsonItems);
        }

        public override void Clear()
        {
            base.Clear();
            // Reset leaves a single watched trailing item and no entries.
            RemoveDataEntryTracker();
            container.RemoveAllViews();
            AddNewItem();
            AddDataEntryTracker();
        }
    }
}
