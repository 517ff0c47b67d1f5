using System;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Events every view model raises for its host screen: closing, closing with a code, and
    /// showing a message.
    /// </summary>
    public interface IViewModel
    {
        event Action Finish;
        event Action<int> FinishActivity;
        event Action<string, bool> Toaster;
    }
}
