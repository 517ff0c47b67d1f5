namespace IxbeRo
{
	/// <summary>
	/// The FROM part of a select over more than one table.
	/// </summary>
	public class Join
	{
		public static readonly Join PagePolicy = new Join(
			"Page INNER JOIN Policy ON Page.PageID = Policy.PageID");

		public static readonly Join PagePolicyTransaction = new Join(
			PagePolicy.JoinStatement
			+ " LEFT JOIN Transactions ON trim(Transactions.PolicyNumber) = trim(Policy.PolicyNumber)"
			+ " AND trim(Transactions.PolicyPlan) = trim(Policy.PolicyPlan)");

		public Join(string joinStatement)
		{
			JoinStatement = joinStatement;
		}

		public string JoinStatement { get; private set; }
	}
}
