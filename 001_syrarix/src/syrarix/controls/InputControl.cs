/*
 * Builds a labeled form input from a JSON configuration and hands validation, import, export and
 * clearing to its direct Dependency child views. Label is found in OnFinishInflate, so Configure
 * needs the view to be inflated first. Each dependency operation picks children by a different
 * visibility rule: validation skips only Gone children, while export keeps only Visible, tagged
 * ones.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using formbuilder.controls;
using formbuilder.factories;
using formbuilder.validation;
using Java.Lang;
using syrarix.controls;
using System.Collections.Generic;
using System.Json;
using static Android.Views.ViewStates;
using Object = Java.Lang.Object;

namespace SyraRix.Controls {

    public class InputControl : IControl {

        public bool Required { get; set; }
        protected TextView Label { get; private set; }

        public InputControl(Context context, IAttributeSet attrs) : base(context, attrs) {
        }

        protected override void OnFinishInflate() {
            base.OnFinishInflate();
            // ConfigureLabel writes to this field, so calling Configure before inflation finishes
            // would hit a null Label.
            Label = FindViewById<TextView>(Resource.Id.LabelTextView);
        }

        public override ValidationResult ValidateWithErrorMessages() {
            return ValidateDependenciesWithErrorMessages();
        }

        public override bool IsValid() {
            return DependenciesAreValid();
        }

        public override void Configure(JsonValue jsonConfiguration) {
            base.Configure(jsonConfiguration);
            Required = jsonConfiguration.Get("required", false);
            // The configured id becomes this view's tag; with no "id" key, Tag is set to null.
            Tag = (string)jsonConfiguration.Get("id", null);
            ConfigureLabel(jsonConfiguration);
            ConfigureDependencies(jsonConfiguration);
            RequestLayout();
        }

        void ConfigureLabel(JsonValue json) {
            var labelText = json.Get("label", "");
            if (!string.IsNullOrWhiteSpace(labelText)) {
                Label.Text = labelText;
            } else {
                // Invisible hides the label container but keeps its layout space, unlike Gone.
                FindViewById(Resource.Id.LabelContainer).Visibility = Invisible;
            }
        }

        public override void Import(JsonValue jsonData) {
            ImportDependencies(jsonData);
        }

        public override JsonValue AsJson() {
            return DependenciesAsJson();
        }

        ValidationResult ValidateDependenciesWithErrorMessages() {
            // Starts VALID and becomes INVALID once any checked child reports INVALID. Every child
            // is still asked, so each can show its own message; for child results VALID, INVALID,
            // VALID the method returns INVALID.
            var baseValidation = ValidationResult.VALID;
            for (var i = 0; i < ChildCount; i++) {
                var v = GetChildAt(i);
                if (v is Dependency && v.Visibility != Gone) {
                    ValidationResult result = ((Dependency)v).ValidateWithErrorMessages();
                    baseValidation = result == ValidationResult.INVALID ? result : baseValidation;
                }
            }
            return baseValidation;
        }

        bool DependenciesAreValid() {
            for (var i = 0; i < ChildCount; i++) {
                var v = GetChildAt(i);
                // Unlike the message variant, this stops at the first failing child; Invisible
                // children are still checked.
                if (v is Dependency && v.Visibility != Gone && !((Dependency)v).IsValid()) {
                    return false;
                }
            }
            return true;
        }

        void ConfigureDependencies(JsonValue json) {
            foreach (JsonValue dependecyJson in json.Get("dependencies", new JsonArray())) {
                ControlFactory.Instance.CreateDependency(LayoutInflater.From(Context), this, dependecyJson);
            }
        }

        void ImportDependencies(JsonValue json) {
            // Each key of the imported object is treated as a tag. Keys with no matching
            // Dependency view are silently skipped.
            foreach (KeyValuePair<string, JsonValue> dependecyJson in json) {
                View dependency = FindViewWithTag(dependecyJson.Key);
                if (dependency != null && dependency is Dependency) {
                    ((Dependency)dependency).Import(dependecyJson.Value);
                }
            }
        }

        JsonValue DependenciesAsJson() {
            var dependencies = new Dictionary<string, JsonValue>();
            for (var i = 0; i < ChildCount; i++) {
                var dependency = GetChildAt(i) as Dependency;
                // Export is stricter than validation: Invisible children and untagged children are
                // left out. Two children sharing a tag make Dictionary.Add throw.
                if (dependency != null && dependency.Tag != null && dependency.Visibility == Visible) {
                    dependencies.Add((string)dependency.Tag, dependency.AsJson());
                }
            }
            return new JsonObject(dependencies);
        }

        public override void Clear() {
            for (int i = 0; i < ChildCount; i++) {
                var child = GetChildAt(i);
                // Dependencies without a tag are not cleared.
                if (child.Tag != null && child is Dependency) {
                    ((Dependency)child).Clear();
                }
            }
        }
    }
}
