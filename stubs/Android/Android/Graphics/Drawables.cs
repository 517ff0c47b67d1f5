// Part of the plain stand-in of the Android framework: Android.Graphics.Drawables (an image and where it came from).
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override string ToString() => Bitmap == null ? "bitmap" : "bitmap " + Bitmap.Width + "x" + Bitmap.Height;
    }

    // A drawable named by its resource id; it reads as "@drawable/name".
    internal class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int id)
        {
            Id = id;
        }

        public int Id { get; }

        public override string ToString()
        {
            Android.Content.Res.ResourceTable.TryGetName(Id, out var kind, out var name, out var framework);
            return "@" + (framework ? "android:" : "") + (kind ?? "drawable") + "/" + (name ?? Id.ToString("x"));
        }
    }
}
