// Replacement for UniLinq: the LINQ operators the game calls, forwarding to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniLinq
{
	public static class Enumerable
	{
		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> _source, Func<TSource, bool> _predicate)
		{
			return System.Linq.Enumerable.Where(_source, _predicate);
		}

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> _source, Func<TSource, TKey> _keySelector)
		{
			return System.Linq.Enumerable.OrderBy(_source, _keySelector);
		}

		public static TSource[] ToArray<TSource>(this IEnumerable<TSource> _source)
		{
			return System.Linq.Enumerable.ToArray(_source);
		}

		public static List<TSource> ToList<TSource>(this IEnumerable<TSource> _source)
		{
			return System.Linq.Enumerable.ToList(_source);
		}
	}
}
