// Replacement for UniLinq, the engine-friendly LINQ library: forwards to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniLinq
{
	public static class Enumerable
	{
		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Where(source, predicate);
		}

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.OrderBy(source, keySelector);
		}

		public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToList(source);
		}
	}
}
