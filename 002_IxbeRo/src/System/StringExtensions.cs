using System;

namespace System
{
	public static class StringEx 
	{
		/// <summary>
		/// Expects at least 6 characters, or Substring throws. For example "7875551234" becomes
		/// "(787) 555-1234".
		/// </summary>
		public static String FormatAsPhoneNumber (this String phone) {
			String areaCode1 = phone.Substring (0, 3);
			String areaCode2 = phone.Substring (3, 3);
			String number = phone.Substring (6);
			return String.Format ("({0}) {1}-{2}", areaCode1, areaCode2, number);
		}

		public static bool IsNullOrEmpty (this String text) {
			return String.IsNullOrEmpty (text);
		}

		public static String CapitalizeFirstLetter (this String text) {
			if (String.IsNullOrEmpty (text))
				return text;
			return Char.ToUpper (text [0]) + text.Substring (1);
		}
	}
}
