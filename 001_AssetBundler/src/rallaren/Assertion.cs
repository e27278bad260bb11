/*
 * Assertions that throw UnityException on a false condition; outside UNITY_EDITOR builds the calls
 * and their arguments are removed.
 */
using System.Diagnostics;
using UnityEngine;

namespace rallaren
{
  public static class Assertion
  {
    /// <summary>
    /// The receiver is ignored.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void _assert_<T>( this T dammy, bool condition )
    {
      if(!condition) throw new UnityException("assertion failure");
    }

    [Conditional("UNITY_EDITOR")]
    public static void _assert_( bool condition )
    {
      if(!condition) throw new UnityException("assertion failure");
    }
	}
}
