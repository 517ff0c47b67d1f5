/*
 * Finds views by resource id, either under a given root view or in an activity, and wraps each in
 * a ControlMap with delegates suited to its type. Each map is registered on the shared
 * ControlModelMapper and returned so the caller can set more delegates. Editable controls also
 * hook their change events to push the view's value to the model at once, while the mapper's bulk
 * methods pull model values into the views. Each value action compares before writing, so a
 * model-to-view write that fires a change event does not write the same value back.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace SyraRix.Utils.ViewMapper
{
    class MappedControlBuilder
    {
        /// <summary>
        /// Only one of _activity and _view is set, depending on which constructor ran; FindViewById
        /// picks the root from that.
        /// </summary>
        readonly Activity _activity;
        readonly ControlModelMapper _mapper;
        readonly View _view;

        public MappedControlBuilder(Activity act, ControlModelMapper mapper)
        {
            _activity = act;
            _mapper = mapper;
        }

        public MappedControlBuilder(View view, ControlModelMapper mapper)
        {
            _view = view;
            _mapper = mapper;
        }

        void Add(IControlMap map)
        {
            _mapper.Add (map);
        }

        public ControlMap<EditText> AddEditText(int resourceID, Func<string> getFromModel, Action<string> setOnModel, Func<bool> shouldBeEnabledFunc)
        {
            var view = FindViewById<EditText> (resourceID);
            var map = new ControlMap<EditText> (view)
            {
                MapFromValueAct = () => { if (view.Text != getFromModel ()) { view.Text = getFromModel (); } },
                MapToValueAct = () => { if (view.Text != getFromModel ()) { setOnModel (view.Text); } },
                ShouldBeEnabledFunc = shouldBeEnabledFunc
            };
            // Every text change pushes the text to the model through MapToValue.
            view.TextChanged += (s, e) => map.MapToValue ();
            Add (map);
            return map;
        }

        public ControlMap<CheckBox> AddCheckBox(int resourceId, Func<bool> getFromModel, Action<bool> setOnModel)
        {
            var view = FindViewById<CheckBox> (resourceId);
            var map = new ControlMap<CheckBox>(view)
            {
                MapFromValueAct = () => { if (view.Checked != getFromModel ()) { view.Checked = getFromModel (); } },
                MapToValueAct = () => { if (view.Checked != getFromModel ()) { setOnModel (view.Checked); } }
            };
            view.CheckedChange += (s, e) => map.MapToValue ();
            Add (map);
            return map;
        }

        public ControlMap<RadioGroup> AddRadioGroup(int resourceId, Func<bool> getFromModel, Action<bool> setOptions, Action<bool> setOnModel, Func<int, bool> selectionResult)
        {
            var view = FindViewById<RadioGroup>(resourceId);
            var map = new ControlMap<RadioGroup>(view)
            {
                MapFromValueAct = () => { setOptions(getFromModel()); },
                MapToValueAct = () => { }
            };
            // selectionResult turns the checked button id into the boolean passed to setOnModel,
            // with no comparison against the current model value.
            view.CheckedChange += (s, e) => setOnModel(selectionResult(e.CheckedId));
            Add(map);
            return map;
        }

        public ControlMap<TextView> AddTextView(int resourceID, Func<string> getFromModel)
        {
            var view = FindViewById<TextView> (resourceID);
            // Text views and buttons are one-way: the model sets their text and nothing writes
            // back.
            var map = new ControlMap<TextView> (view)
            {
                MapFromValueAct = () => { if (view.Text != getFromModel ()) { view.Text = getFromModel (); } }
            };
            Add (map);
            return map;
        }

        public ControlMap<Button> AddButton(int resourceID, Func<string> getFromModel)
        {
            var view = FindViewById<Button> (resourceID);
            var map = new ControlMap<Button> (view)
            {
                MapFromValueAct = () => { if (view.Text != getFromModel ()) { view.Text = getFromModel (); } }
            };
            Add (map);
            return map;
        }

        public ControlMap<Spinner> AddSpinner<T>(int resourceID, ArrayAdapter<T> adapter, Func<T> getFromModel, Action<T> setOnModel, Func<bool> shouldBeEnabledFunc)
        {
            var view = FindViewById<Spinner> (resourceID);
            // Without an adapter, the spinner keeps the one it already has, which the map's
            // actions then cast to ArrayAdapter<T>.
            if (adapter != null)
            {
                view.Adapter = adapter;
                Log.Info("renrelio", "adapter count = {0}", adapter.Count);
            }
            var map = new ControlMap<Spinner> (view)
            {
                MapFromValueAct = () =>
                {
                    var target = getFromModel ();
                    var current = view.Adapter.GetItem (view.SelectedItemPosition);
                    // The selection changes only when the model value differs from the shown item;
                    // GetPosition finds the model value's index in the adapter.
                    if (!EqualsOrBothNull(target, current))
                    {
                        var targetPosition = (adapter ?? (ArrayAdapter<T>)view.Adapter).GetPosition (target);
                        view.SetSelection(targetPosition);
                    }
                },
                MapToValueAct = () =>
                {
                     Log.Info("renrelio", "inside MapToValueAct v.SelectedItemPosition = {0}", view.SelectedItemPosition);
                     // Reads the item at the current selection and pushes it only when it differs
                     // from the model, so a selection set by MapFromValue and reported through
                     // ItemSelected is not written back.
                     var current = (adapter ?? (ArrayAdapter<T>)view.Adapter).GetItem (view.SelectedItemPosition);
                     if (!EqualsOrBothNull (getFromModel (), current))
                     {
                         setOnModel (current);
                     }
                },
                ShouldBeEnabledFunc = shouldBeEnabledFunc
            };
            view.ItemSelected += (s, e) => map.MapToValue();
            Add (map);
            return map;
        }

        private T FindViewById<T>(int resourceID) where T : View
        {
            if(null != _view)
            {
                return _view.FindViewById<T>(resourceID);
            }
            return _activity.FindViewById<T>(resourceID);
        }

        static bool EqualsOrBothNull(object o1, object o2)
        {
            // Reference equality covers both null and the same instance; otherwise the first
            // object's Equals decides, so two equal strings held as separate instances count as
            // equal.
            return o1 == o2 || (o1 != null && o1.Equals (o2));
        }
    }
}
