/*
 * Window that builds the collaborator avatar view on its first Initialize and makes it the root.
 * Later calls are ignored, even with another request.
 */
using UnityEngine;

public class CollaboratorAvatarListWindow : WindowUI
{
	private CollaboratorAvatarListView collaboratorAvatarListView;

	public void Initialize(BusinessRequestModel rm)
	{
		if (collaboratorAvatarListView == null)
		{
			collaboratorAvatarListView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CollaboratorAvatarListView>("CollaboratorAvatarListView");
			collaboratorAvatarListView.Initialize(rm);

			SetRootUI(collaboratorAvatarListView);
		}
	}
}
