using SyraRix.Utils.IntentFilters;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Checks a PIN; ValidationResultMessage explains the latest result.
    /// </summary>
    public interface ISecretaryPINViewModel : IViewModel
    {
        INumbersOnly NumbersOnlyFilter { get; }
        string ValidationResultMessage { get; }
        bool ValidatePin(string pin);
        string ValidateAgentPinAndGetSecretaryPin(string pin);
    }
}
