using System;
using System.Collections.Generic;
using System.Json;
using Android.Views;
using formbuilder.controls;

namespace formbuilder.factories
{
    /// <summary>
    /// Builds the form controls of a form's JSON: the "type" of each control (matched without
    /// regard to case) picks the layout whose root is the control's class; the control is added to
    /// its parent and then configured from the JSON, so dependencies find their parent.
    /// </summary>
    public class ControlFactory
    {
        public static readonly ControlFactory Instance = new ControlFactory();

        /// <summary>
        /// Keys match without regard to case, so "textfield" finds the TextField layout. Each
        /// layout's root must implement IControl, because Add casts it.
        /// </summary>
        readonly Dictionary<string, int> _layouts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "TextField", Resource.Layout.form_control_textfield },
            { "Email", Resource.Layout.form_control_email },
            { "PhoneNumber", Resource.Layout.form_control_phonenumber },
            { "SocialSecurity", Resource.Layout.form_control_socialsecurity },
            { "Number", Resource.Layout.form_control_number },
            { "Age", Resource.Layout.form_control_age },
            { "Page", Resource.Layout.form_control_page },
            { "FullName", Resource.Layout.form_control_fullname },
            { "Address", Resource.Layout.form_control_address },
            { "PhysicalAndPostalAddress", Resource.Layout.form_control_physicalandpostaladdress },
            { "Height", Resource.Layout.form_control_height },
            { "Sex", Resource.Layout.form_control_sex },
            { "Dropdown", Resource.Layout.form_control_dropdown },
            { "RelationDropdown", Resource.Layout.form_control_relationdropdown },
            { "Disclaimer", Resource.Layout.form_control_disclaimer },
            { "Signature", Resource.Layout.form_control_signature },
            { "ImageCapture", Resource.Layout.form_control_imagecapture },
            { "MultiSelect", Resource.Layout.form_control_multiselect },
            { "List", Resource.Layout.form_control_list },
            { "ReadOnlyTable", Resource.Layout.form_control_readonlytable },
            { "Label", Resource.Layout.form_control_label },
            { "Paragraph", Resource.Layout.form_control_paragraph },
            { "Image", Resource.Layout.form_control_image },
            { "Gap", Resource.Layout.form_control_gap },
        };

        /// <summary>
        /// An untyped entry point. The json argument must be a JsonValue, or the cast throws.
        /// </summary>
        public View createView(LayoutInflater inflater, ViewGroup parent, object json)
        {
            return createControl(inflater, parent, (JsonValue)json);
        }

        public View createControl(LayoutInflater inflater, ViewGroup parent, JsonValue json)
        {
            string type = json["type"];
            int layout;
            // An unknown type throws instead of skipping the control, so one bad entry stops the
            // whole form from being built.
            if (!_layouts.TryGetValue(type, out layout))
                throw new ArgumentException("Unknown control type: " + type);
            return Add(inflater, parent, layout, json);
        }

        public View CreateDependency(LayoutInflater inflater, ViewGroup parent, JsonValue json)
        {
            // Dependencies skip the type lookup and always use the dependency layout.
            return Add(inflater, parent, Resource.Layout.form_control_dependency, json);
        }

        View Add(LayoutInflater inflater, ViewGroup parent, int layout, JsonValue json)
        {
            // Inflating with attachToRoot false applies the parent's layout params without adding
            // the view. The next line adds it before Configure runs, so the control can reach its
            // parent while it configures itself.
            var view = inflater.Inflate(layout, parent, false);
            parent.AddView(view);
            ((IControl)view).Configure(json);
            return view;
        }
    }
}
