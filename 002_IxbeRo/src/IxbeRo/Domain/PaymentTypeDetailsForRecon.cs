using System;
using IxbeRo.Repositories;
namespace IxbeRo.Domain
{
    /// <summary>
    /// A payment type for reconciliation may comprise of either a regular or an other business collection.
    /// This class encapsulate the details and properties of the same.
    /// </summary>
    public class PaymentTypeDetailsForRecon
    {
        #region Public Properties

        /// <summary>
        /// Policy premium
        /// </summary>
        public Money PolicyPremium { get; set; }

        public DateTime TransDate { get; private set; }
        public string TransNumber { get; private set; }
        public string Debit { get; private set; }
        public CollectionType CollectionType { get; private set; }
        public int CollectionId { get; private set; }
        public Money amount { get; private set; }
        public int page { get; private set; }
        public string policyAppNumber { get; set; }

        #endregion Public Properties

        #region Constructors

        public PaymentTypeDetailsForRecon(int collectionId, string _debit, CollectionType _collectionType, Money _amount, int _page, string _policyAppNumber, DateTime transDate, Money policyPremium)
        {
            CollectionId = collectionId;
            Debit = _debit;
            policyAppNumber = _policyAppNumber;
            page = _page;
            amount = _amount;
            CollectionType = _collectionType;
            TransDate = transDate;
            PolicyPremium = policyPremium;

            //The payment in transaction would be via transNumber
            if (CollectionType == CollectionType.Regular)
                TransNumber = TransactionRepository.GetTransNumber(transDate);
            else
                TransNumber = string.Empty;
        }

        #endregion Constructors

        #region Static methods

        /// <summary>
        /// For regular transactions the policy premium is always 0.
        /// </summary>
        public static PaymentTypeDetailsForRecon CreateFrom(Transaction transaction, int pageNumber)
        {
            return new PaymentTypeDetailsForRecon(transaction.TransactionID, transaction.AgentNumber, transaction.CollectionType, transaction.Amount, pageNumber, transaction.PolicyNumber, transaction.CurrentDate, new Money(0.0f));
        }

        /// <summary>
        /// Without a page number, page 0 is used.
        /// </summary>
        public static PaymentTypeDetailsForRecon CreateFrom(NonRegularTransaction transaction)
        {
            return CreateFrom(transaction, 0);
        }

        public static PaymentTypeDetailsForRecon CreateFrom(NonRegularTransaction transaction, int pageNumber)
        {
            // Uses AppOrPolicy, so new business records the application number.
            return new PaymentTypeDetailsForRecon(transaction.TransactionID, transaction.AgentNumber, transaction.CollectionType, transaction.Amount, pageNumber, transaction.AppOrPolicy, transaction.CurrentDate, transaction.Premium);
        }
        #endregion Static methods
    }
}
