using System;
using System.Collections.Generic;
using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;
using IxbeRo.Repositories;

namespace IxbeRo.Mappers
{
    /// <summary>
    /// Builds one reconciliation page per row; the non-cash payments come from a second query keyed
    /// by the row's policy number and transaction date.
    /// </summary>
    public class DataRowToReconAgentPageMapper : IMapper<DataRow, ReconAgentPage>
    {
        private Connection _connection;
        private bool _isRegularCollection;
        private readonly NonCashOptionRepository _nonCashOptionRepository;

        public DataRowToReconAgentPageMapper(Connection connection, bool isRegularCollection, NonCashOptionRepository nonCashOptionRepository)
        {
            _connection = connection;
            _isRegularCollection = isRegularCollection;
            _nonCashOptionRepository = nonCashOptionRepository;
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override ReconAgentPage MapFrom(DataRow item)
        {
            ReconAgentPage _result = null;
            object _obj;

            // A null row yields null rather than throwing, so callers must check the result.
            if (item == null)
            {
                return _result;
            }

            _obj = item[PolicyTable.Columns.AgentNumber.Name];
            string _agentNumber = this.ValidateValueFromDbAndAssign<string>(_obj);
            _obj = item[PageTable.Columns.PageNumber.Name];
            int _pageNumber = this.ValidateValueFromDbAndAssign<int>(_obj);
            _obj = item[TransactionsTable.Columns.PolicyNumber.Name];
            string _policyNumber = this.ValidateValueFromDbAndAssign<string>(_obj);
            _obj = item[TransactionsTable.Columns.TransactionDate.Name];
            DateTime _transactionDate = this.ValidateValueFromDbAndAssign<DateTime>(_obj);

            List<NonCashOption> _nonCashOptions = new List<NonCashOption>();
            // The collection kind fixed at construction decides which repository query runs; the
            // same flag is also stored on the page.
            if (_isRegularCollection)
            {
                _nonCashOptions = _nonCashOptionRepository.GetNonCashPaymentsForRegCollectionsWith(_policyNumber, _transactionDate);
            }
            else
            {
                _nonCashOptions = _nonCashOptionRepository.GetNonCashPaymentsForNonRegCollectionsWith(_policyNumber, _transactionDate);
            }

            // The list is never null here; it starts empty and is replaced by whichever query ran.
            _result = new ReconAgentPage(_agentNumber, _pageNumber, _nonCashOptions, _isRegularCollection);
            return _result;
        }
    }
}
