/*
 * Setting Count writes the number to the label and shows the object, hiding it instead at zero
 * when disableIfEmpty is set.
 */
using UnityEngine;

public class Badge : MonoBehaviour
{
	[SerializeField]
	UILabel label;

	[SerializeField]
	bool disableIfEmpty;

	public bool IsEnable
	{
		get
		{
			return gameObject.activeSelf;
		}

		set
		{
			gameObject.SetActive(value);
		}
	}

	public int Count
	{
		set
		{
			label.text = value.ToString();
			if (disableIfEmpty && value == 0)
			{
				IsEnable = false;
			}
			else
			{
				IsEnable = true;
			}
		}
	}
}
