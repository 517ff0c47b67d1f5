using System;
namespace IxbeRo.Domain
{
    /// <summary>
    /// A collection outside the regular flow. Whether it uses Application or PolicyNumber depends
    /// on the collection type.
    /// </summary>
    public class NonRegularTransaction : BaseTransaction, IEquatable<NonRegularTransaction>
    {

        #region Private state & properties

        private NonCashOption _nonCashOption1 = null;
        public NonCashOption NonCashOption1
        {
            get { return _nonCashOption1; }
            set { _nonCashOption1 = value; }
        }

        /// <summary>
        /// Without a collection type this counts as not new business.
        /// </summary>
        public bool IsNewBusiness { get { return CollectionType?.IsBrandNewBusiness ?? false; } }

        public string Application { get; set; }
        public string AppOrPolicy_Header
        {
            get
            {
                if (IsNewBusiness)
                    return "Application #";
                return "Policy #";
            }
        }
        public string AppOrPolicy
        {
            get
            {
                if (IsNewBusiness)
                    return Application;
                return PolicyNumber;
            }
        }

        /// <summary>
        /// Only one of Application or PolicyNumber holds the number; the other is set to null.
        /// </summary>
        public void SetAppOrPolicyNumber(string number)
        {
            if (IsNewBusiness)
            {
                PolicyNumber = null;
                Application = number;
                return;
            }

            Application = null;
            PolicyNumber = number;
        }

        /// <summary>
        /// Carries the current number over to the field the new type uses. Setting the same type
        /// again does nothing. Setting null is a change and moves the number to PolicyNumber.
        /// </summary>
        public void SetCollectionTypeAndUpdateOtherFields(CollectionType type)
        {
            if (CollectionType == null || !CollectionType.Equals(type))
            {
                var oldAppOrPolicy = AppOrPolicy;
                CollectionType = type;
                SetAppOrPolicyNumber(oldAppOrPolicy);
            }
        }

        public string MDOPlanNumber { get; set; }
        public string POName { get; set; }

        public int PremiumMult
        {
            get
            {
                return CurrentDLPMult;
            }
            set
            {
                CurrentDLPMult = value;
            }
        }
        public string PhoneNumber { get; set; }
        public string Name { get; set; }

        #endregion Private state & properties

        #region Base method overidden

        #region Equality

        /// <summary>
        /// Throws when this CollectionType is null. GetHashCode is not overridden.
        /// </summary>
        public bool Equals(NonRegularTransaction other)
        {
            if (other == null)
                return false;
            if (this == other)
                return true;
            return (Name == other.Name &&
                   PhoneNumber == other.PhoneNumber &&
                   Application == other.Application &&
                   PolicyNumber == other.PolicyNumber &&
                   CollectionType.Equals(other.CollectionType));
        }
        #endregion Equality

        #endregion Base method overridden

        #region Constructors

        /// <summary>
        /// Empty transaction with a premium multiplier of 1 and a premium of 0.
        /// </summary>
        public NonRegularTransaction(string agentNumber)
            : this(null, agentNumber, null, null, null, 1, new Money(0.0), null, null) { }

        public NonRegularTransaction(string name,
                                    string agentNumber,
                                    string policyNumber,
                                    string planNumber,
                                    CollectionType collType,
                                    int premMult,
                                    Money premium,
                                    string application,
                                    string phoneNumber,
                                    string poName = null,
                                    string mdoPolicyPlanNumber = null,
                                    DateTime? uploadDate = null
                                    )
            : base(agentNumber, policyNumber, planNumber, System.DateTime.Now, collType, premMult, premium, uploadDate)

        {
            Name = name;
            PhoneNumber = phoneNumber;
            Application = application;
            POName = poName;
            MDOPlanNumber = mdoPolicyPlanNumber;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Amount and Discount each recompute the total through GetAmount.
        /// </summary>
        public override Money Amount
        {
            get
            {
                Money discount;
                return GetAmount(out discount);
            }
        }

        public Money Discount
        {
            get
            {
                Money discount;
                GetAmount(out discount);
                return discount;
            }
        }
        private Money GetAmount(out Money discounted)
        {
            discounted = new Money(0.0);
            if (CollectionType == null)
                return new Money(0);
            // The discount is applied only when the collection type offers one; otherwise it stays
            // 0.
            return Policy.GetTotalDueByPremiumAndMonths(this.Premium, PremiumMult, CollectionType.OffersDiscount, out discounted);
        }

        public NonRegularTransaction GenerateDisCountTransactionIfApplicable()
        {
            NonRegularTransaction rVal = null;
            // Creates a discount line only for a type that offers a discount and a 12-month
            // payment. A null CollectionType throws. Otherwise it returns null.
            if (CollectionType.OffersDiscount && this.PremiumMult == 12)
            {
                rVal = new NonRegularTransaction(this.Name, this.AgentNumber, this.PolicyNumber, this.PolicyPlan, CollectionType.Discount, this.PremiumMult, this.Premium, this.Application, this.PhoneNumber, mdoPolicyPlanNumber: null);
            }

            return rVal;
        }

        /// <summary>
        /// Overwrites Name with POName, even when POName is null.
        /// </summary>
        public void SetNameToPolicyName()
        {
            Name = POName;
        }

        public void SetPlanToPolicyPlanNumber()
        {
            SetPlanToMDOPlanNumber(MDOPlanNumber);
        }

        #endregion Public Methods
    }
}
