/// <summary>
/// Creates the collaborator ranking view on the first Initialize and sets it as root.
/// </summary>
public class BusinessCollaboratorWindow : WindowUI
{
	private BusinessCollaboratorView view;

	public void Initialize()
	{
		if (view == null) {
			view = UIManager.Instance.GenerateUI<BusinessCollaboratorView>("BusinessCollaboratorView");
			SetRootUI(view);
		}
	}
}
