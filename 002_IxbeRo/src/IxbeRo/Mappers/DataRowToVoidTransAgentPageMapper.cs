using System;
using System.Collections.Generic;
using System.Data;
using IxbeRo.Database;
using IxbeRo.Domain;
namespace IxbeRo.Mappers
{
    /// <summary>
    /// Builds a voided-transaction page, always looking up non-cash payments with the
    /// regular-collection query.
    /// </summary>
    public class DataRowToVoidTransAgentPageMapper : IMapper<DataRow, VoidTranAgentPage>
    {
        private Connection _connection;

        public DataRowToVoidTransAgentPageMapper(Connection connection)
        {
            _connection = connection;
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override VoidTranAgentPage MapFrom(DataRow item)
        {
            VoidTranAgentPage _result = null;
            object _obj;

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

            _obj = item[TransactionsTable.Columns.PlanNumber.Name];
            string _policyPlanNumber = this.ValidateValueFromDbAndAssign<string>(_obj);

            _obj = item[TransactionsTable.Columns.TransactionDate.Name];
            DateTime _transactionDate = this.ValidateValueFromDbAndAssign<DateTime>(_obj);

            // A new repository is created on this mapper's connection for each row.
            List<NonCashOption> _nonCashOptions = new Repositories.NonCashOptionRepository(this.Connection).
                GetNonCashPaymentsForRegCollectionsWith(_policyNumber, _transactionDate);

            _result = new VoidTranAgentPage(_agentNumber, _pageNumber, _nonCashOptions, _policyNumber, _policyPlanNumber, _transactionDate);
            
            return _result;
        }
    }
}
