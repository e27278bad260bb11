/*
 * Overlay drawn above an NGUI avatar. Its render queue is kept at least one above the avatar's, or
 * above a dummy widget's draw call when no avatar is set. It deactivates itself once it has no
 * cached renderers.
 */
using System;
using UniRx;
using UnityEngine;

public class NGUIAvatarIcon : NGUIOverlapLeaf
{

	[SerializeField]
	NGUIAvatarBase nguiAvatar;

	[SerializeField]
	UIWidget avatarDummy;

	#region Properties

	public bool IsSet
	{
		get
		{
			return nguiAvatar != null;
		}
	}

	#endregion

	public void SetNGUIAvatar(NGUIAvatarBase nguiAvatar)
	{
		this.nguiAvatar = nguiAvatar;
		isConstructed = false;
	}

	#region MonoBehaviour

	void Update()
	{
		if(cachedRenderers.Count <= 0)
			gameObject.SetActive(false);
	}

	#endregion
	protected override int AdjustRenderQueue(int before)
	{
		if (nguiAvatar != null)
			return Mathf.Max (nguiAvatar.RenderQueue + 1, before);
		else if (avatarDummy != null && avatarDummy.drawCall != null)
			return Mathf.Max (avatarDummy.drawCall.finalRenderQueue + 1, before);
		else
			return before;
	}
}
