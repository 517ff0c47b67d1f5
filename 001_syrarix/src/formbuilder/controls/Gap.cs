/*
 * Sets its own height from a named size in the configuration, giving blank space between form
 * controls.
 */
using System.Collections.Generic;
using System.Json;
using Android.Content;
using Android.Util;

namespace formbuilder.controls
{
    public class Gap : IControl
    {
        private static Dictionary<string, int> sizeMapper = new Dictionary<string, int>
        {
            {"small", 10 },
            {"medium", 20},
            {"large", 40}
        };

        public Gap(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        public override void Configure(JsonValue json)
        {
            base.Configure(json);
            if (json.ContainsKey("size"))
            {
                string size = (string)json["size"];
                // A size name not in the table makes the dictionary lookup throw
                // KeyNotFoundException; with no size key the height is 20, the medium value.
                LayoutParameters.Height = sizeMapper[size];
            }
            else
            {
                LayoutParameters.Height = sizeMapper["medium"];
            }
        }
    }
}
