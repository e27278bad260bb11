/*
 * Base for navigation bars with a back button. Initialize keeps the controller only when it holds
 * more than one entry and back is allowed. Start hides the button when none was kept, and clicks
 * then call Back.
 */
using UnityEngine;

public abstract class UINavigationBar : MonoBehaviour
{
	[SerializeField]
	private UIButton backButton;

	private NavigationController navigation;

	public void Initialize<T>(NavigationUI<T> ui) where T : UINavigationBar
	{
		if (ui.navigation != null && ui.navigation.Count > 1 && ui.disableBackButton == false)
		{
			// Only enable back button if our navigation supports back behavior.
			navigation = ui.navigation;				
		}
	}

	void Start()
	{
		if (navigation == null && backButton != null)
		{
			backButton.gameObject.SetActive(false);
		}
	}

	public void OnBackButtonClick()
	{
		if (navigation != null)
		{
			navigation.Back(true);
		}
	}

	public abstract void UpdateView();
}
