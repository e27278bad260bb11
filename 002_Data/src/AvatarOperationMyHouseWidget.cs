/*
 * Button panel shown when an avatar is tapped in the player's house. Assigning Avatar runs
 * UpdateWidget, which hides both grids for a retired avatar. Otherwise it shows the adult grid if
 * the avatar can work and the child grid if not, then sets up the buttons for the tutorial, an
 * adult or a child. Click handlers open windows or start sequences through UIManager and
 * SequenceManager, and use the view passed to the two-argument Initialize to push child screens
 * and close the base UI. The window fields block opening a second copy while they still hold a
 * live window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Model;
using Tutorial;

/// <summary>
/// 自分の家でアバターをタップした時に出てくる操作ウィジェットの共通機能
/// タップされたアバターを元に、実際のウィジェットを表示する
/// </summary>
public class AvatarOperationMyHouseWidget : AvatarOperationBase
{
    [SerializeField]
    UIGrid adultButtonGrid;
    [SerializeField]
    UIButton retireButton;
    [SerializeField]
    BringFriendButton bringFriendButton;
    [SerializeField]
    UIButton changeClothesButton;
    [SerializeField]
    UIButton marriageButton;
    [SerializeField]
    Badge marriageButtonBadge;
    [SerializeField]
    UIGrid childButtonGrid;
    [SerializeField]
    UIButton nameChangeButton;
    [SerializeField]
    UIButton futureButton;
    [SerializeField]
    UIButton changeClothesChildButton;

    /// <summary>
    /// Given only by the two-argument Initialize; most click handlers read its navigation, so that
    /// overload must be used before any button is pressed.
    /// </summary>
    private AvatarWidgetView view;
    private RetireConfirmWindow retireConfirmWindow;
    private MarriageOfferView marriageOfferView;
    private ConfirmWindow nameChangeuccessConfirm;
    private ConfirmWindow nameChangeFailedConfirm;
    private NpcSpouseScheduleModel npcSpouseSchedule;
    private AvatarModel changedAvatar;

    /// <summary>
    /// Null until a clothes change made through ChangeClothes reports back an avatar.
    /// </summary>
    public AvatarModel ChangedAvatar
    {
        get
        {
            return changedAvatar;
        }
    }

    public void Initialize(AvatarModel avatar, AvatarWidgetView view)
    {
        this.view = view;
        Initialize(avatar);
    }

    protected override void UpdateWidget()
    {
        // A retired avatar gets no buttons at all.
        if (avatar.retired)
        {
            adultButtonGrid.gameObject.SetActive(false);
            childButtonGrid.gameObject.SetActive(false);
        }
        else
        {
            var canBeginWork = avatar.CanBeginWork;
            adultButtonGrid.gameObject.SetActive(canBeginWork);
            childButtonGrid.gameObject.SetActive(!canBeginWork);
            // The tutorial setup wins over both the adult and child setups, though the grid chosen
            // still follows CanBeginWork.
            if (TutorialManager.Instance.InTutorial)
            {
                SetupForTutorial();
            }
            else if (canBeginWork)
            {
                SetupForAdult();
            }
            else
            {
                SetupForChild();
            }
        }
    }

    private void SetupForAdult()
    {
        retireButton.isEnabled = avatar.CanRetire;
        // The badge shows how many proposals have been offered to this avatar.
        var offeredCount = Game.User.Proposals.SelectOfferedModels(avatar).Count;
        marriageButtonBadge.Count = offeredCount;

        // The first visible NPC spouse schedule for this avatar, or null; kept for
        // OnBringFriendButtonClick.
        npcSpouseSchedule = Game.User.NpcSpouseSchedules.Find(s => s.AvatarId == avatar.id && s.IsVisible);
        bringFriendButton.Initialize(npcSpouseSchedule);
        changeClothesButton.isEnabled = true;
        // Marriage is disabled if the avatar is the head, already married, voyaging or too young
        // to have a family.
        if (avatar.IsHead || avatar.IsMarried || avatar.IsVoyaging || avatar.IsTooYoungToHaveFamily)
        {
            marriageButton.isEnabled = false;
        }
        else
        {
            marriageButton.isEnabled = true;
        }
    }

    private void SetupForChild()
    {
        nameChangeButton.isEnabled = true;
        futureButton.isEnabled = true;
        changeClothesChildButton.isEnabled = true;
        // Babies get the future button and older children get the clothes button; the grid is
        // repositioned because the set of active buttons changed.
        futureButton.gameObject.SetActive(avatar.IsBaby);
        changeClothesChildButton.gameObject.SetActive(!avatar.IsBaby);
        childButtonGrid.repositionNow = true;
        childButtonGrid.Reposition();
    }

    private void SetupForTutorial()
    {
        // In the tutorial only the marriage button works, and a tap indicator is placed 30 units
        // above it, pointing down.
        bringFriendButton.Initialize(null);
        retireButton.isEnabled = false;
        changeClothesButton.isEnabled = false;
        marriageButton.isEnabled = true;
        var offeredCount = Game.User.Proposals.SelectOfferedModels(avatar).Count;
        marriageButtonBadge.Count = offeredCount;

        Tutorial.IndicatorFactory.GenerateForUI(marriageButton.gameObject, new Vector2(0, 30), Indicator.Direction.Down, true, Indicator.LabelType.Tap);
    }

    public void OnRetireButtonClick()
    {
        Retire();
    }

    public void OnBringFriendButtonClick()
    {
        // When bringing a friend is not possible, a capacity-over message is shown instead of the
        // confirm dialog.
        if (CanBringFriend())
        {
            var window = AvatarConfirmWindow.GenerateAsButler(Localization.Get("BringFriendWindow.ConfirmOpenDialog.Message"), Localization.Get("BringFriendWindow.ConfirmOpenDialog.OK"), Localization.Get("BringFriendWindow.ConfirmOpenDialog.Cancel"));
            window.onOK = _ =>
            {
                // The sequence uses the schedule stored by SetupForAdult, and the avatar list may
                // open when it finishes.
                var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceBringFriend>();
                sequence.Initialize(npcSpouseSchedule);
                SingletonBehaviour<SequenceManager>.Instance.StartSequence(new UICreater().CreateAvatarListWindow);
                view.navigation.BaseUI.Close();
            };
        }
        else
        {
            var msg = Localization.Get("ButlerMenuView.ErrorMessage.MyHouseCapacityOver");
            AvatarConfirmWindow.GenerateOKAsButler(msg);
        }
    }

    /// <summary>
    /// Opens the avatar list window only if some visible NPC spouse schedule still exists when it
    /// runs.
    /// </summary>
    private class UICreater
    {
        public void CreateAvatarListWindow()
        {
            var isVisible = IngameController.Instance.User.NpcSpouseSchedules.Exists(s =>
            {
                return s.IsVisible;
            });
            if (isVisible)
            {
                SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarListWindow>();
            }
        }
    }

    public void OnChangeClothesButtonClick()
    {
        // A voyaging avatar cannot change clothes: it plays a hate animation and sound instead of
        // opening the screen.
        if (avatar.IsVoyaging)
        {
            var msg = Localization.Get("ChangeClothes.AvatarVoyaging");
            AvatarConfirmWindow.GenerateOK(msg, avatar, AnimationRequest.Avatar.Hate());
            SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_hate");
        }
        else
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide");
            ChangeClothes();
        }
    }

    public void OnMarriageButtonClick()
    {
        // The menu is added under the view; toggling the marriage activity refreshes the
        // looking-for-partner icon, and its offer button runs Offer.
        SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarMarriageMenuView>(ui =>
        {
            view.AddChild(ui, true);
            ui.Initialize(marriageButton.transform, avatar);
            ui.OnToggledMarriageActivity = () =>
            {
                view.SwitchWidget.UpdateLookingPartnerIcon();
            };
            ui.OnMarrigeOfferButton = () =>
            {
                Offer();
            };

        });
    }

    public void OnNameChangeButtonClick()
    {
        NameChange();
    }

    public void OnFutureButtonClick()
    {
        ShowFuture();
    }

    /// <summary>
    /// 着せ替えUIを開く
    /// </summary>
    private void ChangeClothes()
    {
        // Reset so a result from an earlier clothes change is not reported for this one.
        changedAvatar = null;
        ChangeClothesView ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<ChangeClothesView>();
        ui.InitializeFromMyHouse(this.avatar, (a) =>
        {
            changedAvatar = a;
        });
        // The screen is first added as a child of the base UI and then pushed onto the navigation
        // stack.
        view.navigation.BaseUI.AddChild(ui, true);
        view.navigation.PushUI(ui, true);
    }

    private bool CanBringFriend()
    {
        // Allowed while the house is under capacity, or when the house can still be expanded.
        if (!SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver)
        {
            return true;
        }
        if (SingletonBehaviour<FacilityManager>.Instance.MyHouse.IsExpandable)
        {
            return true;
        }
        // 引退可能で、プロポーズを受け取っていないアバターを選択する
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(m => m.CanRetire);
        workers = workers.FindAll(m => !Game.User.Proposals.Hesitant(m));
        workers.Remove(avatar);
        // Otherwise some other worker must be retirable and not hesitating over a proposal. For
        // example, with retirable workers A (this avatar) and B, where B is hesitating: the filter
        // leaves only A, removing A leaves none, and the result is false.
        if (workers.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// アバターを引退させる処理
    /// </summary>
    private void Retire()
    {
        // 働きアバターが最低人数の場合は引退不可
        if (SingletonBehaviour<AvatarManager>.Instance.Workers.Count <= 3)
        {
            var msg = Localization.Get("AvatarDetailView.Retire.Reject");
            AvatarConfirmWindow.GenerateOKAsButler(msg);
            return;
        }

        // Only one retire confirm window is opened at a time.
        if (retireConfirmWindow != null)
        {
            return;
        }

        var filtered = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(m => !Game.User.Proposals.Hesitant(m));

        // Example: 7 workers with 2 hesitating leaves 5, which is fewer than 6, so the butler asks
        // first.
        if (filtered.Count < 6)
        {
            // 6人未満の場合は確認してから引退処理を実行する
            var msg = Localization.Get("AvatarDetailView.Retire.ButlerConfirm");
            var widnow = AvatarConfirmWindow.GenerateYesNoAsButler(msg);
            widnow.onOK = _ =>
            {
                ConfirmRetire();
            };
        }
        else
        {
            ConfirmRetire();
        }
    }

    /// <summary>
    /// 引退確認ウィンドウを表示する
    /// </summary>
    private void ConfirmRetire()
    {
        // The window calls back OnRetire or OnRetireHead depending on the choice made.
        retireConfirmWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<RetireConfirmWindow>();
        retireConfirmWindow.ReceiveSettings(avatar);
        retireConfirmWindow.onRetire = OnRetire;
        retireConfirmWindow.onRetireHead = OnRetireHead;
    }

    /// <summary>
    /// 引退が押された時の処理
    /// </summary>
    /// <param name="window">呼び出し元のウィンドウ</param>
    private void OnRetire(RetireConfirmWindow window)
    {
        // The window is closed before the sequence starts; the finish callback checks this against
        // null because the component may be destroyed while the sequence runs.
        window.Close();
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceRetire>();
        sequence.SetParameters(avatar);
        sequence.onSequenceFinish = () =>
        {
            if (this != null)
            {
                view.navigation.BaseUI.Close();
            }
        };
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();
    }

    /// <summary>
    /// 家長の引退が押された時の処理
    /// </summary>
    /// <param name="window">呼び出し元のウィンドウ</param>
    private void OnRetireHead(RetireConfirmWindow window)
    {
        window.Close();
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceRetireHead>();
        // Retiring the head also passes the proposals offered to this avatar and the navigation to
        // the sequence.
        var proposals = Game.User.Proposals.SelectOfferedModels(avatar);
        sequence.SetParameters(avatar, proposals, view.navigation);
        sequence.onSequenceFinish = () =>
        {
            if (this != null)
            {
                view.navigation.BaseUI.Close();
            }
        };
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();
    }

    /// <summary>
    /// プロポーズUIを開く
    /// </summary>
    void Offer()
    {
        // The field blocks a second offer screen while the first still exists.
        if (marriageOfferView != null)
        {
            return;
        }

        marriageOfferView = SingletonBehaviour<UIManager>.Instance.GenerateUI<MarriageOfferView>();
        view.navigation.BaseUI.AddChild(marriageOfferView, true);
        view.navigation.PushUI(marriageOfferView, true);
        marriageOfferView.Initialize(avatar);
    }

    /// <summary>
    /// 名前入力プレートを表示する
    /// </summary>
    private void NameChange()
    {
        // 名前を入力するウィンドウ
        var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<NameInputWindow>();
        ui.ReceiveSettings(avatar);
        ui.onOK = OnNameChangeOK;
    }

    /// <summary>
    /// 名前変更を確定した時の処理
    /// </summary>
    /// <param name="window">呼び出し元のウィンドウ</param>
    /// <param name="newName">変更後の名前</param>
    private void OnNameChangeOK(NameInputWindow window, string newName)
    {
        // An empty name shows a notice and, once it is closed, resets the input window. Otherwise
        // the rename request runs: success refreshes the navigation bar and closes the input
        // window, while a conflict shows a failure notice and then resets the input.
        if (newName.Length > 0)
        {
            // 変更を確定
            avatar.UpdateName(newName).WithLock().Done(name =>
            {
                // 確定成功
                OnNameChangeSuccess(window);
            }).Conflict(msg =>
            {
                // 確定失敗
                OnNameChangeFailed(window);
            }).AddTo(this);
        }
        else
        {
            // 入力された名前がない場合
            var ui = ConfirmWindow.Generate(Localization.Get("AvatarDetailView.AvatarName.NoChange"), Localization.Get("AvatarDetailView.AvatarName.Confirm.Close"), null, null);
            ui.onOK = c =>
            {
                // 確認ウィンドウが閉じた時の処理
                window.ReceiveSettings(avatar);
            };
        }
    }

    /// <summary>
    /// 変更成功をポップアップで表示
    /// </summary>
    /// <param name="window">呼び出し元のウィンドウ</param>
    private void OnNameChangeSuccess(NameInputWindow window)
    {
        // Only one success notice is shown at a time.
        if (nameChangeuccessConfirm != null)
        {
            return;
        }

        view.NavigationBar.UpdateView();
        nameChangeuccessConfirm = ConfirmWindow.Generate(Localization.Get("AvatarDetailView.AvatarName.Confirm.Success"), Localization.Get("AvatarDetailView.AvatarName.Confirm.Close"), null, null);
        nameChangeuccessConfirm.onOK = c =>
        {
            // 確認ウィンドウが閉じた時の処理
            window.Close();
        };
    }

    /// <summary>
    /// 失敗をポップアップで表示
    /// </summary>
    /// <param name="window">呼び出し元のウィンドウ</param>
    private void OnNameChangeFailed(NameInputWindow window)
    {
        // Only one failure notice is shown at a time.
        if (nameChangeFailedConfirm != null)
        {
            return;
        }

        nameChangeFailedConfirm = ConfirmWindow.Generate(Localization.Get("AvatarDetailView.AvatarName.Confirm.Failed"), Localization.Get("AvatarDetailView.AvatarName.Confirm.Close"), null, null);
        nameChangeFailedConfirm.onOK = c =>
        {
            // 確認ウィンドウが閉じた時の処理
            window.ReceiveSettings(avatar);
        };
    }

    /// <summary>
    /// DNA操作ウィンドウを表示
    /// </summary>
    private void ShowFuture()
    {
        var ui = DNAManipulateConfirm.GeneratePopup();
        ui.SetupView(avatar);
        ui.onManipulate = OnDNAManipulate;
        // The avatar id is stored on AvatarManager so the DNA step started by OnDNAManipulate
        // knows which avatar to work on.
        SingletonBehaviour<AvatarManager>.Instance.DNAManipulateAvatarId = avatar.id.Value;
    }

    /// <summary>
    /// DNA操作シーケンスを始める
    /// </summary>
    private void OnDNAManipulate()
    {
        // Moves the game to the DNA manipulation flow.
        IngameController.Instance.MoveDNAManipulate();
    }
}
