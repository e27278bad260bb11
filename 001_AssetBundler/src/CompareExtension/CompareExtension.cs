/*
 * Extension that tests whether a comparable value lies in an inclusive range; e.g. 5.IsBetween(1,
 * 5) is true.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace CompareExtension
{
	public static class CompareExtension
	{
		public static bool IsBetween<T>(this T item, T start, T end) where T : IComparable
		{
			return Comparer<T>.Default.Compare(item, start) >= 0
				&& Comparer<T>.Default.Compare(item, end) <= 0;
		}
	}
}
