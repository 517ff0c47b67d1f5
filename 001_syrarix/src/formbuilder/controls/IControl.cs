/*
 * Base class for form controls: a LinearLayout whose virtual members default to no configuration,
 * no import, null JSON output, no-op clearing and validation that always passes, so subclasses
 * override only what they need. Subclasses report user input through OnDataEntered, which raises
 * DataEntered.
 */
using System;
using System.Json;
using Android.Content;
using Android.Util;
using Android.Widget;
using formbuilder.validation;

namespace formbuilder.controls
{
    public abstract class IControl : LinearLayout
    {
        public event EventHandler DataEntered;

        public IControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Throws InvalidCastException if the control's context is not a FormBuilderActivity.
        /// </summary>
        protected FormBuilderActivity Activity => (FormBuilderActivity)Context;

        public virtual ValidationResult ValidateWithErrorMessages()
        {
            if (!IsValid())
            {
                return ValidationResult.INVALID;
            }
            return ValidationResult.VALID;
        }

        public virtual bool IsValid()
        {
            return true;
        }

        public virtual void Configure(JsonValue jsonConfiguration) { }

        public virtual void Import(JsonValue jsonData)
        {

        }

        public virtual JsonValue AsJson()
        {
            return null;
        }

        protected void OnDataEntered(EventArgs args)
        {
            DataEntered.RaiseIfNotNull(this, args);
        }

        public virtual void Clear() { }
    }
}
