/*
 * Returns the first direct child whose name contains the given text, compared case-sensitively, or
 * null if there is none; grandchildren are not searched.
 */
using UnityEngine;
using System;

public static class TransformExtension
{
    public static Transform SearchTransformWithNameContaining(this Transform searchParent, string targetString)
    {
        foreach (Transform child in searchParent)
        {
            if (child.name.Contains(targetString))
            {
                return child;
            }
        }
        return null;
    }
}
