// Part of the plain stand-in of the Android framework: stands in for ZXing.Net.Mobile's BarcodeWriter, encoding with the ZXing.Net package into an Android bitmap.
using ZXing.Common;

namespace ZXing.Mobile
{
    public class BarcodeWriter
    {
        public BarcodeFormat Format { get; set; }

        public EncodingOptions Options { get; set; } = new EncodingOptions();

        public global::Android.Graphics.Bitmap Write(string contents)
        {
            var matrix = new MultiFormatWriter().encode(contents, Format, Options.Width, Options.Height, Options.Hints);
            var bitmap = global::Android.Graphics.Bitmap.CreateBitmap(matrix.Width, matrix.Height, global::Android.Graphics.Bitmap.Config.Argb8888);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    bitmap.SetPixel(x, y, matrix[x, y] ? global::Android.Graphics.Color.Black : global::Android.Graphics.Color.White);
            return bitmap;
        }
    }
}
