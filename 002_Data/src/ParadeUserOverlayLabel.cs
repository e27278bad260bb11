/*
 * Same family-name label as ParadeUserLabel but on a StyledText, plus an avatar icon passed
 * straight to NGUIAvatarIcon.
 */
using UnityEngine;

public class ParadeUserOverlayLabel : MonoBehaviour
{
	[SerializeField]
	StyledText nameLabel;
    [SerializeField]
    NGUIAvatarIcon icon;

	public ParadeUserModel User
	{
		set
		{
			nameLabel.text = UserDecorator.FamilyName(value);
			// Both setters call this after assigning text, so the style is applied to the new
			// name.
			nameLabel.ApplyStyle();
		}
	}
	
	public string UserName
	{
		set
		{
			nameLabel.text = UserDecorator.FamilyName(value);
			nameLabel.ApplyStyle();
		}
	}

    public void SetNGUIAvatar(NGUIAvatarBase nguiAvatar)
    {
        icon.SetNGUIAvatar(nguiAvatar);
    }
	
	public bool IsActive
	{
		set { gameObject.SetActive(value); }
	}
}
