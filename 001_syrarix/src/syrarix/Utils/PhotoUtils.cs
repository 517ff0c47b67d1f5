using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Java.IO;

namespace SyraRix.Utils
{
	public static class PhotoUtils
	{
		/// <summary>
		/// Every call writes the same preview file name, so each preview overwrites the previous
		/// one before the viewer activity starts.
		/// </summary>
		public static void PreviewPhoto(Context context, string imageEncoding)
		{
			if (!string.IsNullOrEmpty(imageEncoding))
			{
				var newFile = PhotoUtils.GetImageFileFromEncoding (imageEncoding, IntentConstants.PHOTO_PREVIEW_FILE_NAME);
				if (newFile != null)
				{
					var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
					intent.SetDataAndType (Android.Net.Uri.Parse ("file:///" + newFile.AbsolutePath), "image/*");
					context.StartActivity (intent);
				}
			}
		}

		/// <summary>
		/// Same as the overload above, but it returns the intent to the caller instead of starting
		/// it; it returns null for an empty encoding.
		/// </summary>
		public static Intent PreviewPhoto(string imageEncoding)
		{
			if (!string.IsNullOrEmpty (imageEncoding)) 
			{
				var newFile = PhotoUtils.GetImageFileFromEncoding (imageEncoding, IntentConstants.PHOTO_PREVIEW_FILE_NAME);
				if ( newFile!=null )
				{
					var intent = new Android.Content.Intent (Android.Content.Intent.ActionView);
					intent.SetDataAndType (Android.Net.Uri.Parse ("file:///" + newFile.AbsolutePath), "image/*");

					return intent;
				}
			}
			return null;
		}

		public static Java.IO.File CreateTempImageFile ()
		{
			return Java.IO.File.CreateTempFile (IntentConstants.TEMP_FILE_PREFIX, IntentConstants.TEMP_FILE_SUFFIX, TempFileDirectory);
		}

		/// <summary>
		/// Only builds the path with the suffix appended; nothing is created on disk until
		/// GetImageFile writes to it, and an existing file of that name is overwritten.
		/// </summary>
		public static Java.IO.File CreateImageFile(string fileName)
		{
			return new Java.IO.File (TempFileDirectory, fileName + IntentConstants.TEMP_FILE_SUFFIX);
		}

		/// <summary>
		/// Returns true as soon as the file is written and the scan broadcast is sent; the
		/// broadcast itself is not awaited or confirmed.
		/// </summary>
		public static bool SavePhoto(string imageEncoding, string fileName, Context context)
		{
			if (!string.IsNullOrEmpty (imageEncoding)) 
			{
				Java.IO.File newFile = GetImageFileFromEncoding (imageEncoding, fileName);
				if (newFile != null) 
				{
					AddPhotoToGallery (newFile.AbsolutePath, context);
					return true;
				}
			}

			return false;
		}

