/*
 * Screen tied to a navigation bar type; it initializes the bar with itself before opening, and
 * CloseNavigationUI closes the navigation's base UI.
 */
using UnityEngine;

public class NavigationUI<T> : BaseUI where T : UINavigationBar
{

	[SerializeField]
	protected T navigationBar;
	public T NavigationBar { get { return navigationBar; } }
	
	public override void Open(bool animation)
	{
		// set delegate
		if (navigationBar != null) {
			navigationBar.Initialize(this);
		}


		base.Open(animation);
	}

	public virtual void CloseNavigationUI()
	{
		navigation.BaseUI.Close();
	}
}

public class NavigationUI : NavigationUI<UINavigationBar>
{}
