using System;
using System.Reflection;

namespace formbuilder.factories
{
    /// <summary>
    /// Finds the drawable that an Image control's "src" names.
    /// </summary>
    public class ImageFactory
    {
        public static readonly ImageFactory Instance = new ImageFactory();

        public int Get(string src)
        {
            // Matches src to a Resource.Drawable field by name, ignoring case.
            var field = typeof(Resource.Drawable).GetField(src ?? "", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy);
            // An unknown name throws rather than returning a resource id of 0.
            if (field == null)
                throw new ArgumentException("No image named " + src);
            return (int)field.GetValue(null);
        }
    }
}
