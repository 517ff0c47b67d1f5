/*
 * Concrete AgentPage subtype whose constructor only forwards the agent number and page number to
 * the base constructor.
 */
using System;

namespace IxbeRo.Domain
{
	public class BasicAgentPage : AgentPage	{
		public BasicAgentPage (String agentNumber, int pageNumber) : base (agentNumber, pageNumber) {
			
		}

	}
}
