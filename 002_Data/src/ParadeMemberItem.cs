/*
 * One slot in a parade member list: it shows an avatar panel, an optional foreign user name, or an
 * empty marker when no member is set, and it relays clicks as an observable. SetModel clears the
 * slot first and then builds a new avatar panel. A butler member uses a built-in avatar at once;
 * other members wait for their avatar promise, and a result is applied only if its panel is still
 * current.
 */
using System;
using UnityEngine;
using UniRx;

public class ParadeMemberItem : MonoBehaviour
{
	[SerializeField]
	private Prefab avatarPanelPrefab;
	[SerializeField]
	private GameObject avatarPanelRoot;
	[SerializeField]
	private GameObject balloon;
	[SerializeField]
	private GameObject emptyObj;
	[SerializeField]
	private ParadeUserLabel userLabel;

	/// <summary>
	/// OnClick pushes one Unit per click; subscribers get it through OnClickAsObservable, which
	/// hides the Subject's OnNext.
	/// </summary>
	private Subject<Unit> onClickAsObservable = new Subject<Unit> ();
	private ParadeMemberModel model;
	private AvatarPanel panel;

	public void Awake ()
	{
		userLabel.IsActive = false;
	}

	public void SetModel (ParadeMemberModel model)
	{
		this.model = model;
		SetupView ();
	}

	/// <summary>
	/// True before the first SetModel call and after SetModel(null).
	/// </summary>
	public bool IsEmpty ()
	{
		return model == null;
	}

	public void OnClick ()
	{
		onClickAsObservable.OnNext (Unit.Default);
	}

	public IObservable<Unit> OnClickAsObservable ()
	{
		return onClickAsObservable.AsUnitObservable ();
	}

	public void ShowBalloon ()
	{
		balloon.SetActive (true);
	}

	public void HideBalloon ()
	{
		balloon.SetActive (false);
	}

	private void InitializeAvatar (AvatarModel avatar)
	{
		panel.Initialize (avatar);

		// The name label shows only for members that have a foreign user name and is hidden
		// otherwise.
		if (model.HasForeignUserName) {
			userLabel.IsActive = true;
			userLabel.UserName = model.ForeignUserName;
		}
		else {
			userLabel.IsActive = false;
		}
	}

	private void SetupView ()
	{
		// アバターのロードが終わらないと前のアバターが残ってるので先にいろいろ初期化しておく
		avatarPanelRoot.transform.DeleteAllChildren ();
		emptyObj.SetActive (false);

		if (model == null) {
			panel = null;
			userLabel.IsActive = false;
			emptyObj.SetActive (true);
			return;
		}

		// A fresh panel is built each time; a late avatar load for an earlier model is ignored.
		panel = avatarPanelPrefab.InstantiateTo<AvatarPanel> (avatarPanelRoot.transform);
		// Starts from no options and turns on only ob.
		var option = AvatarPanel.IconOption.None;
		option.ob = true;
		panel.Option = option;

		if (model.IsButler) {
			InitializeAvatar (DummyAvatarModelFactory.Butler ());
		}
		else {
			panel.Prepare ();
			// Captures the panel made for this model; the check below compares it with the current
			// panel once the avatar arrives.
			var loadingPanel = panel;
			model.Avatar.Done (m => {
				if (object.ReferenceEquals (panel, loadingPanel)) {
					InitializeAvatar (m);
				}
			}).AddTo (this);
		}
	}
}
