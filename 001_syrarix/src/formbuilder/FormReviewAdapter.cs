using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace formbuilder
{
    /// <summary>
    /// Binds one row per reviewed field: the field title plus a success or alert bullet chosen from
    /// its result.
    /// </summary>
    public class FormReviewAdapter : ArrayAdapter<ValidationResultWithTitle>
    {
        Activity _context;
        List<ValidationResultWithTitle> _results;

        public FormReviewAdapter(Activity context, List<ValidationResultWithTitle> results)
            :base(context, 0, results)
        {
            _context = context;
            _results = results;
        }

        /// <summary>
        /// Reuses convertView when the list recycles a row, so every bound value must be set on
        /// each call or stale data from an earlier position would show.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.FormReviewItem, parent, false);
            }

            var titleTextView = view.FindViewById<TextView>(Resource.Id.field_title);
            titleTextView.Text = _results[position].Title;

            // Only a true result gets the success bullet; any other result shows the alert bullet.
            var resultIcon = (_results[position].Result == true) ? 
                Resource.Drawable.venus_circle_bullet_success : 
                Resource.Drawable.venus_circle_bullet_alert;

            var resultImage = view.FindViewById<ImageView>(Resource.Id.result_icon_image_view);
            resultImage.SetImageBitmap(BitmapFactory.DecodeResource(_context.Resources, resultIcon));

            return view;
        }
    }

    /// <summary>
    /// Pairs a field title with whether that field passed review; the title is fixed once built,
    /// the result can change.
    /// </summary>
    public class ValidationResultWithTitle
    {
        public string Title { get; private set; }
        public bool Result { get; set; }

        public ValidationResultWithTitle(string title, bool result)
        {
            Result = result;
            Title = title;
        }
    }
}
