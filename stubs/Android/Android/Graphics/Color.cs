// Part of the plain stand-in of the Android framework: Android.Graphics.Color and Matrix.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        public static readonly Color Black = new Color(unchecked((int)0xff000000));
        public static readonly Color Blue = new Color(unchecked((int)0xff0000ff));
        public static readonly Color Gray = new Color(unchecked((int)0xff888888));
        public static readonly Color Green = new Color(unchecked((int)0xff00ff00));
        public static readonly Color Navy = new Color(unchecked((int)0xff000080));
        public static readonly Color Red = new Color(unchecked((int)0xffff0000));
        public static readonly Color Transparent = new Color(0);
        public static readonly Color White = new Color(unchecked((int)0xffffffff));

        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | b & 0xff;
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static implicit operator int(Color c) => c._argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        // "#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB" or a colour name.
        public static Color ParseColor(string colorString)
        {
            var text = colorString?.Trim() ?? throw new Java.Lang.IllegalArgumentException("Unknown color");
            if (text.StartsWith("#"))
            {
                var hex = text.Substring(1);
                // A #RGB or #ARGB form has each digit doubled here; Android's ParseColor takes
                // only six or eight digits and throws on these.
                if (hex.Length == 3 || hex.Length == 4)
                    hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
                if (hex.Length == 6)
                    hex = "ff" + hex;
                if (hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                    return new Color(unchecked((int)value));
            }
            // Only these names are known here; Android also knows cyan, magenta, yellow and
            // others.
            switch (text.ToLowerInvariant())
            {
                case "black": return Black;
                case "blue": return Blue;
                case "gray":
                case "grey": return Gray;
                case "green": return Green;
                case "navy": return Navy;
                case "red": return Red;
                case "transparent": return Transparent;
                case "white": return White;
            }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public override string ToString() => "#" + ((uint)_argb).ToString("x8");
    }

    // An affine transform, composed as Android composes pre-operations.
    public class Matrix : Java.Lang.Object
    {
        internal double A = 1, B, C, D = 1, Tx, Ty;

        private void PreConcat(double a, double b, double c, double d)
        {
            var na = A * a + C * b;
            var nb = B * a + D * b;
            var nc = A * c + C * d;
            var nd = B * c + D * d;
            A = na;
            B = nb;
            C = nc;
            D = nd;
        }

        public virtual bool PreRotate(float degrees)
        {
            var radians = degrees * Math.PI / 180;
            var cos = Math.Round(Math.Cos(radians), 12);
            var sin = Math.Round(Math.Sin(radians), 12);
            PreConcat(cos, sin, -sin, cos);
            return true;
        }

        public virtual bool PreScale(float sx, float sy)
        {
            PreConcat(sx, 0, 0, sy);
            return true;
        }

        public virtual bool PostRotate(float degrees)
        {
            var radians = degrees * Math.PI / 180;
            var cos = Math.Round(Math.Cos(radians), 12);
            var sin = Math.Round(Math.Sin(radians), 12);
            var na = cos * A - sin * B;
            var nb = sin * A + cos * B;
            var nc = cos * C - sin * D;
            var nd = sin * C + cos * D;
            A = na;
            B = nb;
            C = nc;
            D = nd;
            return true;
        }

        internal (double X, double Y) Map(double x, double y) => (A * x + C * y + Tx, B * x + D * y + Ty);
    }
}
