using System.Collections.Generic;
using System.Data;

namespace IxbeRo.Domain.Statistics
{
    /// <summary>
    /// Counts and totals payments per collection type; an annual payment counts twice, once for its
    /// type and once for Discount.
    /// </summary>
    public class PaymentTypeStatistics
    {
        private List<DataRow> _regularTransactions;
        private List<DataRow> _otherTransactions;
        private List<DataRow> _newBusinessTransactions;

        /// <summary>
        /// Not set in the constructor, so the first Add runs on the type's default value.
        /// </summary>
        private Money _totalCollectionTypeamount;
        private int _totalCountOfItems;
        private Dictionary<CollectionType, Stat> _paymentTypeCollections;

        public Stat RegularCollectionTotal
        {
            get { return _paymentTypeCollections[CollectionType.Regular]; }
        }

        public Stat DiscountTotal
        {
            get { return _paymentTypeCollections[CollectionType.Discount]; }
        }

        public Stat PolicyDuplicateTotal
        {
            get { return _paymentTypeCollections[CollectionType.PolicyDuplicate]; }
        }

        public Stat WeeklyPremiumTotal
        {
            get { return _paymentTypeCollections[CollectionType.WeeklyPremium]; }
        }

        public Stat MDOLoanTotal
        {
            get { return _paymentTypeCollections[CollectionType.MDOLoan]; }
        }

        public Stat OrdinaryLoanTotal
        {
            get { return _paymentTypeCollections[CollectionType.OrdinaryLoan]; }
        }

        public Stat OrdinaryPremiumTotal
        {
            get { return _paymentTypeCollections[CollectionType.OrdinaryPremium]; }
        }

        public Stat OtherDistrictPremiumTotal
        {
            get { return _paymentTypeCollections[CollectionType.OtherDistrictPremium]; }
        }

        public Stat NewBusinessTotal
        {
            get { return _paymentTypeCollections[CollectionType.NewBusiness]; }
        }

        public Stat MiscTotal
        {
            get { return _paymentTypeCollections[CollectionType.Misc]; }
        }

        public Stat ReinstalTotal
        {
            get { return _paymentTypeCollections[CollectionType.Reinstal]; }
        }

        public Money TotalCollectionTypeAmount
        {
            get { return _totalCollectionTypeamount; }
        }

        public int CountOfTotalItems
        {
            get { return _totalCountOfItems; }
        }

        public PaymentTypeStatistics(List<DataRow> regularTrans, List<DataRow> otherTrans, List<DataRow> newBusinessTrans)
        {
            _regularTransactions = regularTrans;
            _otherTransactions = otherTrans;
            _newBusinessTransactions = newBusinessTrans;
            _paymentTypeCollections = new Dictionary<CollectionType, Stat>(9);
            _paymentTypeCollections.Add(CollectionType.Regular, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.Discount, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.MDOLoan, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.NewBusiness, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.OrdinaryLoan, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.OrdinaryPremium, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.OtherDistrictPremium, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.PolicyDuplicate, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.WeeklyPremium, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.Misc, new Stat(0, new Money(0.0f)));
            _paymentTypeCollections.Add(CollectionType.Reinstal, new Stat(0, new Money(0.0f)));
        }

        /// <summary>
        /// Nothing is reset, so a second call doubles every count and total.
        /// </summary>
        public void GenerateStatistics()
        {
            SetMoneyValues(_regularTransactions, TransactionsTable.Columns.CurDLPMult.Name, TransactionsTable.Columns.Amount.Name, "PolicyPremium", TransactionsTable.Columns.CollectionType.Name);
            SetMoneyValues(_otherTransactions, OtherBusinessTable.Columns.PremiumMult.Name, OtherBusinessTable.Columns.Amount.Name, OtherBusinessTable.Columns.Premium.Name, OtherBusinessTable.Columns.CollectionType.Name);
            SetMoneyValues(_newBusinessTransactions, OtherBusinessTable.Columns.PremiumMult.Name, OtherBusinessTable.Columns.Amount.Name, OtherBusinessTable.Columns.Premium.Name, OtherBusinessTable.Columns.CollectionType.Name);
        }

        private void SetMoneyValues(List<DataRow> transactions, string premMultcolumn, string amountColumn, string premiumColumn, string collectionTypeColumn)
        {
            foreach (DataRow row in transactions)
            {
                int premiumMult = (int) row[premMultcolumn];
                double amount = (double) row[amountColumn];
                _totalCollectionTypeamount = _totalCollectionTypeamount.Add(new Money(amount));
                CollectionType collectionType = CollectionType.GetCollectionType((string) row[collectionTypeColumn]);
                // Unlike CollectionTypeStatistics, every twelve-month row is split here, whether
                // or not its type offers a discount.
                if (premiumMult == 12)
                {
                    double premium = (double) row[premiumColumn];
                    // Stat is a class, so changing it updates the stored entry without writing it
                    // back.
                    Stat typeStat = _paymentTypeCollections[collectionType];
                    typeStat.Count += 1;
                    typeStat.Total = typeStat.Total.Add(new Money(premium * (double) premiumMult));
                    double discount = premium*premiumMult - amount;
                    Stat discountStat = _paymentTypeCollections[CollectionType.Discount];
                    discountStat.Count += 1;
                    discountStat.Total = discountStat.Total.Add(new Money(discount));
                    // Two items are counted because the row adds to both its own type and
                    // Discount.
                    _totalCountOfItems += 2;
                }
                else
                {
                    Stat stat = _paymentTypeCollections[collectionType];
                    stat.Count++;
                    stat.Total = stat.Total.Add(new Money(amount));
                    _paymentTypeCollections[collectionType] = stat;
                    _totalCountOfItems++;
                }
            }
        }
    }
}
