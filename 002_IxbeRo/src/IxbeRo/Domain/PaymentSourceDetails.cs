using System;

namespace IxbeRo.Domain
{
    /// <summary>
    /// To carry a 'paymentSource' as a source-payment option for a 'Policy'-'CollectionType'-'Premium' combination in an earlier/current batch for an agent.
    /// </summary>
    public class PaymentSourceDetails : BaseSourceDetails
    {
        #region Private state and supporting public readonly properties

        public const string CASH = "Cash";
        /// <summary>
        /// "ALL" also counts as including cash.
        /// </summary>
        public const string EMPTY = "ALL";
        public const string TotalCollectedColumn = "TotalCollected";

        private static string[] _paysource;
        private static string[] _man477ps;

        /// <summary>
        /// Built on first read and cached afterwards. Two threads reading it for the first time may
        /// each build an array; the contents are the same.
        /// </summary>
        public static string[] PaymentSources
        {
            get
            {
                return
                    _paysource ??
                    (
                        _paysource = new string[]
                        {
                            EMPTY,
                            CASH,
                            NonCashOptionType.Check.Text,
                            NonCashOptionType.Check21.Text,
                            NonCashOptionType.CreditCard.Text,
                            NonCashOptionType.DebitCard.Text,
                            NonCashOptionType.MoneyOrder.Text
                        }
                    );
            }
        }

        /// <summary>
        /// The manual 477 list offers cash, check and money order only.
        /// </summary>
        public static string[] Manual477PaymentSources
        {
            get
            {
                return
                    _man477ps ??
                    (
                        _man477ps = new string[]
                        {
                            EMPTY,
                            CASH,
                            NonCashOptionType.Check.Text,
                            NonCashOptionType.MoneyOrder.Text
                        }
                    );
            }
        }
        public static bool DoesPaymentSourceContainCashAsAnOption(string source)
        {
            return source == PaymentSourceDetails.CASH || source == PaymentSourceDetails.EMPTY;
        }

        /// <summary>
        /// This private property hides nothing from the base; the public PayType holds the same
        /// value.
        /// </summary>
        private CollectionType CollectionType { get; set; }
    
        #endregion Private state and supporting public readonly properties

        #region Constructors

        public PaymentSourceDetails(int pageNumber, string policyAppNum, string debit, CollectionType typeOfColl, string mode, Money amount, string idNumber, DateTime transactionDate)
            : this(pageNumber, policyAppNum, debit, typeOfColl, mode, amount, idNumber, transactionDate, (int?)null) { }

        public PaymentSourceDetails(int pageNumber, string policyAppNum, string debit, CollectionType typeOfColl, string mode, Money amount, string idNumber, DateTime transactionDate, int? collectionID)
            : base(pageNumber, policyAppNum, debit, typeOfColl, transactionDate, collectionID)
        {
            // Repeats what the base constructor already set; harmless.
            this.PageNumber = pageNumber;
            this.Debit = debit;
            this.CollectionType = typeOfColl;

            this.Mode = mode;
            this.Amount = amount;
            this.IDNumber = idNumber;
            this.TransactionDate = transactionDate;
            // Premium always starts at 0 and must be set afterwards.
            this.Premium = new Money(0.0f);
        }

        #endregion Constructors

        #region Public readonly properties

        /// <summary>
        /// The Non-Cash mode of payment.
        /// </summary>
        public string Mode { get; set;}

        /// <summary>
        /// The Non-Cash number associated with the mode of payment.
        /// </summary>
        public string IDNumber { get; set;}
        
        /// <summary>
        /// The payment made towards the collection to which this object is associated.
        /// </summary>
        public Money Amount{ get; set;}

        /// <summary>
        /// The PolicyPremium for the collection to which this object is associated.
        /// </summary>
        public Money Premium { get; set; }


        #endregion Public readonly properties

    }
}
