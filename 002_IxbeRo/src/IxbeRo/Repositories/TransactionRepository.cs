using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using IxbeRo.Domain;
using IxbeRo.Database;
using IxbeRo.Mappers;
using IxbeRo.TableStructures;
using PelvoFen;
using Mono.Data.Sqlite;

namespace IxbeRo.Repositories
{
    /// <summary>
    /// Repository for regular-collection rows in the Transactions table: it builds and inserts
    /// them, voids them with audit and policy updates, and totals collections per agent.
    /// </summary>
    public class TransactionRepository : IRepository
    {
        public Connection Connection { get; private set; }
        private readonly PolicyRepository   _policyRepository;
        private readonly PageRepository     _pageRepository;
        private readonly DataRowToRegTransactionMapper         _dataRowToRegTransactionMapper;
        private readonly DataRowToNonCashOptionForRegCollMapper _dataRowToNonCashOptionForRegCollMapper;
        private readonly AuditRepository    _auditRepository;
        private readonly ILogger            _logger;
        
        public const string PDA_SOURCE = "PDA";

        public TransactionRepository(
            Connection connection, 
            PolicyRepository policyRepository,
            PageRepository pageRepository,
            DataRowToRegTransactionMapper dataRowToRegTransactionMapper,
            DataRowToNonCashOptionForRegCollMapper dataRowToNonCashOptionForRegCollMapper,
            AuditRepository auditRepository,
            ILogger logger
            )
        {
            this.Connection = connection;
            this._policyRepository = policyRepository;
            this._pageRepository = pageRepository;
            this._dataRowToRegTransactionMapper = dataRowToRegTransactionMapper;
            this._dataRowToNonCashOptionForRegCollMapper = dataRowToNonCashOptionForRegCollMapper;
            this._auditRepository = auditRepository;
            this._logger = logger;
        }

        /// <summary>
        /// Adds the nine non-cash option columns (type, amount and number for slots 1 to 3) to a
        /// select. A null builder is ignored, not treated as an error.
        /// </summary>
        public static void AddTransactionNonCashColumnsTo(QueryBuilder builder)
        {
            if (builder == null)
                return;

            TransactionsTable tranTable = new TransactionsTable();
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption1Type.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption2Type.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption3Type.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption1Amt.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption2Amt.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption3Amt.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption1Number.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption2Number.Name);
            builder.SelectItem(tranTable, TransactionsTable.Columns.NonCashOption3Number.Name);
        }

        /// <summary>
        /// Returns the regular collection for a policy, plan and date, or null when no row or more
        /// than one row matches. The date is bound in the "s" format that Save writes, so the
        /// value must match what is stored.
        /// </summary>
        public Transaction GetTransactionFor(string policyNumber, string planNumber, DateTime transactionDate)
        {
            //create query to get the regular collection
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append("select * from ");
            queryBuilder.Append(TransactionsTable.TableName);
            queryBuilder.Append(" where ");
            queryBuilder.Append(TransactionsTable.Columns.PolicyNumber.Name + "= @PolicyNumber and ");
            queryBuilder.Append(TransactionsTable.Columns.PlanNumber.Name + "= @PlanNumber and ");
            queryBuilder.Append(TransactionsTable.Columns.CollectionType.Name + "= '");
            queryBuilder.Append(CollectionType.Regular.Code + "' and ");
            queryBuilder.Append(TransactionsTable.Columns.TransactionDate.Name + " = @TransactionDate");

            DbParameter[] parameters = new DbParameter[]
            {
                new SqliteParameter("@PolicyNumber", policyNumber.Trim()),
                new SqliteParameter("@PlanNumber", planNumber.Trim()),
                new SqliteParameter("@TransactionDate", transactionDate.ToString("s"))
            };

            string query = queryBuilder.ToString();
            DataTable result = Connection.GetDataAndThenDisconnect(query, parameters);
            Transaction tran = null;
            if (result != null && result.Rows.Count == 1)
                tran = _dataRowToRegTransactionMapper.MapFrom(result.Rows[0]);

            return tran;
        }

