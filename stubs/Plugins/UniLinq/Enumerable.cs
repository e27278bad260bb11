// Stand-in for UniLinq (the LINQ to Objects copy bundled with Unity plug-ins): each call hands on to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UniLinq
{
	/// <summary>
	/// This stub has only the methods below. UniLinq, like System.Linq, also has others such as
	/// Aggregate, Skip, Single, OfType, LastOrDefault and ToLookup, so code that calls them through
	/// this namespace does not compile against this stub.
	/// </summary>
	public static class Enumerable
	{
		public static bool All<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.All<TSource>(source, predicate);
		}

		public static bool Any<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Any<TSource>(source);
		}

		public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Any<TSource>(source, predicate);
		}

		public static IEnumerable<TSource> Append<TSource>(this IEnumerable<TSource> source, TSource element)
		{
			return System.Linq.Enumerable.Append<TSource>(source, element);
		}

		public static double Average(this IEnumerable<double> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static double Average(this IEnumerable<int> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static double Average(this IEnumerable<long> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static double Average<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static double Average<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static double Average<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static float Average(this IEnumerable<float> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static float Average<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static decimal Average(this IEnumerable<decimal> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static decimal Average<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static decimal? Average(this IEnumerable<decimal?> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static decimal? Average<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal?> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static double? Average(this IEnumerable<double?> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static double? Average(this IEnumerable<int?> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static double? Average(this IEnumerable<long?> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static double? Average<TSource>(this IEnumerable<TSource> source, Func<TSource, double?> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static double? Average<TSource>(this IEnumerable<TSource> source, Func<TSource, int?> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static double? Average<TSource>(this IEnumerable<TSource> source, Func<TSource, long?> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static float? Average(this IEnumerable<float?> source)
		{
			return System.Linq.Enumerable.Average(source);
		}

		public static float? Average<TSource>(this IEnumerable<TSource> source, Func<TSource, float?> selector)
		{
			return System.Linq.Enumerable.Average<TSource>(source, selector);
		}

		public static IEnumerable<TResult> Cast<TResult>(this System.Collections.IEnumerable source)
		{
			return System.Linq.Enumerable.Cast<TResult>(source);
		}

		public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.Concat<TSource>(first, second);
		}

		public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value)
		{
			return System.Linq.Enumerable.Contains<TSource>(source, value);
		}

		public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value, IEqualityComparer<TSource> comparer)
		{
			return System.Linq.Enumerable.Contains<TSource>(source, value, comparer);
		}

		public static int Count<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Count<TSource>(source);
		}

		public static int Count<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Count<TSource>(source, predicate);
		}

		public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Distinct<TSource>(source);
		}

		public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer)
		{
			return System.Linq.Enumerable.Distinct<TSource>(source, comparer);
		}

		public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.Except<TSource>(first, second);
		}

		public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, IEqualityComparer<TSource> comparer)
		{
			return System.Linq.Enumerable.Except<TSource>(first, second, comparer);
		}

		public static TSource First<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.First<TSource>(source);
		}

		public static TSource First<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.First<TSource>(source, predicate);
		}

		public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.FirstOrDefault<TSource>(source);
		}

		public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.FirstOrDefault<TSource>(source, predicate);
		}

		public static IEnumerable<IGrouping<TKey, TElement>> GroupBy<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey, TElement>(source, keySelector, elementSelector);
		}

		public static IEnumerable<IGrouping<TKey, TElement>> GroupBy<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey, TElement>(source, keySelector, elementSelector, comparer);
		}

		public static IEnumerable<IGrouping<TKey, TSource>> GroupBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey>(source, keySelector);
		}

		public static IEnumerable<IGrouping<TKey, TSource>> GroupBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey>(source, keySelector, comparer);
		}

		public static IEnumerable<TResult> GroupBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey, TElement, TResult>(source, keySelector, elementSelector, resultSelector);
		}

		public static IEnumerable<TResult> GroupBy<TSource, TKey, TElement, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Func<TKey, IEnumerable<TElement>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey, TElement, TResult>(source, keySelector, elementSelector, resultSelector, comparer);
		}

		public static IEnumerable<TResult> GroupBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey, TResult>(source, keySelector, resultSelector);
		}

		public static IEnumerable<TResult> GroupBy<TSource, TKey, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TKey, IEnumerable<TSource>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.GroupBy<TSource, TKey, TResult>(source, keySelector, resultSelector, comparer);
		}

		public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, IEnumerable<TInner>, TResult> resultSelector)
		{
			return System.Linq.Enumerable.GroupJoin<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector);
		}

		public static IEnumerable<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, IEnumerable<TInner>, TResult> resultSelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.GroupJoin<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector, comparer);
		}

		public static IEnumerable<TSource> Intersect<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.Intersect<TSource>(first, second);
		}

		public static IEnumerable<TSource> Intersect<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, IEqualityComparer<TSource> comparer)
		{
			return System.Linq.Enumerable.Intersect<TSource>(first, second, comparer);
		}

		public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TResult> resultSelector)
		{
			return System.Linq.Enumerable.Join<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector);
		}

		public static IEnumerable<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Func<TOuter, TKey> outerKeySelector, Func<TInner, TKey> innerKeySelector, Func<TOuter, TInner, TResult> resultSelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.Join<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector, comparer);
		}

		public static TSource Last<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Last<TSource>(source);
		}

		public static TSource Last<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Last<TSource>(source, predicate);
		}

		public static double Max(this IEnumerable<double> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static double Max<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static int Max(this IEnumerable<int> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static int Max<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static long Max(this IEnumerable<long> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static long Max<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static float Max(this IEnumerable<float> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static float Max<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static decimal Max(this IEnumerable<decimal> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static decimal Max<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static decimal? Max(this IEnumerable<decimal?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static decimal? Max<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal?> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static double? Max(this IEnumerable<double?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static double? Max<TSource>(this IEnumerable<TSource> source, Func<TSource, double?> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static int? Max(this IEnumerable<int?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static int? Max<TSource>(this IEnumerable<TSource> source, Func<TSource, int?> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static long? Max(this IEnumerable<long?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static long? Max<TSource>(this IEnumerable<TSource> source, Func<TSource, long?> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static float? Max(this IEnumerable<float?> source)
		{
			return System.Linq.Enumerable.Max(source);
		}

		public static float? Max<TSource>(this IEnumerable<TSource> source, Func<TSource, float?> selector)
		{
			return System.Linq.Enumerable.Max<TSource>(source, selector);
		}

		public static TResult Max<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Max<TSource, TResult>(source, selector);
		}

		public static TSource Max<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Max<TSource>(source);
		}

		public static double Min(this IEnumerable<double> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static double Min<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static int Min(this IEnumerable<int> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static int Min<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static long Min(this IEnumerable<long> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static long Min<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static float Min(this IEnumerable<float> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static float Min<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static decimal Min(this IEnumerable<decimal> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static decimal Min<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static decimal? Min(this IEnumerable<decimal?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static decimal? Min<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal?> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static double? Min(this IEnumerable<double?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static double? Min<TSource>(this IEnumerable<TSource> source, Func<TSource, double?> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static int? Min(this IEnumerable<int?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static int? Min<TSource>(this IEnumerable<TSource> source, Func<TSource, int?> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static long? Min(this IEnumerable<long?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static long? Min<TSource>(this IEnumerable<TSource> source, Func<TSource, long?> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static float? Min(this IEnumerable<float?> source)
		{
			return System.Linq.Enumerable.Min(source);
		}

		public static float? Min<TSource>(this IEnumerable<TSource> source, Func<TSource, float?> selector)
		{
			return System.Linq.Enumerable.Min<TSource>(source, selector);
		}

		public static TResult Min<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Min<TSource, TResult>(source, selector);
		}

		public static TSource Min<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Min<TSource>(source);
		}

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.OrderBy<TSource, TKey>(source, keySelector);
		}

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.OrderBy<TSource, TKey>(source, keySelector, comparer);
		}

		public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.OrderByDescending<TSource, TKey>(source, keySelector);
		}

		public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.OrderByDescending<TSource, TKey>(source, keySelector, comparer);
		}

		public static IEnumerable<int> Range(int start, int count)
		{
			return System.Linq.Enumerable.Range(start, count);
		}

		public static IEnumerable<TSource> Reverse<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Reverse<TSource>(source);
		}

		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Select<TSource, TResult>(source, selector);
		}

		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> selector)
		{
			return System.Linq.Enumerable.Select<TSource, TResult>(source, selector);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TCollection, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TCollection>> collectionSelector, Func<TSource, TCollection, TResult> resultSelector)
		{
			return System.Linq.Enumerable.SelectMany<TSource, TCollection, TResult>(source, collectionSelector, resultSelector);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TCollection, TResult>(this IEnumerable<TSource> source, Func<TSource, int, IEnumerable<TCollection>> collectionSelector, Func<TSource, TCollection, TResult> resultSelector)
		{
			return System.Linq.Enumerable.SelectMany<TSource, TCollection, TResult>(source, collectionSelector, resultSelector);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector)
		{
			return System.Linq.Enumerable.SelectMany<TSource, TResult>(source, selector);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, IEnumerable<TResult>> selector)
		{
			return System.Linq.Enumerable.SelectMany<TSource, TResult>(source, selector);
		}

		public static IEnumerable<TSource> SkipWhile<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.SkipWhile<TSource>(source, predicate);
		}

		public static IEnumerable<TSource> SkipWhile<TSource>(this IEnumerable<TSource> source, Func<TSource, int, bool> predicate)
		{
			return System.Linq.Enumerable.SkipWhile<TSource>(source, predicate);
		}

		public static double Sum(this IEnumerable<double> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static double Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static int Sum(this IEnumerable<int> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static int Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static long Sum(this IEnumerable<long> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static long Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, long> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static float Sum(this IEnumerable<float> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static decimal Sum(this IEnumerable<decimal> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static decimal Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static decimal? Sum(this IEnumerable<decimal?> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static decimal? Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, decimal?> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static double? Sum(this IEnumerable<double?> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static double? Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, double?> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static int? Sum(this IEnumerable<int?> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static int? Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, int?> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static long? Sum(this IEnumerable<long?> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static long? Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, long?> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static float? Sum(this IEnumerable<float?> source)
		{
			return System.Linq.Enumerable.Sum(source);
		}

		public static float? Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float?> selector)
		{
			return System.Linq.Enumerable.Sum<TSource>(source, selector);
		}

		public static IEnumerable<TSource> Take<TSource>(this IEnumerable<TSource> source, int count)
		{
			return System.Linq.Enumerable.Take<TSource>(source, count);
		}

		public static IEnumerable<TSource> TakeWhile<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.TakeWhile<TSource>(source, predicate);
		}

		public static IEnumerable<TSource> TakeWhile<TSource>(this IEnumerable<TSource> source, Func<TSource, int, bool> predicate)
		{
			return System.Linq.Enumerable.TakeWhile<TSource>(source, predicate);
		}

		public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.ThenBy<TSource, TKey>(source, keySelector);
		}

		public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.ThenBy<TSource, TKey>(source, keySelector, comparer);
		}

		public static IOrderedEnumerable<TSource> ThenByDescending<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.ThenByDescending<TSource, TKey>(source, keySelector);
		}

		public static IOrderedEnumerable<TSource> ThenByDescending<TSource, TKey>(this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.ThenByDescending<TSource, TKey>(source, keySelector, comparer);
		}

		public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToArray<TSource>(source);
		}

		public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
		{
			return System.Linq.Enumerable.ToDictionary<TSource, TKey, TElement>(source, keySelector, elementSelector);
		}

		public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.ToDictionary<TSource, TKey, TElement>(source, keySelector, elementSelector, comparer);
		}

		public static Dictionary<TKey, TSource> ToDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			return System.Linq.Enumerable.ToDictionary<TSource, TKey>(source, keySelector);
		}

		public static Dictionary<TKey, TSource> ToDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer)
		{
			return System.Linq.Enumerable.ToDictionary<TSource, TKey>(source, keySelector, comparer);
		}

		public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToList<TSource>(source);
		}

		public static IEnumerable<TSource> Union<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.Union<TSource>(first, second);
		}

		public static IEnumerable<TSource> Union<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, IEqualityComparer<TSource> comparer)
		{
			return System.Linq.Enumerable.Union<TSource>(first, second, comparer);
		}

		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Where<TSource>(source, predicate);
		}

		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, int, bool> predicate)
		{
			return System.Linq.Enumerable.Where<TSource>(source, predicate);
		}
	}
}
