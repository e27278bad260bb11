/*
 * The main ring selection window. It offers either a crystal ring or an item ring, depending on
 * which Initialize* method is called. The crystal path spends crystals unless a tutorial is
 * running. The item path hands onItemRing a callback that deducts the item from the user, shows a
 * falling icon and closes the window.
 */
using System;
using Model;
using UnityEngine;

public class SelectRingWindow : SelectRingWindowBase
{
	[SerializeField]
	private UIButton expensiveRingButton;

	[SerializeField]
	private UILabel ringItemLabel;

	[SerializeField]
	private UIButton itemRingButton;

	[SerializeField]
	private UISprite itemRingIcon;

	private MstItem mstRingItem;

	private bool isParty;

	public Action<Action<int, Vector3>> onItemRing;

	public void InitializeCrystal(int crystal)
	{
		expensiveRingButton.gameObject.SetActive(true);
		itemRingButton.gameObject.SetActive(false);
		// Only this path sets needCrystal and crystalLabel through the base Initialize.
		Initialize(crystal);
	}

	/// <summary>
	/// Does not call the base Initialize, so needCrystal and crystalLabel keep their earlier
	/// values.
	/// </summary>
	public void InitializeItem(MstItem mstItem, int havingAmount, bool isParty = false)
	{
		expensiveRingButton.gameObject.SetActive(false);
		itemRingButton.gameObject.SetActive(true);
		mstRingItem = mstItem;
		this.isParty = isParty;
		ringItemLabel.text = Localization.Format("SelectRingWindow.ItemRing.Amount", havingAmount);
	}

	public void InitializeTutorial(int crystal)
	{
		InitializeCrystal(crystal);
		// lockButtons is inherited. The expensive-ring button is disabled even though
		// InitializeCrystal has just shown it.
		lockButtons.Find((UIButton button) => button == expensiveRingButton).isEnabled = false;
	}

	protected override void UseExpensiveRing()
	{
		// In a tutorial no crystals are consumed. onExpensiveRing gets a do-nothing apply
		// callback, there is no null check, and the window is not closed here.
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
		{
			Action<int, Vector3> applyMethod = delegate
			{
			};
			onExpensiveRing(applyMethod);
		}
		else
		{
			SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, delegate(Action<int, Vector3> applyMethod)
			{
				// The window may have been destroyed while the crystal check was pending, so the
				// callback is skipped in that case.
				if (!AlreadyDestroyed() && onExpensiveRing != null)
				{
					Action<int, Vector3> applyMethod2 = delegate(int amount, Vector3 pos)
					{
						applyMethod(amount, pos);
						Close();
					};
					onExpensiveRing(applyMethod2);
				}
			}, delegate
			{
			});
		}
	}

	public void OnItemRingButton()
	{
		if (!AlreadyDestroyed() && onItemRing != null)
		{
			Action<int, Vector3> applyMethod = delegate(int amount, Vector3 pos)
			{
				// In party mode the user's item count is left as it is, but the icon still falls
				// and the window closes.
				if (!isParty)
				{
					ItemModel itemModel = Game.User.Items.FindByMstID(mstRingItem.Id);
					itemModel.DecreaseAmount(amount);
				}
				// The negative amount makes the falling icon show a loss, for example -1 when one
				// ring is used.
				SingletonBehaviour<IconLauncher>.Instance.CreateFallProductIcon(pos, -amount, mstRingItem.ImagePath);
				Close();
			};
			onItemRing(applyMethod);
		}
	}
}
