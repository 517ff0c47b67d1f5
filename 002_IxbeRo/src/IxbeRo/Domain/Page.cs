using System;

namespace IxbeRo.Domain
{
    /// <summary>
    /// Domain object to represent a Page of the agent.
    /// </summary>
    public class Page
    {
        public int PageID { get; set; }
        public int PageNumber { get; set; }
        public string AgentNumber { get; set; }
        public DateTime CurrentMonth { get; set; }
        public Address FullAddress { get; set; }
        public Money TotalPremium { get; set; }
        public Money TotalCollection { get; set; }
        public DateTime WorstDLP { get; set; }
        public int WorstDLPMult { get; set; }
        public bool IsAllEFT { get; set; }

        public Page(int pageID, int pageNumber, string agentNumber, DateTime currMonth, Address address, Money totalPremium, Money totalCollection, DateTime worstDLP, int worstDLPmult, bool isAllEFT)
        {
            PageID = pageID;
            PageNumber = pageNumber;
            AgentNumber = agentNumber; 
            CurrentMonth = currMonth;
            FullAddress = address;
            TotalPremium = totalPremium;
            TotalCollection = totalCollection;
            WorstDLP = worstDLP;
            WorstDLPMult = worstDLPmult;
            IsAllEFT = isAllEFT;
        }
    }
}
