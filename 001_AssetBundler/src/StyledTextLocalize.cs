/*
 * On Start, looks up localizeKey and, if the result is non-empty and differs from the key, writes
 * it into the StyledText and rebuilds it.
 */
using UnityEngine;

[RequireComponent(typeof(StyledText))]
public class StyledTextLocalize : MonoBehaviour 
{
	[SerializeField]
	string localizeKey;

	void Start () 
	{
		var text = GetComponent<StyledText>();
		var localizedString = Localization.Get(localizeKey);

		if (!string.IsNullOrEmpty(localizedString) && localizedString != localizeKey)
		{
			text.text = localizedString;
			text.ApplyStyle();	
		}
	}
}
