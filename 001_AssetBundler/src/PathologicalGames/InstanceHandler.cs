using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// Allows overriding the instantiation and destruction process of pooled objects.
	/// </summary>
	public static class InstanceHandler
	{		
		/// <summary>
		/// A function that takes a prefab, position and rotation.
		/// </summary>
		public delegate GameObject InstantiateDelegate( GameObject prefab, 
				Vector3 pos, Quaternion rot );

		/// <summary>
		/// A function that takes an instance to destroy.
		/// </summary>
		public delegate void DestroyDelegate( GameObject instance );
		
		/// <summary>
		/// Delegates for overriding the instantiation process. If this value is
		/// declared after a pool is initialized, it will be ignored by that 
		/// pool.
		/// </summary>
		public static InstantiateDelegate InstantiateDelegates;

		/// <summary>
		/// Delegates for overriding the destruction process.
		/// </summary>
		public static DestroyDelegate DestroyDelegates;



		// Pool Instantiation.
		internal static GameObject InstantiatePrefab( GameObject prefab,
				Vector3 pos, Quaternion rot )
		{
			// With several subscribers, all run but only the last one's returned object is used.
			if ( InstantiateDelegates != null )
			{
				return InstantiateDelegates( prefab, pos, rot );
			}

			// If we don't have a custom instantiate delegate, then use the builtin instatiate routine
			return Object.Instantiate(prefab, pos, rot) as GameObject;
		}
		
		// Pool Destruction.
		internal static void DestroyInstance( GameObject instance )
		{
			// A custom handler replaces Object.Destroy entirely, so it must destroy or keep the
			// instance itself.
			if ( DestroyDelegates != null )
			{
				DestroyDelegates( instance );
				return;
			}
			
			// If we don't have a custom destroy delegate, then use the builtin destroy routine
			Object.Destroy(instance);
		}
	} // class: InstanceHandler
}
