// Part of the plain stand-in of the Android framework: Android.Media.ExifInterface, reading an image file's size (no EXIF orientation is kept).
using System;
using System.IO;

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagImageLength = "ImageLength";
        public const string TagImageWidth = "ImageWidth";
        public const string TagOrientation = "Orientation";

        private readonly int _width;
        private readonly int _height;

        public ExifInterface(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException(filename);
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            Android.Graphics.BitmapFactory.DecodeFile(filename, options);
            _width = options.OutWidth;
            _height = options.OutHeight;
        }

        public virtual int GetAttributeInt(string tag, int defaultValue)
        {
            switch (tag)
            {
                case TagImageWidth: return _width > 0 ? _width : defaultValue;
                case TagImageLength: return _height > 0 ? _height : defaultValue;
                default: return defaultValue;
            }
        }
    }
}
