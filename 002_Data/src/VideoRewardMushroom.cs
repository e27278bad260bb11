/*
 * Shows a tappable mushroom whose collider enable state also serves as its active flag. Grow picks
 * the crystal or normal sprite and plays the grow animation when the mushroom is inactive. Recede
 * and Hide play their animations only when it is active, and both make it inactive. A tap runs the
 * callback given to Setup.
 */
using System;
using UnityEngine;

public class VideoRewardMushroom : TileObject
{
	[SerializeField] private GameObject crystalSprite = default;
	[SerializeField] private GameObject normalSprite = default;
	[SerializeField] private Animator mushroomAnimator = default;

	private Action onTap = null;

	private bool Active {
		get { return GetComponent<Collider2D>().GetEnabled(); }
		set { GetComponent<Collider2D>().SetEnabled(value); }
	}

	public override void Awake()
	{
		base.Awake();

		// The mushroom starts inactive, so it cannot be tapped until Grow runs.
		Active = false;
	}

	public override void Start()
	{
		AdjustGridPosition();
		base.Start();
	}

	private void SetAsCrystal()
	{
		crystalSprite.SetActive(true);
		normalSprite.SetActive(false);
	}

	private void SetAsNormal()
	{
		crystalSprite.SetActive(false);
		normalSprite.SetActive(true);
	}

	public void Setup(Action onTap)
	{
		this.onTap = onTap;
	}

	public override void OnTap(bool isHome)
	{
		// The callback must be set through Setup before the first tap.
		onTap();
	}

	public void Recede()
	{
		if (Active) {
			mushroomAnimator.SetTrigger("recede");
			Active = false;
		}
	}

	public void Hide()
	{
		if (Active) {
			mushroomAnimator.SetTrigger("hide");
			Active = false;
		}
	}

	public void Grow(VideoRewardModel videoReward)
	{
		if (videoReward.IsCrystalMushroomType) {
			SetAsCrystal();
		}
		else {
			SetAsNormal();
		}

		if (!Active) {
			mushroomAnimator.SetTrigger("grow");
			Active = true;
		}
	}
}
