/*
 * Gift panel for the selected avatar's entry. It lists that entry's gifts, lets one be selected,
 * and lets the player change it or give it, paying either with an owned item or with crystals. The
 * gift list is fetched through UniversityGiftModel.Index and cached in gifts; UpdateView reuses
 * the cache unless a reload is requested. Every gift request locks the UI and sets
 * updateRunner.Pending so that polling waits. AfterGiftAction clears the selection, redraws,
 * unlocks, reports the concentration change and any raised stat through onGiftUpdate, and resumes
 * polling, but only after an avatar comment window closes if concentration dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniversityGift : MonoBehaviour
{
    /// <summary>
    /// The item views now in the grid; UpdateGifts rebuilds it together with the grid's children.
    /// </summary>
    private List<UniversityGiftItem> itemList = new List<UniversityGiftItem>();

    [SerializeField]
    private Prefab universityGiftItemPrefab;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIButton changeButton;

    [SerializeField]
    private UIButton giftButton;

    [SerializeField]
    private UILabel recoverConcentrationLabel;

    [SerializeField]
    private UILabel changeButtonLabel;

    [SerializeField]
    private UISprite concentrationSprite;

    [SerializeField]
    private UILabel concentrationValueLabel;

    [SerializeField]
    private GameObject giftsObject;

    [SerializeField]
    private GameObject aggregateObject;

    [SerializeField]
    private GameObject loading;

    [SerializeField]
    private UniversityUpdateRunner updateRunner;

    private UniversityModel universityModel;
    private UniversityEntryModel universityEntry;
    /// <summary>
    /// Null means nothing is selected and both buttons are disabled. SetAvatar and AfterGiftAction
    /// reset it.
    /// </summary>
    private UniversityGiftModel currentSelectGift;

    /// <summary>
    /// Base depth passed to each gift item for its countdown widget.
    /// </summary>
    private int remainTimeDepth;
    private AvatarModel selectAvatar;

    /// <summary>
    /// Receives the concentration change and the raised stat. The stat is null when there is none,
    /// and a gift change always passes null.
    /// </summary>
    public Action<int, UniversityEntryModel.GiftUpdate.IncreasedStatuses?> onGiftUpdate;


    public void SetDepth(int remainTimeDepth)
    {
        this.remainTimeDepth = remainTimeDepth;
    }

    public void SetAvatar(AvatarModel avatar)
    {
        selectAvatar = avatar;
        currentSelectGift = null;

        // A null avatar clears both models, so UpdateView falls back to the aggregate state.
        if (avatar == null) {
            universityModel = null;
            universityEntry = null;
            return;
        }

        universityModel = IngameController.Instance.Universities.FindByEntryedAvatar(avatar);
        universityEntry = universityModel.entries.Find(ue => ue.avatarId == avatar.id);
    }

    public void UpdateView(bool giftsReload)
    {
        // With no avatar, or once the entry period has ended, the gifts and buttons are hidden and
        // the aggregate object is shown.
        if (selectAvatar == null || universityModel.IsEntryEnded) {
            GiftEnabled(false);
            return;
        }

        GiftEnabled(true);
        ButtonsEnabled(currentSelectGift != null);
        UpdateRecoverConcentrationLabel();

        // The first call always fetches because gifts is still null; passing true forces a new
        // fetch.
        if (giftsReload || gifts == null) {
            LoadGift(UpdateGifts);
        } else {
            UpdateGifts();
        }
    }

    /// <summary>
    /// 回復集中力の表示を更新する
    /// </summary>
    private void UpdateRecoverConcentrationLabel()
    {
        recoverConcentrationLabel.text = Localization.Format(
                    "UniversityGift.Recover.Concentration.Value",
                    selectAvatar.ability.RecoverConcentration);
    }

    /// <summary>
    /// Cached fetch result, which may hold gifts of several entries; UpdateGifts filters it by the
    /// current entry's id.
    /// </summary>
    List<UniversityGiftModel> gifts;

    private void LoadGift(Action onLoad)
    {
        // The loading icon stays up until the fetch completes, and onLoad runs only after the list
        // is stored.
        LoadingIcon loadingIcon = LoadingIcon.InstantiateTo(loading, false, LoadingIcon.Type.Default);
        UniversityGiftModel.Index().Done(gifts => {
            this.gifts = gifts;
            Destroy(loadingIcon.gameObject);
            onLoad();
        }).AddTo(this);
    }

    private void UpdateGifts()
    {
        // The grid is fully rebuilt, so selection frames are lost and the old views in itemList
        // are discarded.
        Util.DeleteAllChildren(grid.transform);
        itemList.Clear();
        if (gifts != null) {
            var displayGifts = gifts.FindAll(g => g.universityEntryId == universityEntry.id);
            foreach (var gift in displayGifts) {
                var item = Util.InstantiateTo<UniversityGiftItem>(grid.gameObject, universityGiftItemPrefab);
                item.Initialize(universityEntry, gift, remainTimeDepth);
                item.onTap = OnSelect;
                itemList.Add(item);
            }
        }
        // Forces the grid to lay out the new children now instead of waiting for a later frame.
        grid.repositionNow = true;
        grid.Reposition();
    }

    /// <summary>
    /// 変更・使うボタンの表示と、集中力の表示を調整する
    /// </summary>
    /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
    private void GiftEnabled(bool isEnabled)
    {
        changeButton.gameObject.SetActive(isEnabled);
        giftButton.gameObject.SetActive(isEnabled);
        aggregateObject.SetActive(!isEnabled);
        giftsObject.SetActive(isEnabled);
    }

    private void ButtonsEnabled(bool isEnabled)
    {
        changeButton.isEnabled = isEnabled;
        giftButton.isEnabled = isEnabled;
        
        if (isEnabled)
        {
        // change, use ボタンは押せる状態
        changeButtonLabel.color = changeButton.defaultColor;
        concentrationSprite.color = giftButton.defaultColor;
        // The value label is full red while the buttons work and dark red while they are disabled.
        concentrationValueLabel.color = new Color(1f, 0f, 0f, 1f);
        }
        else
        {
        // change, use ボタンは押せない状態
        changeButtonLabel.color = changeButton.disabledColor;
        concentrationSprite.color = giftButton.disabledColor;
        concentrationValueLabel.color = new Color(0.5f, 0f, 0f, 1f);
        }
    }

    private void OnSelect(UniversityGiftItem selectItem)
    {
        // Tapping the selected gift again deselects it. For example, tapping A selects A, tapping
        // A again selects nothing, and tapping B then selects B.
        if (currentSelectGift == selectItem.universityGiftModel) {
            currentSelectGift = null;
        } else {
           
            currentSelectGift = selectItem.universityGiftModel;
        }
        foreach (var item in itemList) {
            // Only the tapped item gets a frame, and only if the tap left something selected.
            var check = (item == selectItem && currentSelectGift != null);
            item.SetCheckFrame(check);
        }
        ButtonsEnabled(currentSelectGift != null);
    }

    private void BeforeGiftAction()
    {
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
        // While Pending is true, the runner's loop keeps waiting instead of refreshing the models
        // under a request in flight.
        updateRunner.Pending = true;
    }

    private void AfterGiftAction(int diff, UniversityEntryModel.GiftUpdate.IncreasedStatuses? increasedStatus)
    {
        currentSelectGift = null;
        // The cached list is reused, and the views are rebuilt with no selection.
        UpdateView(false);
        SingletonBehaviour<UIManager>.Instance.Unlock();
        if (onGiftUpdate != null) {
            onGiftUpdate(diff, increasedStatus);
        }
        // A concentration drop shows a tired avatar comment, and polling resumes only when that
        // window disappears.
        if (diff < 0) {
            string comment = Localization.Get("UniversityGift.Concentration.Down.Dialog.AvatarMessage");
            string desc = Localization.Get("UniversityGift.Concentration.Down.Dialog.Message");
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
            window.Initialize(selectAvatar, comment, desc, AnimationRequest.Avatar.Tired());
            window.OnDisappeared = delegate {
                updateRunner.Pending = false;
            };
        } else {
            updateRunner.Pending = false;
        }
    }

    public void OnChange()
    {
        if (currentSelectGift == null) {
            return;
        }
        var confirm = ConfirmWindow.GenerateYesNo(Localization.Get("UniversityGift.ChangeGift.Confirm.Message"));
        confirm.DescriptionLabel.color = Color.white;
        confirm.onOK = delegate (ConfirmWindow d) {
            BeforeGiftAction();
            universityEntry.ChangeGift(currentSelectGift)
                .Done(diff => {
                    // A change reports only the concentration difference, with no stat gain.
                    AfterGiftAction(diff, null);
                })
                .Conflict(message => {
                    // On a conflict the UI is unlocked and polling resumes.
                    SingletonBehaviour<UIManager>.Instance.Unlock();
                    updateRunner.Pending = false;
                    ConfirmWindow.GenerateOK(message);
                });
        };
    }

    public void OnGift()
    {
        if (currentSelectGift == null) {
            return;
        }

        // A gift is refused locally when concentration is already at its maximum, so no request is
        // sent.
        if (universityModel.IsMaxCurrentConcentration(selectAvatar)) {
            AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("UniversityGift.Concentration.Max"));
            return;
        }

        var item = Game.User.Items.FindByMstID(currentSelectGift.mstItemId);
        // One owned unit of the gift's item is required; otherwise the shortage dialog offers
        // crystals.
        if (item.IsEnough(1)) {
            BeforeGiftAction();
            universityEntry.Gift(currentSelectGift)
                .Done(update => {
                    AfterGiftAction(update.diff, update.increasedStatus);
                    // AfterGiftAction already rebuilt the items with the old count, so the local
                    // decrement is followed by a redraw of each item.
                    item.DecreaseAmount(1);
                    RefreshGiftItems();
                })
                .Conflict(message => {
                    SingletonBehaviour<UIManager>.Instance.Unlock();
                    updateRunner.Pending = false;
                    ConfirmWindow.GenerateOK(message);
                });
        } else {
            // The shortage dialog is told that one unit of this item is missing.
            var itemInfo = new Dictionary<ItemModel, int>();
            itemInfo.Add(item, 1);
            var dialog = ShortageItemDialog.Generate(
                Localization.Get("ShortageItemDialog.Notice"),
                Localization.Get("OrderBoardWindow.ShortageItemDialog.OK"),
                Localization.Get("OrderBoardWindow.ShortageItemDialog.Cancel"),
                itemInfo, string.Empty);
            dialog.onUseCrystal = delegate (Action<int, Vector3> applyMethod) {
                BeforeGiftAction();
                // The crystal path does not decrease the item count; the dialog's crystal cost is
                // applied through applyMethod after success.
                universityEntry.GiftWithCrystal(currentSelectGift)
                    .Done(update => {
                        if (applyMethod != null) {
                            applyMethod(dialog.NeedCrystalAmount, Vector3.zero);
                        }
                        AfterGiftAction(update.diff, update.increasedStatus);
                    })
                    .Conflict(message => {
                        SingletonBehaviour<UIManager>.Instance.Unlock();
                        updateRunner.Pending = false;
                        ConfirmWindow ok = ConfirmWindow.GenerateOK(message);
                        // After a crystal conflict, closing the OK message also closes the
                        // shortage dialog.
                        ok.onOK = delegate (ConfirmWindow d) {
                            if (dialog != null) {
                                dialog.Close();
                            }
                        };
                    });
            };
        }
    }

    private void RefreshGiftItems()
    {
        foreach (var item in itemList) {
            item.UpdateView();
        }
    }
}
