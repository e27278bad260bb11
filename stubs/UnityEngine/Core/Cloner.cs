// Stand-in for Unity's Instantiate: copies a GameObject with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, object position, object rotation)
		{
			throw new NotImplementedException();
		}
	}
}
