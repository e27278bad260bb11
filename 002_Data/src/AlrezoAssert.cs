/*
 * Provides a static NotImplemented helper that always throws NotImplementedException carrying the
 * caller's message.
 */
using System;
using UnityEngine;

public class AlrezoAssert
{
  public static void NotImplemented(string message)
  {
    throw new NotImplementedException(message);
  }
}
