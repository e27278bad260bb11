/*
 * Shows a short floating message with a tween and a sound, then closes itself. Initialize divides
 * the given position by the UIRoot scale before placing the view. It also shifts the tween's from
 * and to by that point, so the authored tween runs relative to it. OnFinishAnime informs the
 * listener before closing.
 */
using UnityEngine;

public class DropCharm : BaseUI
{
	private const float epsilon = 3.0f;

	[SerializeField]
	private UILabel label;

	[SerializeField]
	private TweenPosition tweenPos;

	public System.Action<DropCharm> onFinishAnime;

	[SerializeField]
	private System.Collections.Generic.List<AwakeSeType> seTypes = new System.Collections.Generic.List<AwakeSeType> ();

	public void Initialize(string message, Vector3 nguiPos, int depth, SeType type = SeType.Normal)
	{
		this.label.text = message;
		this.BaseDepth = depth;

		Vector3 pos = nguiPos;
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(this.gameObject);
		pos.x /= uiRoot.transform.lossyScale.x;
		pos.y /= uiRoot.transform.lossyScale.y;
		pos.z = 0f;

		transform.position = pos;

		tweenPos.from += pos;
		tweenPos.to += pos;

		// サウンド
		SingletonBehaviour<SoundManager>.Instance.PlaySound(this.seTypes.Find (s => s.type == type).seName);
	}

	public void OnFinishAnime()
	{
		if(onFinishAnime != null)
		{
			onFinishAnime(this);
		}

		base.Close();
	}
}
