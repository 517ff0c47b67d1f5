namespace IxbeRo.Domain
{
    /// <summary>
    /// PageID defaults to -1 when no page is given.
    /// </summary>
    public class ClientInfoResult
    {
        public string PolicyNumber { get; set; }
        public string PolicyPlan { get; set; }
        public int PolicyPayDay { get; set; }
        public bool UpdateEntirePage { get; set; }
        public int PageID { get; set; }

        public ClientInfoResult(string policyNumber, string policyPlan, int policyPayDay, bool updateEntirePage = false, int pageID = -1)
        {
            PolicyNumber = policyNumber;
            PolicyPlan = policyPlan;
            PolicyPayDay = policyPayDay;
            UpdateEntirePage = updateEntirePage;
            PageID = pageID;
        }
    }
}
