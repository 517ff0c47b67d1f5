namespace PelvoFen.Domain.Calculator
{
	using System;
		
	[Serializable]
	public enum InsuredType
	{
		Primary,
		Spouse,
		Child
	}
		
	public interface IDecreasingTermPolicy
	{
		int Term { get; }
	}		
}
