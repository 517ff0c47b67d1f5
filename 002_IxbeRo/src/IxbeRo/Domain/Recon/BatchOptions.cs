namespace IxbeRo.Domain.Recon{
	/// <summary>
	/// Selects which batches a query covers.
	/// </summary>
	public enum BatchOptions{
		All,
		OpenBatch,
		ClosedBatches
	};
}
