namespace IxbeRo.Domain
{
    /// <summary>
    /// Holds the insured's name and phone as given, with no checks.
    /// </summary>
    public class InsuredDetails
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Last name comes first. Any null part makes this and FullNameWithPhone throw.
        /// </summary>
        public string FullName { get { return string.Format("{0} {1}", LastName.Trim(), FirstName.Trim()); } }
        
        public string FullNameWithPhone { get { return string.Format("Name : {0} {1} Phone : {2}", LastName.Trim(), FirstName.Trim(), Phone.Trim()); } }
        
        public string Phone { get; set; }

        public InsuredDetails(string fName, string lName, string phone)
        {
            FirstName = fName;
            LastName = lName;
            Phone = phone;
        }
    }
}
