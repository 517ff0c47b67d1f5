using System;

namespace IxbeRo.Domain
{
    /// <summary>
    /// Plain holder for an agent row; values are stored as given with no checks.
    /// </summary>
    public class Agent
    {
        public int AgentID { get; set; }
        public string AgentNumber { get; set; }
        public string AgentName { get; set; }
        public DateTime CurrentMonth { get; set; }
        public DateTime LastSync { get; set; }

        public Agent(int agentId, string agentNumber, DateTime curMonth, string name, DateTime lastSync)
        {
            AgentID = agentId;
            AgentNumber = agentNumber;
            AgentName = name;
            CurrentMonth = curMonth;
            LastSync = lastSync;
        }
    }
}
