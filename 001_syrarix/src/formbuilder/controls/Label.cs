/*
 * Displays configured text and keeps it across view state save and restore by storing it in its
 * own Bundle.
 */
using System.Json;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace formbuilder.controls
{
    public class Label : IControl
    {
        TextView label;

        public Label(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            label = FindViewById<TextView>(Resource.Id.label);
        }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);
            label.Text = (string)json["text"];
        }

        protected override Android.OS.IParcelable OnSaveInstanceState()
        {
            // The base state is nested under super and the text stored beside it; restore unwraps
            // both, so it expects exactly this Bundle.
            var state = base.OnSaveInstanceState();
            var bundle = new Bundle();
            bundle.PutParcelable("super", state);
            bundle.PutString("text", label.Text);
            return bundle;
        }

        protected override void OnRestoreInstanceState(Android.OS.IParcelable state)
        {
            var bundle = (Bundle)state;
            base.OnRestoreInstanceState((Android.OS.IParcelable)bundle.GetParcelable("super"));
            label.Text = bundle.GetString("text");
        }

        protected override void DispatchSaveInstanceState(SparseArray container)
        {
            // Only this view's own state is frozen and thawed, so child views such as the TextView
            // do not save state separately; the text travels in this control's Bundle instead.
            DispatchFreezeSelfOnly(container);
        }

        protected override void DispatchRestoreInstanceState(SparseArray container)
        {
            DispatchThawSelfOnly(container);
        }
    }
}
