/*
 * Shows one level slot, with an own and an other variant for both the family icon and the avatar
 * icon. In each pair, the variant not picked by mine is always hidden and the picked one follows
 * enable.
 */
using UnityEngine;

public class AvatarSkillLevelIcon : MonoBehaviour
{
	[SerializeField] private GameObject background;
	[SerializeField] private GameObject mineFamilyIcon;
	[SerializeField] private GameObject otherFamilyIcon;
	[SerializeField] private GameObject mineIcon;
	[SerializeField] private GameObject otherIcon;

	public void SetFamilyIcon(bool enable, bool mine)
	{
		if (mine)
		{
			otherFamilyIcon.SetActive(false);
			mineFamilyIcon.SetActive(enable);
		}
		else
		{
			mineFamilyIcon.SetActive(false);
			otherFamilyIcon.SetActive(enable);
		}
	}
	
	public void SetLevelIcon(bool enable, bool mine)
	{
		if (mine)
		{
			otherIcon.SetActive(false);
			mineIcon.SetActive(enable);
		}
		else
		{
			mineIcon.SetActive(false);
			otherIcon.SetActive(enable);
		}
	}
}
