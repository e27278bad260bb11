/*
 * Fills one avatar row for either a business request or a request helper. Both Initialize
 * overloads share the same avatar, name, age, gender and head icon logic. The request form marks
 * the row as self or friend, while the helper form shows trophy icons instead. Each overload
 * stores its index and handler, and OnTap sends that index back.
 */
using System;
using UnityEngine;

public class CollaboratorAvatarListItem : MonoBehaviour
{
	[SerializeField] private UILabel userLabel;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel ageLabel;
	[SerializeField] private GameObject maleIcon;
	[SerializeField] private GameObject femaleIcon;
	[SerializeField] private UITable nameBase;
	[SerializeField] private GameObject headIconObj;
	[SerializeField] private GameObject obIconObj;
	[SerializeField] private GameObject selfIconObj;
	[SerializeField] private GameObject friendIconObj;
	[SerializeField] private GameObject mvpIconObj;
	[SerializeField] private GameObject contributionIconObj;
	[SerializeField] private GameObject avatorPos;
	/// <summary>
	/// Stays -1 until an Initialize call sets it.
	/// </summary>
	private int index = -1;

	private Action<int> OnTapped;

	public void Initialize(int index, BusinessRequestModel request, Action<int> onTapped)
	{
		this.index = index;

		// A walking avatar control is placed at the row's anchor and reset to its local origin.
		var control = AvatarManager.Avatars.GenerateNGUIControl(request.Avatar, avatorPos, null);
		control.transform.localPosition = Vector3.zero;
		control.ChangeAnimation(AnimationRequest.Avatar.Walk("GoTrain"));

		userLabel.text = EvtDecorator.FamilyName(request);
		nameLabel.text = request.Avatar.name;
		// When obFlg is set, the age reads ?? in the localized format, and the head icon is hidden
		// in favour of the ob icon.
		ageLabel.text = (!request.obFlg) ? Localization.Format("Common.Avatar.AgeText", request.Avatar.Age) : Localization.Format("Common.Avatar.AgeText", "??");
		maleIcon.SetActive(request.Avatar.IsMale);
		femaleIcon.SetActive(request.Avatar.IsFemale);
		if (request.obFlg) {
			headIconObj.SetActive(false);
			obIconObj.SetActive(request.obFlg);
		} else {
			headIconObj.SetActive(request.Avatar.IsHead);
			obIconObj.SetActive(false);
		}
		// Rows for the signed-in user show the self icon, all other rows show the friend icon, and
		// neither kind shows trophies.
		if (request.userId == Game.User.Id) {
			selfIconObj.SetActive(true);
			friendIconObj.SetActive(false);
			mvpIconObj.SetActive(false);
			contributionIconObj.SetActive(false);
		} else {
			selfIconObj.SetActive(false);
			friendIconObj.SetActive(true);
			mvpIconObj.SetActive(false);
			contributionIconObj.SetActive(false);
		}
		nameBase.Reposition();
		OnTapped = onTapped;
	}

	public void Initialize(int index, BusinessRequestHelperModel requestHelper, Action<int> onTapped)
	{
		this.index = index;

		var control = AvatarManager.Avatars.GenerateNGUIControl(requestHelper.Avatar, avatorPos, null);
		control.transform.localPosition = Vector3.zero;
		control.ChangeAnimation(AnimationRequest.Avatar.Walk("GoTrain"));

		userLabel.text = EvtDecorator.FamilyName(requestHelper);
		nameLabel.text = requestHelper.Avatar.name;
		ageLabel.text = (!requestHelper.obFlg) ? Localization.Format("Common.Avatar.AgeText", requestHelper.Avatar.Age) : Localization.Format("Common.Avatar.AgeText", "??");
		maleIcon.SetActive(requestHelper.Avatar.IsMale);
		femaleIcon.SetActive(requestHelper.Avatar.IsFemale);
		if (requestHelper.obFlg) {
			headIconObj.SetActive(false);
			obIconObj.SetActive(requestHelper.obFlg);
		} else {
			headIconObj.SetActive(requestHelper.Avatar.IsHead);
			obIconObj.SetActive(false);
		}
		// Helper rows never show self or friend icons.
		selfIconObj.SetActive(false);
		friendIconObj.SetActive(false);
		switch (requestHelper.trophy)
		{
		// Gold shows the MVP icon and Silver shows the contribution icon, and each switches the
		// avatar to the skillful animation. Other trophies keep walking without icons.
		case BusinessRequestHelperModel.Trophy.Gold:
			mvpIconObj.SetActive(true);
			contributionIconObj.SetActive(false);
			control.ChangeAnimation(AnimationRequest.Avatar.Skillful(null));
			break;

		case BusinessRequestHelperModel.Trophy.Silver:
			mvpIconObj.SetActive(false);
			contributionIconObj.SetActive(true);
			control.ChangeAnimation(AnimationRequest.Avatar.Skillful(null));
			break;
		default:
			mvpIconObj.SetActive(false);
			contributionIconObj.SetActive(false);
			break;
		}
		// Repositions the name table after the icons toggle, so the layout fits the visible ones.
		nameBase.Reposition();
		OnTapped = onTapped;
	}

	public void OnTap() {
		// Nothing happens when the row is tapped before Initialize.
		if (OnTapped != null)
			OnTapped(index);
	}
}
