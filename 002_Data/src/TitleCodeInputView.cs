/*
 * Adds an attention button to the model change code input that, after an OK on a confirm dialog,
 * opens the official model change page in the browser.
 */
using UnityEngine;

public class TitleCodeInputView : ModelChangeCodeInputView {
    public void OnAttentionButton() {
        var message = Localization.Get("Common.ComfirmWindow.OpenURL");
        var confirm = ConfirmWindow.GenerateOKCancel(message, null);
        confirm.onOK = (ConfirmWindow _) => { Application.OpenURL(OfficialSite.ChangeModelURL); };
    }
}
