/*
 * Adds a SpriteRenderer so Unity sends render callbacks, then sends OnRender to this object before
 * each render.
 */
using UnityEngine;

public class UINoticeOnRender : MonoBehaviour
{
	private void Start()
	{
		base.gameObject.AddComponent<SpriteRenderer>();
	}

	private void OnWillRenderObject()
	{
		base.gameObject.SendMessage("OnRender");
	}
}
