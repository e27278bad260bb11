/// <summary>
/// Hosts the top-graduate view as its root UI, creating it only on the first Initialize.
/// </summary>
public class UniversityTopGraduateWindow : WindowUI
{
	UniversityTopGraduateView view;

	public void Initialize ()
	{
		if (view != null) {
			return;
		}

		view = SingletonBehaviour<UIManager>.Instance.GenerateUI<UniversityTopGraduateView>("UniversityTopGraduateView");
		view.Initialize ();
		SetRootUI (view);
	}
}
