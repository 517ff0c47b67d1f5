using System;
using IxbeRo.Domain;
using IxbeRo.Sync;

namespace SyraRix.ViewModels
{
    /// <summary>
    /// Read-only view of a transaction for one page; covariant, so a view model of a derived
    /// transaction also passes as one of BaseTransaction.
    /// </summary>
    public interface IPageTransactionViewModel<out T> where T : BaseTransaction
    {
        T Model { get; }
        bool IsAuto { get; }
        bool IsLife { get; }
        string CollectingAgent { get; }
        int CurrentDLPMult { get; }
        string PolicyNumber { get; }
        string PolicyPlan { get; }
        Money Amount { get; }
        Money Premium { get; }
        DateTime CurrentDate { get; }
        bool HasNonCashOptions { get; }
        int TransactionId { get; }
        /// <summary>
        /// Up to three non-cash options; NonCashTotal is their combined amount.
        /// </summary>
        NonCashOption NonCashOption1 { get; }
        NonCashOption NonCashOption2 { get; }
        NonCashOption NonCashOption3 { get; }
        int Index { get; }
        bool Selected { get; set; }
        Money NonCashTotal { get; }
    }
}
