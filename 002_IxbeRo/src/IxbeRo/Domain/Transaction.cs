using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeRo.Domain {
    public class Transaction : BaseTransaction {
        protected readonly Money _amt;

        public string CollectingAgent { get; set; }

        public NonCashOption NonCashOption1 { get; set; }
        public NonCashOption NonCashOption2 { get; set; }
        public NonCashOption NonCashOption3 { get; set; }

        /// <summary>
        /// Leaves out empty slots, so the list has zero to three items, in slot order.
        /// </summary>
        public IEnumerable<NonCashOption> GetNonCashOptions() {
            List<NonCashOption> options = new List<NonCashOption>(3);
            if (NonCashOption1 != null)
                options.Add(NonCashOption1);
            if (NonCashOption2 != null)
                options.Add(NonCashOption2);
            if (NonCashOption3 != null)
                options.Add(NonCashOption3);
            return options.AsReadOnly();
        }

        /// <summary>
        /// Builds the list on each call just to count it.
        /// </summary>
        public bool HasNonCashOptions {
            get { return GetNonCashOptions().Count() > 0; }
        }

        public override Money Amount {
            get { return _amt; }
        }

        public Transaction(string agentNumber, string policyNumber, string planNumber, CollectionType collType, int curDLPMult, Money premium, DateTime transactionDate, Money amount, string collectingAgentNumber, DateTime? uploadDate = null)
            : base(agentNumber, policyNumber, planNumber, transactionDate, collType, curDLPMult, premium, uploadDate) {
            _amt = amount;
            CollectingAgent = collectingAgentNumber;
        }

        /// <summary>
        /// The amount comes from the policy's NewDLPMult and premium, so SetNewDLP must be called
        /// before this, or the amount is zero.
        /// </summary>
        public Transaction(CollectionType collType, Policy policyCollectingOn, string collectingAgentNumber, DateTime logDate, Money totalPagePremium, DateTime? uploadDate = null) :
            base(policyCollectingOn.AgentNumber, policyCollectingOn.PolicyNumber, policyCollectingOn.PolicyPlan, logDate, collType, policyCollectingOn.NewDLPMult, totalPagePremium, uploadDate) {

            CollectingAgent = collectingAgentNumber;
            // Only the ref parameter needs this value; the discount itself is not kept.
            Money discount = new Money(0);
            _amt = policyCollectingOn.GetTotalDue(ref discount);
        }

    }
}
