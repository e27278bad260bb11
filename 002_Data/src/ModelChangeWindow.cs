/*
 * Window that builds its ModelChangeMenuView on first access to View and sets it as the root UI.
 */
using UnityEngine;

public class ModelChangeWindow : WindowUI
{ 
	ModelChangeMenuView view;
	public ModelChangeMenuView View {
		get{ 
			// Later reads reuse the same view, so root setup happens once.
			if (this.view == null) {
				view = SingletonBehaviour<UIManager>.Instance.GenerateUI<ModelChangeMenuView>("ModelChangeMenuView");
                SetRootUI(this.view);
			}

			return this.view;
		}
	}
}
