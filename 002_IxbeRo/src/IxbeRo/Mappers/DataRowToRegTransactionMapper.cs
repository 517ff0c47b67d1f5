using System;
using System.Data;
using System.Linq;
using IxbeRo.Database;
using IxbeRo.Domain;

namespace IxbeRo.Mappers
{
    public class DataRowToRegTransactionMapper : IMapper<DataRow, Transaction>
    {
        private Connection _connection;

        public DataRowToRegTransactionMapper(Connection connection)
        {
            _connection = connection;
        }

        public override Connection Connection
        {
            get { return _connection; }
        }

        public override Transaction MapFrom(System.Data.DataRow item)
        {
            Transaction _newRegTran = null;
            object _val = null;

            if (item == null)
            {
                return _newRegTran;
            }

            // Some queries do not select the transaction id, so it stays 0 when the column is
            // absent.
            int _transactionID = 0;
            if (item.Table.Columns.Contains(TransactionsTable.Columns.TransactionID.Name))
            {
                _val = item[TransactionsTable.Columns.TransactionID.Name];
                _transactionID = this.ValidateValueFromDbAndAssign<int>(_val);
            }

            _val = item[TransactionsTable.Columns.PolicyNumber.Name];
            // Policy and plan numbers are trimmed so padded database values compare equal to
            // unpadded ones.
            string _policyNumber = this.ValidateValueFromDbAndAssign<string>(_val).Trim();
            _val = item[TransactionsTable.Columns.PlanNumber.Name];
            string _policyPlanNumber = this.ValidateValueFromDbAndAssign<string>(_val).Trim();
            // Rows without a collection type, or with a null one, are treated as regular
            // collections.
            CollectionType _collectionType = CollectionType.Regular;
            if ((item.Table.Columns.Contains(OtherBusinessTable.Columns.CollectionType.Name)) &&
                (item[TransactionsTable.Columns.CollectionType.Name] != DBNull.Value))
            {
                _val = item[TransactionsTable.Columns.CollectionType.Name];
                _collectionType = CollectionType.GetCollectionType(this.ValidateValueFromDbAndAssign<string>(_val));
            }

            // A null page premium becomes zero instead of failing validation.
            _val = item[TransactionsTable.Columns.PagePremium.Name];
            Money _pagePremium = new Money(0f);
            if (_val != DBNull.Value)
            {
                _pagePremium = new Money(this.ValidateValueFromDbAndAssign<double>(_val));
            }
            
            _val = item[TransactionsTable.Columns.CurDLPMult.Name];
            int _multiplesDLP = this.ValidateValueFromDbAndAssign<int>(_val);
            _val = item[TransactionsTable.Columns.Amount.Name];
            Money _amount = new Money(this.ValidateValueFromDbAndAssign<double>(_val));
            _val = item[TransactionsTable.Columns.AgentNumber.Name];
            string _agentNumber = this.ValidateValueFromDbAndAssign<string>(_val);
            _val = item[TransactionsTable.Columns.CollectingAgent.Name];
            string _collectingAgent = this.ValidateValueFromDbAndAssign<string>(_val);
            _val = item[TransactionsTable.Columns.TransactionDate.Name];
            DateTime _pageDate = this.ValidateValueFromDbAndAssign<DateTime>(_val);
            // Payment date stays null when the upload date column is missing or its text does not
            // parse as a date, so a null or empty value does not throw.
            DateTime? _paymentDate = null;
            if (item.Table.Columns.Contains(TransactionsTable.Columns.UploadDate.Name))
            {
                _val = item[TransactionsTable.Columns.UploadDate.Name];
                DateTime _paymentDateDummy;
                if (DateTime.TryParse(_val.ToString(), out _paymentDateDummy))
                {
                    _paymentDate = _paymentDateDummy;
                }
            }

            // The transaction id is set after construction because it is not a constructor
            // argument.
            return new Transaction(
                _agentNumber,
                _policyNumber,
                _policyPlanNumber,
                _collectionType,
                _multiplesDLP,
                _pagePremium,
                _pageDate,
                _amount,
                _collectingAgent,
                _paymentDate) { TransactionID = _transactionID };
        }
    }
}
