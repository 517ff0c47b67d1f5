using System.Collections.Generic;

namespace IxbeRo.Domain {
    /// <summary>
    /// A page for reconciliation that carries its non-cash options and whether it is a regular
    /// collection.
    /// </summary>
    public class ReconAgentPage : AgentPage {
        private List<NonCashOption> _nonCashOptions;
        private bool _isRegularCollection;

        public bool IsRegularCollection {
            get { return _isRegularCollection; }
        }

        public List<NonCashOption> NonCashOptions {
            get { return _nonCashOptions; }
        }

        public ReconAgentPage(string agentNumber, int pageNumber, List<NonCashOption> nonCashOptions, bool isRegularCollection) : base(agentNumber, pageNumber) {
            _nonCashOptions = nonCashOptions;
            _isRegularCollection = isRegularCollection;
        }
    }
}
