/*
 * Extensions that despawn pooled transforms, passing the pool's own transform as the parent in the
 * Despawn call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PoolManagerExtention
{
    public static class SpawnPoolExtention
    {
        public static void DespawnReparentAll(this PathologicalGames.SpawnPool pool)
        {
            // Iterates a snapshot, so despawning cannot alter the collection being looped over.
            var list = new List<Transform>(pool);
            for (int i = 0; i < list.Count; i++)
            {
                pool.DespawnReparent(list[i]);
            }
        }

        public static void DespawnReparent(
            this PathologicalGames.SpawnPool pool, Transform transform)
        {
            // Transforms the pool has not spawned are skipped.
            if (pool.IsSpawned(transform))
            {
                pool.Despawn(transform, pool.transform);
            }
        }
    }
}
