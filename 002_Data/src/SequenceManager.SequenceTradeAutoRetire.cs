/*
 * Marks the auto-retirement as read. It then shows the captain avatar in a tired pose with
 * localized balloon and notice texts, and ends when the comment window disappears.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeAutoRetire : SequenceBase
{
	public SequenceTradeAutoRetire()
	{
	}

	protected override IEnumerator Flow()
	{
		yield return Play();
	}

	private IEnumerator Play()
	{
		// The read mark is set before any window appears.
		Game.User.TradeShip.Voyage.ReadAutoRetire();

		string balloon = Localization.Get("TradeShip.Retire.Neglect.Confirm.Balloon");
		string notice = Localization.Get("TradeShip.Retire.Neglect.Confirm.Notice");

		AvatarCommentWindow window = UIManager.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", (System.Action<AvatarCommentWindow>)null);
		window.Initialize(Game.User.TradeShip.CaptainAvatar, balloon, notice, AnimationRequest.Avatar.Tired(null));

		bool finish = false;
		window.OnDisappeared = () => { finish = true; };

		yield return new WaitUntil(() => finish);
	}
}
