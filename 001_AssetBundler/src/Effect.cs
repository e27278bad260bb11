/*
 * Spawns the effect prefab under this object, then destroys the copy once the longest particle
 * start lifetime among its direct children has passed.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
	[SerializeField] Prefab effect;
	public void Show()
	{
		GameObject go = Util.InstantiateTo(gameObject, effect);

		float time = 0;
		foreach(Transform child in go.transform)
		{
			var ps = child.GetComponent<ParticleSystem>();
			if(ps != null && time < ps.startLifetime)
			{
				time = ps.startLifetime;
			}
		}
		Destroy(go, time);
	}
}
