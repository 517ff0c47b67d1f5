namespace IxbeRo.Domain
{
    /// <summary>
    /// Agent number and page number are fixed at construction; subclasses add the page details.
    /// </summary>
    public abstract class AgentPage : IAgentPage
    {
        private string _agentNumber;
        private int _pageNumber;

        public string AgentNumber
        {
            get { return _agentNumber; }
        }

        public int PageNumber
        {
            get { return _pageNumber; }
        }

        public AgentPage(string agentNumber, int pageNumber)
        {
            this._agentNumber = agentNumber;
            _pageNumber = pageNumber;
        }
    }

    public class ResultsAgentPage : AgentPage
    {
        public Address FullAddress { get; set; }
        public int PayDay { get; set; }
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Assumes at least six digits. "7875551234" gives "(787) 555-1234"; a shorter or null
        /// number throws.
        /// </summary>
        public string PhoneNumberFormatted {
            get { return string.Format("({0}) {1}-{2}", PhoneNumber.Substring(0, 3), PhoneNumber.Substring(3, 3), PhoneNumber.Substring(6)); }
        }

        public ResultsAgentPage(string agentNumber, int pageNumber, string phoneNumber, int payday): base(agentNumber, pageNumber)
        {
            PhoneNumber = phoneNumber;
            PayDay = payday;
        }
    }
}
