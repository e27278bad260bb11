/*
 * Button that shows a crystal cost and, when pressed, opens a UseDiamondWindow with the stored
 * message and button texts. One of the public Initialize overloads sets the amount and the texts.
 * okOnClickListener, if set before the press, receives the amount and the callback the window
 * passes to onUseCrystal.
 */
using UnityEngine;
using System;

public class UseDiamondButton : MonoBehaviour {
	[SerializeField] UILabel amountLabel;
	private string dialogMessage;
	private string okButtonText;
	private string cancelButtonText;
	public Action<int, Action<int, Vector3>> okOnClickListener;
	private int requireAmount;

	private void Initialize(int amount) {
		requireAmount = amount;
		okButtonText = Localization.Get("UseDiamondButton.OK");
		cancelButtonText = Localization.Get("UseDiamondButton.Cancel");
		UpdateView();
	}

	public void Initialize(int amount, string dialogMessage) {
		Initialize(amount);
		this.dialogMessage = dialogMessage;
	}

	/// <summary>
	/// The custom texts replace the localized defaults set by the shorter overloads.
	/// </summary>
	public void Initialize(int amount, string dialogMessage, string okText, string cancelText) {
		Initialize(amount, dialogMessage);
		okButtonText = okText;
		cancelButtonText = cancelText;
	}
	
	public void UpdateView() {
		amountLabel.text = requireAmount.ToString();
	}

	public void OnUseCrystal() {
		var useDiamond = UseDiamondWindow.Generate(dialogMessage, requireAmount, okButtonText, cancelButtonText, string.Empty);
		if (okOnClickListener != null) {
			useDiamond.onUseCrystal = applyMethod => {
				okOnClickListener(requireAmount, applyMethod);
			};
		}
	}
}
