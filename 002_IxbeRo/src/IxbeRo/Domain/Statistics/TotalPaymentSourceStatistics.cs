using System;
using System.Collections.Generic;
namespace IxbeRo.Domain.Statistics
{
    public class TotalPaymentSourceStatistics : Object
    {
        private Stat _totalCheck;

        public Stat TotalChecks
        {
            get { return _totalCheck; }
            private set { _totalCheck = value; }
        }

        private Stat _totalCash;

        public Stat TotalCash
        {
            get { return _totalCash; }
            private set { _totalCash = value; }
        }

        private Stat _totalMO;

        public Stat TotalMO
        {
            get { return _totalMO; }
            private set { _totalMO = value; }
        }

        private Stat _totalCreditCard;

        public Stat TotalCreditCard
        {
            get { return _totalCreditCard; }
            private set { _totalCreditCard = value; }
        }

        private Stat _totalDebitCard;

        public Stat TotalDebitCard
        {
            get { return _totalDebitCard; }
            private set { _totalDebitCard = value; }
        }

        private Stat _totalCheck21;

        public Stat TotalCheck21
        {
            get { return _totalCheck21; }
            private set { _totalCheck21 = value; }
        }

        private Money _totalNonCashCollected;

        public Money TotalNonCashCollected
        {
            get { return _totalNonCashCollected; }
        }

        private Money _totalTRF;

        public Money TotalTRF
        {
            get
            {
                return _totalTRF;
            }
        }

        private List<PaymentSourceDetails> _detailsList;

        /// <summary>
        /// The stats stay null until GenerateStatistics runs, and the non-cash total starts at zero
        /// here.
        /// </summary>
        public TotalPaymentSourceStatistics(List<PaymentSourceDetails> detailsList)
        {
            _detailsList = detailsList;
            _totalNonCashCollected = new Money(0f);
        }

        public void GenerateStatistics()
        {
            // Each list holds only the details whose Mode matches the option's text exactly, so a
            // mode spelled or cased differently lands in no list and is counted in no per-type
            // stat.
            List<PaymentSourceDetails> checkList = _detailsList.FindAll((detail) => detail.Mode == NonCashOptionType.Check.Text);
            // Cash is matched against the literal "Cash", and the non-cash loop below excludes the
            // same literal, so the two must change together.
            List<PaymentSourceDetails> cashList = _detailsList.FindAll((detail) => detail.Mode == "Cash");
            List<PaymentSourceDetails> MOList = _detailsList.FindAll((detail) => detail.Mode == NonCashOptionType.MoneyOrder.Text);
            List<PaymentSourceDetails> creditCardList = _detailsList.FindAll((detail) => detail.Mode == NonCashOptionType.CreditCard.Text);
            List<PaymentSourceDetails> debitCardList = _detailsList.FindAll((detail) => detail.Mode == NonCashOptionType.DebitCard.Text);
            List<PaymentSourceDetails> check21List = _detailsList.FindAll((detail) => detail.Mode == NonCashOptionType.Check21.Text);

            _totalCheck = GetStat(checkList);
            _totalMO = GetStat(MOList);
            _totalCreditCard = GetStat(creditCardList);
            _totalDebitCard = GetStat(debitCardList);
            _totalCheck21 = GetStat(check21List);
            _totalCash = GetStat(cashList);

            // Non-cash total is every detail whose Mode is not "Cash", including modes that
            // matched none of the lists above. For example, Check 10 plus Cash 5 plus an unknown
            // mode 2 gives 12.
            _detailsList.ForEach((detail) =>
                                     {
                                         if (detail.Mode != "Cash")
                                         {
                                             // This adds onto the running total started in the
                                             // constructor, so a second call to GenerateStatistics
                                             // counts every non-cash amount again.
                                             _totalNonCashCollected = _totalNonCashCollected.Add(detail.Amount);
                                         }
                                     });
            // TRF is reset on each call and covers only credit card, debit card and Check21. For
            // example, 20 + 15 + 5 gives 40, while checks and money orders are left out.
            _totalTRF = new Money(0f);
            _totalTRF = _totalTRF.Add(_totalCreditCard.Total);
            _totalTRF = _totalTRF.Add(_totalDebitCard.Total);
            _totalTRF = _totalTRF.Add(_totalCheck21.Total);
        }

        /// <summary>
        /// Builds a count and a summed amount for one payment type; a null list gives a count of 0
        /// and an amount of 0.
        /// </summary>
        private Stat GetStat(List<PaymentSourceDetails> list)
        {
            Int32 count = 0;
            Money amount = new Money(0f);
            if (list != null)
            {
                count = list.Count;
                list.ForEach((detail) =>
                                 {
                                     amount = amount.Add(detail.Amount);
                                 });
            }
            return new Stat(count, amount);
        }
    }
}
