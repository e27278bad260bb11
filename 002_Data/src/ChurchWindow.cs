/// <summary>
/// Window.
/// </summary>
public class ChurchWindow : WindowUI
{
	ChurchView listView;


	/// <summary>
	/// Creates the ChurchView as this window's root only while listView is unset.
	/// </summary>
	void Start()
	{
		if (listView == null)
		{
			listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ChurchView>("ChurchView");
			SetRootUI(listView);
		}
	}
}
