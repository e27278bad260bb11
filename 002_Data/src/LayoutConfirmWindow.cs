/*
 * Asks what to do with existing local layout data: restart editing, remove it, or close. Each
 * choice fires its own optional callback.
 */
using UnityEngine;
using UniRx;

public class LayoutConfirmWindow : WindowUI
{
    [SerializeField]
    protected UILabel descriptionLabel;

    public System.Action onRestart = null;
    public System.Action onRemoveButton = null;
    public System.Action OnCloseButton = null;

    public void Initialize()
    {
        descriptionLabel.text = Localization.Get("LayoutWindow.Exist.LocalData.Confirm.Message");
    }

    public void OnRestartButtonClicked()
    {
        // onRestart and Close wait until StartEdit resolves, and the panel's layout-edit mode is
        // switched on before either runs.
        IngameController.Layout.StartEdit(0, true).Done(_ => {

            IngameController.Instance.IngameUIRoot.IngamePanel.SetActiveLayoutEdit(true);

            if (onRestart != null)
                onRestart();
            
            Close();
        });
    }

    public void OnRemoveButtonClicked()
    {
        // Local data is removed synchronously before the callback fires and the window closes.
        IngameController.Layout.RemoveLocalData();

        if (onRemoveButton != null)
            onRemoveButton();

        Close();
    }

    public override void OnCloseButtonClicked()
    {
        // The base close runs before the callback.
        base.OnCloseButtonClicked();

        if (OnCloseButton != null)
            OnCloseButton();
    }
}
