using System;

using Android.OS;
using Android.Util;

namespace PelvoFen.Extensions
{
	public static class CurrencyExtensions
	{
		/// <summary>
		/// Rounds up to cents, for example 1.231 becomes 1.24. Binary doubles can push an exact
		/// value up a cent.
		/// </summary>
		public static double Ceiling (this double @this) {
			@this *= 100;
			@this = Math.Ceiling (@this);
			@this /= 100;
			return @this;
		}
	}
}
