// Part of the plain stand-in of the Android framework: stands in for the SignaturePad component's SignaturePadView (strokes drawn by the device, rendered to a bitmap).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignaturePad
{
    public class SignaturePadView : global::Android.Widget.RelativeLayout
    {
        private readonly List<List<(float X, float Y)>> _strokes = new List<List<(float, float)>>();

        public SignaturePadView(global::Android.Content.Context context) : base(context)
        {
        }

        public SignaturePadView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public global::Android.Graphics.Color StrokeColor { get; set; } = global::Android.Graphics.Color.Black;

        public float StrokeWidth { get; set; } = 2;

        public bool IsBlank => _strokes.Count == 0;

        public void Clear() => _strokes.Clear();

        public void AddStroke(IEnumerable<(float X, float Y)> points) => _strokes.Add(points.ToList());

        // The device signs with a name: one zig-zag stroke per letter across the pad.
        public void Sign(string name)
        {
            var letters = Math.Max(1, (name ?? "").Length);
            var width = PadWidth;
            var height = PadHeight;
            var stroke = new List<(float, float)>();
            for (int i = 0; i <= letters; i++)
                stroke.Add((width * (0.1f + 0.8f * i / letters), height * (i % 2 == 0 ? 0.7f : 0.3f)));
            _strokes.Add(stroke);
        }

        private int PadWidth => Width > 0 ? Width : LayoutParameters?.Width > 0 ? LayoutParameters.Width : global::Android.App.Device.ScreenWidth;

        private int PadHeight => Height > 0 ? Height : LayoutParameters?.Height > 0 ? LayoutParameters.Height : 400;

        // The strokes drawn on the fill colour, cropped to them (with a margin) when asked.
        public global::Android.Graphics.Bitmap GetImage(global::Android.Graphics.Color strokeColor, global::Android.Graphics.Color fillColor, bool shouldCrop)
        {
            int left = 0, top = 0, width = PadWidth, height = PadHeight;
            var points = _strokes.SelectMany(s => s).ToList();
            if (shouldCrop && points.Count > 0)
            {
                var margin = (int)Math.Ceiling(StrokeWidth) + 2;
                left = Math.Max(0, (int)points.Min(p => p.X) - margin);
                top = Math.Max(0, (int)points.Min(p => p.Y) - margin);
                width = Math.Min(PadWidth, (int)points.Max(p => p.X) + margin) - left;
                height = Math.Min(PadHeight, (int)points.Max(p => p.Y) + margin) - top;
            }
            var bitmap = global::Android.Graphics.Bitmap.CreateBitmap(Math.Max(1, width), Math.Max(1, height), global::Android.Graphics.Bitmap.Config.Argb8888);
            bitmap.EraseColor(fillColor);
            var radius = Math.Max(0, (int)(StrokeWidth / 2));
            foreach (var stroke in _strokes)
            {
                for (int i = 0; i < stroke.Count; i++)
                {
                    var from = stroke[Math.Max(0, i - 1)];
                    var to = stroke[i];
                    var steps = (int)Math.Max(1, Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y)));
                    for (int s = 0; s <= steps; s++)
                    {
                        var x = (int)(from.X + (to.X - from.X) * s / steps) - left;
                        var y = (int)(from.Y + (to.Y - from.Y) * s / steps) - top;
                        for (int dx = -radius; dx <= radius; dx++)
                            for (int dy = -radius; dy <= radius; dy++)
                                if (x + dx >= 0 && y + dy >= 0 && x + dx < bitmap.Width && y + dy < bitmap.Height)
                                    bitmap.SetPixel(x + dx, y + dy, strokeColor);
                    }
                }
            }
            return bitmap;
        }
    }
}

namespace SignaturePad.Android
{
    // The app imports this namespace; nothing in it is used.
    public static class SignaturePadAndroidPlaceholder
    {
    }
}
