/*
 * Write-only properties that put a user's family name, from a model or a plain name, on a UILabel
 * and show or hide it.
 */
using UnityEngine;

public class ParadeUserLabel : MonoBehaviour
{
	[SerializeField]
	UILabel nameLabel;

	public ParadeUserModel User
	{
		set { nameLabel.text = UserDecorator.FamilyName(value); }
	}

	public string UserName
	{
		set { nameLabel.text = UserDecorator.FamilyName(value); }
	}
	
	public bool IsActive
	{
		set { gameObject.SetActive(value); }
	}
}
