using System.Collections.Generic;
using System.Linq;
using IxbeRo.Domain;

namespace PelvoFen.Domain.NewOther
{
	public class NewOtherMode
	{
		private static readonly List<NewOtherMode> _all;
		/// <summary>
		/// Returns a copy so callers cannot change the shared list.
		/// </summary>
		public static IEnumerable<NewOtherMode> All {get {return (_all.ToArray());}}

		public readonly NonCashOptionType NonCashOptionType;
		public readonly string Display;

		static NewOtherMode()
		{
			_all = new List<NewOtherMode>();
			_all.Add(new NewOtherMode("Cash"));

			// Cash is always first, followed by the non-cash types flagged ForNewOther, in the
			// order NonCashOptionType.All gives them.
			_all.AddRange(NonCashOptionType.All.Where(nct => nct.ForNewOther).Select(nct => new NewOtherMode(nct)));
		}

		/// <summary>
		/// The Cash entry has no NonCashOptionType, so that field is null for it.
		/// </summary>
		private NewOtherMode(NonCashOptionType type) : this(type.Text)
		{
			this.NonCashOptionType = type;
		}

		private NewOtherMode(string display)
		{
			this.Display = display;
		}

		public override string ToString ()
		{
			return this.Display;
		}
	}
}
