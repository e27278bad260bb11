/*
 * Effect container that, on Start, puts child particle renderers on the "Particle" sorting layer
 * and moves itself to offset. Each LateUpdate it may cancel its parent's world scale, and it
 * destroys itself once every particle system is gone or dead.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleParticleEffect : MonoBehaviour
{
	[SerializeField]
	bool alwayNormalizedScale;

	[SerializeField]
	Vector2 offset;

	List<ParticleSystem> particleSystems = new List<ParticleSystem>();

	void Start()
	{
		particleSystems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());

		foreach (var ps in particleSystems)
		{
			if (ps.GetComponent<Renderer>() == null)
				continue;
			ps.GetComponent<Renderer>().sortingLayerName = "Particle";
			ps.GetComponent<Renderer>().sortingOrder = 1;
		}


		transform.localPosition = offset;
	}

	void LateUpdate()
	{
		if (alwayNormalizedScale && transform.parent != null)
		{
			var p = transform.parent;
			var pScale = p.lossyScale;
			if (Mathf.Abs(pScale.x) < 0.001f)
			{
				pScale.x = 1.0f;
			}
			if (Mathf.Abs(pScale.y) < 0.001f)
			{
				pScale.y = 1.0f;
			}
			if (Mathf.Abs(pScale.z) < 0.001f)
			{
				pScale.z = 1.0f;
			}
			// Local scale is the inverse of the parent's lossy scale, e.g. parent 2 gives 0.5;
			// near-zero axes count as 1 to avoid dividing by zero.
			transform.localScale = new Vector3(1.0f / pScale.x, 1.0f / pScale.y, 1.0f / pScale.z);
		}

		if (particleSystems.All(ps => ps == null || !ps.IsAlive()))
		{
			Destroy(gameObject);
		}
	}
}
