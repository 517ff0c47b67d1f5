/*
 * Looks up the non-cash payment options recorded for a policy on a given date, either from regular
 * transactions or from other-business rows. Each public method builds a SELECT with QueryBuilder,
 * using the column sets supplied by the transaction repositories. It runs the query with the
 * policy number bound as @PolicyNumber and maps a result only when exactly one row comes back;
 * otherwise it returns null.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using IxbeRo.Domain;
using IxbeRo.Mappers;
using IxbeRo.Database;

namespace IxbeRo.Repositories
{
    public class NonCashOptionRepository : IRepository
    {
        public Connection Connection { get; private set; }

        public NonCashOptionRepository(Connection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// Returns whatever list the regular-collection mapper produces for the single matching
        /// row.
        /// </summary>
        public List<NonCashOption> GetNonCashPaymentsForRegCollectionsWith(string policyNumber, DateTime transactionDate)
        {
            var query = GetQueryFor_NonCashPaymentsForRegCollectionsWith(transactionDate,
                                                                         CollectionType.Regular.Code);
            var table = Connection.GetDataAndThenDisconnect(query, new SqliteParameter("@PolicyNumber", policyNumber ?? string.Empty));
            List<NonCashOption> nonCashOptions = null;
            // Zero rows and more than one row both give null, so callers must handle null rather
            // than an empty list.
            if (table.Rows.Count == 1)
            {
                nonCashOptions = new DataRowToNonCashOptionForRegCollMapper(Connection).MapFrom(table.Rows[0]);
            }
            return nonCashOptions;
        }

        private string GetQueryFor_NonCashPaymentsForRegCollectionsWith(DateTime transactionDate,
                                                                        string collType)
        {
            var queryBuilder = new QueryBuilder();
            TransactionRepository.AddTransactionNonCashColumnsTo(queryBuilder);
            var tranTable = new TransactionsTable();
            // The date goes into the SQL text through DateTime.ToString(), so it must match the
            // stored text in the current culture's format; only the policy number is a parameter.
            queryBuilder.AddCondition(tranTable, TransactionsTable.Columns.TransactionDate.Name, "='" + transactionDate.ToString() + "'");
            queryBuilder.AddCondition(tranTable, TransactionsTable.Columns.PolicyNumber.Name, "=@PolicyNumber");
            queryBuilder.AddCondition(tranTable, TransactionsTable.Columns.CollectionType.Name,  "='" + collType + "'");
            return queryBuilder.BuildSelect(tranTable);
        }

        public List<NonCashOption> GetNonCashPaymentsForNonRegCollectionsWith(string policynumber, DateTime tranDate)
        {
            var query = GetQueryFor_NonCashPaymentsForNonRegCollectionsWith(tranDate);
            var table = Connection.GetDataAndThenDisconnect(query, new SqliteParameter("@PolicyNumber", policynumber ?? string.Empty));
            List<NonCashOption> nonCashOptions = null;
            if (table.Rows.Count == 1)
            {
                // One row can still yield an empty list here, when the mapper returns null for it.
                nonCashOptions = new List<NonCashOption>(1);
                var option = new DataRowToNonCashOptionForNonRegularcollMapper(Connection).MapFrom(table.Rows[0]);
                if (option != null)
                {
                    nonCashOptions.Add(option);
                }
            }

            return nonCashOptions;
        }

        private string GetQueryFor_NonCashPaymentsForNonRegCollectionsWith(DateTime transactionDate)
        {
            var queryBuilder = new QueryBuilder();
            NonRegularTransactionRepository.AddOtherBusinessNonCashColumnsTo(queryBuilder);
            var tranTable = new OtherBusinessTable();
            queryBuilder.AddCondition(tranTable, OtherBusinessTable.Columns.TransDate.Name, "='" + transactionDate + "'");
            // The same parameter is matched against both Application and PolicyNumber, so a row
            // qualifies on either value.
            queryBuilder.AddCondition("(Application = @PolicyNumber OR PolicyNumber = @PolicyNumber)");
            // Every collection type except Discount is included.
            queryBuilder.AddCondition(tranTable, OtherBusinessTable.Columns.CollectionType.Name, " <> '" + CollectionType.Discount.Code + "'");
            return queryBuilder.BuildSelect(tranTable);
        }
    }
}
