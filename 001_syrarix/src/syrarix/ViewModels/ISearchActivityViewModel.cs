using System;
using System.Collections.Generic;
using IxbeRo.Domain;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Holds the search fields; SearchClicked raises ShowResults with the criteria.
    /// </summary>
    public interface ISearchActivityViewModel : IViewModel
    {
        List<Agent> GetAllAgents();

        IEnumerable<string> AgentNumbers { get; }

        string Name { get; set; }
        string LastName { get; set; }
        /// <summary>
        /// Page and policy numbers are held as text, as typed.
        /// </summary>
        string PageNumber { get; set; }
        string PolicyNumber { get; set; }
        string AgentNumber { get; set; }

        string PolicyStatusText { get; set; }
        IList<string> PolicyStatusList { get; }
        List<PolicyStatus> GetPolicyStatusList();

        string PaidStatusText { get; set; }
        IEnumerable<string> PaidStatusList { get; }

        event Action<SearchCriteria> ShowResults;
        void SearchClicked();
    }
}
