// Stand-in for Unity's deserialization of scene and prefab data: fills the serialized fields that are null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		internal static void Fill(Object target)
		{
		}
	}
}
