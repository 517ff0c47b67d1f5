namespace PelvoFen.Domain.Calculator
{
	using System;
		
	[Serializable]
	public enum InsuredType
	{
		Primary,
		Spouse,
		Child,
		Principal = Primary,
		PRIMARY_INSURED = Primary,
		SPOUSE = Spouse,
		CHILDREN = Child,
		InsuredList = Child
	}
		
	public interface IDecreasingTermPolicy
	{
		int Term { get; }
	}		
}
