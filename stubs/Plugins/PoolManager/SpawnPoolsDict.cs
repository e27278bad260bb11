// Stands in for PoolManager's SpawnPoolsDict: the live spawn pools by name (PoolManager.Pools, in the game's PathologicalGames, is one).
using System.Collections.Generic;

namespace PathologicalGames
{
	public class SpawnPoolsDict
	{
		static readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				if (!pools.TryGetValue(key, out pool) || pool == null)
				{
					throw new KeyNotFoundException("A SpawnPool named " + key + " does not exist");
				}
				return pool;
			}
		}

		internal static void Register(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		internal static void Unregister(SpawnPool pool)
		{
			SpawnPool current;
			if (pools.TryGetValue(pool.poolName, out current) && current == pool)
			{
				pools.Remove(pool.poolName);
			}
		}
	}
}
