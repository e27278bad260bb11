using UnityEngine;

/// <summary>Widget for representing success rate of "Trade Enhance" as simple indicator.</summary>
public class CityProductEnhanceSuccessWidget : MonoBehaviour
{
	[SerializeField] UILabel percentageLabel;
	[SerializeField] GameObject perfectView;
	[SerializeField] GameObject normalView;

	[SerializeField] Color perfectColor;
	[SerializeField] Color normalColor;


	/// <summary>Initializes a widget.</summary>
	/// <param name="percentage">Success rate of enhancing.</param>
	public void Initialize(int percentage)
	{
		// At 100 or more the rate is shown as an absolute value, e.g. "100%"; below that it is a
		// bonus, e.g. "+20%".
		bool perfect = (percentage >= 100);
		this.perfectView.SetActive(perfect);
		this.normalView.SetActive(!perfect);

		percentageLabel.color = (!perfect) ? normalColor : perfectColor;
		if (perfect) {
			percentageLabel.text = percentage.ToString() + "%";
		}
		else {
			percentageLabel.text = "+" + percentage.ToString() + "%";
		}
	}
}
