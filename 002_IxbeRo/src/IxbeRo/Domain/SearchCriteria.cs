namespace IxbeRo.Domain
{
    /// <summary>
    /// Filters for collection pages. Unset fields keep their defaults, including the All status and
    /// a policy search.
    /// </summary>
    public class SearchCriteria
    {
        public int? PageNumber;
        public string LastName;
        public string FirstName;
        public string Telephone;
        public string PolicyNumber;
        public byte MinPayDay;
        public byte MaxPayDay;
        public string SelectedAgentNumber { get; private set; }
        public SearchFor For = SearchFor.Policy;
        public PolicyStatus StatusChosen = PolicyStatus.All;
        public bool LastIssueOnly;
        public bool ReversalsOnly;
        /// <summary>
        /// No default is set, so this stays null until a caller sets it.
        /// </summary>
        public PaidStatus PaidStatus ;
        public bool IsBackPage;
        public bool AssignNewPageNumber;
        public bool UsePayDates;

        /// <summary>
        /// The agent is fixed when the object is built and cannot be changed later.
        /// </summary>
        public SearchCriteria(string agentInQuestion) {
            SelectedAgentNumber = agentInQuestion;
        }
    }
}
