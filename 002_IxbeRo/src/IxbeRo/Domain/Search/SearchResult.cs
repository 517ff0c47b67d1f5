using System;

namespace IxbeRo.Domain.Search
{
    public class SearchResult : Object
    {
        public Boolean IsLife { get; set; }
        public Boolean IsAuto
        {
            // Every result that is not Life counts as Auto; there is no third kind.
            get { return !IsLife; }
        }
        public InsuredDetails InsuredDetails { get; set; }
        public int OrigDLPMult { get; set; }
        public string AgentNumber { get; set; }
        public DateTime DLP { get; set; }
        public string PolicyNumber { get; set; }
        public Money Premium { get; set; }
        public string PolicyPlan { get; set; }
        public int CurDLPMult { get; set; }
        public Money Amount { get; set; }
        public int PayDay { get; set; }
        public Int32 PageNumber { get; set; }
        public Address FullAddress { get; set; }
        public Money TotalPremium { get; set; }
        public Money TotalCollection { get; set; }
        public DateTime WorstDLP { get; set; }
        public Int32 WorstDLPMult { get; set; }
        public String CollectionAgentNumber { get; set; }
    }
}
