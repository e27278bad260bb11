/*
 * Maps, iterates, flattens and casts sequences as LINQ wrappers; Map and both Flatten forms are
 * lazy, while BatchMap, Each and ToList walk the source at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace rallaren
{
  /// <summary>
  /// Collection helpers in the style of map/each/flatten.
  /// </summary>
  public static class Enumerables
  {
    /// <summary>
    /// The selector runs only as the result is read, and again on every new enumeration.
    /// </summary>
    public static IEnumerable<TResult> Map<T, TResult>( this IEnumerable<T> source, Func<T, TResult> selector )
    {
      return source.Select(selector);
    }

    /// <summary>
    /// Maps at once into a new list, unlike Map, which maps as it is read.
    /// </summary>
    public static List<TResult> BatchMap<T, TResult>( this IEnumerable<T> source, Func<T, TResult> selector )
    {
      return source.Select(selector).ToList();
    }

    public static void Each<T>( this IEnumerable<T> source, Action<T> action )
    {
      foreach (var item in source)
      {
        action(item);
      }
    }

    public static IEnumerable<T> Flatten<T>( this IEnumerable<IEnumerable<T>> source )
    {
      return source.SelectMany(items => items);
    }

    /// <summary>
    /// T cannot be inferred from the arguments, so callers name both type arguments, e.g.
    /// Flatten&lt;int, List&lt;int&gt;&gt;().
    /// </summary>
    public static IEnumerable<T> Flatten<T, TCollection>( this IEnumerable<TCollection> source ) where TCollection : IEnumerable<T>
    {
      return source.SelectMany(items => (IEnumerable<T>)items);
    }

    public static List<T> ToList<T>( this IEnumerable<T> source )
    {
      return new List<T>(source);
    }

    /// <summary>
    /// The constraint makes each cast a widening one, so it cannot fail.
    /// </summary>
    public static IEnumerable<TTo> Cast<TFrom, TTo>( this IEnumerable<TFrom> source ) where TFrom : TTo
    {
      return source.Select(item => (TTo)item);
    }
  }
}
