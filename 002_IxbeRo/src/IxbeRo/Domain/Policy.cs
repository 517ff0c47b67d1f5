using System;

namespace IxbeRo.Domain {
    public class Policy {
        private int _newDlpMult;
        private DateTime _newDlp;

        public Policy(int policyID, int pageID, string policyNumber, string policyPlan, Money premium, DateTime dlp, InsuredDetails insured, bool eftIndicator, bool isPage, int origDLPMult, int curDLPMult, string agentNumber, bool lastIssue, byte payDay, bool pdUpdated, Money faceAmount, PolicyType policyType) {
            PolicyID = policyID;
            PageID = pageID;
            PolicyNumber = policyNumber;
            PolicyPlan = policyPlan;
            Premium = premium;
            // Shifts the stored due date by the gap between the original and current multipliers;
            // e.g. orig 3, cur 1 moves it two months later.
            DLP = dlp.AddMonths(origDLPMult - curDLPMult);
            InsuredDetails = insured;
            EftIndicator = eftIndicator;
            IsPage = isPage;
            OrigDLPMult = origDLPMult;
            CurDLPMult = curDLPMult;
            AgentNumber = agentNumber;
            LastIssue = lastIssue;
            PayDay = payDay;
            PDUpdated = pdUpdated;
            FaceAmount = faceAmount;
            PolicyType = policyType;
        }

        public PolicyType PolicyType { get; set; }

        public string PolicyTypeName {
            get { return IsLife ? "Life" : "Auto"; }
        }

        public bool IsLife {
            get { return PolicyType.Equals(PolicyType.Life); }
        }

        public bool IsAuto {
            get { return PolicyType.Equals(PolicyType.Vehicle); }
        }

        public string InsuredName {
            get { return InsuredDetails.FullName; }
        }

        public string PhoneNumber {
            get { return InsuredDetails.Phone; }
        }

        public InsuredDetails InsuredDetails {
            get;
            set;
        }

        public int NewDLPMult {
            get { return _newDlpMult; }
        }

        public DateTime NewDLP {
            get { return _newDlp; }
        }

        public string NewDLPFormatted(string format) {
            // Checks DLP, not NewDLP, so a policy with no due date shows blank even after a new
            // one was set.
            return DLP == DateTime.MinValue ? string.Empty : NewDLP.ToString(format);
        }

        public bool LastIssue {
            get;
            set;
        }

        public string AgentNumber {
            get;
            set;
        }

        public int CurDLPMult { get; set; }
        public int OrigDLPMult { get; set; }

        public bool EftIndicator {
            get;
            set;
        }

        public bool IsPage {
            get;
            set;
        }

        public DateTime DLP {
            get;
            set;
        }

        public string DLPFormatted(string format) {
            return DLP == DateTime.MinValue ? string.Empty : DLP.ToString(format);
        }

        public Money Premium {
            get;
            set;
        }

        public string PolicyPlan {
            get;
            set;
        }

        public string PolicyNumber {
            get;
            set;
        }

        public int PageID {
            get;
            set;
        }

        public int PolicyID {
            get;
            set;
        }

        public int PayDay { get; set; }
        public bool PDUpdated { get; set; }

        public Money FaceAmount {
            get; 
            set;
        }

        public Money TotalCollected {
            get;
            set;
        }

        Money AmountOwed {
            get { return FaceAmount.Substract(TotalCollected); }
        }

        /// <summary>
        /// Life policies allow up to twelve months ahead. Other policies allow as many whole
        /// premiums as fit in the unpaid face amount, rounded to nearest; e.g. 250 owed at 100 a
        /// month gives 2.
        /// </summary>
        public int MaxDLPMult {
            get {
                if (IsLife)
                    return 12;

                float amO = AmountOwed.Amount;
                return amO <= 0 ? 0 : Convert.ToInt32(amO / Premium.Amount);
            }
        }

        /// <summary>
        /// Non-life policies with nothing owed allow zero months, so nothing more can be collected
        /// on them.
        /// </summary>
        public int MinDLPMult {
            get {
                if (IsLife)
                    return 1;

                return AmountOwed.Amount > 0 ? 1 : 0;
            }
        }

        /// <summary>
        /// For non-life policies the request passes only if the collected total plus the months
        /// asked stays within the face amount.
        /// </summary>
        public bool ValidateNewDLP(int monthsToAdd) {
            if (IsLife)
                return true;

            if (MaxDLPMult == 0) {
                return false;
            }
            float totalRequested = TotalCollected.Amount + (monthsToAdd * Premium.Amount);
            return totalRequested <= FaceAmount.Amount;
        }

        public bool SetMinNewDLP() {
            return SetNewDLP(MinDLPMult);
        }

        /// <summary>
        /// An invalid request is not rejected; it is clamped to MaxDLPMult, so this always returns
        /// true.
        /// </summary>
        public bool SetNewDLP(int monthsToPayFor) {
            bool isValid = ValidateNewDLP(monthsToPayFor);

            if (!isValid) {
                monthsToPayFor = MaxDLPMult;
            }

            _newDlpMult = monthsToPayFor;
            _newDlp = DLP.AddMonths(NewDLPMult);

            return true;
        }

        public void ResetDLP() {
            _newDlpMult = 0;
            _newDlp = DLP;
        }
        
        /// <summary>
        /// The discount comes back through the ref parameter; the out value of the static call is
        /// thrown away.
        /// </summary>
        public Money GetTotalDue(ref Money discount) {
            discount = GetDiscountForPremium(Premium, NewDLPMult);
            Money reconDummy;
            return GetTotalDueByPremiumAndMonths(Premium, NewDLPMult, true, out reconDummy);
        }

        public static Money GetTotalDueByPremiumAndMonths(Money premium, int months, bool offersDiscount, out Money discount) {
            discount = offersDiscount ? GetDiscountForPremium(premium, months) : new Money(0f);
            return premium.MultiplyBy(months).Substract(discount);
        }

        public Money GetDiscount() {
            return GetDiscountForPremium(Premium, NewDLPMult);
        }

        /// <summary>
        /// Only exactly twelve months earns a discount, worth 0.89 of a premium; e.g. premium 10.00
        /// gives 120.00 - 111.10 = 8.90.
        /// </summary>
        public static Money GetDiscountForPremium(Money premium, int months) {
            Money discount = new Money(0);

            if (months == 12) {
                discount = premium.MultiplyBy(12).Substract(premium.MultiplyBy(11.11));
            }

            return discount;
        }
    }
}
