/*
 * Builds the mailbox list. Initialize copies the letters into letterList, and UpdateView clears
 * the grid and creates one MailboxItem per letter, or shows the empty-mail label when none remain.
 * Tapping a letter opens a MessageDialog and notifies the read listener. It also hooks the
 * dialog's delete callback, so a deleted letter is removed from letterList and the whole list is
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Model;


public class MailboxWindow : WindowUI
{
	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private Prefab mailboxItemPrefab;

	[SerializeField]
	private UILabel nothingMailMessageLabel;

	private List<LetterModel> letterList = new List<LetterModel>();

	private Action onReadLisner = null;


	public Action OnReadListener
	{
		set
		{
			this.onReadLisner = value;
		}
	}


	public void Initialize(LetterModel[] models)
	{
		// This is a copy, so removing deleted letters later leaves the caller's array untouched.
		this.letterList = new List<LetterModel>(models);
        this.UpdateView();
	}


	private void UpdateView()
	{
		Util.DeleteAllChildren(this.grid.transform);

		if (this.letterList.Count > 0)
		{
			this.nothingMailMessageLabel.gameObject.SetActive(false);
			foreach (LetterModel item in this.letterList)
			{
				MailboxItem mailboxItem = Util.InstantiateTo<MailboxItem>(this.grid.gameObject, this.mailboxItemPrefab);
				mailboxItem.gameObject.name = item.SendAt.ToString();
				mailboxItem.OnTapListener = this.OnMailTap;
				mailboxItem.Initialize(item);
			}
			
			this.grid.repositionNow = true;
			this.grid.Reposition();
		}
		else
		{
			this.nothingMailMessageLabel.gameObject.SetActive(true);
		}
	}


	private void OnMailTap(LetterModel model)
	{
		MessageDialog dialog = SingletonBehaviour<UIManager>.Instance.PresentUI<MessageDialog>("MessageDialog", null);
		dialog.Initialize(model);

		if (this.onReadLisner != null)
		{
            this.onReadLisner();
		}

		dialog.OnDeleteListener = () =>
		{
			this.letterList.Remove(model);
            this.UpdateView();
		};
	}
}
