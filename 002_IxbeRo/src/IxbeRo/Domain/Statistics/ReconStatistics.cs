using System;
using IxbeRo.Database;
using IxbeRo.Repositories;

namespace IxbeRo.Domain.Statistics
{
    /// <summary>
    /// Builds one agent's reconciliation figures; AgentNumber must be set before
    /// GenerateStatistics, which replaces every value.
    /// </summary>
    public class ReconStatistics
    {
        string _agentNumber = "";
        Money _regularPaymentsSinceLastUpload;
        Money _regularPaymentsDiscountSinceLastUpload;
        Money _otherPaymentsSinceLastUpload;
        Money _otherPaymentsDiscountSinceLastUpload;
        Money _newBusinessPaymentsSinceLastUpload;
        Money _newBusinessPaymentsDiscountSinceLastUpload;
        Money _totalSinceLastUpload;
        Money _nonCashTotalSinceLastUpload;
        Money _cashTotalSinceLastUpload;
        Money _discountTotalSinceLastUpload;
        Money _regularPaymentsForThisMonth;
        Money _otherPaymentsForThisMonth;
        Money _newBusinessPaymentsForThisMonth;
        Money _totalDebitForThisMonth;
        string _percentOfTotalForThisMonth;
        Money _totalEFTForThisMonth;
        Money _totalSalesForThisMonth;
        Money _totalEvenDateForThisMonth;

        Money _agentMODepositTotalSinceLastUpload;
        Money _agentCashAdjDepositTotalSinceLastUpload;

        readonly PolicyRepository _policyRepository;
        readonly TransactionRepository _transactionRepository;
        readonly NonRegularTransactionRepository _otherBizRepo;

        public Connection Connection { get; private set; }
        public string AgentNumber{ get { return _agentNumber; } set { _agentNumber = value;} }
        public Money RegularPaymentsSinceLastUpload{ get { return _regularPaymentsSinceLastUpload; } }
        public Money RegularPaymentsDiscountSinceLastUpload { get { return _regularPaymentsDiscountSinceLastUpload; } }
        public Money OtherPaymentsSinceLastUpload { get { return _otherPaymentsSinceLastUpload; } }
        public Money SROPaymentsSinceLastUpload { get; private set; }
        public Money SRONewBusinessSinceLastUpload { get; private set; }
        public Money OtherPaymentsDiscountSinceLastUpload { get { return _otherPaymentsDiscountSinceLastUpload; } }
        public Money NewBusinessPaymentsSinceLastUpload { get { return _newBusinessPaymentsSinceLastUpload; } }
        public Money NewBusinessPaymentsDiscountSinceLastUpload { get { return _newBusinessPaymentsDiscountSinceLastUpload; } }
        public Money TotalSinceLastUpload { get { return _totalSinceLastUpload; } }
        public Money NonCashTotalSinceLastUpload { get { return _nonCashTotalSinceLastUpload; } }
        public Money CashTotalSinceLastUpload { get { return _cashTotalSinceLastUpload; } }
        public Money DiscountTotalSinceLastUpload { get { return _discountTotalSinceLastUpload; } }
        public Money RegularPaymentsForThisMonth { get { return _regularPaymentsForThisMonth; } }
        public Money OtherPaymentsForThisMonth { get { return _otherPaymentsForThisMonth; } }
        public Money NewBusinessPaymentsForThisMonth { get { return _newBusinessPaymentsForThisMonth; } }
        public Money TotalDebitForThisMonth { get { return _totalDebitForThisMonth; } }
        public string PercentOfTotalForThisMonth { get { return _percentOfTotalForThisMonth; } }
        public Money TotalEFTForThisMonth { get { return _totalEFTForThisMonth; } }
        public Money TotalSalesForThisMonth { get { return _totalSalesForThisMonth; } }
        public Money TotalEvenDateForThisMonth { get { return _totalEvenDateForThisMonth; } }
       
        public Money AgentMODepositTotalSinceLastUpload { get { return _agentMODepositTotalSinceLastUpload; } }
        public Money AgentCashAdjDepositTotalSinceLastUpload { get { return _agentCashAdjDepositTotalSinceLastUpload; } }
        
        public ReconStatistics(Connection connection, TransactionRepository transactionRepository, NonRegularTransactionRepository otherBizRepo, PolicyRepository policyRepository)
        {
            Connection = connection;
            _policyRepository = policyRepository;
            _transactionRepository = transactionRepository;
            _otherBizRepo = otherBizRepo;
        }

