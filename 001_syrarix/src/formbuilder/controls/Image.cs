/*
 * Shows a fixed image whose resource id ImageFactory looks up from the configuration's src string,
 * set on the child ImageView.
 */
using System.Json;
using Android.Content;
using Android.Util;
using Android.Widget;
using formbuilder.factories;

namespace formbuilder.controls
{
    public class Image : IControl
    {
        public Image(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);

            string src = (string)json["src"];
            var image = FindViewById<ImageView>(Resource.Id.image);
            image.SetImageResource(ImageFactory.Instance.Get(src));
        }
    }
}
