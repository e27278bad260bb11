/*
 * Praise board for the friend nursery: hidden for users of rank level 5 or lower, it shows an OK
 * or NO icon from the user's praisable flag and, on a tap at home, opens the praise window after
 * the supplemental tutorial, keeping its icon in step with the window's praisable switch.
 */
using System;
using UnityEngine;

public class NurseryPraiseBoard : FieldObject
{
	[SerializeField] private SpriteRenderer okBoardIconRenderer;
	[SerializeField] private SpriteRenderer noBoardIconRenderer;
	[SerializeField] private SpriteRenderer okEffectObjectRenderer;
	[SerializeField] private SpriteRenderer noEffectObjectRenderer;
	[SerializeField] private GameObject iconEffect;
	[SerializeField] private GameObject effectAnimationObject;

	public Action onClicked;
	public Action onWindowDisappeared;


	public void Initialize()
	{
		this.iconEffect.SetActive(false);

		var user = IngameController.Instance.User;

		// Level 5 hides the board and level 6 shows it; UpdateEffect applies the same gate.
		if(user.Rank.Level <= 5)
		{
			gameObject.SetActive(false);
			return;
		}
		else
		{
			gameObject.SetActive(true);
		}

        bool praisable = user.subStatus.Praisable;
		
		this.okBoardIconRenderer.gameObject.SetActive(praisable);
		this.noBoardIconRenderer.gameObject.SetActive(!praisable);

        var category        = SupplementalTutorialModel.Categories.FriendNursery;
		var isActiveIcon    = SingletonBehaviour<TutorialManager>.Instance.FindSupplementalTutorial(category).IsIncompleted;
		this.iconEffect.SetActive(isActiveIcon);
    }

    public void UpdateEffect()
    {
        var user = IngameController.Instance.User;

        if(user.Rank.Level <= 5)
		{
			gameObject.SetActive(false);
			return;
		}
		else
		{
			gameObject.SetActive(true);
		}

        bool praisable = user.subStatus.Praisable;

        this.okEffectObjectRenderer.gameObject.SetActive(praisable);
		this.noEffectObjectRenderer.gameObject.SetActive(!praisable);

        // The Animator is fetched from effectAnimationObject on every call, and existUnread is set
        // to true whenever the board is visible.
        var animator = effectAnimationObject.GetComponent<Animator>();
		animator.SetBool("existUnread", true);
    }

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);
		// This checks SceneContext.IsHome, not the isHome argument, and onClicked fires before the
		// tutorial step is inserted.
		if(!SceneContext.IsHome) return;

		if(onClicked != null)
		{
			onClicked();
		}

		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.FriendNursery, () =>
        {
            this.okEffectObjectRenderer.gameObject.SetActive(false);
            this.noEffectObjectRenderer.gameObject.SetActive(false);
            this.iconEffect.SetActive(false);

            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<NurseryPraiseWindow>();
            window.Initialize();

            // Window toggles update the board icon through SwitchBoardIcon; onWindowDisappeared is
            // read when this callback runs, not at the moment of the tap.
            window.onSwitchPraisable = this.SwitchBoardIcon;
			window.OnDisappeared = this.onWindowDisappeared;
        }, true);
	}

	private void SwitchBoardIcon(bool praisable)
	{
		this.okBoardIconRenderer.gameObject.SetActive(praisable);
		this.noBoardIconRenderer.gameObject.SetActive(!praisable);
	}
}
