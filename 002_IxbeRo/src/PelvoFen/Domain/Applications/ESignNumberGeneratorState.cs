using System.Collections.Generic;

namespace PelvoFen.Domain.Applications
{
	/// <summary>
	/// E sign number generator state.
	/// </summary>
	public class ESignNumberGeneratorState
	{
		/// <summary>
		/// Gets or sets the prefixes.
		/// </summary>
		/// <value>The prefixes.</value>
		public IList<string> Prefixes{ get; set; }

		/// <summary>
		/// Gets or sets the sequence.
		/// </summary>
		/// <value>The sequence.</value>
		public int Sequence{ get; set;}
	}
}
