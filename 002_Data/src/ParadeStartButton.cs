/*
 * Start button whose write-only Enable toggles clicking, the scale tween, the effect and a white
 * or gray tint together; Active shows or hides the whole object.
 */
using UnityEngine;

public class ParadeStartButton : MonoBehaviour
{
	[SerializeField] UIButton button;
	[SerializeField] TweenScale tween;
	[SerializeField] GameObject effect;
	[SerializeField] UISprite icon;
	[SerializeField] UISprite label;

	public bool Enable
	{
		set
		{
			button.isEnabled = value;
			tween.enabled = value;
			effect.SetActive(value);

			if (value)
			{
				icon.color = Color.white;
				label.color = Color.white;
			}
			else
			{
				icon.color = Color.gray;
				label.color = Color.gray;
			}
		}
	}

	public bool Active { set { gameObject.SetActive(value); } }
}
