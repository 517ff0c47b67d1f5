using System.Collections.Generic;
using System.Linq;

namespace System
{
	public static class LinqEx
	{
		/// <summary>
		/// Each inner batch pulls from the one shared enumerator, so batches must be enumerated
		/// fully and in order before the next is requested.
		/// </summary>
		public static IEnumerable<IEnumerable<T>> GroupIntoBatches<T> (this IEnumerable<T> items, int batchSizeMax) {
			using (var enumer = items.GetEnumerator ()) {
				while (enumer.MoveNext ())
					yield return Take<T> (enumer, batchSizeMax);
			}
		}

		/// <summary>
		/// The first item is already current because the caller's MoveNext succeeded, so advancing
		/// starts only from the second item. With takeCount 0, one item is still consumed by the
		/// caller.
		/// </summary>
		private static IEnumerable<T> Take<T> (System.Collections.Generic.IEnumerator<T> enumer, int takeCount) {
			for (int i = 0; i < takeCount; i++) {
				if (i != 0) {
					if (!enumer.MoveNext ()) {
						yield break;
					}
				}
				yield return enumer.Current;
			}
		}

		public static bool Empty<T> (this IEnumerable<T> items) {
			return !items.Any ();
		}
	}
}
