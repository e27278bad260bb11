/*
 * Tutorial for a completed voyage. It pans to the harbor with input locked, holds there, then
 * shows the butler's voyage_complete messages and ends when they close.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeVoyageTutorial : SequenceBase
{
	public SequenceTradeVoyageTutorial()
	{
	}

	protected override IEnumerator Flow()
	{
		yield return FocusAndWait();

		yield return Message();
	}

	private IEnumerator FocusAndWait()
	{
		IngameController.Instance.LockInput();

		IngameCamera.Instance.ToFollowCamera((FollowCamera.Target)FarmRoot.FixedObjects.GetTradeShipHarbor().transform, 100f, (System.Action)null);
		yield return new WaitForSeconds(1f);
		IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);

		// Input stays locked for three seconds in total: one for the follow shot and two after
		// returning to drag mode.
		yield return new WaitForSeconds(2);

		IngameController.Instance.UnlockInput();
	}

	private IEnumerator Message()
	{
		bool finish = false;
		ButlerMessageWindow butlerWindow = UIManager.Instance.PresentUI<ButlerMessageWindow>();

		butlerWindow.Initialize(TradeTutorialScenario.GetMessages("voyage_complete"), TradeTutorialScenario.GetAnimations("voyage_complete"));
		butlerWindow.NoticeMessageMode = true;
		// The flag set here is polled once per frame by the loop below.
		butlerWindow.OnDisappeared = () => { finish = true; };

		while(!finish)
		{
			yield return null;
		}
	}
}
