/// <summary>
/// Window that, on Start, creates a location search matching view once and sets it as its root UI.
/// </summary>
public class LocationMatchingWindow : WindowUI {

	LocationSearchMatchingView view;

	void Start()
	{
		if (view == null)
		{
			view = UIManager.Instance.GenerateUI<LocationSearchMatchingView>();
			SetRootUI(view);
		}
	}

}
