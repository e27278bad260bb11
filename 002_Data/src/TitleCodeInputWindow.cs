/*
 * Builds the model change code input from the TitleCodeInputView resource and makes it the
 * window's root UI.
 */
using UnityEngine;

public class TitleCodeInputWindow : WindowUI {
    public void Initialize() {
        ModelChangeCodeInputView view = SingletonBehaviour<UIManager>.Instance.GenerateUI<ModelChangeCodeInputView> ("TitleCodeInputView");
        SetRootUI (view);
    }
}
