/*
 * Tutorial shown when trading unlocks. It pans the camera to the harbor with input locked, shows
 * the butler's introduction messages, then launches trade mode and waits for it to end.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeUnlockTutorial : SequenceBase
{
	public SequenceTradeUnlockTutorial()
	{
	}

	protected override IEnumerator Flow()
	{
		yield return Focus();

		yield return Message();

		yield return TradeMode();
	}

	private IEnumerator Focus()
	{
		IngameController.Instance.LockInput();

		// Input stays locked for the one-second follow shot, and the camera returns to drag mode
		// before input is released.
		IngameCamera.Instance.ToFollowCamera((FollowCamera.Target)FarmRoot.FixedObjects.GetTradeShipHarbor().transform, 100f, (System.Action)null);
		yield return new WaitForSeconds(1f);
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);

		IngameController.Instance.UnlockInput();
	}

	private IEnumerator Message()
	{
		bool finish = false;
		ButlerMessageWindow butlerWindow = UIManager.Instance.PresentUI<ButlerMessageWindow>();

		butlerWindow.Initialize(TradeTutorialScenario.GetMessages("introduction"), TradeTutorialScenario.GetAnimations("introduction"));
		butlerWindow.NoticeMessageMode = true;
		butlerWindow.OnDisappeared = () => { finish = true; };

		while(!finish)
		{
			yield return null;
		}
	}

	private IEnumerator TradeMode()
	{
		TradeManager.LaunchTradeMode();

		// Polled each frame, so the sequence finishes only after trade mode is left.
		while (TradeManager.State.IsTradeMode.Value)
		{
			yield return null;
		}
	}

	public static bool ShouldShow
	{
		get
		{
			// ShouldShow is false once the tutorial is done or while a layout edit target exists.
			// Otherwise the user's rank must reach the required level and the repair-ship check
			// must be incomplete; for example, rank 10 with a requirement of 10 passes.
			if(Game.User.TradeShip.Tutorial.IsDone)
			{ return false; }

			if(IngameController.Layout.EditTarget != null)
			{ return false; }

			var repair = new TradeTutorialRepairShip();

			return Game.User.Rank.Level >= Game.Mst.TradeSetting.RequiredRankLevel && !repair.IsCompleted;
		}
	}
}
