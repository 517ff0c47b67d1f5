using System;
using System.Collections.Generic;

namespace IxbeRo.Domain {
    /// <summary>
    /// A page for voiding a transaction, holding the policy, plan and date of that transaction with
    /// its non-cash options.
    /// </summary>
    public class VoidTranAgentPage : AgentPage {
        List<NonCashOption> _nonCashOptions;
        string _policyNumber;
        string _planNumber;
        DateTime _transDate;
        public List<NonCashOption> NonCashOptions {
            get { return _nonCashOptions; }
        }

        public string PolicyNumber {
            get { return _policyNumber; }
        }

        public string PlanNumber {
            get { return _planNumber; }
        }

        public DateTime TransDate {
            get { return _transDate; }
        }

        public VoidTranAgentPage(string agentNumber, int pageNumber, List<NonCashOption> nonCashOptions, string policyNumber, string planNumber, DateTime transDate)
            : base(agentNumber, pageNumber) {
            this._nonCashOptions = nonCashOptions;
            this._policyNumber = policyNumber;
            this._planNumber = planNumber;
            this._transDate = transDate;
        }
    }
}
