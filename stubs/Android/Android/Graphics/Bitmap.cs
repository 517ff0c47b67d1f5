// Part of the plain stand-in of the Android framework: bitmaps as ARGB pixel arrays, written and read as PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly int[] _pixels;

        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            _pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public bool IsRecycled { get; private set; }

        /// <summary>
        /// There is no bounds check of its own, so an x past Width reads from the next row, while
        /// Android throws IllegalArgumentException.
        /// </summary>
        public int GetPixel(int x, int y) => _pixels[y * Width + x];

        /// <summary>
        /// This stub writes to any bitmap, decoded ones included, while Android throws
        /// IllegalStateException for an immutable bitmap; an x past Width lands in the next row.
        /// </summary>
        public void SetPixel(int x, int y, int color) => _pixels[y * Width + x] = color;

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                Array.Copy(pixels, offset + row * stride, _pixels, (y + row) * Width + x, width);
        }

        public void EraseColor(int color)
        {
            for (int i = 0; i < _pixels.Length; i++)
                _pixels[i] = color;
        }

        /// <summary>
        /// This only sets the flag and the pixels stay readable, while Android throws
        /// IllegalStateException on reading pixels of a recycled bitmap.
        /// </summary>
        public void Recycle() => IsRecycled = true;

        /// <summary>
        /// This stub ignores the config: every bitmap stores full ARGB, so an Rgb565 bitmap keeps
        /// alpha and all colour bits, unlike in Android.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            return new Bitmap(width, height);
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

        // The region of the source, transformed by the matrix (rotations and scales), nearest pixel.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
            m = m ?? new Matrix();
            var corners = new[] { m.Map(0, 0), m.Map(width, 0), m.Map(0, height), m.Map(width, height) };
            var minX = corners.Min(c => c.X);
            var minY = corners.Min(c => c.Y);
            var newWidth = Math.Max(1, (int)Math.Round(corners.Max(c => c.X) - minX));
            var newHeight = Math.Max(1, (int)Math.Round(corners.Max(c => c.Y) - minY));
            var result = new Bitmap(newWidth, newHeight);
            var det = m.A * m.D - m.B * m.C;
            for (int ty = 0; ty < newHeight; ty++)
            {
                for (int tx = 0; tx < newWidth; tx++)
                {
                    var dx = tx + 0.5 + minX - m.Tx;
                    var dy = ty + 0.5 + minY - m.Ty;
                    var sx = (int)Math.Floor((m.D * dx - m.C * dy) / det);
                    var sy = (int)Math.Floor((-m.B * dx + m.A * dy) / det);
                    if (sx >= 0 && sy >= 0 && sx < width && sy < height)
                        result._pixels[ty * newWidth + tx] = source._pixels[(y + sy) * source.Width + x + sx];
                }
            }
            return result;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var m = new Matrix();
            m.PreScale((float)dstWidth / src.Width, (float)dstHeight / src.Height);
            return CreateBitmap(src, 0, 0, src.Width, src.Height, m, filter);
        }

        // Every format is written as PNG: the pixels survive, the quality is ignored.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var bytes = PngCodec.Encode(Width, Height, _pixels);
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        internal static Bitmap FromPixels(int width, int height, int[] pixels)
        {
            var bitmap = new Bitmap(width, height);
            Array.Copy(pixels, bitmap._pixels, pixels.Length);
            return bitmap;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public static readonly CompressFormat Webp = new CompressFormat("WEBP");

            private readonly string _name;

            private CompressFormat(string name)
            {
                _name = name;
            }

            public override string ToString() => _name;
        }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
            public static readonly Config Rgb565 = new Config();

            private Config()
            {
            }
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName))
                return null;
            var data = File.ReadAllBytes(pathName);
            return DecodeByteArray(data, 0, data.Length, opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        // PNG decodes to its pixels; JPEG gives its size with blank pixels; anything else gives null.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            var size = PngCodec.ReadSize(bytes) ?? JpegSize(bytes);
            if (size == null)
                return null;
            var (width, height) = size.Value;
            var mime = PngCodec.IsPng(bytes) ? "image/png" : "image/jpeg";
            var sample = Math.Max(1, opts?.InSampleSize ?? 1);
            sample = 1 << (int)Math.Floor(Math.Log(sample, 2));
            if (opts != null)
            {
                opts.OutWidth = width / sample;
                opts.OutHeight = height / sample;
                opts.OutMimeType = mime;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            var pixels = PngCodec.IsPng(bytes) ? PngCodec.Decode(bytes) : null;
            var bitmap = Bitmap.FromPixels(width, height, pixels ?? Enumerable.Repeat(unchecked((int)0xff808080), width * height).ToArray());
            return sample == 1 ? bitmap : Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, width / sample), Math.Max(1, height / sample), false);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                var data = memory.ToArray();
                return DecodeByteArray(data, 0, data.Length);
            }
        }

        // A drawable's own PNG file, or a small blank image for art that has none.
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            var path = Android.Content.Res.ResourceTable.FindFile("drawable", id);
            if (path != null && path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) && DecodeFile(path) is Bitmap bitmap)
                return bitmap;
            return Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888);
        }

        private static (int, int)? JpegSize(byte[] data)
        {
            if (data.Length < 4 || data[0] != 0xff || data[1] != 0xd8)
                return null;
            var i = 2;
            while (i + 9 < data.Length)
            {
                if (data[i] != 0xff)
                    return null;
                var marker = data[i + 1];
                var length = data[i + 2] << 8 | data[i + 3];
                if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc)
                    return (data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
                i += 2 + length;
            }
            return null;
        }

        public class Options : Java.Lang.Object
        {
            public bool InDither;
            public bool InInputShareable;
            public bool InJustDecodeBounds;
            public bool InPurgeable;
            public int InSampleSize;
            public byte[] InTempStorage;
            public int OutHeight;
            public string OutMimeType;
            public int OutWidth;
        }
    }

    // PNG: written as 8-bit RGBA; read for 8-bit grey, RGB, palette, grey-alpha and RGBA images without interlace.
    internal static class PngCodec
    {
        private static readonly byte[] _signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static readonly uint[] _crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static bool IsPng(byte[] data) => data.Length > 8 && data.Take(8).SequenceEqual(_signature);

        public static (int, int)? ReadSize(byte[] data) => IsPng(data) && data.Length >= 24 ? (ReadInt(data, 16), ReadInt(data, 20)) : ((int, int)?)null;

        private static int ReadInt(byte[] data, int offset) => data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];

        public static byte[] Encode(int width, int height, int[] pixels)
        {
            var raw = new byte[height * (1 + width * 4)];
            var p = 0;
            for (int y = 0; y < height; y++)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var argb = pixels[y * width + x];
                    raw[p++] = (byte)(argb >> 16);
                    raw[p++] = (byte)(argb >> 8);
                    raw[p++] = (byte)argb;
                    raw[p++] = (byte)(argb >> 24);
                }
            }
            using (var output = new MemoryStream())
            {
                output.Write(_signature, 0, 8);
                var header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;
                header[9] = 6;
                WriteChunk(output, "IHDR", header);
                WriteChunk(output, "IDAT", Zlib(raw));
                WriteChunk(output, "IEND", new byte[0]);
                return output.ToArray();
            }
        }

        private static void WriteInt(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            var length = new byte[4];
            WriteInt(length, 0, data.Length);
            output.Write(length, 0, 4);
            var typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, data.Length);
            var crc = 0xffffffffu;
            foreach (var b in typeBytes.Concat(data))
                crc = _crcTable[(crc ^ b) & 0xff] ^ (crc >> 8);
            var crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)~crc);
            output.Write(crcBytes, 0, 4);
        }

        private static byte[] Zlib(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9c);
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                    deflate.Write(data, 0, data.Length);
                uint a = 1, b = 0;
                foreach (var d in data)
                {
                    a = (a + d) % 65521;
                    b = (b + a) % 65521;
                }
                var adler = new byte[4];
                WriteInt(adler, 0, (int)(b << 16 | a));
                output.Write(adler, 0, 4);
                return output.ToArray();
            }
        }

        public static int[] Decode(byte[] data)
        {
            int width = 0, height = 0, depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                var length = ReadInt(data, p);
                var type = Encoding.ASCII.GetString(data, p + 4, 4);
                var start = p + 8;
                switch (type)
                {
                    case "IHDR":
                        width = ReadInt(data, start);
                        height = ReadInt(data, start + 4);
                        depth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = data.Skip(start).Take(length).ToArray();
                        break;
                    case "tRNS":
                        alpha = data.Skip(start).Take(length).ToArray();
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }
                p = start + length + 4;
            }
            if (interlace != 0 || depth != 8 && !(colorType == 3 && depth < 8))
                return null;
            var channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : 4;
            var bitsPerPixel = channels * depth;
            var stride = (width * bitsPerPixel + 7) / 8;
            var bpp = Math.Max(1, bitsPerPixel / 8);
            byte[] raw;
            using (var input = new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2))
            using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                inflate.CopyTo(output);
                raw = output.ToArray();
            }
            var pixels = new int[width * height];
            var previous = new byte[stride];
            var line = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                var filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= bpp ? line[i - bpp] : 0, up = previous[i], upLeft = i >= bpp ? previous[i - bpp] : 0;
                    switch (filter)
                    {
                        case 1: line[i] = (byte)(line[i] + left); break;
                        case 2: line[i] = (byte)(line[i] + up); break;
                        case 3: line[i] = (byte)(line[i] + (left + up) / 2); break;
                        case 4:
                            var pa = Math.Abs(up - upLeft);
                            var pb = Math.Abs(left - upLeft);
                            var pc = Math.Abs(left + up - 2 * upLeft);
                            line[i] = (byte)(line[i] + (pa <= pb && pa <= pc ? left : pb <= pc ? up : upLeft));
                            break;
                    }
                }
                for (int x = 0; x < width; x++)
                {
                    int r, g, b, a = 255;
                    switch (colorType)
                    {
                        case 0: r = g = b = line[x]; break;
                        case 2: r = line[x * 3]; g = line[x * 3 + 1]; b = line[x * 3 + 2]; break;
                        case 3:
                            var index = depth == 8 ? line[x] : line[x * depth / 8] >> (8 - depth - x * depth % 8) & (1 << depth) - 1;
                            r = palette[index * 3]; g = palette[index * 3 + 1]; b = palette[index * 3 + 2];
                            if (alpha != null && index < alpha.Length)
                                a = alpha[index];
                            break;
                        case 4: r = g = b = line[x * 2]; a = line[x * 2 + 1]; break;
                        default: r = line[x * 4]; g = line[x * 4 + 1]; b = line[x * 4 + 2]; a = line[x * 4 + 3]; break;
                    }
                    pixels[y * width + x] = a << 24 | r << 16 | g << 8 | b;
                }
                var swap = previous;
                previous = line;
                line = swap;
            }
            return pixels;
        }
    }
}
