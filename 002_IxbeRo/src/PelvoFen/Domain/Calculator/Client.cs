using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PelvoFen.Domain.Calculator
{
    [DebuggerDisplay("Identity = {Identity}, FirstName = {FirstName}")]
    public class Client
    {
        private Person primary;
        private Person spouse;
        private Person child;
        private int combinedAge = Int32.MinValue;
        private String errors = String.Empty;

        /// <summary>
        /// Spouse and Child are optional, but Primary is required.
        /// </summary>
        public Client(Person Primary, Person Spouse, Person Child)
        {
            if (Primary == null)
            {
                throw new ArgumentNullException("Primary insured must be provided.");
            }

            primary = Primary;
            spouse = Spouse;
            child = Child;
        }

        public Person Primary
        {
			get { return this.primary; }
        }

        public Person Spouse
        {
			get { return this.spouse; }
        }

        public Person Child
        {
			get { return this.child; }
        }

        public bool HasChild
        {
			get { return this.Child != null; }
        }

        public bool HasSpouse
        {
			get { return this.Spouse != null; }
        }

        public int CombinedAge
        {
            get
            {

                int ageOfPrimary = Primary.Age;

                //To implement the 3 years Intermediate age difference
                if (Primary.Gender == Person.Genders.Female)
                {
                    // Female ages are lowered by 3 before comparing, for example a 40-year-old
                    // woman counts as 37.
                    ageOfPrimary = ageOfPrimary - 3;
                }


                // Without a spouse, the combined age is the primary's age.
                if (!HasSpouse) { combinedAge = Primary.Age; return combinedAge; }
                int ageOfSpouse = Spouse.Age;

                //To implement the 3 years Intermediate age difference
                if (Spouse.Gender == Person.Genders.Female)
                {
                    ageOfSpouse = ageOfSpouse - 3;
                }


                int olderAge = ageOfPrimary >= ageOfSpouse ? ageOfPrimary : ageOfSpouse;
                int ageDifferenceBtwInsureds = Math.Abs(ageOfPrimary - ageOfSpouse);

                // The older adjusted age is reduced by a step that grows with the gap. For
                // example, adjusted ages 50 and 44 differ by 6, which falls in the up-to-8 band,
                // so the result is 50 - 3 = 47.
                if (ageDifferenceBtwInsureds <= 1) { combinedAge = olderAge; }
                else if (ageDifferenceBtwInsureds <= 3) { combinedAge = olderAge - 1; }
                else if (ageDifferenceBtwInsureds <= 5) { combinedAge = olderAge - 2; }
                else if (ageDifferenceBtwInsureds <= 8) { combinedAge = olderAge - 3; }
                else if (ageDifferenceBtwInsureds <= 12) { combinedAge = olderAge - 4; }
                else if (ageDifferenceBtwInsureds <= 17) { combinedAge = olderAge - 5; }
                else if (ageDifferenceBtwInsureds <= 25) { combinedAge = olderAge - 6; }
                else { combinedAge = olderAge - 7; } return combinedAge;
            }
        }

        public String Errors
        {
			get { return this.errors; }
        }

        public void SetPlanControlDescSelected(String planControlDescSelected)
        {
            Primary.PlanControlDescSelected = planControlDescSelected;
            if (Spouse != null)
            {
                Spouse.PlanControlDescSelected = planControlDescSelected;
            }
            if (Child != null)
            {
                Child.PlanControlDescSelected = planControlDescSelected;
            }
        }

        public void SetProductDescSelected(String productDescSelected)
        {
            Primary.ProductDescSelected = productDescSelected;
            if (Spouse != null)
            {
                Spouse.ProductDescSelected = productDescSelected;
            }
            if (Child != null)
            {
                Child.ProductDescSelected = productDescSelected;
            }
        }

        /// <summary>
        /// Creates a deep copy of each insured; missing members stay null.
        /// </summary>
        public Client Copy()
        {
            return new Client(Primary.Copy(), HasSpouse ? Spouse.Copy() : null, HasChild ? Child.Copy() : null);
        }

		/// <summary>
		/// Order is always primary, then spouse, then child.
		/// </summary>
		public List<Person> ListOfInsureds()
		{
			var theList = new List<Person>();

			theList.Add(this.Primary);

			if (this.HasSpouse)
			{
				theList.Add(this.Spouse);
			}

			if (this.HasChild)
			{
				theList.Add(this.Child);
			}

			return theList;
		}
    } 
}
