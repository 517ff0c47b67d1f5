using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using formbuilder.controls;
using formbuilder.factories;
using System;
using Android.Util;
using System.Json;
using SyraRix.Controls;

namespace formbuilder.Fragments
{
    public class FormBuilderFragment : Fragment
    {
        /// <summary>
        /// Controls and data are stored as JSON strings in Arguments so they survive fragment
        /// recreation.
        /// </summary>
        const string KEY_JSON_CONTROLS = "jsonControls";
        const string KEY_JSON_DATA = "jsonData";
        const string KEY_TITLE = "title";
        const string ARG_READ_ONLY = "read_only";
        
        public string Title { get; private set; }
        /// <summary>
        /// Reads Arguments, so it throws if Arguments was never set; use From to build the
        /// fragment.
        /// </summary>
        public bool ReadOnly { 
            get {
                return this.Arguments.GetBoolean (ARG_READ_ONLY, false); 
            }
            set {
                this.Arguments.PutBoolean (ARG_READ_ONLY, value);
            }
        }

        /// <summary>
        /// Disables or enables a view and every nested child, so read-only mode reaches inner
        /// inputs as well.
        /// </summary>
        private void DeepSetEnabled(View view, bool enabled) {
            if(view is ViewGroup) {
                ViewGroup group = view.As<ViewGroup> ();
                for (int i = 0; i < group.ChildCount; i++) {
                    DeepSetEnabled (group.GetChildAt (i), enabled);
                }
            }
            view.Enabled = enabled;
        }

        public static FormBuilderFragment From(string title, JsonValue jsonControls, JsonValue jsonData, bool isReadOnly)
        {
            var fragment = new FormBuilderFragment();
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutString(KEY_TITLE, title);
            fragment.Arguments.PutString(KEY_JSON_CONTROLS, jsonControls.ToString());
            fragment.Arguments.PutString(KEY_JSON_DATA, jsonData.ToString());
            fragment.Arguments.PutBoolean (ARG_READ_ONLY, isReadOnly);

            // Title is also read back from Arguments in OnCreateView, as this property is not kept
            // across recreation.
            fragment.Title = title;

            return fragment;
        }

        public View CreateScrollView(LayoutInflater inflater, ViewGroup container, JsonValue controls)
        {
            var view = inflater.Inflate(Resource.Layout.FormBuilder, container, false);
            var layout = view.FindViewById<ViewGroup>(Resource.Id.FormBuilderRoot);
            // Ids start at 1000 and rise by one per control in JSON order, e.g. the third control
            // gets 1002.
            var id = 1000;

            foreach (var control in controls)
            {
		        // The factory is passed layout, and only the returned view is changed here; this
		        // loop never adds it to layout.
		        var controlView = ControlFactory.Instance.createView(inflater, layout, control);
                DeepSetEnabled(controlView, !this.ReadOnly);
                controlView.Id = id++;
            }

            return view;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var data = JsonValue.Parse(this.Arguments.GetString(KEY_JSON_DATA));
            var controls = JsonValue.Parse(this.Arguments.GetString(KEY_JSON_CONTROLS));
            Title = this.Arguments.GetString(KEY_TITLE);

            var scrollView = CreateScrollView(inflater, container, controls);
            // Data must parse as a JSON object; each key is matched against the tags of the
            // generated controls.
            ImportData(scrollView, data.As<JsonObject> ());

            return scrollView;
        }

        /// <summary>
        /// Only children with a tag are exported, keyed by that tag; two children sharing a tag
        /// make Dictionary.Add throw.
        /// </summary>
        public JsonObject ExportData()
        {
            Dictionary<string, JsonValue> dictionary = new Dictionary<string, JsonValue>();
            var layout = View.FindViewById<ViewGroup>(Resource.Id.FormBuilderRoot);

            for (var i = 0; i < layout.ChildCount; ++i)
            {
                // Assumes every child of the root is an IControl.
                var child = layout.GetChildAt(i).As<IControl>();
				if (child.As<View>().Tag != null) {
					dictionary.Add ((string)child.As<View> ().Tag, child.AsJson ());
				}
            }

            return new JsonObject(dictionary);
        }

		private void ImportData(View shellView, JsonObject data)
		{
			foreach (var shellViewIdToChildView in data)
			{
				var viewGroup = shellView.FindViewById<ViewGroup>(Resource.Id.FormBuilderRoot);
				for (var i = 0; i < viewGroup.ChildCount; ++i)
				{
					// Keys with no matching tag are ignored; read-only state is reapplied after
					// import because importing may enable views.
					if (shellViewIdToChildView.Key.Equals ((string)viewGroup.GetChildAt(i).Tag)) {
						viewGroup.GetChildAt(i).As<IControl>().Import(shellViewIdToChildView.Value);
						DeepSetEnabled(viewGroup.GetChildAt(i), !this.ReadOnly);
					}
				} 
			}
		}

        public void ImportData(JsonObject data)
        {
			ImportData (View, data);
        }

		/// <summary>
		/// Runs on every control, unlike IsValid, so all error messages appear at once.
		/// </summary>
		public void Validate() {
			var layout = View.FindViewById<ViewGroup> (Resource.Id.FormBuilderRoot);
			for (var i = 0; i < layout.ChildCount; ++i) {
               layout.GetChildAt(i).As<IControl>().ValidateWithErrorMessages();
			}
		}

		/// <summary>
		/// Stops at the first invalid control and shows no messages.
		/// </summary>
		public bool IsValid() {
			var layout = View.FindViewById<ViewGroup> (Resource.Id.FormBuilderRoot);
			for (var i = 0; i < layout.ChildCount; ++i) {
				if(!layout.GetChildAt(i).As<IControl>().IsValid())
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Only input and address controls are cleared; other control types keep their values.
        /// </summary>
        public void Reset()
        {
			var layout = View.FindViewById<ViewGroup> (Resource.Id.FormBuilderRoot);
			for (var i = 0; i < layout.ChildCount; ++i) {
                IControl control = (IControl)layout.GetChildAt(i);                

                if (control is InputControl) {
                    control.As<InputControl> ().Clear ();
                }

                if (control is PhysicalAndPostalAddress) {
                    control.As<PhysicalAndPostalAddress> ().Clear ();
                }
			}
        }

    }
}
