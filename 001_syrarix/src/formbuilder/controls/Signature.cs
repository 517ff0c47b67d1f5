/*
 * Signature field: a tap opens a dialog with a drawing pad, and OK turns the drawing into a Bitmap
 * shown in place of the placeholder. The bitmap goes to JSON as Base64 PNG under "value" and comes
 * back through Import. All visible changes go through the Image property, which raises
 * OnDataEntered, swaps the shown bitmap and hides the error.
 */
using System;
using Android.App;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Content;
using SignaturePad;
using SyraRix.Controls;
using System.Json;
using System.IO;


using formbuilder.validation;

namespace formbuilder.controls
{
	public class Signature : InputControl
	{
		private Bitmap image;
		private Bitmap Image
		{
			get { return image; }
			set
			{
				// Only a new reference counts. The previous bitmap is disposed after the display
				// has been switched to the new one.
				if (image != value)
				{
					OnDataEntered (null);
					signatureDisplay.SetImageBitmap(value);
					if (image != null) image.Dispose();
					image = value;
					error.Visibility = ViewStates.Gone;
				}
			}
		}

		private ImageView signatureDisplay;
		private SignaturePadView dialogView;

		TextView error;

		public Signature(Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
			signatureDisplay = FindViewById<ImageView>(Resource.Id.signature_display);
			signatureDisplay.Click += (me, ev) => OnSignatureDisplayClicked();
			error = FindViewById<TextView>(Resource.Id.form_control_required_error);
			InitSignatureDisplay();
		}

		private void OnSignatureDisplayClicked()
		{
			((FormBuilderActivity)Context).SaveAndStoreInDatabase();
			// Sizes come from the screen, so a 1080×1920 display gives a 1026×864 dialog window.
			int width = (int) (0.95 * Resources.DisplayMetrics.WidthPixels);
			int height = (int) (0.45 * Resources.DisplayMetrics.HeightPixels);
			dialogView = new SignaturePadView(Context);
			dialogView.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 400);
			dialogView.SetBackgroundColor(Color.White);
			dialogView.StrokeColor = Color.Navy;
			dialogView.StrokeWidth = 3;
			new AlertDialog.Builder(Context)
				.SetView(dialogView)
				.SetPositiveButton(Android.Resource.String.Ok, OnImageSave)
				.SetNegativeButton(Android.Resource.String.Cancel, OnSignatureCancel)
				.SetTitle(Label.Text)
				.SetCancelable(false)
				.Show()
				.Window.SetLayout(width, height);
		}

		private void OnImageSave(object sender, DialogClickEventArgs args)
		{
			if (dialogView != null) {
				Image = dialogView.GetImage(Color.Navy, Color.White, true);
			}
			dialogView = null;
		}

		private void OnSignatureCancel(object sender, DialogClickEventArgs args)
		{
			dialogView = null;
		}

		public override ValidationResult ValidateWithErrorMessages()
		{
			// The error is hidden first, so a valid control clears an earlier message. The base
			// result is returned unless Required finds no image.
			error.Visibility = ViewStates.Gone;
			var retVal = base.ValidateWithErrorMessages();
			if (Required)
			{
				if (Image == null)
				{
					error.Visibility = ViewStates.Visible;
					return ValidationResult.INVALID;
				}
			}
			return retVal;
		}

		public override bool IsValid()
		{
			return base.IsValid() && (!Required || Image != null);
		}
			
		public override void Configure(JsonValue json)
		{
			base.Configure(json);
		}

		public override void Clear()
		{
			base.Clear();
			InitSignatureDisplay();
		}

		private void InitSignatureDisplay()
		{
			// The backing field is written here, not the Image property, so resetting raises no
			// OnDataEntered and leaves the error as it is.
			image = null;
			signatureDisplay.SetImageResource(Resource.Drawable.new_signature_field);
		}

		public override void Import(JsonValue jsonData)
		{
			base.Import(jsonData);
			var base64Encoding = (string)jsonData.Get("value", "");
			// A missing or empty "value" keeps the current signature. A non-empty one goes through
			// Image, which raises OnDataEntered.
			if (!base64Encoding.IsNullOrEmpty())
			{
				var encoding = Base64.Decode(base64Encoding, Base64Flags.Default);
				Image = BitmapFactory.DecodeByteArray(encoding, 0, encoding.Length);
			}
		}

		public override JsonValue AsJson()
		{
			var retVal = base.AsJson().As<JsonObject>();
			if (image != null)
			{
				var tmp = new MemoryStream();
				image.Compress(Bitmap.CompressFormat.Png, 100, tmp);
				var encoding = tmp.ToArray();
				retVal["value"] = Base64.EncodeToString(encoding, Base64Flags.Default);
			}
			else
			{
				// No signature is written as an empty string, which Import treats as "no image".
				retVal["value"] = "";
			}

			return retVal;
		}
	}
}
