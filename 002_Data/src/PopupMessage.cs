/*
 * A floating text popup that tweens from where it was placed, plays a sound chosen by SeType and
 * closes itself when the tween finishes, telling onFinishAnime first.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AwakeSeType
{
	public SeType type;
	public string seName;
}

public class PopupMessage : BaseUI {
	const float epsilon = 3f;

	[SerializeField] UILabel label;
	[SerializeField] TweenPosition tweenPos;

	[SerializeField] List<AwakeSeType> seTypes = new List<AwakeSeType>();

	string message;
	Vector3 startPosition;
	public System.Action<PopupMessage> onFinishAnime;

	public void Initialize(string message, Vector3 position, SeType type = SeType.Normal)
	{
		this.message = message;
		this.startPosition = position;
		this.label.text = message;

		this.transform.localPosition = position;
		// The tween endpoints act as offsets shifted to the start position, so Initialize runs
		// once per instance.
		this.tweenPos.from += position;
		this.tweenPos.to += position;

		// seTypes must hold an entry for the given type.
		SingletonBehaviour<SoundManager>.Instance.PlaySound(seTypes.Find(s => (s.type == type)).seName);
	}

	public void OnFinishAnime()
	{
		if (onFinishAnime != null) {
			onFinishAnime(this);
		}
		Close();
	}

	public bool Equals(string msg, Vector3 pos) {
		if (this.message != msg) {
			return false; // 表示テキスト
		}

		// Start positions within 3 units count as the same spot.
		if ((this.startPosition - pos).magnitude > epsilon) {
			return false; // 位置
		}

		return true;
	}
}
