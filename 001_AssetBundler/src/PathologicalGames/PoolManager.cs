using System.Collections.Generic;
using UnityEngine;


namespace PathologicalGames
{
	/// <summary>
	/// Static class handle access to the actual PoolManager objects.
	/// </summary>
	public static class PoolManager
	{
		/// <summary>
		/// Holder for all spawn pools. This is a special Dictionary that gives it a
		/// string based indexer reference to all spawn pools currently managed by
		/// PoolManager. 
		/// </summary>
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}
}
