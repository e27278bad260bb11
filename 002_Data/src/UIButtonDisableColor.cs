/*
 * Dims the chosen labels of a UIButton along with the button's disabled state. At Start, each
 * label's normal and effect colors are captured. A UniRx subscription then re-tints them whenever
 * the button's isEnabled changes and is disposed with the button's GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

[RequireComponent (typeof(UIButton))]
public class UIButtonDisableColor : MonoBehaviour {

	[SerializeField] List<UILabel> labels = new List<UILabel>();

	private List<LabelColorChanger> colorChangerList = new List<LabelColorChanger>();

	private class LabelColorChanger {
		private UILabel label;
		private Color labelColor;
		private Color effectColor;
		private Color buttonDisableColor;

		public LabelColorChanger(UILabel label, Color disableColor) {
			this.label = label;	
			labelColor = label.color;
			effectColor = label.effectColor;
			buttonDisableColor = disableColor;
		}


		public void Change(bool isEnabled) {
			// Unity multiplies colors per channel, so a white label with disabledColor (0.5, 0.5,
			// 0.5, 1) becomes (0.5, 0.5, 0.5, 1). The captured originals are restored on enable,
			// so repeated toggles do not compound.
			label.color = isEnabled ? labelColor : labelColor * buttonDisableColor;
			if (label.effectStyle != UILabel.Effect.None) {
				label.effectColor = isEnabled ? effectColor : effectColor * buttonDisableColor;
			}
		}
	}
	
	void Start () {
		UIButton button = GetComponent<UIButton>();

		labels.ForEach(label => 
					   colorChangerList.Add(new LabelColorChanger(label, button.disabledColor))
					   );

		SetLabelColor(button.isEnabled);

		button.ObserveEveryValueChanged(b => 
										b.isEnabled
										)
			.Subscribe(isEnabled => {
				SetLabelColor(isEnabled);
			})
			.AddTo(button.gameObject);
	}

	private void SetLabelColor(bool isEnabled) {
		colorChangerList.ForEach(c => c.Change(isEnabled));
	}
}
