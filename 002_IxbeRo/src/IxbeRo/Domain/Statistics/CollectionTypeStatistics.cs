using System.Collections.Generic;
using System.Data;

namespace IxbeRo.Domain.Statistics
{
    /// <summary>
    /// Totals amounts per collection type from three sets of rows; values are zero until
    /// GenerateStatistics runs.
    /// </summary>
    public class CollectionTypeStatistics
    {
        private Money _transactionsTotalDiscount;
        private Money _newBusinessTotalDiscount;
        private Money _otherBusinessTotalDiscount;
        /// <summary>
        /// Not set in the constructor, so the first Add runs on the type's default value.
        /// </summary>
        private Money _totalCollectionTypeamount;

        private List<DataRow> _regularTransactions;
        private List<DataRow> _otherTransactions;
        private List<DataRow> _newBusinessTransactions;

        private double _totDiscount;
        private double _totCollected;
        private Dictionary<CollectionType, Money> _collectionTypeCollections;

        public Money NewBusinessTotalDiscount
        {
            get { return _newBusinessTotalDiscount; }
        }

        public Money OtherBusinessTotalDiscount
        {
            get { return _otherBusinessTotalDiscount; }
        }

        /// <summary>
        /// Every type used as a key must be added in the constructor, or these getters and the loop
        /// below throw KeyNotFoundException.
        /// </summary>
        public Money RegularCollectionTotal
        {
            get { return _collectionTypeCollections[CollectionType.Regular]; }
        }

        public Money DiscountTotal
        {
            get { return _collectionTypeCollections[CollectionType.Discount]; }
        }

        public Money PolicyDuplicateTotal
        {
            get { return _collectionTypeCollections[CollectionType.PolicyDuplicate]; }
        }

        public Money TransactionsTotalDiscount
        {
            get { return _transactionsTotalDiscount; }
        }

        public Money WeeklyPremiumTotal
        {
            get { return _collectionTypeCollections[CollectionType.WeeklyPremium]; }
        }

        public Money MDOLoanTotal
        {
            get { return _collectionTypeCollections[CollectionType.MDOLoan]; }
        }

        public Money OrdinaryLoanTotal
        {
            get { return _collectionTypeCollections[CollectionType.OrdinaryLoan]; }
        }

        public Money OrdinaryPremiumTotal
        {
            get { return _collectionTypeCollections[CollectionType.OrdinaryPremium]; }
        }

        public Money OtherDistrictPremiumTotal
        {
            get { return _collectionTypeCollections[CollectionType.OtherDistrictPremium]; }
        }

        public Money NewBusinessTotal
        {
            get { return _collectionTypeCollections[CollectionType.NewBusiness]; }
        }

        public Money MiscTotal
        {
            get { return _collectionTypeCollections[CollectionType.Misc]; }
        }

        public Money ReinstalTotal
        {
            get { return _collectionTypeCollections[CollectionType.Reinstal]; }
        }

        public Money TotalCollectionTypeAmount
        {
            get { return _totalCollectionTypeamount; }
        }

        public CollectionTypeStatistics(List<DataRow> regularTrans, List<DataRow> otherTrans, List<DataRow> newBusinessTrans)
        {
            _regularTransactions = regularTrans;
            _otherTransactions = otherTrans;
            _newBusinessTransactions = newBusinessTrans;
            _collectionTypeCollections = new Dictionary<CollectionType, Money>(9);
            _collectionTypeCollections.Add(CollectionType.Regular, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.Discount, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.MDOLoan, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.NewBusiness, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.OrdinaryLoan, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.OrdinaryPremium, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.OtherDistrictPremium, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.PolicyDuplicate, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.WeeklyPremium, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.Misc, new Money(0.0f));
            _collectionTypeCollections.Add(CollectionType.Reinstal, new Money(0.0f));
            _totDiscount = 0.0;
            _totCollected = 0.0;
            _newBusinessTotalDiscount = new Money(0.0f);
            _transactionsTotalDiscount = new Money(0.0f);
            _otherBusinessTotalDiscount = new Money(0.0f);
        }

        /// <summary>
        /// Resets only the three discount totals; per-type totals and the grand total keep
        /// accumulating if this is called more than once.
        /// </summary>
        public void GenerateStatistics()
        {
            _newBusinessTotalDiscount = new Money(0.0f);
            _transactionsTotalDiscount = new Money(0.0f);
            _otherBusinessTotalDiscount = new Money(0.0f);

            // Regular rows take their premium from a "PolicyPremium" column named as a literal,
            // not from a table definition.
            SetMoneyValues(_regularTransactions, TransactionsTable.Columns.CurDLPMult.Name, TransactionsTable.Columns.Amount.Name, "PolicyPremium", TransactionsTable.Columns.CollectionType.Name);
            SetMoneyValues(_otherTransactions, OtherBusinessTable.Columns.PremiumMult.Name, OtherBusinessTable.Columns.Amount.Name, OtherBusinessTable.Columns.Premium.Name, OtherBusinessTable.Columns.CollectionType.Name);
            SetMoneyValues(_newBusinessTransactions, OtherBusinessTable.Columns.PremiumMult.Name, OtherBusinessTable.Columns.Amount.Name, OtherBusinessTable.Columns.Premium.Name, OtherBusinessTable.Columns.CollectionType.Name);
        }

        private void SetMoneyValues(List<DataRow> transactions, string premMultcolumn, string amountColumn, string premiumColumn, string collectionTypeColumn)
        {
            foreach (DataRow row in transactions)
            {
                // Direct casts throw InvalidCastException for a null cell or a column stored as
                // another numeric type.
                int premiumMult = (int) row[premMultcolumn];
                double amount = (double) row[amountColumn];
                _totalCollectionTypeamount = _totalCollectionTypeamount.Add(new Money(amount));
                CollectionType collectionType = CollectionType.GetCollectionType((string) row[collectionTypeColumn]);
                double premium = (double) row[premiumColumn];
                double collected = amount;
                // An annual payment on a discounted type is booked at its full twelve-month value,
                // with the shortfall added to Discount. E.g. premium 10, amount 111.10: type gets
                // 120, Discount gets 8.90.
                if (premiumMult == 12 && collectionType.OffersDiscount)
                {
                    collected = premium * 11.11;
                    _collectionTypeCollections[collectionType] = _collectionTypeCollections[collectionType].Add(new Money(premium * (double) premiumMult));
                    // Uses the amount actually paid, so a payment above twelve premiums produces a
                    // negative discount.
                    double discount = premium * (double) premiumMult - amount;
                    double fullDiscount = 12.0 * premium - 11.11 * premium;
                    _totDiscount += fullDiscount;
                    _collectionTypeCollections[CollectionType.Discount] = _collectionTypeCollections[CollectionType.Discount].Add(new Money(discount));
                    if (collectionType == CollectionType.Regular)
                    {
                        _transactionsTotalDiscount = _transactionsTotalDiscount.Add(new Money(discount));
                    }
                    else if (collectionType == CollectionType.NewBusiness)
                    {
                        _newBusinessTotalDiscount = _newBusinessTotalDiscount.Add(new Money(discount));
                    }
                    else if (collectionType != CollectionType.Discount)
                    {
                        _otherBusinessTotalDiscount = _otherBusinessTotalDiscount.Add(new Money(discount));
                    }
                }
                else
                {
                    _collectionTypeCollections[collectionType] = _collectionTypeCollections[collectionType].Add(new Money(amount));
                }
                _totCollected += collected;
            }
        }
    }
}
