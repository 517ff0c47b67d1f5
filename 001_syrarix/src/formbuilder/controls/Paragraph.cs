/*
 * Read-only label whose text comes from the "text" entry of its configuration. It saves and
 * restores that text itself in a Bundle that wraps the parent's state.
 */
using System;
using System.Json;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;

namespace formbuilder.controls
{
	public class Paragraph : IControl
	{
		private TextView label;

		public Paragraph(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
			label = FindViewById<TextView>(Resource.Id.form_control_paragraph_text);
		}

		public override void Configure(JsonValue json)
		{
			base.Configure(json);
			label.Text = (string)json["text"];
		}

		protected override IParcelable OnSaveInstanceState()
		{
			var superSate = base.OnSaveInstanceState();
			var retVal = new Bundle();
			// The parent's state is nested under "super" so OnRestoreInstanceState can hand
			// exactly that parcelable back to the base.
			retVal.PutParcelable("super", superSate);
			retVal.PutString("text", label.Text);
			return retVal;
		}

		protected override void OnRestoreInstanceState(IParcelable state)
		{
			var casted = (Bundle) state;
			base.OnRestoreInstanceState(casted.GetParcelable("super"));
			label.Text = casted.GetString("text");
		}

		/// <summary>
		/// Only this view's own state is frozen or thawed, not its children's. The label's text
		/// therefore comes back through the Bundle above.
		/// </summary>
		protected override void DispatchSaveInstanceState(SparseArray container)
		{
			base.DispatchFreezeSelfOnly(container);
		}

		protected override void DispatchRestoreInstanceState(SparseArray container)
		{
			base.DispatchThawSelfOnly(container);
		}
	}
}
