/*
 * Row for one friend's dispatched business request, showing the avatar, family name, rank text,
 * request title, star count and a state display. The show button passes the row's model to
 * onSelectRequest.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class FriendDispatcherListItem : MonoBehaviour
{
	[SerializeField] private AvatarIconView iconView;
	[SerializeField] private UILabel userNameLabel;
	[SerializeField] private UILabel rankNameLabel;
	[SerializeField] private UILabel requestTitleLabel;
	[SerializeField] private BusinessRequestStateObjects requestState;
	[SerializeField] private LevelStars requestStars;
	private BusinessFriendDispatcherModel dispatcherModel;
	public System.Action<BusinessFriendDispatcherModel> onSelectRequest;

	private void Update()
	{
		// Re-evaluates the request state every frame, so the state display stays current without
		// another Initialize. Initialize must have run first.
		requestState.UpdateState(dispatcherModel.businessRequest, false);
	}

	public void Initialize(BusinessFriendDispatcherModel model)
	{
		dispatcherModel = model;
		UpdateView();
	}

	private void UpdateView()
	{
		iconView.Model = dispatcherModel.businessRequest.Avatar;
		userNameLabel.text = UserDecorator.FamilyName(dispatcherModel.UserProfile);
		rankNameLabel.text = MstRankDecorator.RankText(dispatcherModel.UserProfile.MstRank);
		requestTitleLabel.text = dispatcherModel.businessRequest.EvtBusinessRequest.name;
		// The star count comes from the request and drives how many of the three stars are
		// enabled.
		requestStars.SetSprites(dispatcherModel.businessRequest.star);

		requestState.UpdateState(dispatcherModel.businessRequest, false);
	}

	public void OnShowRequestButtonClicked()
	{
		if (onSelectRequest != null) onSelectRequest(dispatcherModel);
	}
}
