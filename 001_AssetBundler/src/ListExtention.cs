/*
 * Collection helpers: a symmetric difference for sequences, loop-based All and Any for lists,
 * random sampling, and moving items to the front of a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReadOnlyAttribute : Attribute { }

public static class IEnumerableExtention
{
    /// <summary>
    /// Keeps the items found in exactly one of the two sequences, without duplicates; e.g. {1,2,3}
    /// and {2,3,4} give {1,4}.
    /// </summary>
    public static IEnumerable<T> Difference<T>(this IEnumerable<T> collectionA, IEnumerable<T> collectionB)
    {
        return collectionA.Union(collectionB).Except(collectionA.Intersect(collectionB));
    }
}

public static class ListExtension
{
    public static bool IsEmpty<T>(this IList<T> list)
    {
        return list.Count == 0;
    }

    /// <summary>
    /// Linq boolAllのつらさを解消するため. 空は比較しません。
    /// </summary>
    public static bool All(this List<bool> list)
    {
        // An empty list returns true, because no element fails the check.
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i]) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Linq boolAnyのつらさを解消するため. 空は比較しません。
    /// </summary>
    public static bool Any(this List<bool> list)
    {
        // An empty list returns false.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Linq boolAllを避けたくて、predがデリゲートじゃないといろいろ問題発生するっぽいので
    /// </summary>
    public static bool All<T>(this List<T> list, Func<T, bool> pred)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!pred(list[i])) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Linq boolAllを避けたくて、predがデリゲートじゃないといろいろ問題発生するっぽいので
    /// </summary>
    public static bool Any<T>(this List<T> list, Func<T, bool> pred)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (pred(list[i])) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Sample list item randamly or return default when empty
    /// </summary>
    public static T Sample<T>(this IList<T> list)
    {
        // Random.Range with int arguments excludes the upper bound, so the index always falls in
        // 0..Count-1.
        if (list.IsEmpty()) { return default(T); }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
    
    /// <summary>
    ///汎用メソッドstaticだけどそういうの使いたくなかったのでここでone linerしてます。
    /// </summary>
    public static void MoveToTop<T>(this List<T> list, T item)
    {
        // Throws when the item is absent; otherwise the first equal occurrence is moved to index
        // 0.
        if (!list.Contains(item)) { throw new ArgumentOutOfRangeException(); }
        list.Remove(item);
        list.Insert(0, item);
    }

    /// <summary>
    /// predicateがtrueなオブジェクトをソートして動かす
    /// </summary>
    public static void MoveToTop<T>(this List<T> list, Func<T, bool> pred)
    {
        var items = list.FindAll(i => pred(i));
        // Walking the matches from last to first keeps their original order at the top; e.g.
        // [a,B,c,D] with B and D matching becomes [B,D,a,c].
        for (int i = items.Count - 1;  i >= 0; i--)
        {
            list.MoveToTop(items[i]);
        }
    }
}
