// Stand-in for NGUI's UILocalize: puts the localized text of its key on the label of its object.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void Start()
	{
		var label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}
