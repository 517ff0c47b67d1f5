using System;
namespace IxbeRo.Domain.Recon
{
    /// <summary>
    /// class to store criteria for recon
    /// </summary>
    public class ReconCriteria : Object
    {
        readonly String _selectedAgent;
        /// <summary>
        /// PolicyStatus to be filtered on
        /// </summary>
        public PolicyStatus PolicyStatusChosen = PolicyStatus.All;
        /// <summary>
        /// Type of payment to be filtered on
        /// </summary>
        public ReconPaymentOptions PaymentOption = ReconPaymentOptions.ForThisMonth;
        /// <summary>
        /// batch option
        /// </summary>
        public BatchOptions BatchOption = BatchOptions.OpenBatch;
        /// <summary>
        /// recon status
        /// </summary>
        public ReconStatus Status = ReconStatus.All;
        public Boolean IsInReopenMode;
        /// <summary>
        /// to determine whether to use dates in the search
        /// </summary>
        public Boolean UseDates;
        /// <summary>
        /// StartDateTime for search
        /// </summary>
        public DateTime StartDateTime;
        /// <summary>
        /// end DateTime for the search
        /// </summary>
        public DateTime EndDateTime;
        /// <summary>
        /// source for the search
        /// </summary>
        public String Source;

        public String SelectedAgent
        {
            get { return _selectedAgent; }
        }

        /// <summary>
        /// The agent can be set only here; the other criteria are public fields with the defaults
        /// shown.
        /// </summary>
        public ReconCriteria(String selAgent)
        {
            _selectedAgent = selAgent;
        }

        /// <summary>
        /// Returns a SQL fragment that ends in "AND", or an empty string, so the caller must append
        /// a further condition after it. It reads the batch option from the argument, not from this
        /// instance.
        /// </summary>
        public String GetSQLBatchFilter(ReconCriteria criteria)
        {
            switch (criteria.BatchOption)
            {
                case BatchOptions.OpenBatch:
                    // The open batch matches status 'O' or a NULL status, so rows that have never
                    // been batched count as open.
                    return String.Format(" ([{0}] = '{1}' OR [{0}] IS NULL) AND ", TransactionsTable.Columns.PDABatchStatus, "O");
                case BatchOptions.ClosedBatches:
                    // Under SQL rules, "<>" is never true for NULL, so rows with no batch status
                    // are left out of closed batches.
                    return String.Format(" ([{0}] <> '{1}') AND ", TransactionsTable.Columns.PDABatchStatus, "O");
                case BatchOptions.All:
                    return String.Empty;
                default:
                    return String.Empty;
            }
        }
    }
}
