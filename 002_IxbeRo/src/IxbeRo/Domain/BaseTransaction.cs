using System;

namespace IxbeRo.Domain
{
    /// <summary>
    /// Base transaction class - Extended by Transaction and NonRegularTransaction;
    /// </summary>
    public abstract class BaseTransaction : IBaseTransaction
    {
        #region Public Properties

        public int TransactionID { get; set; }
        public string AgentNumber { get; set; }
        public string PolicyNumber { get; set; }
        public string PolicyPlan { get; set; }
        public DateTime CurrentDate { get; set; }
        public CollectionType CollectionType { get; set; }
        public Money Premium { get; set; }
        public int CurrentDLPMult { get; set; }
        public abstract Money Amount { get; }
        public DateTime? UploadDate { get; set; }

        public string Source { get; set; }
        #endregion Public Properties

        #region Privte Methods
        /// <summary>
        /// Replaces the plan with the given number; passing null clears it.
        /// </summary>
        protected void SetPlanToMDOPlanNumber(string mdoPlanNumber)
        {
            PolicyPlan = mdoPlanNumber;
        }

        #endregion Privte Methods

        #region Constructors

        protected BaseTransaction
            (
                string agentNumber,
                string policyNumber,
                string policyPlan,
                DateTime currentDate,
                CollectionType collectionType,
                int premiumMult,
                Money premium,
                DateTime? uploadDate

            )
        {
            Premium = premium;
            UploadDate = uploadDate;
            CurrentDLPMult = premiumMult;
            CollectionType = collectionType;
            AgentNumber = agentNumber;
            PolicyNumber = policyNumber;
            PolicyPlan = policyPlan;
            CurrentDate = currentDate;
        }

        /// <summary>
        /// Same as the constructor above, plus the payment source.
        /// </summary>
        protected BaseTransaction
        (
            string agentNumber,
            string policyNumber,
            string policyPlan,
            DateTime currentDate,
            CollectionType collectionType,
            int premiumMult,
            Money premium,
            string source,
            DateTime? uploadDate
        ) : this(agentNumber, policyNumber, policyPlan, currentDate, collectionType, premiumMult, premium, uploadDate)

        {
            Source = source;
        }
        #endregion Constructors
    }
}
