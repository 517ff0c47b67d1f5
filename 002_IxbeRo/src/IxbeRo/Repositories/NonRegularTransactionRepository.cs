namespace IxbeRo.Repositories
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Linq;
	using Database;
	using Domain;
	using Mappers;
	using Mono.Data.Sqlite;

    public class NonRegularTransactionRepository : IRepository
	{
        #region Instance Variable
        private readonly PelvoFen.ILogger _logger;
		#endregion

		#region Public Methods
		public Connection Connection { get; private set; }

		public NonRegularTransactionRepository (Connection connection, PelvoFen.ILogger logger)
		{
			this.Connection = connection;
            _logger = logger;
		}

		public void WriteauditRecord (NonRegularTransaction tran, DateTime cancelDateTime, bool isDiscountTran, Connection connection)
		{
			new AuditRepository (connection).MakeAudit (tran.AgentNumber, 
				PrepareDescription (tran, isDiscountTran), 
				AuditRecord.AuditTypes.Cancel, cancelDateTime);
		}

		public static void AddOtherBusinessNonCashColumnsTo (QueryBuilder qryBuilder)
		{
			if (qryBuilder == null)
				return;

			var otherBusinessTable = new OtherBusinessTable ();

			qryBuilder.SelectItem (otherBusinessTable, OtherBusinessTable.Columns.NonCashOptionType.Name);
			qryBuilder.SelectItem (otherBusinessTable, OtherBusinessTable.Columns.NonCashOptionNumber.Name);
			qryBuilder.SelectItem (otherBusinessTable, OtherBusinessTable.Columns.NonCashOptionAmt.Name);

		}

		public string PrepareDescription (NonRegularTransaction tran, bool isDiscountTran)
		{
			var desc = new System.Text.StringBuilder();

			string policyAppNumber = string.Empty;
			if (tran.IsNewBusiness) {
				desc.Append ("Cancelled new collection payment of ");
				policyAppNumber = " for application " + tran.Application.Trim();
			} 
		    else {
				desc.Append ("Cancelled other collection payment of ");
				policyAppNumber = " for policy " + tran.PolicyNumber.Trim();
			} 

			string collectionType = string.Empty;
            if (!isDiscountTran)
            {
                desc.Append(tran.Amount.ToString());
                collectionType = tran.CollectionType.Code;
            }
            else
            {
                // A discount is shown as the negative of the discount computed for the premium and
                // multiplier, and is labelled with the Discount collection type instead of the
                // transaction's own type.
                Money discountAmount = Policy.GetDiscountForPremium(tran.Premium, tran.PremiumMult);
                discountAmount = discountAmount.MultiplyBy(-1);
                desc.Append(discountAmount.ToString());
                collectionType = CollectionType.Discount.Code;
            }
			desc.Append (policyAppNumber);
			desc.Append (" plan ");
			desc.Append (tran.PolicyPlan);

			desc.Append (" with Collection Type ");
			desc.Append (collectionType);

			return desc.ToString();
		}

		bool Cancel (NonRegularTransaction tranToDelete, Connection connection)
		{
			IEnumerable<SqliteParameter> parameters;

			string query = GetQueryForDeletingNonRegularTransaction (tranToDelete, out parameters);

			// Success means exactly one row was deleted; zero or several rows count as failure.
			return connection.ExecuteNonQueryIntResult (query, parameters.ToArray ()) == 1;
		}
        
		private string GetQueryForDeletingNonRegularTransaction (NonRegularTransaction tranToDelete, 
			out IEnumerable<SqliteParameter> parameters)
		{
			// A null transaction yields no query and null parameters, so Cancel would then fail on
			// parameters.ToArray.
			if (tranToDelete == null) {
				parameters = null;
				return string.Empty;
			}
			parameters = new[] { MakeParm ("OtherBusinessID", tranToDelete.TransactionID) };

			string whereClause = string.Join (" AND ", parameters.Select (p => 
				p.ParameterName.Remove (0, 1) + " = " + p.ParameterName).ToArray ());
			
			return string.Format ("DELETE FROM OtherBusiness WHERE {0}", whereClause);
		}

		public bool CancelNewAndOtherTransaction (NonRegularTransaction tran, 
                Action<NonRegularTransaction> transactionalCode)
		{
			// Cancelling, the audit entry and the caller's extra action run as one database
			// transaction; any exception in them rolls back all three and returns false.
			var conn = this.Connection;

			conn.StartTransaction ();

			bool succeeded = false;

			// The cancel time is taken once, before the work starts, and is written to the audit
			// record.
			DateTime cancelDateTime = DateTime.Now;

			try {
				if (!Cancel (tran, conn))
					throw new Exception ("Could not cancel transaction)");

				WriteauditRecord (tran, cancelDateTime, false, conn);

				// for additional stuff that may be required
				transactionalCode.RaiseIfNotNull(tran);

				conn.Commit ();
				succeeded = true;
			} catch (Exception) {
				conn.Rollback ();
				succeeded = false;
			} finally {
                conn.EndTransaction();
            }

            return succeeded;
		}

		public bool Insert (NonRegularTransaction txn)
		{
			List<SqliteParameter> parameters;
			string query = GetQueryForInsertingNonRegularTransaction (txn, out parameters);

			int affectedRows = Connection.ExecuteNonQueryIntResult (query, parameters.ToArray ());

			return affectedRows == 1;
		}

		public bool InsertAsTransaction (NonRegularTransaction txn, IEnumerable<Action> additionalActions)
		{
			List<SqliteParameter> parameters;
			string query = GetQueryForInsertingNonRegularTransaction (txn, out parameters);

			Connection.StartTransaction ();
			try {
				int affectedRows = Connection.ExecuteNonQueryIntResult (query, parameters.ToArray ());
				// Anything other than exactly one inserted row is turned into an exception, so the
				// rollback below also undoes any additional actions.
				if (affectedRows != 1) {
					string message = "Insert failed: affected rows=" + affectedRows;
					throw new ArgumentException (message);
				}

				// Additional actions run in order inside the transaction, after the insert; a
				// throwing action rolls back the insert as well.
				foreach (var action in additionalActions) {
					action.RaiseIfNotNull ();
				}

				Connection.Commit ();
				return true;
			} catch (Exception pgEx) {
				Connection.Rollback ();
				_logger.Debug (pgEx.Message + "\n" + pgEx.StackTrace);
				return false;
			}
		}

		private SqliteParameter MakeParm (string parmName, object value)
		{
			if (!parmName.StartsWith ("@"))
				parmName = "@" + parmName;

			// A null value is stored as DBNull so the column becomes SQL NULL.
			return new SqliteParameter (parmName, value ?? DBNull.Value);
		}

		private DbParameter[] AppendAgentNumberCondition (System.Text.StringBuilder qry, string agentNumber)
		{
			// An agent number ending in "0" matches every agent sharing its first three characters
			// through LIKE, e.g. "1230" becomes "123%"; any other number matches exactly. This
			// takes at least three characters, and the appended text ends with "and " so the
			// caller must add a further condition.
			if (agentNumber.EndsWith ("0")) {
				qry.Append (" like @AgentNumber and ");
				return new DbParameter[] { Connection.CreateParameter<string> ("@AgentNumber", agentNumber.Substring (0, 3) + "%") };
			}

			qry.Append (" = @AgentNumber and ");
			return new DbParameter[] { Connection.CreateParameter<string> ("@AgentNumber", agentNumber) };
		}

		private string GetQueryForInsertingNonRegularTransaction (NonRegularTransaction txn, 
			out List<SqliteParameter> parameters)
		{
			parameters = GetParameters(txn);
			// Column names come from the parameter names with the leading "@" removed, so each
			// parameter name passed to MakeParm must equal its column name.
			string columns = string.Join (",", parameters.Select (p => p.ParameterName.Remove (0, 1)).ToArray ());

			string values = string.Join (",", parameters.Select (p => p.ParameterName).ToArray ());
			// The new row's OtherBusinessID is computed inside the same INSERT as MAX+1, or 1 on
			// an empty table; the pushed-PDA column gets a fresh GUID written as a literal, every
			// other column is bound from GetParameters, so columns and values stay in the same
			// order.
			string query = string.Format (@"INSERT INTO OtherBusiness ({0},OtherBusinessID, {1}) SELECT '{2}', 
                (SELECT coalesce(MAX(OtherBusinessID) + 1, 1) from OtherBusiness), {3}",
				OtherBusinessTable.PDA_PUSHED_PDAID_Column,
				columns, 
				Guid.NewGuid (),
                values);

			return query;
		}
        private List<SqliteParameter> GetParameters(NonRegularTransaction txn)
        {
            var parameters = new List<SqliteParameter>
            {
                MakeParm ("Application", string.IsNullOrWhiteSpace(txn.Application)  ?  null : txn.Application),
                MakeParm ("PlanNumber", txn.PolicyPlan),
                MakeParm ("Amount", txn.Amount.Amount),
                MakeParm ("AgentNumber", txn.AgentNumber),
                MakeParm ("CollectionType", txn.CollectionType != null ? txn.CollectionType.Code : null),
                MakeParm ("TransDate", txn.CurrentDate.ToString ("s")),
                MakeParm ("IsNewBusiness", txn.IsNewBusiness ? 1 : 0),
                MakeParm ("PolicyNumber",string.IsNullOrWhiteSpace(txn.PolicyNumber) ?  null : txn.PolicyNumber),
                MakeParm ("Premium", txn.Premium.Amount),
                MakeParm ("Name", txn.Name),
                MakeParm ("PhoneNumber", txn.PhoneNumber),
                MakeParm ("PremMult", txn.PremiumMult),
                MakeParm (OtherBusinessTable.Columns.Source.Name, "PDA"),
                MakeParm (OtherBusinessTable.Columns.PDABatchStatus.Name, "C"),
            };

            // The non-cash columns are added only when an option exists, so the inserted column
            // list varies from row to row.
            if (txn.NonCashOption1 != null)
            {
                parameters.Add(MakeParm("NonCashOptionType", txn.NonCashOption1.Type.ID));
                parameters.Add(MakeParm("NonCashOptionNumber", txn.NonCashOption1.IDNumber));
                parameters.Add(MakeParm("NonCashOptionAmt", txn.NonCashOption1.Amount.Amount));
            }

            return parameters;
        }
        public NonRegularTransaction GetForID (int id)
		{
			var otherBusTable = new OtherBusinessTable ();
			string query = "SELECT * FROM " + otherBusTable.Name +
			               " WHERE " + otherBusTable.PrimaryKeycolumnName + " = @ID";

			// Row 0 is read without a check, so an id with no matching row throws instead of
			// returning null.
			return this.Map (this.Connection.GetDataAndThenDisconnect (query, 
				Connection.CreateParameter<int>("@ID", id))
				.Rows [0]);
		}

		public List<NonRegularTransaction> GetNonRegularTransactionsDoneSoFar ()
		{
			var txns = new List<NonRegularTransaction> ();

			var qryBuilder = new QueryBuilder ();

			var otherBusinessTable = new OtherBusinessTable ();
			qryBuilder.SelectAllItems (otherBusinessTable);
			qryBuilder.AddCondition (otherBusinessTable, OtherBusinessTable.Columns.UploadDate.Name, " IS NULL ");

			string query = qryBuilder.BuildSelect (otherBusinessTable);

			foreach (DataRow row in this.Connection.GetDataAndThenDisconnect (query).Rows) {
				NonRegularTransaction txn = Map (row);

				if (txn == null)
					continue;

				// Discount rows are left out of the list; for MDO loan rows the name and plan are
				// taken from the policy before returning.
				if (txn.CollectionType.IsDiscount)
					continue;

				if (txn.CollectionType == CollectionType.MDOLoan) {
					txn.SetNameToPolicyName ();
					txn.SetPlanToPolicyPlanNumber ();
				}


				txns.Add (txn);
			}
			return txns;
		}

		private NonRegularTransaction Map (DataRow row)
		{
			return new DataRowToNonRegularTransactionMapper (Connection).MapFrom (row);
		}

        public Money GetSROPaymentStatisticsBy (string agentNumber)
		{
			return GetSROStatisticsBy (agentNumber, CollectionType.SroPayment);
		}

		public Money GetSRONewBusinessStatisticsBy (string agentNumber)
		{
			return GetSROStatisticsBy (agentNumber, CollectionType.SroNewBusiness);
		}

		private Money GetSROStatisticsBy (string agentNumber, CollectionType collectionType)
		{
			var qry = new System.Text.StringBuilder ("SELECT  coalesce(SUM(Amount),0.0) From OtherBusiness WHERE ");

			qry.AppendFormat ("CollectionType = '{0}' AND ", collectionType.Code);

			DbParameter[] parms = new DbParameter[0];
			if (!string.IsNullOrEmpty (agentNumber)) {
				qry.Append (OtherBusinessTable.Columns.AgentNumber.Name);
				parms = AppendAgentNumberCondition (qry, agentNumber);
			}

			// Only rows not yet uploaded, i.e. those with a null UploadDate, are summed.
			qry.AppendFormat ("{0} is null", OtherBusinessTable.Columns.UploadDate.Name);

			var scalar = Connection.ExecuteScalarThenDisconnect (qry.ToString (), parms);
			return ObjectToMoney (scalar);
		}

		public Money GetStatisticsBy (string agentNumber, bool isNewBusiness, bool forWholeMonth)
		{
			var qry = new System.Text.StringBuilder (" SELECT  coalesce(SUM(Amount),0.0) ");

			qry.Append (" From ");
			qry.Append (OtherBusinessTable.TableName);
			qry.AppendFormat(" WHERE ");

			DbParameter[] parms = new DbParameter[0];
			if (!string.IsNullOrEmpty (agentNumber)) {
				qry.Append (OtherBusinessTable.Columns.AgentNumber.Name);
				parms = AppendAgentNumberCondition (qry, agentNumber);
			}

			// Without forWholeMonth only rows with no upload date count; with it, uploaded rows
			// are included too.
			if (!forWholeMonth) {
				qry.Append (OtherBusinessTable.Columns.UploadDate.Name);
				qry.Append (" is null and "); 
			}

			if (isNewBusiness) {
				qry.Append (QueryBuilder.AddLengthFunction (OtherBusinessTable.Columns.Application.Name,true));
			} else {
				qry.Append (QueryBuilder.AddLengthFunction (OtherBusinessTable.Columns.PolicyNumber.Name,true));
			}

			var whereClause = qry.ToString().Trim();
            // A trailing "WHERE" means no condition was appended yet, so the AND is left out to
            // keep the SQL valid.
            qry.AppendFormat(" {2} CollectionType NOT IN ('{0}','{1}')", 
                CollectionType.SroPayment.Code, CollectionType.SroNewBusiness.Code, whereClause.EndsWith ("WHERE")?"":"AND");

			var scalar = Connection.ExecuteScalarThenDisconnect (qry.ToString (), parms);
			return ObjectToMoney (scalar);
		}

		private Money ObjectToMoney (object obj)
		{
			// A null or DBNull scalar becomes a zero amount.
			var money = new Money (0.0F);
			if (obj != DBNull.Value && obj!=null ) {
				money = new Money (Convert.ToDouble (obj));
			}
			return money;
		}

		public Money GetDiscountBy (string agentNumber, bool isNewBusiness, bool forWholeMonth)
		{
			// The discount total takes 0.89 of Premium, counting only rows whose PremiumMult is
			// 12, e.g. a premium of 100 counts 89.
			var qry = new System.Text.StringBuilder (" SELECT Coalesce(SUM(Premium * 0.89),0.0) ");

			qry.Append (" From ");
			qry.Append (OtherBusinessTable.TableName);
			qry.Append (" WHERE ");

			DbParameter[] parms = new DbParameter[0];
			if (!string.IsNullOrEmpty (agentNumber)) {
				qry.Append (OtherBusinessTable.Columns.AgentNumber.Name);
				parms = AppendAgentNumberCondition (qry, agentNumber);
			}

			if (!forWholeMonth) {
				qry.Append (OtherBusinessTable.Columns.UploadDate.Name);
				qry.Append (" is null and ");
			}

			// This appends the column object itself through its string form, not its Name as the
			// other conditions do.
			qry.AppendFormat ("{0} = 12 And ", OtherBusinessTable.Columns.PremiumMult);

			if (isNewBusiness) {
				qry.Append (QueryBuilder.AddLengthFunction (OtherBusinessTable.Columns.Application.Name,true));
			} else {
				qry.Append(QueryBuilder.AddLengthFunction(OtherBusinessTable.Columns.PolicyNumber.Name, true));
			}

			var scalar = Connection.ExecuteScalarThenDisconnect (qry.ToString (), parms);
			var money = new Money (0.0F);
			if (scalar != DBNull.Value && scalar!=null ) {
				money = new Money (Convert.ToDouble (scalar));
			}
			return money;
		}

		public Money GetTotalSalesForMonth (string agentNumber)
		{
			var qry = new System.Text.StringBuilder (" SELECT  coalesce(SUM(Premium),0.0) ");

			qry.Append (" FROM ");
			qry.Append (OtherBusinessTable.TableName);
			qry.Append (" WHERE ");

			DbParameter[] parms = new DbParameter[0];
			if (!string.IsNullOrEmpty (agentNumber)) {
				qry.Append (OtherBusinessTable.Columns.AgentNumber.Name);
				parms = AppendAgentNumberCondition (qry, agentNumber);
			}

			// Only new business, i.e. rows that have an application number, counts toward sales,
			// whether or not they were uploaded.
			qry.Append (QueryBuilder.AddLengthFunction (OtherBusinessTable.Columns.Application.Name,true));

			var scalar = Connection.ExecuteScalarThenDisconnect (qry.ToString (), parms);
			var money = new Money (0.0F);
			if (scalar != DBNull.Value && scalar!=null ) {
				money = new Money (Convert.ToDouble (scalar));
			}
			return money;
		}

		public Money GetCheckTotal (string agentNumber)
		{
			var qry = new System.Text.StringBuilder ();
			qry.Append ("SELECT sum(COALESCE(NonCashOptionAmt, 0)) ");
			qry.Append (" FROM OtherBusiness WHERE ");
			DbParameter[] parms = new DbParameter[0];
			// Unlike the other totals this matches the agent number exactly, with no
			// three-character prefix rule, and only the empty string skips the filter; null is
			// sent as an empty string.
			if (agentNumber != "") {
				qry.Append ("  AgentNumber ");
				qry.Append (" = @AgentNumber AND ");
				parms = new DbParameter[] { Connection.CreateParameter<string> ("@AgentNumber", agentNumber ?? string.Empty) };
			}
			qry.Append (string.Format(" {0} IS NULL ",OtherBusinessTable.Columns.UploadDate.Name));

			Money checkTotal = new Money (0.0F);

			var scalar = Connection.ExecuteScalarThenDisconnect (qry.ToString (), parms);
			if (scalar != DBNull.Value && scalar!=null ) {
				checkTotal = new Money (Convert.ToDouble (scalar));
			}
			return checkTotal;
		}

        public IEnumerable<NonCashOptionDetails> GetNonCashDetailsSinceLastSync(string agentNumber)
        {
			string agentNumberQuery = string.Empty;
			DbParameter[] parms = new DbParameter[0];
			if (!string.IsNullOrWhiteSpace (agentNumber)) {
				var sb = new System.Text.StringBuilder (" OB.AgentNumber");
				parms = AppendAgentNumberCondition (sb, agentNumber);
				agentNumberQuery = sb.ToString();
			}

            const string queryFormatted = @"SELECT OB.*, 
                                    case when coalesce(length(OB.policyNumber),0) = 0 then OB.application
                                        else OB.policyNumber 
                                    end as PolicyAppNumber
                                    FROM {0} OB
                                     Where {1} 
                                            OB.noncashoptiontype is not null and 
                                            OB.UploadDate is null";

            string query = string.Format(queryFormatted, OtherBusinessTable.TableName, agentNumberQuery);

			// GetData is used here rather than GetDataAndThenDisconnect, so the connection is left
			// open after the read.
			var table = Connection.GetData (query, parms);
            
			var details = new List<NonCashOptionDetails> (table.Rows.Count);
			foreach (DataRow row in table.Rows) {
				var collType = Map (row);
				// The vehicle number is always reported as 0, and the agent number passed in is
				// used as given, even when it was a prefix match.
				int vehicleNumber = 0;
				string appNumber = row ["PolicyAppNumber"].ToString ();
				details.Add (new NonCashOptionDetails (
					collType.NonCashOption1,
					vehicleNumber,
					appNumber,
					agentNumber,
					collType.CollectionType,
					collType.CurrentDate));
			}

			return details;
		}

		public List<NonRegularTransaction> GetVehicleTransactionsForPage(int pageNumber, string agentNumber)
	    {
            string query = GetVehiclePageQuery(pageNumber);

	        return Connection.GetDataAndThenDisconnect(query,
                    Connection.CreateParameter<string>("@AgentNumber", agentNumber ?? string.Empty))
                .Rows.Cast<DataRow>()
	            .Select(Map)
	            .ToList();
	    }

        private static string GetVehiclePageQuery(int pageNumber)
        {
			// The page number is formatted straight into the SQL and only the agent number is
			// bound; only "SRO-P" payments that join to a vehicle on a page are returned.
			return string.Format (
				@"SELECT t.* FROM OtherBusiness AS t
                INNER JOIN Vehicle v ON t.PolicyNumber = v.PolicyNumber AND t.CollectionType = 'SRO-P'
                INNER JOIN Page p ON p.PageId = v.PageId
                INNER JOIN PAGE AS PA ON PA.PAGEID = P.PAGEID
                WHERE t.AgentNumber = @AgentNumber AND p.PageNumber = {0}",
                pageNumber);
        }
				
		public IEnumerable<NonRegularTransaction> GetNonPageTransactionsDoneSoFar ()
		{
			var txns = new List<NonRegularTransaction> ();
			string sql =
			    @"SELECT t.* FROM OtherBusiness t 
                LEFT JOIN Vehicle v ON t.PolicyNumber = v.PolicyNumber AND t.CollectionType = 'SRO-P'
                WHERE UploadDate IS NULL AND v.PageID IS NULL";
            
            foreach (DataRow row in Connection.GetDataAndThenDisconnect (sql).Rows) {
				var txn = Map (row);
				if (txn == null)
					continue;

				if (txn.CollectionType.IsDiscount)
					continue;

				if (txn.CollectionType == CollectionType.MDOLoan) {
					txn.SetNameToPolicyName ();
					txn.SetPlanToPolicyPlanNumber ();		
				}		

				txns.Add (txn);
			}

			return txns;
		}

        public bool VoidVehicleTransactions(AgentPage agentPage, IEnumerable<NonRegularTransaction> transactions,
			Database.Connection connection = null)
        {
			// Null or empty input counts as success and touches no connection.
			if (transactions == null || !transactions.Any ())
				return true;

            var conn = connection ?? Connection;

            // The transaction is started, committed, rolled back and ended here only when the
            // caller passes no connection; with one, the caller owns it and an exception is
            // rethrown instead of rolled back.
            bool voidSuccess = connection == null;

            if (voidSuccess)
                conn.StartTransaction();

			bool allVoided = true;
            try
            {
				foreach (var tran in transactions) {
					// The loop stops at the first transaction that cannot be voided, so later ones
					// are never tried and, when this method owns the transaction, every earlier
					// delete is rolled back.
					allVoided &= VoidVehicleTransaction (tran, conn);
					if (!allVoided)
						break;
				}


				if (allVoided) {
					if (voidSuccess)
						conn.Commit ();
				} else {
					if (voidSuccess)
						conn.Rollback ();
				}
				                
            }
            catch (Exception)
            {
				allVoided = false;
                if (voidSuccess)
                    conn.Rollback();
                else
                    throw;
            }

            if (voidSuccess)
                conn.EndTransaction();

            return allVoided;
        }

        private bool VoidVehicleTransaction(NonRegularTransaction transaction, 
			Database.Connection connection)
        {

			bool voidEntireTransactions = false;
         
            DateTime voidDateTime = DateTime.Now;            
            // The delete and the audit run on the connection argument.
            voidEntireTransactions = Cancel(transaction, connection);
            _logger.Info(string.Format("after Cancel(transactionToVoid) : {0}", voidEntireTransactions));
            if (voidEntireTransactions)
                WriteauditRecord(transaction, voidDateTime, false, connection);
            
            return voidEntireTransactions;
        }

		#endregion
	}
}
