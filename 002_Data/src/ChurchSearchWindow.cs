/// <summary>
/// Creates its ChurchSearchView on first access to View and makes it the window's root UI.
/// </summary>
public class ChurchSearchWindow : WindowUI
{
	private ChurchSearchView listView;

	public ChurchSearchView View
	{
		get
		{
			if (listView == null)
			{
				listView = UIManager.Instance.GenerateUI<ChurchSearchView>();
				SetRootUI(listView);
			}
			return listView;
		}
	}
}
