/*
 * Displays only the countdown label and progress slider of a RemainingCounter, refreshed every
 * frame once Initialize sets the counter; it has no crystal cost or shorten path.
 */
using UnityEngine;

public class RemainingTimeBar : BaseUI {

	RemainingCounter counter;

	[SerializeField]
	UILabel remainTimeLabel;

	[SerializeField]
	UISlider remainTimeSlider;



	public void Initialize(RemainingCounter counter)
	{
		this.counter = counter;

		AppplyView();
	}

	void Update()
	{
		AppplyView();
	}


	void AppplyView()
	{
		if (counter == null) {
			return;
		}

		remainTimeLabel.text = GameTimeHelper.GetTimeText (counter.RemainSeconds, false, false);
		remainTimeSlider.value = (float)counter.ProgressRate();
	}
}
