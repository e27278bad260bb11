/*
 * Shows the description object only while a press is reported as true, and hides it at start, on
 * release and on any drag.
 */
using UnityEngine;

/// <summary>沿革番号</summary>
public class AvatarNumber : MonoBehaviour
{
	/// <summary>吸収した時の説明</summary>
	[SerializeField]
	private GameObject descriptionObj;

	private void Start()
	{
		descriptionObj.SetActive(false);
	}

	private void OnPress(bool isOver)
	{
		if (isOver) {
			descriptionObj.SetActive (true);
		} else {
			descriptionObj.SetActive (false);
		}
	}

	private void OnDrag()
	{
		descriptionObj.SetActive(false);
	}
}
