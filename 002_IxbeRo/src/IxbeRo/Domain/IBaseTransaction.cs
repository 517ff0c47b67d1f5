using System;
using Newtonsoft.Json.Linq;
using IxbeRo.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IxbeRo.Domain
{
	/// <summary>
	/// The kinds of policy handled by the app.
	/// </summary>
	public enum PolicyType
	{
		Life,
		Vehicle
	}
	
	/// <summary>
	/// Only TransactionID and CurrentDate can be set through this interface; the rest are
	/// read-only.
	/// </summary>
	public interface IBaseTransaction{
		int TransactionID{get;set;}
		string AgentNumber{get;}
		string PolicyNumber{get;}
		string PolicyPlan{get;}
		DateTime CurrentDate{get;set;}
		CollectionType CollectionType{get;}
		Money Premium{get;}
		int CurrentDLPMult{get;}
		Money Amount{get;}
		/// <summary>
		/// This is nullable, so a transaction may have no upload date.
		/// </summary>
		DateTime? UploadDate{get;}
	}
	
	public interface IAgentPage
	{
		string AgentNumber{ get; }
		int PageNumber{get;}
	}

	public enum SearchFor
	{
		Page,
		Policy
	}
}
