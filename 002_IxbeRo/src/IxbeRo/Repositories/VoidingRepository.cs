using System;
using System.Collections.Generic;
using IxbeRo.Database;
using IxbeRo.Domain;

namespace IxbeRo.Repositories
{
    /// <summary>
    /// Voids regular and non-regular transactions together in one database transaction. Either both
    /// voids commit, or neither does.
    /// </summary>
    public class VoidingRepository
    {
        private readonly Connection _connection;
        private readonly TransactionRepository _transactionRepo;
        private readonly NonRegularTransactionRepository _otherBusinessRepo;

        public VoidingRepository(Connection connection, TransactionRepository transactionRepo, NonRegularTransactionRepository otherBusinessRepo)
        {
            _connection = connection;
            _transactionRepo = transactionRepo;
            _otherBusinessRepo = otherBusinessRepo;
        }

        public bool VoidTransactions(AgentPage pageInfo, IEnumerable<Transaction> transactions, IEnumerable<NonRegularTransaction> otherBusiness)
        {
            _connection.StartTransaction();
            try
            {
                // Passing the shared connection makes each repository leave commit and rollback
                // here. The non-regular void is skipped if the regular one fails.
                if (_transactionRepo.VoidTransactions(pageInfo, transactions, _connection)
                    && _otherBusinessRepo.VoidVehicleTransactions(pageInfo, otherBusiness, _connection))
                {
                    _connection.Commit();
                    return true;
                }
                else
                {
                    _connection.Rollback();
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed and reported as false after the rollback.
                _connection.Rollback();
                return false;
            }
            finally
            {
                _connection.EndTransaction();
            }
        }   
    }
}