        public void GenerateStatistics()
        {
            _newBusinessPaymentsDiscountSinceLastUpload = _otherBizRepo.GetDiscountBy (AgentNumber, true, false);
            // Payment totals here add the discount back in, giving the gross value before
            // discount.
            _newBusinessPaymentsSinceLastUpload = (_otherBizRepo.GetStatisticsBy (AgentNumber, true, false)).Add (_newBusinessPaymentsDiscountSinceLastUpload);

            _newBusinessPaymentsForThisMonth = _otherBizRepo.GetStatisticsBy (AgentNumber, true, true);

            _otherPaymentsDiscountSinceLastUpload = _otherBizRepo.GetDiscountBy (AgentNumber, false, false);
            _otherPaymentsSinceLastUpload = (_otherBizRepo.GetStatisticsBy (AgentNumber, false, false)).Add (_otherPaymentsDiscountSinceLastUpload);
            SROPaymentsSinceLastUpload = _otherBizRepo.GetSROPaymentStatisticsBy (AgentNumber);
            SRONewBusinessSinceLastUpload = _otherBizRepo.GetSRONewBusinessStatisticsBy (AgentNumber);
            _otherPaymentsForThisMonth = _otherBizRepo.GetStatisticsBy (AgentNumber, false, true);
            _totalSalesForThisMonth = _otherBizRepo.GetTotalSalesForMonth (AgentNumber);
            var transactionRepo = this._transactionRepository;
            _totalEFTForThisMonth = transactionRepo.GetTotalEFTfor (AgentNumber, true);
            _totalDebitForThisMonth = this._policyRepository.GetTotalDebitFor (AgentNumber);

            _regularPaymentsDiscountSinceLastUpload = transactionRepo.GetDiscountsBy (AgentNumber, false);
            _regularPaymentsSinceLastUpload = (transactionRepo.GetStatisticsBy (AgentNumber, false)).Add (_regularPaymentsDiscountSinceLastUpload);
            _regularPaymentsForThisMonth = transactionRepo.GetStatisticsBy (AgentNumber, true);

            _totalEvenDateForThisMonth = _policyRepository.GetEvenDateBy (AgentNumber);
            // Without this check a zero debit would give a ratio of Infinity or NaN.
            if ((!_totalDebitForThisMonth.IsZero)) {
                double ratio = _regularPaymentsForThisMonth.Amount / _totalDebitForThisMonth.Amount;
                // Rounding to four places before multiplying keeps two decimals in the percentage,
                // e.g. 0.83456 gives "83.46%" (floating point can add trailing digits).
                _percentOfTotalForThisMonth = System.Math.Round (ratio, 4) * 100.0 + "%";
            }
            else {
                _percentOfTotalForThisMonth = "N/A";
            }

            // Both SRO amounts are added to the upload total here but are not part of the discount
            // total below.
            _totalSinceLastUpload = _regularPaymentsSinceLastUpload.Add(_newBusinessPaymentsSinceLastUpload, _otherPaymentsSinceLastUpload, SRONewBusinessSinceLastUpload, SROPaymentsSinceLastUpload);

            // Check totals are made negative here so the cash total below can subtract them with
            // Add.
            _nonCashTotalSinceLastUpload = (transactionRepo.GetCheckTotal (AgentNumber, true)).Add(_otherBizRepo.GetCheckTotal(AgentNumber));
            _nonCashTotalSinceLastUpload = _nonCashTotalSinceLastUpload.MultiplyBy (-1.0f);
            // Discounts are negated only after they were added into the payment totals above;
            // moving this earlier would subtract them twice.
            _regularPaymentsDiscountSinceLastUpload = _regularPaymentsDiscountSinceLastUpload.MultiplyBy (-1.0f);
            _otherPaymentsDiscountSinceLastUpload = _otherPaymentsDiscountSinceLastUpload.MultiplyBy (-1.0f);
            _newBusinessPaymentsDiscountSinceLastUpload = _newBusinessPaymentsDiscountSinceLastUpload.MultiplyBy (-1.0f);
            _discountTotalSinceLastUpload = _regularPaymentsDiscountSinceLastUpload.Add(_newBusinessPaymentsDiscountSinceLastUpload , _otherPaymentsDiscountSinceLastUpload);
            // Cash equals gross total minus checks minus discounts, e.g. 500 - 120 - 30 = 350.
            _cashTotalSinceLastUpload = _totalSinceLastUpload.Add(_nonCashTotalSinceLastUpload,  _discountTotalSinceLastUpload);
        }
    }
}
