namespace SyraRix.ViewModels.Transactions
{
    using System;

    using IxbeRo.Domain;

    /// <summary>
    /// This class serves as a translation layer between the
    /// model 'Transaction' (which has cash and non cash + payday in it)
    /// and what we need it in the pda
    /// </summary>
    public abstract class BasePageTransactionViewModel<T> : IPageTransactionViewModel<T>
        where T : BaseTransaction
    {
        /// <summary>
        /// Index is the entry's position in the page list.
        /// </summary>
        protected BasePageTransactionViewModel(T model, int index)
        {
            Model = model;
            Index = index;
        }

        public T Model { get; private set; }

        /// <summary>
        /// Always the opposite of IsAuto, so each entry is either life or auto.
        /// </summary>
        public bool IsLife
        {
            get { return !IsAuto; }
        }

        public int CurrentDLPMult
        {
            get { return Model.CurrentDLPMult; }
        }

        public string PolicyNumber
        {
            get { return Model.PolicyNumber; }
        }

        public string PolicyPlan
        {
            get { return Model.PolicyPlan; }
        } 

        public Money Amount
        {
            get { return Model.Amount; }
        }

        public Money Premium
        {
            get { return Model.Premium; }
        }

        public DateTime CurrentDate
        {
            get { return Model.CurrentDate; }
        }

        /// <summary>
        /// Whether the payment is for auto rather than life
        /// </summary>
        public abstract bool IsAuto { get; }

        /// <summary>
        /// The number of the agent who collected the payment, 
        /// if the agent numbers don't match, it is decollect
        /// </summary>
        public abstract string CollectingAgent { get; }

        /// <summary>
        /// The first non cash option
        /// </summary>
        public abstract NonCashOption NonCashOption1 { get; }

        /// <summary>
        /// The second non cash option
        /// </summary>
        public abstract NonCashOption NonCashOption2 { get; }

        /// <summary>
        /// The third non cash option
        /// </summary>
        public abstract NonCashOption NonCashOption3 { get; }

        /// <summary>
        /// The total non-cash amount
        /// </summary>
        public abstract Money NonCashTotal { get; }

        /// <summary>
        /// Whether the payment carries any non cash option
        /// </summary>
        public bool HasNonCashOptions
        {
            get { return NonCashOption1 != null || NonCashOption2 != null || NonCashOption3 != null; }
        }

        public int TransactionId
        {
            get { return Model.TransactionID; }
        }

        public bool Selected { get; set; }

        public int Index { get; private set; }
    }
}
