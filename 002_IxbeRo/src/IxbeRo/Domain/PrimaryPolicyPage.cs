namespace IxbeRo.Domain
{
	/// <summary>
	/// Holds the fields shown on a policy's first page for one agent; the constructor copies values
	/// without checking them.
	/// </summary>
	public class PrimaryPolicyPage
	{
		public int PageNumber { get; set; }
		public string AgentNumber { get; set; }	
		public string PolicyNumber { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public Address FullAddress { get; set; }

		public PrimaryPolicyPage (int pageNumber, string agentNumber, string policyNumber, string firstName, string lastName, Address fullAddress)
		{
			this.PageNumber = pageNumber;
			this.AgentNumber = agentNumber;
			this.PolicyNumber = policyNumber;
			this.FirstName = firstName;
			this.LastName = lastName;
			this.FullAddress = fullAddress;
		}
	}
}
