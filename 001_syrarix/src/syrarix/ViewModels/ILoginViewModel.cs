using SyraRix.Utils.IntentFilters;
using IxbeRo.Domain;

namespace SyraRix.ViewModels
{
    public interface ILoginViewModel : IViewModel
    {
        /// <summary>
        /// Classifies an agent number; the kind of number is returned as AgentNumberType.
        /// </summary>
        AgentNumberType Validate(string agentNumber);
        INumbersOnly  NumbersOnlyFilter { get; }
        bool HasSyncedWithinSpecifiedTimeWindow(string agentNumber);

        bool IsAppLocked();
    }
}
