/*
 * Checks whether a sequence holds only equal items, compared either directly or by a selected key;
 * an empty or one-item sequence counts as all equal, and a null source throws.
 */
using System;
using System.Collections.Generic;
using ValroNix.Models;

namespace ValroNix.MobileCore.Extensions
{
	public static class IEnumerableExtensions
	{
		public static bool AreAllEqual<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
		{
			if (source == null)
				throw new NullReferenceException("source cannot be null");

			comparer = comparer ?? EqualityComparer<T>.Default;

			T last = default(T);
			bool haveLast = false;

			foreach (T item in source)
			{
				// Each item is compared only with its predecessor, and the first mismatch returns
				// false.
				if (haveLast)
				{
					if (!comparer.Equals(item, last))
						return false;
				}

				last = item;
				haveLast = true;
			}

			return true;
		}

		public static bool AreAllEqual<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey> keyComparer = null)
		{
			if (source == null)
				throw new NullReferenceException("source cannot be null");

			keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;

			TKey last = default(TKey);
			bool haveLast = false;
			foreach (T item in source)
			{
				if (haveLast)
				{
					if (!keyComparer.Equals(keySelector.Invoke(item), last))
						return false;
				}

				// The key selector runs twice for each item after the first: once to compare and
				// once to store.
				last = keySelector.Invoke(item);
				haveLast = true;
			}

			return true;
		}
	}
}