        /// <summary>
        /// Builds an unsaved regular transaction. Only the first three non-cash options are
        /// considered, and each one is kept only if IsValid() holds, so an invalid option leaves
        /// its slot null while later slots can still be filled. A null list gives a transaction
        /// with no non-cash options.
        /// </summary>
        public Transaction CreateTransactionFor(
            string collectionAgentNumber,
            Policy policyToCollectOn,
            DateTime transactionDate,
            Money pagePremium,
            List<NonCashOption> nonCashOptions)
        {
            Transaction tran = new Transaction(
                    CollectionType.Regular,
                    policyToCollectOn,
                    collectionAgentNumber,
                    transactionDate,
                    pagePremium);

            if (nonCashOptions == null)
                return tran;

            if (nonCashOptions.Count > 0 && nonCashOptions[0].IsValid())
                tran.NonCashOption1 = nonCashOptions[0];

            if (nonCashOptions.Count > 1 && nonCashOptions[1].IsValid())
                tran.NonCashOption2 = nonCashOptions[1];

            if (nonCashOptions.Count > 2 && nonCashOptions[2].IsValid())
                tran.NonCashOption3 = nonCashOptions[2];

            return tran;
        }

        /// <summary>
        /// Saves every payment as a regular transaction and updates each policy's DLP multiple,
        /// then updates the page, all inside one database transaction. It returns true on an empty
        /// list without touching the database. On the first failed insert the loop stops and
        /// everything is rolled back.
        /// </summary>
        public bool SaveTransactionsFor(List<PolicyPayment> payments,
                                            string           collectingAgent,
                                            Money            pageTotalPremium,
                                            int              pageNumber,
                                            DateTime         transactionDate)
        {
            if (payments.Empty())
                return true;

            // The page is updated under the agent of the first payment's policy, not the
            // collecting agent, so all payments are expected to belong to one agent's page.
            string agentNumber = payments.First().Policy.AgentNumber;
            bool func_success = true;
            Connection.StartTransaction();
            try
            {
                foreach (var payment in payments)
                {
                    Transaction tran = CreateTransactionFor(collectingAgent,
                                                                payment.Policy,
                                                                transactionDate,
                                                                pageTotalPremium,
                                                                payment.NonCashOptions);
                    // Save is given the shared connection so it does not disconnect in the middle
                    // of the open transaction.
                    func_success &= Save(tran, Connection);
                    if (func_success)
                    {
                        _policyRepository.UpdatePolicyDLPwith(Connection, payment.Policy.NewDLPMult, payment.Policy.PolicyNumber, payment.Policy.PolicyPlan, false);
                    }
                    else
                    {
                        _logger.Info("could not save tran");
                        break;
                    }
                    _logger.Info("renrelio", "tran saved");
                }

                _logger.Info("about to update the page");
                // The page update's result feeds into the commit decision, so a failed page update
                // also rolls back the saved transactions.
                if (func_success)
                    func_success &= _pageRepository.UpdatePageAfterCollectionMade(pageNumber, agentNumber);

                if (func_success)
                    Connection.Commit();
                else
                    Connection.Rollback();
            }
            catch (Exception ex)
            {
                func_success = false;
                _logger.Error("message={0}, stacktrace={1}", ex.Message, ex.StackTrace); 
                Connection.Rollback();
            }

            // EndTransaction runs on the success path, the rollback path and the exception path,
            // because the catch swallows the exception.
            Connection.EndTransaction();

            return func_success;
        }

        /// <summary>
        /// Builds a four-character number of seconds then minutes, each zero-padded. For example,
        /// 09:05:07 gives "0705". Times an hour apart give the same value.
        /// </summary>
        public static string GetTransNumber(DateTime transactionDateTime)
        {
            return string.Format("{0}{1}",
                transactionDateTime.Second.ToString().PadLeft(2,'0'),
                transactionDateTime.Minute.ToString().PadLeft(2,'0'));
        }

        public string GetTransactionNumber(DateTime transactionDateTime)
        {
            return string.Format("{0}{1}",
                transactionDateTime.Second.ToString().PadLeft(2,'0'),
                transactionDateTime.Minute.ToString().PadLeft(2,'0'));

        }
              
        /// <summary>
        /// Inserts one transaction and returns true only when exactly one row is affected. When no
        /// connection is passed, the repository's own connection is used and disconnected
        /// afterwards. A passed connection is left open for the caller's transaction.
        /// </summary>
        public bool Save(Transaction transactionToSave, Connection connToUse = null)
        {
            bool ownConnection = false;
            if (connToUse == null)
            {
                connToUse = this.Connection;
                ownConnection = true;
            }

            List<SqliteParameter> parameters = new List<SqliteParameter>();
            string query = this.GetQueryForInsertingTransaction(transactionToSave, parameters);
            int result = connToUse.ExecuteNonQueryIntResult(query, parameters.ToArray());
            if (ownConnection)
            {
                connToUse.Disconnect();
            }
            return (result == 1);
        }
        