		public static bool SavePhoto(byte[] image, string fileName, Context context)
		{
			if (image != null) 
			{
				var newFile = GetImageFile(image, fileName);
				if (newFile != null)
				{
					AddPhotoToGallery (newFile.AbsolutePath, context);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null or empty file name falls back to "image", so unnamed saves share one file.
		/// </summary>
		static Java.IO.File GetImageFileFromEncoding(string imageEncoding, string fileName)
		{
			if (string.IsNullOrEmpty (fileName)) {
				fileName = "image";
			}

			return GetImageFile (Base64.Decode (imageEncoding, Base64Flags.Default), fileName);

		}

		static Java.IO.File GetImageFile(byte[] image, string fileName)
		{
			if (string.IsNullOrEmpty (fileName)) {
				fileName = "image";
			}

			Java.IO.File newFile = PhotoUtils.CreateImageFile (fileName);

			// The bytes must decode as an image, because DecodeByteArray returns null otherwise;
			// the original bytes are re-encoded rather than copied as they are.
			using (var originalImage = BitmapFactory.DecodeByteArray(image, 0, image.Length))
			using (var stream = new MemoryStream ()) 
			{
				originalImage.Compress (Bitmap.CompressFormat.Jpeg, 100, stream);

				using (var fileOutputStream = new FileOutputStream (newFile))
				{
					fileOutputStream.Write (stream.ToArray ());
				}
			}

			return newFile;
		}

		/// <summary>
		/// Returns the "_data" column of the first row for the URI, or null when the query yields
		/// no cursor.
		/// </summary>
		public static string GetPathToImage(Android.Net.Uri uri, Activity activity)
		{
			string doc = null;
			var proj = new[] { "_data" };

			using (var cursor = activity.ManagedQuery(uri, proj, null, null, null))
			{
				if (cursor != null) 
				{
					var column_index = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
					cursor.MoveToFirst ();
					doc = cursor.GetString (column_index);	
				}
			}

			return doc;
		}

		/// <summary>
		/// Asks the media scanner to index the file so that it appears in gallery apps.
		/// </summary>
		static void AddPhotoToGallery(string filePath, Context context)
		{
			var mediaScanIntent = new Intent (Intent.ActionMediaScannerScanFile);
			var contentUri = Android.Net.Uri.FromFile (new Java.IO.File (filePath));
			mediaScanIntent.SetData (contentUri);
			context.SendBroadcast (mediaScanIntent);
		}

		public static Java.IO.File TempFileDirectory
		{
			get { return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures); }
		}

		/// <summary>
		/// Maps the EXIF orientation to clockwise degrees; a missing tag defaults to Normal, and
		/// any other value, including mirrored ones, gives 0.
		/// </summary>
		public static int GetDegreesOfRotation(this ExifInterface @this)
		{
			switch (@this.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal))
			{
				case (int)Orientation.Rotate90:
					return 90;
				case (int)Orientation.Rotate180:
					return 180;
				case (int)Orientation.Rotate270:
					return 270;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Taking the smaller of the two samples keeps the decoded image at least as large as the
		/// target in both dimensions.
		/// </summary>
		public static int CalculateSampleSize(int sourceHeight, int sourceWidth, int targetHeight, int targetWidth)
		{
			int heightSampleSize = CalculateSampleSizeForSingleDimension(sourceHeight, targetHeight);
			int widthSampleSize = CalculateSampleSizeForSingleDimension(sourceWidth, targetWidth);

			return Math.Min(heightSampleSize, widthSampleSize);
		}

		/// <summary>
		/// Returns the largest power of two not above source/target; for example, 5000/1000 = 5
		/// walks 1, 2, 4, 8 and returns 4. A ratio of 0 becomes 1, and a target of 0 throws
		/// DivideByZeroException.
		/// </summary>
		static int CalculateSampleSizeForSingleDimension(int source, int target)
		{
			int sampleSizeForDimension = source / target;
			sampleSizeForDimension = sampleSizeForDimension != 0 ? sampleSizeForDimension : 1;

			int powerOfTwo = 1;
			while (sampleSizeForDimension >= powerOfTwo)
				powerOfTwo *= 2;

			return powerOfTwo / 2;
		}

		public static float GetScalingFactor(double target, double source)
		{
			return (float) (target / source);
		}

		/// <summary>
		/// Uses JPEG quality 90, and Default flags insert line breaks into the output.
		/// </summary>
		public static string EncodeToBase64(this Bitmap result)
		{
			var baos = new MemoryStream();
			result.Compress(Bitmap.CompressFormat.Jpeg, 90, baos);
			return Base64.EncodeToString(baos.ToArray(), Base64Flags.Default);
		}

		public static Bitmap DecodeFromBase64(this string encoding, BitmapFactory.Options options)
		{
			var decodedBytes = Base64.Decode(encoding, Base64Flags.Default);
			return BitmapFactory.DecodeByteArray(decodedBytes, 0, decodedBytes.Length, options);
		}

		public static Bitmap DecodeFromBase64(this string encoding)
		{
			return encoding.DecodeFromBase64(new BitmapFactory.Options
			{
				InDither = false,
				InPurgeable = true,
				InInputShareable = true,
				InTempStorage = new byte[32 * 1024]
			});
		}

		/// <summary>
		/// height and width describe the source file's size; they are passed in by the caller, not
		/// read from the file.
		/// </summary>
		public static Bitmap GetSampledBitmap(this string filepath, int height, int width, int targetHeight, int targetWidth)
		{
			var options = new BitmapFactory.Options { InSampleSize = CalculateSampleSize(height, width, targetHeight, targetWidth) };
			return BitmapFactory.DecodeFile(filepath, options);
		}

		public static Bitmap Transform(this Bitmap source, int degrees, float widthFactor, float heightFactor)
		{
			// Pre-concatenation makes the matrix Scale·Rotate, so pixels are rotated first and
			// then scaled. The final true enables bilinear filtering.
			var matrix = new Matrix();
			matrix.PreScale(widthFactor, heightFactor);
			matrix.PreRotate(degrees);

			return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
		}

		public static Bitmap CreateScaledAndRotatedImage(this string filepath, int maxSize)
		{
			var exif = new ExifInterface(filepath);

			// Missing size tags default to 1, so the later ratios stay finite.
			int imageHeight = exif.GetAttributeInt(ExifInterface.TagImageLength, 1);
			int imageWidth = exif.GetAttributeInt(ExifInterface.TagImageWidth, 1);
			int degreesOfRotation = exif.GetDegreesOfRotation();

			int maxHeight = maxSize;
			int maxWidth = maxSize;
			//determine if we should scale the height or the width of the image
			float heightScalingFactor = GetScalingFactor(maxHeight, imageHeight);
			float widthScalingFactor = GetScalingFactor(maxWidth, imageWidth);

			// The dimension whose factor is smaller is held at maxSize and the other is made
			// proportional. For example, a 4000 wide by 3000 high image with maxSize 1000 gives
			// factors 0.33 and 0.25, so maxHeight becomes 3000/4000·1000 = 750.
			if (heightScalingFactor > widthScalingFactor)
			{
				maxHeight = Convert.ToInt32((((double) imageHeight / (double) imageWidth) * maxWidth));
			}
			else
			{
				maxWidth = Convert.ToInt32((((double) imageWidth / (double) imageHeight) * maxHeight));
			}

			// In that example both dimensions sample at 4, giving a 1000 by 750 bitmap, so both
			// rescale factors are 1.0 and only the rotation changes the result.
			using (var bitmap = filepath.GetSampledBitmap(imageHeight, imageWidth, maxHeight, maxWidth))
			{
				float widthScalingFactor2 = GetScalingFactor(maxWidth, bitmap.Width);
				float heightScalingFactor2 = GetScalingFactor(maxHeight, bitmap.Height);

				return bitmap.Transform(degreesOfRotation, widthScalingFactor2, heightScalingFactor2);
			}
		}

		/// <summary>
		/// Decodes with default options and returns null when the bytes are not an image.
		/// </summary>
		public static Bitmap GetImageFromBytes(byte[] imageBytes)
		{
            return BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
		}
	}
}
