/*
 * Renders one letter row in the mailbox list. Initialize stores the LetterModel, and UpdateView
 * writes its title, a relative send date and paired exist/nothing sprites for the read state and
 * each attachment kind. A tap goes to the listener set through OnTapListener, and the row is
 * redrawn afterwards, so any change the listener makes to the model shows on the same row.
 */
using UnityEngine;
using System;


public class MailboxItem : MonoBehaviour
{

	[SerializeField]
	private UISprite unreadSprite;

	[SerializeField]
	private UISprite alreadyReadSprite;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel sentAtLabel;

	[SerializeField]
	private UISprite itemExistSprite;

	[SerializeField]
	private UISprite itemNothingSprite;

	[SerializeField]
	private UISprite moneyExistSprite;

	[SerializeField]
	private UISprite moneyNothingSprite;

	[SerializeField]
	private UISprite crystalExistSprite;

	[SerializeField]
	private UISprite crystalNothingSprite;

	[SerializeField]
	private UISprite decoExistSprite;

	[SerializeField]
	private UISprite decoNothingSprite;

	/// <summary>
	/// Set only by Initialize. UpdateView and ActivePresent read it without a null check, so
	/// Initialize must come before any redraw.
	/// </summary>
	private Model.LetterModel mailboxModel = null;

	private Action<Model.LetterModel> onTapListener = null;


	public Action<Model.LetterModel> OnTapListener
	{
		set
		{
			this.onTapListener = value;
		}
	}


	public void Initialize(Model.LetterModel model)
	{
		this.mailboxModel = model;
		this.UpdateView();
	}


	public void OnTap()
	{
		if (this.mailboxModel != null)
		{
			this.onTapListener(this.mailboxModel);
		}
        
		this.UpdateView();
	}


	private void UpdateView()
	{
		titleLabel.text = mailboxModel.Title;
		// TimeSpan.Days truncates toward zero. A letter sent 30 hours ago gives 1 and uses the
		// day-count text, one sent 23 hours ago gives 0 and shows the today text, and a send time
		// later than GameTime.Now also falls to the today text.
		int days = (GameTime.Now - mailboxModel.SendAt).Days;
		if (days > 0)
		{
			sentAtLabel.text = Localization.Format("MailBoxItem.SendAt.BeforeMoreThanOneDay.Text", days);
		}
		else
		{
			sentAtLabel.text = Localization.Get("MailBoxItem.SendAt.Today.Text");
		}

		this.ActivePresent();
	}


	private void ActivePresent()
	{
		// Each pair is switched in opposite directions, so exactly one sprite of every pair is
		// visible.
		this.alreadyReadSprite.gameObject.SetActive(this.mailboxModel.AlreadyReceived);
		this.unreadSprite.gameObject.SetActive(!this.mailboxModel.AlreadyReceived);
		this.itemExistSprite.gameObject.SetActive(this.mailboxModel.ContainsItem);
		this.itemNothingSprite.gameObject.SetActive(!this.mailboxModel.ContainsItem);
		this.moneyExistSprite.gameObject.SetActive(this.mailboxModel.ContainsMoney);
		this.moneyNothingSprite.gameObject.SetActive(!this.mailboxModel.ContainsMoney);
		this.crystalExistSprite.gameObject.SetActive(this.mailboxModel.ContainsCrystal);
		this.crystalNothingSprite.gameObject.SetActive(!this.mailboxModel.ContainsCrystal);
		this.decoExistSprite.gameObject.SetActive(this.mailboxModel.ContainsDecoration);
		this.decoNothingSprite.gameObject.SetActive(!this.mailboxModel.ContainsDecoration);
	}
}
