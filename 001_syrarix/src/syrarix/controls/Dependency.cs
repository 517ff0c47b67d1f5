/*
 * A container control that builds its child controls from its JSON configuration, then passes its
 * criteria to a factory together with its parent input control. Validation, JSON export, import
 * and clearing are all delegated to the children. Each child's Tag serves as its key in the
 * exported and imported JSON objects.
 */
using System;
using System.Collections.Generic;
using System.Json;

using Android.Content;
using Android.Util;
using Android.Widget;

using formbuilder.controls;
using formbuilder.validation;

using SyraRix.Controls.Criteria;
using SyraRix.Controls;


namespace syrarix.controls
{
	public class Dependency : IControl
	{

        public Dependency(Context context, IAttributeSet attrs)
			:base(context, attrs)
		{			
		}


		
		public override ValidationResult ValidateWithErrorMessages() 
		{
            var valid = ValidationResult.VALID;
			// Visits every child without stopping early, so each one shows its own error messages.
			// For example, results VALID, INVALID, VALID leave valid as INVALID, because a later
			// VALID never overwrites it.
			for (int i = 0; i < ChildCount; i++) {
                var controlValidationResult = GetChildAt(i).As<IControl>().ValidateWithErrorMessages(); 
				valid = controlValidationResult == ValidationResult.INVALID ? controlValidationResult : valid;
			}
			return valid;
		}

        public override bool IsValid() 
		{
			// Unlike the message variant, this returns false at the first invalid child.
			for (int i = 0; i < ChildCount; i++) {
                if (GetChildAt(i).As<IControl>().IsValid() == false) {
					return false;
				}
			}
			return true;
		}


		public override void Configure(JsonValue jsonConfiguration)
		{
            base.Configure(jsonConfiguration);
			// Tags are the keys AsJson and Import use for children, so this value becomes the
			// control's key when it sits inside another Dependency.
			this.Tag = (string)jsonConfiguration["id"];

            var children = jsonConfiguration.Get("controls", new JsonArray());

            foreach (JsonValue jsonChildControl in children) 
            {
				// The factory inflates each child with this control as its parent. A missing
				// "controls" entry yields no children.
				formbuilder.factories.ControlFactory.Instance.createControl(Android.Views.LayoutInflater.From(this.Context), this, jsonChildControl);
			}

            var jCriteria = jsonConfiguration.Get("criteria", new JsonObject());

            // Runs after the children exist. The parent is cast to InputControl, so this control
            // must sit inside one.
            CriteriaFactory.Instance.Create(this.Parent.As<InputControl>(), this, jCriteria);
		}
		
		public override JsonValue AsJson()
		{
			var jsonObj = new Dictionary<string, JsonValue>();
			
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt(i).As<IControl>();
				
				// Children without a Tag are left out of the export. Two children with the same
				// Tag make Dictionary.Add throw.
				if (child.Tag != null) {
					jsonObj.Add((string)child.Tag, child.AsJson());
				}
			}
			
            return new JsonObject(jsonObj);
		}

		public override void Import(JsonValue jsonData)
		{
			foreach (KeyValuePair<string, JsonValue> jsonKV in jsonData) 
			{
				// FindViewWithTag searches this view and its descendants. Keys with no matching
				// view are ignored.
				var view = FindViewWithTag(jsonKV.Key);
					
				if (view != null) {
						
					view.As<IControl>().Import(jsonKV.Value);
				}
			}
		}
		
		public override void Clear()
		{
			base.Clear ();
			
			for (int i = 0; i < ChildCount; i++) {
				GetChildAt(i).As<IControl>().Clear();
			}
		}
    }
}
