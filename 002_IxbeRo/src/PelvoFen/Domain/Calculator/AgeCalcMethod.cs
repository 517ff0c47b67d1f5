using System;
using IxbeRo;

namespace PelvoFen.Domain.Calculator
{
	/// <summary>
	/// Single-letter codes naming how an insured's age is computed.
	/// </summary>
	public class AgeCalcMethod
	{
		public const String AGE = "A";
		public const String NEAREST_AGE = "N";
		public const String FORMULA = "F";
	}

}
