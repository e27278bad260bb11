/*
 * Toggles one skill pip, showing exactly one of its enabled and disabled sprites.
 */
using UnityEngine;

public class MarriagePictureSkillIcon : MonoBehaviour
{
	[SerializeField] UISprite disableIcon;
	[SerializeField] UISprite enableIcon;

	public void Set(bool enable)
	{
		disableIcon.gameObject.SetActive(!enable);
		enableIcon.gameObject.SetActive(enable);
	}
}
