/*
 * Builds the InheritSelectView lazily on first access of View, sets it as root UI and reuses it
 * afterwards.
 */
using UnityEngine;

public class InheritSelectWindow : WindowUI {
    private InheritSelectView listView;
    public InheritSelectView View {
        get {
            if (listView == null) {
                listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<InheritSelectView>("InheritSelectView");
                SetRootUI(listView);
            }
            return listView;
        }
    }
}
