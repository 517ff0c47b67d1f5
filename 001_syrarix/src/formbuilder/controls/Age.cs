/*
 * Age input built on Number: after the base configuration, any bound still left at the int extreme
 * becomes 0 for the minimum or 99 for the maximum.
 */
using System.Json;
using Android.Content;
using Android.Util;
using formbuilder.controls;

namespace formbuilder.controls
{
	public class Age : Number
	{
		public Age (Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected override void OnFinishInflate ()
		{
			base.OnFinishInflate ();
		}

		public override void Configure (JsonValue json)
		{
			base.Configure (json);
			// Only untouched bounds change, so a configuration that sets only Maximum to 120 gives
			// the range 0 to 120.
			if (Minimum == int.MinValue) {
				Minimum = 0;
			}

			if (Maximum == int.MaxValue) {
				Maximum = 99;
			}
		}
	}
}
