using System;

using Android.OS;
using Android.Util;

namespace PelvoFen.Extensions
{
	public static class CurrencyExtensions
	{
		/// <summary>
		/// Rounds up to cents, for example 1.231 becomes 1.24. Scaling is done in decimal so an
		/// exact value is not pushed up a cent.
		/// </summary>
		public static double Ceiling (this double @this) {
			@this = (double)Math.Ceiling ((decimal)@this * 100);
			@this /= 100;
			return @this;
		}
	}
}
