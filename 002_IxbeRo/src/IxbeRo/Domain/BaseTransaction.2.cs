using System;
using Newtonsoft.Json.Linq;
using IxbeRo.Domain;
using Newtonsoft.Json;
using IxbeRo.Ocr;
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
	/// Identifies where a transaction came from; equality is defined by the implementer.
	/// </summary>
	public interface ISourceDetails :IEquatable<ISourceDetails>
	{
		DateTime TransactionDate {get;}
		int PageNumber{get;}
		
		CollectionType PayType {get;}
		string Debit {get;}
		string PolicyNumber {get;}
	}
	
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
