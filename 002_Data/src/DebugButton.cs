/*
 * Removes its own game object when Unity awakens it, so an object carrying it never remains in the
 * scene.
 */
using UnityEngine;

public class DebugButton : MonoBehaviour
{
	public void Awake ()
	{
		Destroy (this.gameObject);
	}
}
