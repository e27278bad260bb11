/*
 * Runs the business event on the home farm: it loads the business model, keeps the summary panel
 * in step with it, and moves assigned avatars to and from the train. Each load stores the model in
 * Business and mirrors it to IngameController. avatars holds every assigned model, while controls
 * holds only the live controls. That split lets SuspendObserve destroy the controls and
 * ResumeObserve rebuild them at the train. A one-second interval hides the summary while the event
 * is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;

public class BusinessManager : MonoBehaviour {
	private UserModel user;
	private List<AvatarModel> avatars = new List<AvatarModel>();
	private List<AvatarControl> controls = new List<AvatarControl>();
	public BusinessModel Business { get; private set; }
	public List<AvatarControl> Controls { get { return this.controls; } }

	private IDisposable disposable;

	private BusinessSummaryView BusinessSummary { get { return IngameController.Instance.IngameUIRoot.IngamePanel.BusinessSummary; } }

	/// <summary>
	/// True only in the home scene, with a current event that is displayed and active, and outside
	/// the tutorial. It gates setup, the summary slide-in and suspend/resume.
	/// </summary>
	private static bool EventActive
	{
		get
		{
			if (!SceneContext.IsHome)
			{
				return false;
			}
			if (EvtBusiness.Current == null || !EvtBusiness.Current.IsDisplay)
			{
				return false;
			}
			if (!EvtBusiness.Current.IsActive)
			{
				return false;
			}
			if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
			{
				return false;
			}

			return true;
		}
	}

    private void Awake()
    {
        // The last Awake to run wins. The static helpers below do nothing while this is null.
        Instance = this;
    }

    public static BusinessManager Instance { get; private set; }

	public void Initialize(UserModel user)
	{
		this.user = user;
		var station = FarmRoot.FixedObjects.GetStation();
		station.Initialize();

		// Outside an active event no model is loaded, so Business stays null and polling refreshes
		// are skipped.
		if (EventActive)
		{
			RefreshBusiness();
			ObserveEvent();
		}
	}

	public void RestoreFromStation(List<BusinessRequestModel> requests)
	{
		var avatars = new List<AvatarModel>();
		foreach (var r in requests)
		{
			// Requests without an avatar are skipped. A known id reuses the manager's model, a
			// butler with no match gets a generated model, and otherwise the request's own model
			// is used.
			if (r.Avatar == null) continue;
			var avatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(r.Avatar.id.GetValueOrDefault());
			if (avatar == null && r.Avatar.IsButler)
			{
				avatar = AvatarManager.Avatars.GenerateHandoffButlerModel();
			}
			if (avatar == null) avatar = r.Avatar;

			avatars.Add(avatar);
		}
		AssignAvatars(avatars, true);
	}

	public UniPromise.Promise<BusinessModel> LoadBusiness()
	{
		return BusinessModel.Index(user.Id)
			.Done((model) => Business = model)
			.Done((_) => IngameController.Instance.SyncBusinessModel(this.Business))
			.Done((_) =>
			{
				UpdateSummary();
			})
			.Conflict((msg) =>
			{
				ConfirmWindow.GenerateOK(msg);
			})
			.AddTo(this);
	}

	public UniPromise.Promise<BusinessModel> RefreshBusiness()
	{
		return LoadBusiness()
			.Done((model) => model.AddEmptyFriendRequests())
			.Done((model) => IngameController.Instance.SyncBusinessModel(model))
			.AddTo(this);
	}

	private void UpdateSummary()
	{
		// The first load activates the summary; later loads only redraw it.
		if (!BusinessSummary.IsActive)
		{
			BusinessSummary.ActiveSummary();
		}
		else
		{
			BusinessSummary.UpdateView();
		}
	}

	public void SlideInSummaryPanel()
	{
		if (!EventActive)
		{
			SlideOutSummaryPanel();
			return;
		}

		BusinessSummary.SlideInSummary();
	}

	public void SlideOutSummaryPanel()
	{
		BusinessSummary.SlideOutSummary();
	}

	private void ObserveEvent()
	{
		if (disposable != null) disposable.Dispose();
		// The previous subscription is disposed first so intervals don't stack on resume. While
		// the event is inactive, DeactiveSummary is called again on every tick.
		disposable = Observable
			.Interval(TimeSpan.FromSeconds(1))
			.Where((_) => !EvtBusiness.Current.IsActive)
			.Subscribe((_) =>
			{
				BusinessSummary.DeactiveSummary();
			})
			.AddTo(this);
	}

	public void SlideInSummaryAfterRefreshBusinessModel()
	{
		RefreshBusiness()
			.Done((_) => SlideInSummaryPanel())
			.AddTo(this);
	}

	public void RefreshBusinessModelByPolling(GameTime endAt, int helperAmount)
	{
		if (Business == null) return;

		if (!NessesaryRefreshByPolling(endAt, helperAmount)) return;

		RefreshBusiness();
	}

	/// <summary>
	/// A null endAt on the model compares as its default. The helper sum covers only the own
	/// businessRequests: counts of 2 and 3 sum to 5, so a polled amount of 4 triggers a refresh.
	/// </summary>
	private bool NessesaryRefreshByPolling(GameTime endAt, int helperAmount)
	{
		// 依頼の期限が変わっていたら更新が必要
		var currentEndAt = Business.endAt.GetValueOrDefault();
		if (currentEndAt != endAt) return true;

		// お手伝い人数が変わっていたら更新が必要
		var currentAmount = Business.businessRequests.Sum(n => n.helperCount);
		if (currentAmount != helperAmount) return true;

		// 上記二つをパスしていたら特に必要はないか

		return false;
	}

	private void AssignAvatars(List<AvatarModel> avatars, bool restore)
	{
		foreach (var avatar in avatars)
		{
			if (avatar == null) continue;
			AssignAvatar(avatar, restore);
		}
	}

	public void AssignAvatar(AvatarModel avatar, bool restore = false)
	{
		this.avatars.Add(avatar);
		LinkAvatar(avatar, restore);
	}

	private void LinkAvatar(AvatarModel avatar, bool restore)
	{
		AvatarControl c = GenerateAvatarControl(avatar, restore);
		if (!controls.Contains(c)) controls.Add(c);

		// Restore places the avatar at the train's wait position as already inside. Otherwise it
		// walks to the entrance, and on arrival both callbacks are cleared so they fire once
		// before it heads into the train.
		if (restore)
		{
			c.SetComStatus(ComStatus.EnterTrain);
		}
		else
		{
			c.onArrivedTarget = (control) =>
			{
				control.onArrivedTarget = null;
				control.onArrivedToHome = null;

				control.SetComStatus(ComStatus.GotoTrain);
			};
		}
		c.Assign();
		c.ModelData.Assign(AvatarModel.AssignType.Work);
		c.OverrideAnimation("GoTrain");

		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	private AvatarControl GenerateAvatarControl(AvatarModel avatar, bool restore)
	{
		Train train = FarmRoot.FixedObjects.GetTrain();

		AvatarControl c = AvatarManager.Avatars.GenerateControl(avatar);
		if (restore)
		{
			c.PutToTarget(train.WaitPos);
		}
		else
		{
			c.GoToTarget(train.EntrancePos);
		}

		return c;
	}

	public void UnassignAvatar(int avatarId, float delaySeconds = 0)
	{
		AvatarModel avatar = UnlinkAvatar(avatarId, false, delaySeconds);
		// If no control has that id, nothing is unlinked and the model stays in avatars.
		if (avatar != null) avatars.Remove(avatar);
	}

	private AvatarModel UnlinkAvatar(int avatarId, bool immediate, float delaySeconds)
	{
		AvatarControl control = controls.Find(c => c.ModelData.id.GetValueOrDefault() == avatarId);
		if (control == null) return null;

		control.TileObject = null;

		control.ResetAnimator();
		control.ModelData.Unassign();
		control.Unassign();
		controls.Remove(control);
		AvatarModel avatar = control.ModelData;

		// Immediate destroys the control now. Otherwise the coroutine waits until the avatar
		// finishes entering, then sends it off after the delay. Either way the control is already
		// out of controls.
		if(immediate)
		{
			AvatarManager.Avatars.DestroyControl(control);
		}
		else
		{
			StartCoroutine(WaitLeaveTrain(control, delaySeconds));
		}
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();

		return avatar;
	}

	private IEnumerator WaitLeaveTrain(AvatarControl control, float delaySeconds)
	{
		while (control.IsActionGroup(ActionGroup.EnterFacility))
		{
			yield return null;
		}

		control.SetDelaySeconds(delaySeconds);
		control.SetComStatus(ComStatus.LeaveTrain);
	}

	public void UnlinkAllAvatars()
	{
		// The list is copied because UnassignAvatar removes entries from controls during the loop.
		// Departures are staggered one second apart: 0.5 s, 1.5 s, then 2.5 s.
		var controls = new List<AvatarControl>(Controls);
		var count = controls.Count;
		for (int i = 0; i < count; i++)
		{
			UnassignAvatar(controls[i].ModelData.id.GetValueOrDefault(), 0.5f + 1.0f * i);
		}
	}

	public bool IsAvatarArrivedToTrain()
	{
		// This is also true when no avatar is assigned.
		return Controls.TrueForAll(a => a.ComStatus == ComStatus.EnterTrain);
	}

	public static void SuspendObserve()
	{
		if (Instance == null) return;

		if (!EventActive) return;

		if (Instance.disposable != null) Instance.disposable.Dispose();

		// Models stay in avatars, so ResumeObserve can relink each one directly at the train.
		var controls = new List<AvatarControl>(Instance.Controls);
		foreach (var control in controls)
		{
			if (control == null) continue;
			Instance.UnlinkAvatar(control.ModelData.id.GetValueOrDefault(), true, 0);
		}
	}

	public static void ResumeObserve()
	{
		if (Instance == null) return;

		if (!EventActive) return;

		Instance.ObserveEvent();
		foreach (var avatar in Instance.avatars)
		{
			if (avatar == null) continue;
			Instance.LinkAvatar(avatar, true);
		}
	}

	/// <summary>
	/// Replaces the model without a load, a summary update or the empty friend requests.
	/// </summary>
	public void SyncBusinessModel(BusinessModel model)
	{
		Business = model;
	}
}
