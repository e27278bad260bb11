/*
 * Overlay showing the current wall ads URL; the button toggles its visibility and logs the URL.
 */
using UnityEngine;

public class WallAdsUrlDisplay : MonoBehaviour
{
	[SerializeField]
	private GameObject urlDisplay;

	[SerializeField]
	private UILabel urlLabel;

	private string url = "not construct.";
	public string Url
	{
		set
		{
			url = value;
			urlLabel.text = url;
		}
	}

	public void OnUrlButton()
	{
		urlDisplay.gameObject.SetActive(!urlDisplay.gameObject.activeSelf);
		Debug.Log("WallAdsUrl: " + url);
	}
}