        /// <summary>
        /// Writes a Cancel audit entry under the collecting agent, stamped with the cancel time
        /// taken before the delete.
        /// </summary>
        private void WriteauditRecord(Transaction transaction, DateTime cancelDateTime, bool isDiscountTran)
        {
            this._auditRepository.MakeAudit(transaction.CollectingAgent,
                                            this.PrepareDescription(transaction, isDiscountTran),
                                            AuditRecord.AuditTypes.Cancel,
                                            cancelDateTime);
        }


        /// <summary>
        /// Voids given transactions in db 
        /// 1. Deletes the transactions.
        /// 2. Writes audit records.
        /// 3. Updates DLPMult.
        /// 4. Updates the page.
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <param name="transactionsToVoid"></param>
        /// <param name="connection"></param>
        /// <returns>Whether the transaction voiding was successful.
        /// Returns false if any of the episodes failed.</returns>
        public bool VoidTransactions(AgentPage pageInfo, IEnumerable<Transaction> transactionsToVoid, Connection connection= null)
        {
            // A null or empty sequence counts as success, and no transaction is started.
            if (transactionsToVoid == null || !transactionsToVoid.Any())
                return true;

            Connection conn = connection ?? Connection;

            // The method owns the transaction only when it falls back to its own connection. If a
            // caller passes a connection, the caller commits or rolls back, and exceptions are
            // rethrown instead of swallowed.
            bool ownConnection = (connection == null);

            if (ownConnection)
                conn.StartTransaction();

            bool func_success = true;
            try
            {
                foreach (Transaction tran in transactionsToVoid)
	            {
                    func_success &= VoidTransaction(tran,conn);
                    if (!func_success)
                        break;
	            }
                if (func_success)
                {
                    // The result of the page update is not checked, so a page failure here does
                    // not stop the commit.
                    _pageRepository.UpdatePageAfterCollectionMade(pageInfo.PageNumber, pageInfo.AgentNumber); 
                }

                if (func_success)
                {
                    if (ownConnection) conn.Commit();
                }
                else if (ownConnection)
                    conn.Rollback();

            }
            catch (Exception ex)
            {
                _logger.Error("renrelio", "inside VoidTransactions error is : {0}", ex.Message);
                func_success = false;
                if (ownConnection) 
                    conn.Rollback();
                else 
                    throw;
            }

            if (ownConnection)
                conn.EndTransaction();

            return func_success;
        }

        /// <summary>
        /// Deletes one transaction, then audits it and restores the policy's DLP multiple to the
        /// value stored on the transaction. Each later step runs only if the earlier steps
        /// succeeded.
        /// </summary>
        private bool  VoidTransaction(Transaction transactionToVoid, Connection connection)
        {
            bool func_success = false;
            DateTime cancelDateTime = DateTime.Now;
            // The delete runs on the connection parameter, as does the following policy update.
            func_success = Cancel(transactionToVoid, connection);
            _logger.Info(string.Format("after Cancel(transactionToVoid) : {0}", func_success));
            if (func_success)
            {
                this.WriteauditRecord(transactionToVoid, cancelDateTime, false);
            }

            if (func_success)
            {
                var bDATAMaintenanceMode = true;
                // The policy update is called with the maintenance-mode flag set to true when
                // voiding, while saving passes false.
                func_success = this._policyRepository.UpdatePolicyDLPwith(connection, transactionToVoid.CurrentDLPMult, transactionToVoid.PolicyNumber, transactionToVoid.PolicyPlan, bDATAMaintenanceMode);
                _logger.Info(string.Format("after _policyRepository.UpdatePolicyDLPwith {0}", func_success));
            }

            return func_success;
        }       
        
        /// <summary>
        /// True if Cancel and false if not
        /// </summary>
        /// <param name="tranToDelete"></param>
        /// <returns></returns>
        private bool Cancel(Transaction tranToDelete, Connection connection)
        {
            string query = this.GetQueryForDeletingRegularTransaction(tranToDelete);
            int result = connection.ExecuteNonQueryIntResult(query);
            return (result == 1); 
        }

