/*
 * Takes a photo with the device camera and holds it as a Base64 JPEG string, which AsJson exports
 * under "encoding" and Import restores. A tap launches the camera intent aimed at a temp file in
 * the public Pictures directory, keyed by the control's Tag. The result is fetched later in
 * Configure and handed to OnActivityResult. ReadCapturedBitmap downsamples, rotates and
 * recompresses the file, deletes it, and passes the encoding to UpdateImage, the one place where
 * both the shown bitmap and imageEncoding change.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Provider;
using formbuilder.validation;
using SyraRix;
using SyraRix.Controls;
using System.Json;
using System.IO;
using Android.OS;
using Android.Media;
using Android.Net;
using Environment = Android.OS.Environment;
using File = Java.IO.File;

namespace formbuilder.controls
{
	public class ImageCapture : InputControl
	{
		private const string TEMP_FILE_PREFIX = "screen_capture_temp";
		private const string TEMP_FILE_SUFFIX = ".jpg";

		/// <summary>
		/// Static, so the path set at launch is shared by every instance and still readable when
		/// the result is processed.
		/// </summary>
		private static string TEMP_FILE_PATH;

		private ImageView image;
		TextView error;

		public const string KEY_ENCODING = "encoding";

		private const int REQUEST_IMAGE_CAPTURE = 61440;

		/// <summary>
		/// Null means the placeholder icon is showing. Otherwise it holds the Base64 JPEG that is
		/// on screen.
		/// </summary>
		private string imageEncoding;

		public ImageCapture(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            image = FindViewById<ImageView>(Resource.Id.signature_display);
            image.Click += (me, ev) => OnImageClicked();
            error = FindViewById<TextView>(Resource.Id.form_control_required_error);
            InitSignatureDisplay();
        }

        private void OnImageClicked()
        {
            // The required error is hidden as soon as a capture starts. Only
            // ValidateWithErrorMessages shows it again.
            error.Visibility = ViewStates.Gone;
            var intent = new Intent(MediaStore.ActionImageCapture);
            // The camera is launched only when some activity can handle the capture intent.
            // Otherwise the tap does nothing.
            if (intent.ResolveActivity (Context.PackageManager) != null) {
				File tempFile = CreateTempImageFile();
				TEMP_FILE_PATH = tempFile.AbsolutePath;
				if (tempFile != null) {
					intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile (tempFile));
					// The Tag string passed here is the same key Configure uses to look up the
					// result.
					Activity.StartActivityFromView((string)Tag, intent, REQUEST_IMAGE_CAPTURE);
				}
            }
        }

        private File CreateTempImageFile()
        {
            return File.CreateTempFile(TEMP_FILE_PREFIX, TEMP_FILE_SUFFIX, TempFileDirectory);
        }

		private File TempFileDirectory => Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures);

		public override ValidationResult ValidateWithErrorMessages()
        {
            // The base runs first so its messages are still shown. A Required control with no
            // image then overrides the result with INVALID.
            var retVal = base.ValidateWithErrorMessages();
            var invalid = Required && imageEncoding.IsNullOrEmpty();
            if (invalid) {
                error.Visibility = ViewStates.Visible;
            }

            return invalid ? ValidationResult.INVALID : retVal;
        }

        public override bool IsValid()
        {
            return (!Required || !imageEncoding.IsNullOrEmpty()) && base.IsValid();
        }

        public override void Configure(JsonValue jsonConfiguration)
        {
            base.Configure(jsonConfiguration);
            var control = (string) Tag;
            // The pending result is stored by the activity under this control's Tag. It is
            // consumed here and then cleared, so it is applied only once.
            var result = Activity.GetActivityResult(control);
            if (result != null) {
                OnActivityResult(result);
                Activity.ClearViewResult();
            }
        }

        public void OnActivityResult (ActivityResult result)
        {
			// Only the capture request code and an OK result count. A cancelled camera leaves the
			// current image untouched.
			if (result.RequestCode == REQUEST_IMAGE_CAPTURE && result.ResultCode == Result.Ok)
			{
				ReadCapturedBitmap();
			}
		}

		private void Archive(File archive)
		{
			using (var read = new Java.IO.FileInputStream(archive))
			using (var write = new Java.IO.FileOutputStream(new File (TempFileDirectory, "capture.jpg"))) {
				var buff = new byte[1024];
				int len;
				// The copy goes in chunks of up to 1024 bytes and ends when Read returns zero or
				// less.
				while ((len = read.Read (buff)) > 0) {
					write.Write (buff, 0, len);
				}
			}
		}

		private void ReadCapturedBitmap()
		{
			var options = new BitmapFactory.Options();
			options.InJustDecodeBounds = true;
			using (var result = BitmapFactory.DecodeFile(TEMP_FILE_PATH, options))
			{
			}
			// A sample size of 4 keeps every fourth pixel in each direction, so a 4000×3000 photo
			// decodes as 1000×750.
			options.InSampleSize = 4;
			options.InJustDecodeBounds = false;
			using (var decodedSampledBitmap = BitmapFactory.DecodeFile(TEMP_FILE_PATH, options))
			{
				int orientation = new ExifInterface(TEMP_FILE_PATH).GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);
				int width = decodedSampledBitmap.Width;
				int height = decodedSampledBitmap.Height;
				var matrix = new Matrix();
				// EXIF orientation 6 adds a 90 degree rotation, 3 adds 180 and 8 adds 270. Any
				// other value leaves the matrix as identity, so the bitmap is copied unrotated.
				switch (orientation)
				{
					case 6:
						matrix.PreRotate(90);
						break;
					case 3:
						matrix.PreRotate(180);
						break;
					case 8:
						matrix.PreRotate(270);
						break;
				}


				using (var rotatedDecodedSampledBitmap =
					Bitmap.CreateBitmap(decodedSampledBitmap, 0, 0, decodedSampledBitmap.Width,
						decodedSampledBitmap.Height, matrix, true))
				{
					using (var compressedImageBitmap = new MemoryStream())
					{
						// The image is re-encoded as JPEG at quality 90. These bytes, in Base64,
						// are what becomes imageEncoding.
						rotatedDecodedSampledBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, compressedImageBitmap);
						var encoding = compressedImageBitmap.ToArray();

						Android.Util.Log.Info("ImageCapture", "Compressed Image Size: " + encoding.Length + " bytes");

						var b64ImageEncoding = Base64.EncodeToString(encoding, Base64Flags.Default);

						// The temp file is deleted once its contents live in the encoding.
						new File(TEMP_FILE_PATH).Delete();

						UpdateImage(b64ImageEncoding);
					}
					decodedSampledBitmap.Recycle();
					rotatedDecodedSampledBitmap.Recycle();
				}
			}
		}

        public override void Import(JsonValue jsonData)
        {
            base.Import(jsonData);
            if (jsonData.ContainsKey(KEY_ENCODING)) {
                UpdateImage((string)jsonData[KEY_ENCODING]);
            }
        }

        private void UpdateImage (string newEncoding)
        {
			// An identical encoding is a no-op. This is also how Clear on an already empty control
			// avoids reloading the icon.
			if (newEncoding == imageEncoding) {
				return;
			}

			BitmapFactory.Options options;
			options = new BitmapFactory.Options();
			options.InDither = false;                     //Disable Dithering mode
			options.InPurgeable = true;                   //Tell to gc that whether it needs free memory, the Bitmap can be cleared
			options.InInputShareable = true;              //Which kind of reference will be used to recover the Bitmap data after being clear, when it will be used in the future
			options.InTempStorage = new byte[32 * 1024];  //Allocate some temporal memory for decoding

			// Decoding for display uses half the width and height of the stored image. The stored
			// encoding itself keeps full size.
			options.InSampleSize = 2;					

			DisposeDrawable(() => {

				if (newEncoding != null) {
					var encodingBytes = Base64.Decode(newEncoding, Base64Flags.Default);
					var bitmap = BitmapFactory.DecodeByteArray(encodingBytes, 0, encodingBytes.Length, options);
					image.SetImageBitmap (bitmap);
				} else {
					image.SetImageResource(Resource.Drawable.camera_icon_black);
				}
				// The encoding is assigned inside the action, after the new image is set, because
				// DisposeDrawable checks the old value before the action runs.
				imageEncoding = newEncoding;
			});
        }

		public void DisposeDrawable (Action a) {
			// The old drawable is captured only when imageEncoding is set, meaning it came from a
			// decoded bitmap and not from the placeholder resource. It is disposed after the
			// replacement is shown.
			var d = imageEncoding != null ? image.Drawable : null;
			a.RaiseIfNotNull ();
			d?.Dispose ();
		}

        public override JsonValue AsJson()
        {
			var retVal = base.AsJson().As<JsonObject>();
			// An empty control writes no "encoding" key at all. Import likewise updates only when
			// the key is present.
			if (!imageEncoding.IsNullOrEmpty())
			{
				retVal.Add(KEY_ENCODING, imageEncoding);
			}
            return retVal;
        }

        public override void Clear()
        {
            base.Clear();
            // Passing null shows the camera icon and sets imageEncoding back to null.
            UpdateImage(null);
        }

		private void InitSignatureDisplay()
		{
			image.SetImageResource(Resource.Drawable.camera_icon_black);
		}
	}
}
