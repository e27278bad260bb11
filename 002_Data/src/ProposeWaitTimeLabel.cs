/*
 * Formats the time left until endAt as a localized "remaining" label, using whole days, hours and
 * minutes, or minutes alone.
 */
using System;
using UnityEngine;

public class ProposeWaitTimeLabel : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	public void Initialize(GameTime endAt)
	{
		string text = string.Empty;
		TimeSpan timeSpan = endAt - GameTime.Now;
		// Worked example: 1,530 minutes left gives 25 hours and 30 minutes, then 1 day and 1 hour.
		// Because days > 0, only "1 day" is shown.
		int minutes = (int)timeSpan.TotalMinutes;
		int hours = minutes / 60;
		minutes %= 60;
		int days = hours / 24;
		hours %= 24;
		if (days > 0)
		{
			text = Localization.Format("ProposeWaitTimeLabel.Days", days);
		}
		else if (hours > 0)
		{
			text += Localization.Format("ProposeWaitTimeLabel.Hours", hours);
			text += Localization.Format("ProposeWaitTimeLabel.Minutes", minutes);
		}
		else
		{
			// Less than a minute but with seconds left, such as 40 s, shows 1 minute rather than
			// 0. A span that is zero or past shows 0 minutes.
			if (minutes <= 0 && timeSpan.Seconds > 0)
			{
				minutes = 1;
			}
			text += Localization.Format("ProposeWaitTimeLabel.Minutes", minutes);
		}
		label.text = Localization.Format("ProposeWaitTimeLabel.Remaining", text);
	}
}
