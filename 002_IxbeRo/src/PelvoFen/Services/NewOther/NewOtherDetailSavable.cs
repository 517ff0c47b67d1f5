using System;
using System.Linq;
using System.Collections.Generic;

using IxbeRo.Domain;
using IxbeRo.Repositories;

namespace PelvoFen.Services.NewOther
{
	public class NewOtherDetailSavable
	{
		public readonly NonRegularTransaction CurrentTxn;
		public readonly Boolean IsInsert;

		private readonly NonRegularTransactionRepository _repo;

		/// <summary>
		/// Builds a new, unsaved SRO payment transaction from the policy. Only the first non-cash
		/// option is used, and only if it is valid.
		/// </summary>
		public static NewOtherDetailSavable SetupAutoPaymentFrom (PolicyPayment paymentInfo, string currentAgentNumber, NonRegularTransactionRepository repo)
		{
			var savable = new NewOtherDetailSavable (null, currentAgentNumber, repo);
			var policy = paymentInfo.Policy;
			var novo = savable.CurrentTxn;
			novo.PremiumMult = paymentInfo.Months;
			novo.Premium = policy.Premium;
			var nho = paymentInfo.NonCashOptions.FirstOrDefault ();
			if (nho != null && nho.IsValid ())
				novo.NonCashOption1 = nho;
			novo.Name = policy.InsuredName;
			novo.PhoneNumber = policy.PhoneNumber;
			novo.CollectionType = CollectionType.SroPayment;
			novo.PolicyNumber = policy.PolicyNumber;
			novo.PolicyPlan = policy.PolicyPlan;
			return savable;
		}

		public NewOtherDetailSavable (int? txnID, String currentAgentNumber, NonRegularTransactionRepository repo)
		{
			_repo = repo;
			// With an ID, the transaction is loaded for cancelling. Without one, a new transaction
			// is created for inserting.
			CurrentTxn = txnID.HasValue ? _repo.GetForID (txnID.Value) : new NonRegularTransaction (currentAgentNumber);
			IsInsert = !txnID.HasValue;
		}


		public void Insert ()
		{
			if (!IsInsert)
				throw new InvalidOperationException ("Cannot save existing transactions.");
			// The timestamp is set just before saving, so it reflects the insert time.
			CurrentTxn.CurrentDate = DateTime.Now;
			if (!_repo.Insert (CurrentTxn))
				throw new Exception ("Problem inserting new and other transaction");
		}

		/// <summary>
		/// The additional actions run inside the same repository transaction as the insert.
		/// </summary>
		public void Insert (IEnumerable<Action> additionalActions)
		{
			if (!IsInsert)
				throw new InvalidOperationException ("Cannot save existing transactions.");
			CurrentTxn.CurrentDate = DateTime.Now;
			if (!_repo.InsertAsTransaction (CurrentTxn, additionalActions))
				throw new Exception ("Problem inserting new and other transaction");
		}

		/// <summary>
		/// Only loaded transactions can be cancelled. The action runs inside the cancel
		/// transaction.
		/// </summary>
		public void Cancel (Action<NonRegularTransaction> actionToRunInTransaction)
		{
			if (IsInsert) {
				throw new InvalidOperationException ("Cannot cancel new transaction.");
			}
			if (!_repo.CancelNewAndOtherTransaction (CurrentTxn, actionToRunInTransaction))
				throw new Exception ("Problem canceling new and other transaction");
		}
	}
}
