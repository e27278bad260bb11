/*
 * List row that puts a partner's name into the localized matching-history format.
 */
using UnityEngine;

public class LocationMatchingHistoryListItem : MonoBehaviour
{
	[SerializeField]
	UILabel nameLabel;
	
	public void Initialize(string name)
	{
		nameLabel.text = Localization.Format("LocationMatchingHistoryListItem.UserName", name);
	}

}
