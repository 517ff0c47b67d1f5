using System;
using Newtonsoft.Json;

namespace IxbeRo.Domain
{
    public class Address
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }

        /// <summary>
        /// City, State and Zip are trimmed again here, so a null set after construction throws.
        /// </summary>
        public string CityStateZip
        {
            get { return string.Format("{0}, {1} {2}", City.Trim(), State.Trim(), Zip.Trim()); }
        }

        public string CityZip
        {
            get { return string.Format("{0} {1}", City.Trim(), Zip.Trim()); }
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Address1, Address2, Address3, CityStateZip);
        }

        /// <summary>
        /// Every argument is trimmed without a null check, so a null part throws; callers must pass
        /// empty strings for absent lines.
        /// </summary>
        public Address(string addr1, string addr2, string addr3, string city, string state, string zip)
        {
            Address1 = addr1.Trim();
            Address2 = addr2.Trim();
            Address3 = addr3.Trim();
            City = city.Trim();
            State = state.Trim();
            Zip = FormatZipCode(zip.Trim());
        }

        /// <summary>
        /// A 9-digit zip becomes ZIP+4, e.g. "123456789" gives "12345-6789". A 9-digit zip ending
        /// in "0000", and every other length, is returned unchanged.
        /// </summary>
        private string FormatZipCode(string ZipCode)
        {
            ZipCode = ZipCode ?? "";
            if (ZipCode.Length == 9 && ZipCode.Substring(5, 4) != "0000")
            {
                if (ZipCode.Substring(5, 4) != "0000")
                {
                    ZipCode = string.Format("{0}-{1}", ZipCode.Substring(0, 5), ZipCode.Substring(5, 4));
                }
                else
                {
                    ZipCode = ZipCode.Substring(0, 5);
                }
            }
            return ZipCode;
        }
    }
}
