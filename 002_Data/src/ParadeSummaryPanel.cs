/*
 * Clickable parade status panel. Its setters format seconds as HH:MM:SS and toggle a penalty icon,
 * and each setter is skipped without error when its widget is not assigned.
 */
using System;
using UnityEngine;

public class ParadeSummaryPanel : MonoBehaviour
{
	[SerializeField]
	protected UILabel timeLabel;

	[SerializeField]
	protected GameObject penaltyIcon;

	public Action onClicked;

	public int Time
	{
		set
		{
			if (this.timeLabel == null)
			{
				return;
			}
			this.timeLabel.text = GameTimeHelper.GetHHMMSSTimeText(value, false);
		}
	}

	public bool Penalty
	{
		set
		{
			if (this.penaltyIcon == null)
			{
				return;
			}
			this.penaltyIcon.SetActive(value);
		}
	}

	public void OnClicked()
	{
		if (this.onClicked != null)
		{
			this.onClicked();
		}
	}
}
