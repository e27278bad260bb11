/*
 * Collects four category toggles, all reset to off in Start. After a butler confirmation dialog,
 * the window closes itself and passes the toggle values to onPutback.
 */
using UnityEngine;

public class LayoutAllPutbackWindow : WindowUI{

    //農場耕起/農場畝
    [SerializeField] UIToggle plowAndStockFarmToggle;
    //工場
    [SerializeField] UIToggle manufactorerToggle;
    //木
    [SerializeField] UIToggle treeToggle;
    //装飾品 拡張スロットは装飾品に含む
    [SerializeField] UIToggle decoToggle;

    /// <summary>
    /// Arguments follow the toggle order: farm, factory, tree, decoration. If this is left null, OK
    /// only closes the window.
    /// </summary>
    public System.Action<bool,bool,bool,bool> onPutback;

    void Start()
    {
        plowAndStockFarmToggle.value = false;
        manufactorerToggle.value = false;
        treeToggle.value = false;
        decoToggle.value = false;
    }

    public void OnPutbackButton()
    {
        var message = Localization.Get("LayoutAllPutbackWindow.Confirm.Message");
        var ok = Localization.Get("LayoutAllPutbackWindow.Confirm.OK");
        var cancel = Localization.Get("LayoutAllPutbackWindow.Confirm.Cancel");
        var avatarConfirmationWindow = AvatarConfirmWindow.GenerateAsButler(message, ok, cancel);
        // Nothing is passed if the dialog is not confirmed. The toggles are read when OK is
        // pressed, not when the putback button was clicked.
        avatarConfirmationWindow.onOK = (w) =>
        {
            //余計なアタッチイベント避ける
            Close();

            if (onPutback != null)
                onPutback(
                        plowAndStockFarmToggle.value,
                        manufactorerToggle.value, 
                        treeToggle.value,
                        decoToggle.value
                        );
        };
    }

}
