using System;
using System.IO;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Globalization;
using System.Linq;
using PelvoFen.Domain.Calculator;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace PelvoFen.Domain.Calculator
{
	public class LocalCommon
	{
        public static string DB_PATH;
        public static string DB_PATH_AND_NAME;
        public static string DB_NAME;
        public const string MENU_ID_SELECTED = "MenuIdSelected";
        public const string MENU_DESC_SELECTED = "MenuDescSelected";
        public const string INSURED_OBJECT_NAME = "Insured";
        public const string SPOUSE_OBJECT_NAME = "Spouse";
        public const string CHILD_OBJECT_NAME = "Child";

        public static int GetAge(Person insured, Plan plan)
        {
            // Plan codes: "A" and "F" and any unknown code use the actual age; only "N" uses the
            // age at nearest birthday.
            if (plan.AgeCalcMethod.Equals("A")) //Nearest age
            {
                return insured.Age;
            }
            else if (plan.AgeCalcMethod.Equals("N")) //Nearest birthday
            {
                return insured.AgeAtNearestBDay;
            }
            else if (plan.AgeCalcMethod.Equals("F")) //Composite
            {
                return insured.Age;
            }
            else
                return insured.Age;
        }

        /// <summary>
        /// Reads up to three applicants from the intent extras in the order primary, spouse, child;
        /// a missing or empty extra is skipped, so the list may hold zero to three people.
        /// </summary>
        public static List<Person> getInsureds(Intent intent)
        {
            var inureds = new List<Person>();

            Person serializeObject = null;
            // The extra keys here match the INSURED_OBJECT_NAME, SPOUSE_OBJECT_NAME and
            // CHILD_OBJECT_NAME constants.
            serializeObject = Deserialize<Person>(new Person(), intent.GetStringExtra("Insured"));

            if (serializeObject != null)
                inureds.Add(serializeObject);

            serializeObject = null;
            serializeObject = Deserialize<Person>(new Person(), intent.GetStringExtra("Spouse"));

            if (serializeObject != null)
                inureds.Add(serializeObject);

            serializeObject = null;
            serializeObject = Deserialize<Person>(new Person(), intent.GetStringExtra("Child"));

            if (serializeObject != null)
                inureds.Add(serializeObject);

            serializeObject = null;

            return inureds;
        }

        //Convert from resource file
        public static List<string> GenderItems()
        {
            return new List<string>() { "Male", "Female" };
        }

        //Convert from resource file
        public static List<string> SmokerItems()
        {
            return new List<string>() { "Yes", "No" };
        }
        //Convert from resource file
        public static List<string> SmokerItems(bool sorted)
        {
            List<string> s = new List<string>() { "Yes", "No" }; if (sorted) { s.Sort(); } return s;
        }

        public static int ComputeAge(DateTime DOB)
        {
            var today = DateTime.Now;
            var age = today.Year - DOB.Year;
            // One year is taken off when this year's birthday has not yet been reached, e.g. born
            // 10 Dec 1980, on 5 Jun 2024 the age is 43.
            if (DOB.Month > today.Month) { age--; } else if (DOB.Month == today.Month) { if (DOB.Day > today.Day) { age--; } }
            return age;
        }
        public static int ComputeAgeAtNearestBDay(DateTime DOB)
        {
            var currDate = DateTime.Now;
            var lowerBound = DateTime.Now;
            var upperBound = DateTime.Now;
            // Rounds the completed age up when the next birthday is closer than the last one; a
            // tie keeps the lower age.
            int returnValue = ComputeAge(DOB);
            // Create the lower and upper bound dates for our comparison
            try { lowerBound = new DateTime(DOB.Year + returnValue, DOB.Month, DOB.Day); }
            catch (ArgumentOutOfRangeException err) { if (DOB.Month == 2 && DOB.Day == 29) { lowerBound = new DateTime(DOB.Year + returnValue, DOB.Month, 28); } else { return returnValue; } }
            // A 29 February birthday in a non-leap year is placed on 28 February so the bound date
            // can be built.
            try { upperBound = new DateTime(DOB.Year + (returnValue + 1), DOB.Month, DOB.Day); }
            catch (ArgumentOutOfRangeException err) { if (DOB.Month == 2 && DOB.Day == 29) { upperBound = new DateTime(DOB.Year + (returnValue + 1), DOB.Month, 28); } else { return returnValue; } }
            TimeSpan timeToLower = currDate - lowerBound;
            TimeSpan timeToUpper = upperBound - currDate;
            // Determine the closest match
            if (timeToLower.Days <= timeToUpper.Days) { return returnValue; }
            // E.g. born 1 Aug 1980, on 1 Jun 2024 the last birthday is about 10 months back and
            // the next about 2 months ahead, so the result is 44, not 43.
            return returnValue += 1;
        }

        public static string removeCurrencySymbols(string str)
        {
            // Strips only "$" and ","; other currency symbols and group separators remain, so
            // parsing the result depends on that format.
            return str.Replace("$", "").Replace(",", "");
        }

        /// <summary>
        /// Clears the field on the first digit key so typed input replaces the shown value instead
        /// of appending to it.
        /// </summary>
        public static void clearTextViewWhenEnterNumber(KeyEvent e, TextView t)
        {
            Keycode k = e.KeyCode;
            switch (k)
            {
                case Keycode.Num0:
                case Keycode.Num1:
                case Keycode.Num2:
                case Keycode.Num3:
                case Keycode.Num4:
                case Keycode.Num5:
                case Keycode.Num6:
                case Keycode.Num7:
                case Keycode.Num8:
                case Keycode.Num9:
                    {
                        t.Text = "";
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Rounding step grows with the amount: below 10 gives 5, 10 to 99.99 gives 10, 100 to
        /// 999.99 gives 50, 1000 and over gives 100; negatives fall in the first band.
        /// </summary>
        public static int amountToSum(decimal value)
        {
            if (value < new decimal(10))
            {
                return 5;
            }
            else if (value >= new decimal(10) && value < new decimal(100))
            {
                return 10;
            }
            else if (value >= new decimal(100) && value < new decimal(1000))
            {
                return 50;
            }
            else if (value >= new decimal(1000))
            {
                return 100;
            }

            return 0;
        }

        // Serialize
        public static string Serialize<T>(T objectToSerialize)
        {
            XmlSerializer objXmlSerializer = new XmlSerializer(typeof(T));
            // Invariant culture keeps numbers and dates in the XML the same whatever the device
            // locale.
            StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture);
            objXmlSerializer.Serialize(textWriter, objectToSerialize);
            return textWriter.ToString();
        }

        // Deserialize
        public static T Deserialize<T>(T objectToDeserialize, string serializedData)
        {
            // A null or empty string yields default(T), which is null for Person; getInsureds
            // relies on this to skip absent applicants.
            if (String.IsNullOrEmpty(serializedData))
            {
                return default(T);
            }

            XmlSerializer objXmlSerializer = new XmlSerializer(typeof(T));
            StringReader strReader = new StringReader(serializedData);
            return (T)objXmlSerializer.Deserialize(strReader);
        }
	}
}