        private string GetQueryForDeletingRegularTransaction(Transaction tranToDelete)
        {
            StringBuilder queryBuilder = new StringBuilder();
            if (tranToDelete == null) 
                return string.Empty;

            queryBuilder.Append("DELETE from ");
            queryBuilder.Append(TransactionsTable.TableName);
            queryBuilder.Append(" WHERE ");
            queryBuilder.Append(TransactionsTable.Columns.TransactionID.Name);
            queryBuilder.Append(" = ");
            queryBuilder.Append(tranToDelete.TransactionID);

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Builds the audit text. For a discount transaction, the amount shown is the negated
        /// discount worked out from the premium and the DLP multiple, and the collection type is
        /// recorded as Discount.
        /// </summary>
        private string PrepareDescription(Transaction transaction, bool isDiscountTran)
        {
            StringBuilder descr = new StringBuilder();
            descr.Append("Cancelled regular collection payment of ");
            string cType = string.Empty;
            if (!isDiscountTran)
            {
                descr.Append(transaction.Amount.ToString());
                cType = transaction.CollectionType.Code;
            }
            else
            {
                Money discountMoney = Policy.GetDiscountForPremium(transaction.Premium,transaction.CurrentDLPMult);
                discountMoney = discountMoney.MultiplyBy(-1);
                descr.Append(discountMoney.ToString());
                cType = CollectionType.Discount.Code;
            }
                

            descr.Append(" for policy ");
            descr.Append(transaction.PolicyNumber.Trim());
            descr.Append(" plan ");
            descr.Append(transaction.PolicyPlan);
            descr.Append(" with Collection Type ");
            descr.Append(cType);
            return descr.ToString();
        }

        /// <summary>
        /// Builds the INSERT and fills in the parameters. Each non-cash option that is present adds
        /// three column names here and three values later, in the same slot order, so the column
        /// and value lists stay aligned.
        /// </summary>
        private string GetQueryForInsertingTransaction(Transaction regularTran, List<SqliteParameter> parameters)
        {
            StringBuilder queryBuilder = new StringBuilder();

            queryBuilder.Append("INSERT INTO ");
            queryBuilder.Append(TransactionsTable.TableName);
            queryBuilder.AppendFormat(" ({0},{1},{2},TransactionID, AgentNumber, ", "PDAID", TransactionsTable.Columns.Source.Name, TransactionsTable.Columns.PDABatchStatus.Name);
            queryBuilder.Append("CollectionType, ");
            queryBuilder.Append("Amount, PolicyNumber, PolicyPlan, ");
            queryBuilder.Append("TransactionDate, CollectingAgent,");
            queryBuilder.Append(" CurDLPMult, PagePremium");
            if (regularTran.NonCashOption1 != null)
            {
                queryBuilder.Append(", ");
                queryBuilder.Append("NonCashOption1Type, NonCashOption1Number, NonCashOption1Amt");
            }

            if (regularTran.NonCashOption2 != null)
            {
                queryBuilder.Append(", ");
                queryBuilder.Append("NonCashOption2Type, NonCashOption2Number, NonCashOption2Amt");
            }

            if (regularTran.NonCashOption3 != null)
            {
                queryBuilder.Append(", ");
                queryBuilder.Append("NonCashOption3Type, NonCashOption3Number, NonCashOption3Amt ");
            }
            queryBuilder.Append(")");

            //PDAID, Source, PDABatchStatus
            queryBuilder.AppendFormat("VALUES ('{0}','{1}','{2}', (SELECT coalesce(MAX(TransactionID) + 1, 1) from Transactions), ",Guid.NewGuid(),PDA_SOURCE, "C");
            queryBuilder.Append("@AgentNumber, ");
            queryBuilder.Append("@CollectionType, ");
            queryBuilder.Append(regularTran.Amount.Amount + ", ");
            queryBuilder.Append("@PolicyNumber, ");
            queryBuilder.Append("@PolicyPlan, ");

            queryBuilder.Append("@TransactionDate, ");
            queryBuilder.Append("@CollectingAgent, ");
            queryBuilder.Append(regularTran.CurrentDLPMult + ", ");
            // The VALUES list ends in ")" here. AddNonCashOptionToQueryValues depends on this
            // closing paren being the last character.
            queryBuilder.Append(regularTran.Premium.Amount + ")");

            parameters.Add(new SqliteParameter("@AgentNumber", regularTran.AgentNumber ?? string.Empty));
            parameters.Add(new SqliteParameter("@CollectionType", regularTran.CollectionType.Code));
            parameters.Add(new SqliteParameter("@PolicyNumber", regularTran.PolicyNumber.Trim()));
            parameters.Add(new SqliteParameter("@PolicyPlan", regularTran.PolicyPlan.Trim()));
            // The date is stored in the sortable "s" format, for example 2010-03-04T05:06:07,
            // using CurrentDate rather than the date argument given to the constructor.
            parameters.Add(new SqliteParameter("@TransactionDate", regularTran.CurrentDate.ToString("s")));
            parameters.Add(new SqliteParameter("@CollectingAgent", regularTran.CollectingAgent ?? string.Empty));

            if (regularTran.NonCashOption1 != null)
            {
                this.AddNonCashOptionToQueryValues(queryBuilder, regularTran.NonCashOption1, parameters);
            }

            if (regularTran.NonCashOption2 != null)
            {
                this.AddNonCashOptionToQueryValues(queryBuilder, regularTran.NonCashOption2, parameters);
            }

            if (regularTran.NonCashOption3 != null)
            {
                this.AddNonCashOptionToQueryValues(queryBuilder, regularTran.NonCashOption3, parameters);
            }

            return queryBuilder.ToString();
        }

        private void AddNonCashOptionToQueryValues(StringBuilder queryBuilder, NonCashOption nonCashOption, List<SqliteParameter> parameters)
        {
            if (nonCashOption != null)
            {
                string numberParameter = "@NonCashOptionNumber" + parameters.Count;
                queryBuilder = queryBuilder.Remove(queryBuilder.Length - 1, 1);
                queryBuilder.Append(", ");
                queryBuilder.Append(nonCashOption.Type.ID + ", ");
                queryBuilder.Append(numberParameter + ", ");
                queryBuilder.Append(nonCashOption.Amount.Amount + ")");
                parameters.Add(new SqliteParameter(numberParameter, nonCashOption.IDNumber ?? string.Empty));
            }
        }

        
        /// <summary>
        /// Returns a single-element array holding a new regular transaction marked with the PDA
        /// source, or null when the policy is null.
        /// </summary>
        public Transaction[] CreateRegularTransactionsForPolicy(Policy policytocollectOn,
                                                                string collectingAgentNumber,
                                                                DateTime logDate,
                                                                Money totalPagePremium)
        {
            Transaction[] regCollForPolicy = null;
            if (policytocollectOn == null)
                return regCollForPolicy;

            regCollForPolicy = new Transaction[1];

            //create the regular collection for the policy
            regCollForPolicy[0] = new Transaction(CollectionType.Regular,
                                            policytocollectOn,
                                            collectingAgentNumber,
                                            logDate,
                                            totalPagePremium);
            regCollForPolicy[0].Source = PDA_SOURCE; 

            return regCollForPolicy;
        }

        /// <summary>
        /// Gets total of all the EFT transactions that have been performed for a given agent
        /// </summary>
        /// <param name="agentNumber"></param>
        /// <returns></returns>
        public Money GetTotalEFTfor(string agentNumber, bool forClosedBatch)
        {
            List<DbParameter> parameters = new List<DbParameter>();
            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append(@"SELECT SUM(T.Amount) 
                                    FROM Transactions as T
                                    INNER JOIN POLICY as P
                                        ON  TRIM(T.PolicyNumber) = TRIM(P.PolicyNumber) AND 
                                            TRIM(T.PolicyPlan) = TRIM(P.PolicyPlan) AND 
                                            T.AgentNumber = P.AgentNumber ");

            queryBuilder.Append(" WHERE ");
            if (!string.IsNullOrEmpty(agentNumber))
            {
                queryBuilder.Append(" T.AgentNumber");
                if (agentNumber.EndsWith("0"))
                {
                    queryBuilder.Append(" like @AgentPrefix || '%' and ");
                    parameters.Add(new SqliteParameter("@AgentPrefix", agentNumber.Substring(0, 3)));
                }
                else
                {
                    queryBuilder.Append(" = @AgentNumber and ");
                    parameters.Add(new SqliteParameter("@AgentNumber", agentNumber));
                }
            }
            queryBuilder.Append(PolicyTable.Columns.EFTIndicator.Name + " = 1 ");
            
            Money total = new Money(0);
            string query = queryBuilder.ToString();
            _logger.Info("renrelio", "GetTotalEFTfor query = {0}", queryBuilder.ToString());
            object result = Connection.ExecuteScalarThenDisconnect(query, parameters.ToArray());
            // The sum is cast directly to double. No matching rows gives DBNull, which becomes
            // zero.
            if (result != System.DBNull.Value && result != null)
                total = new Money((double)result);

            return total;
        }
 
        /// <summary>
        /// Sums all three non-cash amounts, with nulls counted as 0, over rows not yet uploaded.
        /// Only "" skips the agent filter; null binds as "".
        /// </summary>
        private Money GetRegularCheckTotal(string agentNumber)
        {
            List<DbParameter> parameters = new List<DbParameter>();
            StringBuilder query = new StringBuilder();
            query.Append("SELECT sum(COALESCE(NonCashOption1Amt,0) + ");
            query.Append("COALESCE(NonCashOption2Amt,0) + ");
            query.Append("COALESCE(NonCashOption3Amt,0)) ");
            query.Append(" FROM ");
            query.Append(TransactionsTable.TableName);
            query.Append(" WHERE ");

            if (agentNumber != "")
            {
             query.Append("  AgentNumber");
             query.Append(" = @AgentNumber AND");
             parameters.Add(new SqliteParameter("@AgentNumber", agentNumber ?? string.Empty));
            }
            query.Append(" " + TransactionsTable.Columns.UploadDate.Name + " IS NULL ");

            Money total = new Money(0);
            object result = Connection.ExecuteScalarThenDisconnect(query.ToString(), parameters.ToArray());
            if (result != DBNull.Value && result != null)
                total = new Money(Convert.ToDouble(result));

            return total;
        }

        /// <summary>
        /// forClosedBatch is not used, so every call returns the regular check total.
        /// </summary>
        public Money GetCheckTotal(string agentNumber, bool forClosedBatch)
        {
            return GetRegularCheckTotal(agentNumber);
        }

        /// <summary>
        /// returns summation of amount. if forWholeMonth is true, no regard to page is made i.e transaction not uploaded is taken into account
        /// </summary>
        /// <param name="agentNumber"></param>
        /// <param name="forWholeMonth"></param>
        /// <returns></returns>
        public Money GetStatisticsBy(string agentNumber, bool forWholeMonth)
        {
            List<DbParameter> parameters = new List<DbParameter>();
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT SUM(Amount) FROM ");
            if (!forWholeMonth)
            {
                builder.Append(@" Transactions as T
                                    INNER JOIN POLICY as P
                                        ON  TRIM(T.PolicyNumber) = TRIM(P.PolicyNumber) AND 
                                            TRIM(T.PolicyPlan) = TRIM(P.PolicyPlan) AND 
                                            T.AgentNumber = P.AgentNumber ");
            }
            else
            {
                builder.AppendFormat("{0} as T ", TransactionsTable.TableName);
            }
            builder.Append(" WHERE ");
            if (!string.IsNullOrWhiteSpace(agentNumber))
            {
                builder.Append(" T.AgentNumber");
                if (agentNumber.EndsWith("0"))
                {
                    builder.Append(" like @AgentPrefix || '%' and ");
                    parameters.Add(new SqliteParameter("@AgentPrefix", agentNumber.Substring(0, 3)));
                }
                else
                {
                    builder.Append(" = @AgentNumber and ");
                    parameters.Add(new SqliteParameter("@AgentNumber", agentNumber));
                }
            }
            if (!forWholeMonth)
            {
                builder.AppendFormat("P.{0} = 0 and {1} is null AND ",PolicyTable.Columns.EFTIndicator.Name, TransactionsTable.Columns.UploadDate.Name);
            }

            string query = builder.ToString();
            // Trailing connectors are trimmed so the query still ends validly. With no filters, "
            // WHERE " is removed. Otherwise the last " and " or " AND " is removed.
            query = RemoveIfEndsWith(query, " WHERE ");
            query = RemoveIfEndsWith(query, " and ");
            query = RemoveIfEndsWith(query, " AND ");

            Money total = new Money(0);
            object result = Connection.ExecuteScalarThenDisconnect(query, parameters.ToArray());
            if (result != System.DBNull.Value && result != null)
                total = new Money((double)result);

            return total;
        }
        /// <summary>
        /// returns summation of amount. if forWholeMonth is true, no regard to page is made i.e transaction not uploaded is taken into account
        /// </summary>
        /// <param name="agentNumber"></param>
        /// <param name="forWholeMonth"></param>
        /// <returns></returns>
        public Money GetDiscountsBy(string agentNumber, bool forWholeMonth)
        {
            List<DbParameter> parameters = new List<DbParameter>();
            StringBuilder builder = new StringBuilder();
            // The column object is formatted directly, not its Name, so the SQL depends on how
            // TableColumn.ToString() renders.
            builder.AppendFormat("Select Coalesce(SUM(({0}/11.11) * 0.89), 0.0) From ",TransactionsTable.Columns.Amount);
            if (!forWholeMonth)
            {
                builder.Append(@" Transactions as T
                                INNER JOIN POLICY as P
                                    ON  TRIM(T.PolicyNumber) = TRIM(P.PolicyNumber) AND 
                                        TRIM(T.PolicyPlan) = TRIM(P.PolicyPlan) AND 
                                        T.AgentNumber = P.AgentNumber ");
            }
            else
            {
                builder.AppendFormat("{0} as T ", TransactionsTable.TableName);
            }
            builder.Append(" WHERE ");
            if (!string.IsNullOrWhiteSpace(agentNumber))
            {
                builder.Append(" T.AgentNumber");
                if (agentNumber.EndsWith("0"))
                {
                    builder.Append(" like @AgentPrefix || '%' and ");
                    parameters.Add(new SqliteParameter("@AgentPrefix", agentNumber.Substring(0, 3)));
                }
                else
                {
                    builder.Append(" = @AgentNumber and ");
                    parameters.Add(new SqliteParameter("@AgentNumber", agentNumber));
                }
            }
            if (!forWholeMonth)
            {
                builder.AppendFormat("P.{0} = 0 and {1} is null AND ", PolicyTable.Columns.EFTIndicator.Name, TransactionsTable.Columns.UploadDate.Name);
            }
            builder.AppendFormat("T.{0} = 12 AND ", TransactionsTable.Columns.CurDLPMult.Name);

            //remove ending stuff
            string query = builder.ToString();
            query = RemoveIfEndsWith(query, " WHERE ");
            query = RemoveIfEndsWith(query, " and ");
            query = RemoveIfEndsWith(query, " AND ");

            Money total = new Money(0);
            object result = Connection.ExecuteScalarThenDisconnect(query, parameters.ToArray());
            if (result != System.DBNull.Value && result != null)
                total = new Money((double)result);

            return total;
        }

        /// <summary>
        /// Removes one trailing occurrence of end, if it is present. The match is case-sensitive,
        /// which is why callers try both " and " and " AND ".
        /// </summary>
        private string RemoveIfEndsWith(string query, string end)
        {
            if (query.EndsWith(end))
            {
                query = query.Remove(query.Length - end.Length, end.Length);
            }
            return query;
        }

        /// <summary>
        /// Keeps rows that have an upload date when getUploaded is set, and otherwise keeps rows
        /// whose upload date is DBNull or null.
        /// </summary>
        private List<System.Data.DataRow> FilterTransactionsFrom(List<System.Data.DataRow> rowCollection, bool getUploaded)
        {
            List<System.Data.DataRow> filteredRows = rowCollection
                                            .FindAll(delegate(System.Data.DataRow row)
                                                    {
                                                        object value = row[TransactionsTable.Columns.UploadDate.Name];
                                                        if (getUploaded)
                                                        {
                                                            return (value != System.DBNull.Value && value != null);
                                                        }
                                                        else
                                                        {
                                                            return (value == System.DBNull.Value || value == null);
                                                        }
                                                    }
                                                    );
            return filteredRows;
        }

        private static string GetPendingAndUploadedTransactionsQuery(int pageNumber)
        {
            string query = string.Format(@"
                SELECT T.* FROM TRANSACTIONS AS T 
                    INNER JOIN POLICY AS P
                        ON  TRIM(T.POLICYNUMBER) = TRIM(P.POLICYNUMBER) AND 
                            TRIM(T.POLICYPLAN) = TRIM(P.POLICYPLAN) AND 
                            TRIM(T.AGENTNUMBER) = TRIM(P.AGENTNUMBER)
                    INNER JOIN PAGE AS PA
                        ON PA.PAGEID = P.PAGEID
                WHERE T.AGENTNUMBER = @AgentNumber AND PA.PAGENUMBER = {0}
                ORDER BY PA.PAGENUMBER,T.UPLOADDATE
                ", pageNumber);
            return query;
        }

        public List<Transaction> GetAllTransactionsForPage(int pageNumber, string agentNumber)
        {
            string query = GetPendingAndUploadedTransactionsQuery(pageNumber);

            DataTable result = Connection.GetDataAndThenDisconnect(query, new DbParameter[] { new SqliteParameter("@AgentNumber", agentNumber ?? string.Empty) });
            List<Transaction> transactions = new List<Transaction>(result.Rows.Count);
   
            foreach (DataRow row in result.Rows)
            {                
                //populate the transaction details
                Transaction tran = this._dataRowToRegTransactionMapper.MapFrom(row);                

                //populate the non cash options
                List<NonCashOption> nonCashOptions = this._dataRowToNonCashOptionForRegCollMapper.MapFrom(row);

                //assign them to the transaction - this is done to prepare it for the audit descriptions
                if (nonCashOptions.Count > 0)
                    tran.NonCashOption1 = nonCashOptions[0];
                // Unlike CreateTransactionFor, the mapped options are assigned by position without
                // an IsValid check.
                if (nonCashOptions.Count > 1)
                    tran.NonCashOption2 = nonCashOptions[1];
                if (nonCashOptions.Count > 2)
                    tran.NonCashOption3 = nonCashOptions[2];

                transactions.Add(tran);
            }

            return transactions;
        }

        /// <summary>
        /// Lists every non-cash option on transactions that are not yet uploaded, one entry per
        /// option, with its page number. The agent filter follows the same prefix rule as the
        /// totals. It uses GetData, which unlike the other reads does not disconnect.
        /// </summary>
        public List<NonCashOptionDetails> GetNonCashDetailsSinceLastSync(string agentNumber) 
        {
            List<DbParameter> parameters = new List<DbParameter>();
            string where = @"Where (noncashoption1type is not null 
                                            OR noncashoption2type is not null 
                                            OR noncashoption3type is not null)  
                                        and UploadDate is null";

            if (!string.IsNullOrWhiteSpace(agentNumber))
            {
                StringBuilder optionalMoreUploadWhere = new StringBuilder(" Transactions.AgentNumber");
                if (agentNumber.EndsWith("0"))
                {
                    optionalMoreUploadWhere.Append(" like @AgentPrefix || '%' ");
                    parameters.Add(new SqliteParameter("@AgentPrefix", agentNumber.Substring(0, 3)));
                }
                else
                {
                    optionalMoreUploadWhere.Append(" = @AgentNumber ");
                    parameters.Add(new SqliteParameter("@AgentNumber", agentNumber));
                }
                where = string.Format("{0} And {1}",where, optionalMoreUploadWhere);
            }

            // This join matches on policy number, plan and agent, so each transaction appears once.
            string query = string.Format(@"select Transactions.*, Page.PageNumber as Page   
                            from Page 
                                INNER JOIN Policy ON Page.PageID = Policy.PageID 
                                INNER JOIN Transactions ON trim(Policy.PolicyNumber) = trim(Transactions.PolicyNumber) AND trim(Policy.PolicyPlan) = trim(Transactions.PolicyPlan) AND Policy.AgentNumber = Transactions.AgentNumber 
                            {0} 
                            Order By Transactions.AgentNumber, Page", where);
            
             _logger.Info(string.Format("GetNonCashDetailsSinceLastSync : {0}", query));

            DataTable result = Connection.GetData(query, parameters.ToArray());
            List<NonCashOptionDetails> noncashDetails = new List<NonCashOptionDetails>(result.Rows.Count);

            foreach (DataRow row in result.Rows)
            {
                Transaction tran = _dataRowToRegTransactionMapper.MapFrom(row);
                List<NonCashOption> nonCash = this._dataRowToNonCashOptionForRegCollMapper.MapFrom(row);
                int page = int.Parse(row["Page"].ToString());

                foreach (var nc in nonCash)
                {
                    // The agent number argument is stored in each detail, not the transaction's
                    // own agent, so a prefix search records the prefix-ending input.
                    NonCashOptionDetails noncashdetail = new NonCashOptionDetails(nc, page, tran.PolicyNumber, agentNumber, tran.CollectionType, tran.CurrentDate);
                    noncashdetail.CollectionID = tran.TransactionID;
                    noncashDetails.Add(noncashdetail);
                }
                
            }
            return noncashDetails;
        }
    }
}
