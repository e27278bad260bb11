/*
 * Holds the settings for a collaboration event, including its messages and a time window, and the
 * current event is kept in Game.Evt.collaboration.
 */
using UnityEngine;
using UniRx;

public class EvtCollaboration
{
	public enum Category {
		Butler = 0,
		DocomoHituji = 1,
		SanrioKitty = 2,
	}

	public string title;
	public string characterName;
	public GameTime startAt;
	public GameTime endAt;
	public string webUrl;
	public EvtCollaboration.Category category;
	public string fieldMessage;
	public string menuMessage;
	public string tutorialMessage;

	public EvtCollaboration ()
	{
	}

	public static bool Exist { get { return Game.Evt.collaboration != null; } }
	public static EvtCollaboration Current { get { return Game.Evt.collaboration; } }

	/// <summary>
	/// Both ends are inclusive, so the event counts as active at exactly startAt and at exactly
	/// endAt.
	/// </summary>
	public bool IsActive {
		get {
			var now = GameTime.Now;
			return startAt <= now && now <= endAt;
		}
	}

	public string HelpUrl { get { return webUrl; } }
}
