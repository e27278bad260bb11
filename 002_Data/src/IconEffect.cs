/*
 * Shows a floating reward icon with a signed amount label at a given position and plays its sound
 * immediately, while serialized TweenPosition and TweenAlpha components handle the motion and the
 * fade. Initialize sets the mode and finish callback before _Initialize, because SwitchSprite
 * reads the mode. FinishTweenAlpha ends the effect: it refreshes the matching HUD label, runs the
 * callback and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class IconEffect : MonoBehaviour
{
	[SerializeField]
	protected UISprite moneyIcon;
	[SerializeField]
	protected string moneySe;
	[SerializeField]
	protected UISprite crystalIcon;
	[SerializeField]
	protected string crystalSe;
	[SerializeField]
	protected UISprite expIcon;
	[SerializeField]
	protected string expSe;
	[SerializeField]
	protected UISprite rankIcon;
	[SerializeField]
	protected string rankSe;
	[SerializeField]
	protected UI2DSprite productIcon;
	[SerializeField]
	protected string productSe;
	[SerializeField]
	protected UILabel textIcon;
	[SerializeField]
	protected string textSe;
	[SerializeField]
	protected UILabel amountLabel;
	[SerializeField]
	protected TweenPosition tweenPosition;
	[SerializeField]
	protected TweenAlpha tweenAlpha;

	protected IconEffect.Mode mode;
	protected int amount;
	protected Action onFinish;

	public IconEffect Initialize(IconEffect.Mode mode, Vector3 startPosition, int amount, Action onFinish = null)
	{
		this.mode = mode;
		this.onFinish = onFinish;
		this._Initialize(startPosition, amount);
		return this;
	}
	/// <summary>
	/// Everything waits on the sprite load: until the callback runs, the mode, callback and
	/// position are unset and no sound plays.
	/// </summary>
	public IconEffect InitializeWithProduct(string imagePath, UnityEngine.Vector3 startPosition, int amount, Action onFinish = null)
	{
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(imagePath, delegate(Sprite sprite)
		{
			this.productIcon.sprite2D = sprite;
			this.Initialize(Mode.Product, startPosition, amount, onFinish);
		});
		return this;
	}

	/// <summary>
	/// The position tween runs 1.2 s and the fade runs 1.8 s, so the title stays in place for its
	/// last 0.6 s while fading out.
	/// </summary>
	public IconEffect InitializeWithText(string title, Vector3 startPosition, int amount, Func<float, bool> onProgress = null)
	{
		Initialize(Mode.Text, startPosition, amount);
		textIcon.text = title;
		tweenPosition.duration = 1.2f;
		tweenAlpha.duration = 1.8f;
		if (onProgress != null)
		{
			StartCoroutine(ProgressRoutine(onProgress));
		}
		return this;
	}

	/// <summary>
	/// The start position is divided by the UI root's lossy scale; for example, x 2.0 at scale
	/// 0.005 becomes 400. The tween's from and to values are shifted by that result, so the
	/// configured values act as offsets from the start.
	/// </summary>
	protected void _Initialize(Vector3 startPosition, int amount)
	{
		Vector3 position = startPosition;
		this.amount = amount;
		base.transform.parent = SingletonBehaviour<UIManager>.Instance.Camera.transform;
		Util.Normalize(base.transform);
		SwitchSprite();
		// The format always shows a sign: 5 gives "+5", -3 gives "-3" and 0 gives "+0".
		amountLabel.text = amount.ToString("+0;-0");
		GameObject uiRoot = SingletonBehaviour<UIManager>.Instance.Camera.transform.parent.gameObject;
		position.x /= uiRoot.transform.lossyScale.x;
		position.y /= uiRoot.transform.lossyScale.y;
		position.z = 0f;
		base.transform.position = position;
		TweenPosition tween = base.gameObject.GetComponent<TweenPosition>();
		tween.from += position;
		tween.to += position;
	}

	/// <summary>
	/// Only shows the mode's icon and plays its sound; icons for other modes are left as they are.
	/// </summary>
	private void SwitchSprite()
	{
		switch (this.mode)
		{
		case Mode.Money:
			moneyIcon.gameObject.SetActive(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(moneySe, 0);
			break;
		case Mode.Crystal:
			crystalIcon.gameObject.SetActive(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(crystalSe, 0);
			break;
		case Mode.ExpPoint:
			expIcon.gameObject.SetActive(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(expSe, 0);
			break;
		case Mode.RankPoint:
			rankIcon.gameObject.SetActive(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(rankSe, 0);
			break;
		case Mode.Product:
			productIcon.gameObject.SetActive(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(productSe, 0);
			break;
		case Mode.Text:
			textIcon.gameObject.SetActive(true);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(textSe, 0);
			break;
		}
	}

	/// <summary>
	/// Only currency and level modes refresh HUD labels; Product and Text go straight to the
	/// callback.
	/// </summary>
	public void FinishTweenAlpha()
	{
		switch (mode)
		{
		case Mode.Money:
			IngameController.Instance.IngameUIRoot.UpdateMoneyLabel();
			break;
		case Mode.Crystal:
			IngameController.Instance.IngameUIRoot.UpdateCrystalLabel();
			break;
		case Mode.ExpPoint:
			IngameController.Instance.IngameUIRoot.UpdateExpPointLabel(true);
			break;
		case Mode.RankPoint:
			IngameController.Instance.IngameUIRoot.UpdateRankPoint(true);
			break;
		}
		if (onFinish != null)
		{
			onFinish();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Polls onProgress every frame with the fade's tween factor (0 to 1) until it returns false;
	/// the coroutine also ends when the object is destroyed, because coroutines stop with their
	/// MonoBehaviour.
	/// </summary>
	private IEnumerator ProgressRoutine(Func<float, bool> onProgress)
	{
		while (true)
		{
			bool shouldContinue = onProgress(this.tweenAlpha.tweenFactor);
			if (!shouldContinue)
			{
				break;
			}
			yield return null;
		}
		yield break;
	}

	public enum Mode
	{
		Money,
		Crystal,
		ExpPoint,
		RankPoint,
		Product,
		Text,
	}
}
