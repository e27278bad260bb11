/*
 * Shows the current head on the left and, on the right, one InheritAvatarItem per candidate that
 * is not already head. A confirmed choice becomes a call of the public onInherit callback.
 * ReceiveSettings is the entry point: it stores the head, candidate and proposal lists, then
 * builds the left side and then the right. Detail presses open an AvatarWidgetView over the full
 * candidate list. That view is handed onInherit directly, so inheriting from it bypasses this
 * view's confirm window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

public class InheritSelectView : BaseUI {

    private AvatarModel currentHead;

    [SerializeField] private float avatarScale = 1.5f;
    [SerializeField] private UIGrid grid;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private Prefab uiAvatarPrefab;
    [SerializeField] private GameObject uiAvatarPos;
    [SerializeField] private UILabel avatarAgeLabel;
    [SerializeField] private UILabel avatarNameLabel;
    [SerializeField] private GameObject avatarMaleIcon;
    [SerializeField] private GameObject avatarFemaleIcon;
    [SerializeField] private GameObject InheritAvatarItemPrefab;
    [SerializeField] private GameObject backButton;

    public Action<AvatarModel> onInherit;

    private List<AvatarModel> inheritables  = new List<AvatarModel>();
    private List<ProposalModel> proposals = new List<ProposalModel>();

    public void ReceiveSettings(AvatarModel avatarModel, List<AvatarModel> inheritableModels, List<ProposalModel> proposalModels, bool disableBack = false) {
        currentHead = avatarModel;
        inheritables = inheritableModels;
        proposals = proposalModels;

        backButton.SetActive(!disableBack);

        LeftContentsSet();
        RightContentsSet();
    }

    private void LeftContentsSet()
    {
        Util.DeleteAllChildren(uiAvatarPos.transform);
        var avatarPanel = Util.InstantiateTo<AvatarPanel>(uiAvatarPos, uiAvatarPrefab);
        // The head's panel gets null instead of the proposal list and true as its third argument,
        // unlike the candidate items.
        avatarPanel.Initialize(currentHead, null, true);
        avatarPanel.SetScale(avatarScale);

        avatarAgeLabel.text = AvatarDecorator.AgeText(currentHead);
        avatarNameLabel.text = currentHead.name;
        avatarMaleIcon.SetActive(currentHead.IsMale);
        avatarFemaleIcon.SetActive(currentHead.IsFemale);
    }

    private void RightContentsSet() {
        for (var i = 0; i < inheritables.Count; i++) {
            var avatarModel = inheritables[i];
            // Heads are skipped, but i still counts them, so each item's name carries its index in
            // the full inheritables list.
            if (avatarModel.IsHead) continue;

            var inheritAvatarItem = Util.InstantiateTo<InheritAvatarItem>(grid.gameObject, InheritAvatarItemPrefab);
            // The zero-padded index is prefixed to the object name, e.g. i = 7 adds "0007_".
            inheritAvatarItem.gameObject.name = i.ToString("D4") + "_" + inheritAvatarItem.gameObject.name;
            inheritAvatarItem.Initialize(avatarModel, currentHead, proposals);
            inheritAvatarItem.onDetail = OnDetail;
            inheritAvatarItem.onInherit = OnInherit;
        }
        // The grid is repositioned once, after all items are added, and the scroll view is reset
        // to its start.
        grid.repositionNow = true;
        scrollView.ResetPosition();
    }

    public void OnBackButton()
    {
        if (navigation != null) navigation.Back(true);
    }

    private void OnDetail(AvatarModel avatar) {
        var avatarWidgetView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>().Initialize(
            new AvatarCollection(inheritables), inheritables.IndexOf(avatar), Localization.Get("InheritDetailView.Button"), onInherit);
        navigation.BaseUI.AddChild(avatarWidgetView);
        navigation.PushUI(avatarWidgetView);
    }

    private void OnInherit(AvatarModel model) {
        var comment = Localization.Get("InheritSelectView.Comfirm");
        var ok = Localization.Get("InheritSelectView.ComfirmOk");
        var cancel = Localization.Get("InheritSelectView.ComfirmCancel");
        var confirmWindow = ConfirmWindow.Generate(comment, ok, cancel);
        // onInherit fires only when OK is pressed; cancel leaves nothing to do here.
        confirmWindow.onOK = _ => OnInheritOK(model);
    }

    private void OnInheritOK(AvatarModel newHead)
    {
        if (onInherit != null)
            onInherit(newHead);
    }
}
