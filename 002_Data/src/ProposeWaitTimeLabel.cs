using System;
using UnityEngine;

public class ProposeWaitTimeLabel : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	/// <summary>
	/// Shows days only, or else hours and minutes, or else minutes only. For example, 1 day 3 hours
	/// shows days only and 2h05m shows both hours and minutes. Under a minute with seconds
	/// remaining shows 1 minute instead of 0.
	/// </summary>
	public void Initialize(GameTime endAt)
	{
		string text = string.Empty;
		TimeSpan timeSpan = endAt - GameTime.Now;
		int num = (int)timeSpan.TotalMinutes;
		int num2 = num / 60;
		num %= 60;
		int num3 = num2 / 24;
		num2 %= 24;
		if (num3 > 0)
		{
			text = Localization.Format("ProposeWaitTimeLabel.Days", num3);
		}
		else if (num2 > 0)
		{
			text += Localization.Format("ProposeWaitTimeLabel.Hours", num2);
			text += Localization.Format("ProposeWaitTimeLabel.Minutes", num);
		}
		else
		{
			if (num <= 0 && timeSpan.Seconds > 0)
			{
				num = 1;
			}
			text += Localization.Format("ProposeWaitTimeLabel.Minutes", num);
		}
		label.text = Localization.Format("ProposeWaitTimeLabel.Remaining", text);
	}
}
