/*
 * Detail window for choosing a trade-ship avatar, adding a selection marker, container and
 * empty-slot count labels, and the world position of a pivot used for popup messages.
 */
using UnityEngine;

public class TradeShipAvatarSelectDetailWindow : TradeAvatarDetailWindow
{
	[SerializeField] UILabel containerCountLabel;
	[SerializeField] UILabel emptyCountLabel;
	[SerializeField] GameObject popupMessagePivot;
	[SerializeField] GameObject selectionIcon;
	public Vector3 PopupMessagePivot { get { return popupMessagePivot.transform.position; } }

	public void UpdateSelection (bool selection)
	{
		selectionIcon.SetActive (selection);
	}

	public void UpdateCountLabel (int containerCount, int emptyCount)
	{
		containerCountLabel.text = containerCount.ToString ();
		emptyCountLabel.text = emptyCount.ToString ();
	}
}
