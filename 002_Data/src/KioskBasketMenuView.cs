/*
 * Popup menu placed at the tapped basket's position. It shows a friend-only check mark and
 * forwards its toggle and cancel buttons to callbacks set by the opener.
 */
using UnityEngine;
using System;
using UniRx;
using UniPromise;

/// バスケットメニュー
public class KioskBasketMenuView : BaseUI
{

	#region property

	[SerializeField]
	GameObject checkIcon;

	public Action onSaleCancel;
	public Action onFriendOnly;

	bool friendOnly;

	#endregion

	#region public method

	public void Initialize(bool friendOnly, Transform target){

		this.friendOnly = friendOnly;

		transform.position = target.position;
		checkIcon.SetActive(friendOnly);
	}

	/// マスク部分をタッチで閉じる
	public void OnCloseView()
    {
		Close();
	}

	public void OnFriendOnly()
    {
		// Flips only the local check mark; the basket's callback sends the change to the server.
		friendOnly = !friendOnly;
		checkIcon.SetActive(friendOnly);

        if (onFriendOnly != null)
        {
            onFriendOnly();
        }
	}

	public void OnSaleCancel()
	{
        if (onSaleCancel != null)
        {
            onSaleCancel();
        }
		Close ();
	}

	#endregion

}
