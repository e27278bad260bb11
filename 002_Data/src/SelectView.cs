/*
 * Lists matched users as rows showing family name, level and rank, and passes a tapped row to the
 * shared matching model. Choosing a row presents a LocationWaitPanel while matching.Choose runs.
 * Success pushes LocationAvatarSelectView with the returned selector and the partner. Failure
 * shows the error and goes back after OK. Cancelling the panel or pressing back returns to the
 * previous view and cancels the matching.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocationMatchingSelectItem : MonoBehaviour
{
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    private UILabel rankLabel;

	private LocationMatchingUserModel user;
	/// <summary>
	/// Set by the view after Initialize; a row whose callback is unset does nothing when tapped.
	/// </summary>
	public Action<LocationMatchingUserModel> onSelect;

    public void Initialize(LocationMatchingUserModel user)
    {
        this.user = user;
        nameLabel.text = UserDecorator.FamilyName(this.user);
        levelLabel.text = this.user.Level.ToString();
		rankLabel.text = MstRankDecorator.RankText(this.user.MstRank, false);
    }

    public void OnSelectButton()
    {
        if (onSelect != null) onSelect(user);
    }
}

public class LocationMatchingSelectView : BaseUI
{
    [SerializeField]
    private Prefab itemPrefab;
    [SerializeField]
    private UIGrid itemGrid;

    private LocationMatchingUserSelectModel matching;
    private List<LocationMatchingUserModel> matchers = new List<LocationMatchingUserModel>();

    public void Initialize(LocationMatchingUserSelectModel matching, List<LocationMatchingUserModel> matchers)
    {
        this.matching = matching;
        // Keeps the caller's list as-is rather than copying it.
        this.matchers = matchers;

        UpdateView();
    }

    private void UpdateView()
    {
        // Old rows are cleared first, so calling UpdateView again does not duplicate rows.
        Util.DeleteAllChildren(itemGrid.transform);

        foreach (var user in matchers)
        {
	        var item = itemPrefab.InstantiateTo<LocationMatchingSelectItem>(itemGrid.transform);
	        item.Initialize(user);
	        item.onSelect = OnSelect;
        }

        itemGrid.repositionNow = true;
        itemGrid.Reposition();
    }

	private void OnSelect(LocationMatchingUserModel otherUser)
	{
		// パネルを開く
		var panel = SingletonBehaviour<UIManager>.Instance.PresentUI<LocationWaitPanel>();

		// The panel is closed on both success and failure.
		matching.Choose(otherUser)
			.Done(selector =>
		{
			var navigation = SingletonBehaviour<UIManager>.Instance.GenerateUI<LocationAvatarSelectView>();
			this.navigation.BaseUI.AddChild(navigation, true);
			this.navigation.PushUI(navigation, true);
			navigation.Initialize(selector, otherUser);
			panel.Close();
		})
			.Fail(e =>
		{
			ConfirmWindow.GenerateOK(e.Message).onOK = _ =>
			{
				// Goes back only after the user dismisses the error.
				navigation.Back(true);
			};
			panel.Close();
		})
			.AddTo(this);

		// Cancelling while waiting goes back and cancels the matching.
		panel.onCancel = () =>
		{
			panel.Close();
			navigation.Back(true);
			matching.Cancel();
		};
	}

    public void OnBackButton()
    {
        // Leaving the list also cancels the matching.
        navigation.Back(true);
        matching.Cancel();
    }
}
