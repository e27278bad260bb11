/*
 * Shows one of three parade panels and refreshes it every second while enabled. The panels are a
 * countdown to the current parade's end with a penalty flag, a countdown until the next parade can
 * be made, and a ready-to-create panel. Clicking any panel moves the camera to the parade stool.
 */
using System;
using UnityEngine;
using UniRx;

public class ParadeSummaryView : BaseUI
{
	[SerializeField]
	private ParadeSummaryPanel countParadeEndPanel;
	[SerializeField]
	private NextParadeSummaryPanel countParadeNextPanel;
	[SerializeField]
	private ParadeSummaryPanel canCreatePanel;

	private IDisposable disposable;

	public override void Awake()
	{
		base.Awake();
		SyncStateOnEnable = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		var bundle = Game.User.ParadeBundle;
		// Until the first parade exists, the view disables itself and starts no timer.
		if (!bundle.IsFirstParadeCreated)
		{
			this.gameObject.SetActive(false);
			return;
		}

		UpdateView();

		// The guard keeps a single subscription. OnDisable disposes it and clears the field, so
		// the next enable starts a fresh one.
		if (disposable != null)
		{
			return;
		}
		disposable = Observable.Interval(TimeSpan.FromSeconds(1))
			.Subscribe(_ => UpdateView())
			.AddTo(this);
	}

	void OnDisable()
	{
		if (disposable != null)
		{
			disposable.Dispose();
			disposable = null;
		}
	}

	public void UpdateView()
	{
		var parade = Game.User.ParadeBundle.Parade;
		// A parade that has not started, or has finished with the next one allowed, shows the
		// create panel. A finished parade that is still waiting shows the re-enable countdown.
		if (!parade.IsStarted)
		{
			UpdateViewAsCanCreate();
		}
		else
		{
			if (!parade.IsFinished)
			{
				UpdateViewAsCountForEnd();
			}
			else
			{
				if (!parade.CanCreateNextParade)
				{
					UpdateViewAsCountForNext();
				}
				else
				{
					UpdateViewAsCanCreate();
				}
			}
		}
	}

	private void UpdateViewAsCountForEnd()
	{
		countParadeEndPanel.gameObject.SetActive(true);
		countParadeNextPanel.gameObject.SetActive(false);
		canCreatePanel.gameObject.SetActive(false);

		var parade = Game.User.ParadeBundle.Parade;
		countParadeEndPanel.Time = parade.SecondsUntilEnd;
		countParadeEndPanel.Penalty = parade.IsPenalty;
		countParadeEndPanel.onClicked = OnPanelClicked;
	}

	private void UpdateViewAsCountForNext()
	{
		countParadeEndPanel.gameObject.SetActive(false);
		countParadeNextPanel.gameObject.SetActive(true);
		canCreatePanel.gameObject.SetActive(false);

		var parade = Game.User.ParadeBundle.Parade;
		countParadeNextPanel.Time = parade.SecondsUntilReEnable;
		countParadeNextPanel.onClicked = OnPanelClicked;
	}

	private void UpdateViewAsCanCreate()
	{
		countParadeEndPanel.gameObject.SetActive(false);
		countParadeNextPanel.gameObject.SetActive(false);
		canCreatePanel.gameObject.SetActive(true);
		canCreatePanel.onClicked = OnPanelClicked;
	}

	private void OnPanelClicked()
	{
		// Input stays locked from the start of the camera move until the follow completes and the
		// camera is back in drag mode.
		IngameController.Instance.LockInput();
		SingletonBehaviour<IngameCamera>.Instance.ToFollowCamera(FarmRoot.FixedObjects.Parade.FootStool.transform, () =>
		{
			SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);
			IngameController.Instance.UnlockInput();
		});
	}
}
