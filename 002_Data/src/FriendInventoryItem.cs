/*
 * Shows one list header row either as plain text or as a rank category name, activating the label
 * or the rank contents and hiding the other.
 */
using UnityEngine;

public class FriendInventoryItem : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	[SerializeField]
	private GameObject rankContents;

	[SerializeField]
	private UILabel rankLabel;

	/// <summary>
	/// With the default empty text the label is shown but keeps its current text.
	/// </summary>
	public void ReceiveSettings(string text = "")
	{
		this.label.gameObject.SetActive(true);
		this.rankContents.SetActive(false);
		if (text != string.Empty)
		{
			this.label.text = text;
		}
	}

	public void ReceiveSettings(global::Model.MstRank.Categories category)
	{
		this.label.gameObject.SetActive(false);
		this.rankContents.SetActive(true);
		this.rankLabel.text = MstRankDecorator.CategoryName(category);
	}
}
