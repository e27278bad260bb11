/*
 * Builds the butler's menu of five option buttons and runs each option's flow: introducing a
 * partner for an avatar with crystals, praying for a couple's baby, extending the bonus house
 * access period, opening a ticket roulette, and rereading supplemental tutorials. Four handlers
 * pass their real work to TutorialManager.Insert as a callback, so a supplemental tutorial can
 * show before the flow starts. Flows chain popups: a selection window, then a crystal or confirm
 * window, then a server call. The call's Done deducts crystals through the window's applyMethod,
 * and its Conflict shows the returned message. Window fields hold open windows so repeated taps do
 * not stack copies, and the last step usually closes navigation.BaseUI.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Data;
using UniRx;
using UnityEngine;
using UniLinq;

public class ButlerMenuView : BaseUI
{
    #region 変数
    [SerializeField] private UIScrollView scrollView;

    [SerializeField] private UIGrid grid;

    [SerializeField] private Prefab menuButton;

    [SerializeField] private UILabel titleLabel;

    /// <summary>
    /// Assigned when the selection window is presented; OpenAvatarMenu presents a new one only
    /// while this is null.
    /// </summary>
    private AvatarSelectWindow avatarSelectWindow;

    /// <summary>
    /// Checked by OnAvatarSelectDialogDecide, so a second decision does not open another crystal
    /// window; closed on a Candidates conflict or when an accepted proposal is found.
    /// </summary>
    private ButlerUseCrystalWindow butlerCrystalWindow;

    /// <summary>
    /// Non-null while the couple window is held, which makes OpenAvatarMenuCaseBornBaby return
    /// early.
    /// </summary>
    private MarriedCoupleSelectWindow coupleSelectWindow;

    /// <summary>私の部屋増設ボタンステータス</summary>
    private ButlerMenuButton.BonusExpansionStatus bonusExpansionStatus;

    /// <summary>
    /// Held so a second tap on the reread option does not push another list view.
    /// </summary>
    private SupplementalTutorialAgainView supplementalTutorialAgainView;

    /// <summary>
    /// Label owned by the enclosing window; passed on to the tutorial list view, which changes the
    /// butler's line and restores it on back.
    /// </summary>
    private UILabel butlerSpeechLebel;
    #endregion

    #region 初期化
    /// <summary>
    /// Must run once after creation: it builds the buttons and stores the speech label that the
    /// reread flow needs later.
    /// </summary>
    public void Initialize(UILabel speechLebel)
    {
        //タイトル
        if (Game.Evt.IsCollaboration && EvtCollaboration.Current != null)
        {
            // During a collaboration with a current collaboration entry, the title shows that
            // collaboration's character name instead of the localized default.
            titleLabel.text = EvtCollaboration.Current.characterName;
        }
        else{
            titleLabel.text = Localization.Get("ButlerMenu.Title.Default");//"メニュー選択"
        }

        //選択肢
        for (int i = 0; i < 5; i++)
        {
            // Casting the indexes 0 to 4 means the button order follows the enum's numeric values;
            // type and button are declared inside the loop, so each click lambda captures its own
            // pair.
            var type = (ButlerMenuButton.Type)i;
            var button = Util.InstantiateTo<ButlerMenuButton>(
                    grid.gameObject,
                    menuButton
                );
            button.Initialize(type, () => OnButtonClick(type, button));
            // Appends a zero-padded index, e.g. i = 3 adds "_003" to the instantiated object's
            // name.
            button.name = string.Format("{0}_{1:000}", button.gameObject.name, i);
        }
        // All five buttons are laid out first, so ResetPosition measures the final grid with the
        // top pivot and shows the first entry.
        grid.Reposition();

        scrollView.contentPivot = UIWidget.Pivot.Top;
        scrollView.ResetPosition();

        butlerSpeechLebel = speechLebel;
    }

    #endregion
   
    #region カテゴリ別ハンドリング

    /// <summary>メニュー選択時の処理</summary>
    private void OnButtonClick(ButlerMenuButton.Type type, ButlerMenuButton button)
    {
        // The button is passed only for the house expansion, because that flow reads its expansion
        // status from it.
        switch (type)
        {
            //使用人の紹介(ノーマル)
            case ButlerMenuButton.Type.ButlerBringFriend: OnButlerBringFriend(); break;
            //安産祈願
            case ButlerMenuButton.Type.ConceptionPray: OnConceptionPray(); break;
            //執事による私の家の増設
            case ButlerMenuButton.Type.MyhouseBonusExpansion: OnMyHouseBonusExpansion(button); break;
            //券でルーレットボタン
            case ButlerMenuButton.Type.TicketRoulette: OnTicketRoullete(); break;
            case ButlerMenuButton.Type.SupplementalTutorialAgain: OnSupplementalTutorialAgain(); break;
        }
    }

    #region 使用人の紹介
    /// <summary>使用人の紹介</summary>
    private void OnButlerBringFriend()
    {
        //チュートリアル挿入
        var category = SupplementalTutorialModel.Categories.FianceSelected;
        // OpenAvatarMenu becomes the callback that TutorialManager runs around the FianceSelected
        // tutorial.
        SingletonBehaviour<TutorialManager>.Instance.Insert(category, OpenAvatarMenu);
    }

    /// <summary>アバター選択ウィンドウを表示する</summary>
    void OpenAvatarMenu()
    {
        // Checked before any list is built, so a full house ends the flow with a butler message.
        if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver)
        {
            //"上限を超えていますので\n紹介できません"
            var message = Localization.Get("ButlerMenuView.ErrorMessage.MyHouseCapacityOver");
            AvatarConfirmWindow.GenerateOKAsButler(message);
            return;
        }

        //役目のあるアバターを除くアバターを取得
        var avatars = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(a => a.CanMarry && !a.IsVoyaging);

        //プロポーズしてきているアバターを除く
        foreach (var proposal in Game.User.Proposals)
        {
            // Only Hesitant or Rejected proposals remove avatars: the proposing avatar in both
            // states, and the target avatar only when Hesitant.
            var isWaitingStatus = proposal.state == ProposalModel.State.Hesitant || proposal.state == ProposalModel.State.Rejected;
            if (isWaitingStatus)
            {
                // Walks backwards so RemoveAt does not shift entries that have not been checked
                // yet.
                for (var i = avatars.Count - 1; i >= 0; i--)
                {
                    // Example: a Rejected proposal from avatar 7 to avatar 9 removes 7 but keeps
                    // 9; if it were Hesitant, both 7 and 9 would go.
                    if ((avatars[i].id != proposal.fromAvatarId) && !(
                        avatars[i].id == proposal.toAvatarId && proposal.state == ProposalModel.State.Hesitant))
                    {
                        continue;
                    }
                    avatars.RemoveAt(i);
                }
            }
        }

        // Empty after filtering means no avatar can be introduced, so only a message is shown.
        if (avatars.Count == 0)
        {
            //"熟男のアバターがいない時のメッセージ"
            var message = Localization.Get("ButlerMenuView.ErrorMessage.NothingMarrigableAvatar");
            AvatarConfirmWindow.GenerateOKAsButler(message);
            return;
        }

        //誕生日で降順ソート
        avatars.SortBirthday(false);

        //選択ダイアログ
        if (avatarSelectWindow == null)
        {
            // OnAvatarSelectDialogDecide receives the chosen list and uses only its first entry.
            avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>();
            //"店を紹介する相手を\n決めてください"
            var teOwner = Localization.Get("ButlerMenuView.ButlerBringFriend.SelectAvatarMessage");
            avatarSelectWindow.ReceiveSettingsProposal(teOwner, DisplayNumType.None, avatars, null, 1);
            avatarSelectWindow.onDecide = OnAvatarSelectDialogDecide;
        }
    }

    void OnAvatarSelectDialogDecide(List<AvatarModel> list)
    {
        if(butlerCrystalWindow != null) return;
        // The list must hold at least one avatar, since list[0] is read without a check.
        GenerateUseCrystalWindow(list[0]);
    }

    void GenerateUseCrystalWindow(AvatarModel avatar)
    {
        // Both flags are captured by the lambdas below and shared by every reload callback started
        // in one crystal decision.
        var isAccepted = false;
        var isProposed = false;
        var needCrystal = Game.Config.Price.fianceCandidates; //"執事が仲を取り持ってくれるそうです\nクリスタル50個使いますか?"
        var message = Localization.Get("ButlerMenuView.ButlerBringFriend.ButlerMessage");
        butlerCrystalWindow = ButlerUseCrystalWindow.GenerateYesNo(needCrystal, message);
        butlerCrystalWindow.onUseCrystal = (applyMethod) =>
        {
            //対象エイカにプロポーズ済みかチェックする
            //スタック対策的なもの
            foreach (var proposal in Game.User.Proposals)
            {
                // Each local proposal from this avatar starts its own reload, so onReloaded can
                // run more than once; isAccepted keeps the accepted dialog to one.
                if (proposal.fromAvatarId == avatar.id.Value)
                {
                    isProposed = true;

                    //ロック
                    SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
                    Action<ProposalCollection> onReloaded = collection =>
                    {
                        // Releases the Normal lock taken just before ReloadProposal.
                        SingletonBehaviour<UIManager>.Instance.Unlock();
                        //プロポーズが既に成立済みだったらそれを表示する
                        foreach (var reloadedModel in collection)
                        {
                            var isAccept = reloadedModel.fromAvatarId == avatar.id.Value && reloadedModel.state == ProposalModel.State.Accepted;
                            // Skips proposals that are not accepted ones from this avatar, and any
                            // further match once one dialog is shown.
                            if (!isAccept || isAccepted) continue;
                            isAccepted = true;
                            butlerCrystalWindow.Close();
                            var acceptedMessage = Localization.Get("ButlerMenuView.Proposal.Confirm.Accepted.Message"); //条件良くお話したら、すぐに結婚にOKされました。\n店を紹介しますか？
                            ShowButlerConfirmWindow(acceptedMessage, () =>
                            {
                                if (navigation != null)
                                {
                                    navigation.BaseUI.Close();
                                }
                                OnMarryRequestSuccsess(avatar, reloadedModel);
                            });
                        }

                        //未成立の場合
                        if (!isAccepted)
                        {
                            //"そのアバターは先約済みでした。\n他にプロポーズしますか？"
                            var confirmMessage = Localization.Get("ButlerMenuView.Proposal.Confirm.Pending.Message");
                            // Nothing accepted after the reload, so the butler offers to go on,
                            // and OK runs the crystal spend for this avatar.
                            ShowButlerConfirmWindow(confirmMessage, () =>
                            {
                                if (navigation != null)
                                {
                                    navigation.BaseUI.Close();
                                }
                                ExecUseCrystal(needCrystal, avatar, applyMethod);
                            });
                        }
                    };
                    SingletonBehaviour<AvatarEventChecker>.Instance.ReloadProposal(onReloaded);
                }
            }

            // No local proposal from this avatar exists, so the crystal spend starts at once.
            if (!isProposed)
            {
                if (navigation != null)
                {
                    navigation.BaseUI.Close();
                }
                ExecUseCrystal(needCrystal, avatar, applyMethod);
            }
        };

        //キャンセル
        butlerCrystalWindow.onCancel = window =>
        {
            // Cancel goes back to avatar selection by running OpenAvatarMenu again.
            OpenAvatarMenu();
        };
    }

    void ExecUseCrystal(int needCrystal, AvatarModel avatarModel, Action<int, Vector3> applyMethod)
    {
        // Unity's overloaded equality makes this == null true once the component is destroyed, so
        // a late callback does nothing.
        if (this == null || applyMethod == null) return;
        // Crystals are deducted locally only after Candidates succeeds, with the spend shown from
        // Vector3.zero; the returned NPC avatars fill the gift window.
        Api.AvatarFianceApi.Candidates(avatarModel)
            .WithLock(UIManager.LockType.Transparent)
            .Done(npcAvatars =>
            {
                //ダイヤ消費
                applyMethod(needCrystal, Vector3.zero);

                //プレゼント選択ウィンドウを出す
                var GiftSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerBringFriendWindow>();
                GiftSelectWindow.Initialize(avatarModel, npcAvatars.ToList());
            })
            .Conflict(_ =>
            {
                // Two Conflict handlers are attached; this one closes the crystal window if it is
                // still held.
                if (butlerCrystalWindow != null)
                {
                    butlerCrystalWindow.Close();
                }
            })
            .Conflict(message =>
            {
                // Reloads proposals under a Normal lock; each accepted proposal from this avatar
                // shows the conflict message, and OK runs the proposal event.
                SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
                SingletonBehaviour<AvatarEventChecker>.Instance.ReloadProposal(collection =>
                {
                    SingletonBehaviour<UIManager>.Instance.Unlock();
                    //プロポーズが既に成立済みだったらそれを表示する
                    foreach (var reloadedModel in collection)
                    {
                        var isAccepted = reloadedModel.fromAvatarId == avatarModel.id.Value && (reloadedModel.state == ProposalModel.State.Accepted);
                        if (!isAccepted) continue;
                            ShowButlerConfirmWindow(message, () =>
                            {
                                if (navigation != null)
                                {
                                    navigation.BaseUI.Close();
                                }
                                OnMarryRequestSuccsess(avatarModel, reloadedModel);
                            });
                    }
                });
            });
    }

    void ShowButlerConfirmWindow(string message, Action callback = null)
    {
        var confirmWindow = AvatarConfirmWindow.GenerateOKAsButler(message);

        // OK runs the callback first, then closes navigation.BaseUI.
        confirmWindow.onOK = window =>
        {
            if (callback != null)
            {
                callback();
            }
            navigation.BaseUI.Close();
        };
    }

    void OnMarryRequestSuccsess(AvatarModel fromAvatar, ProposalModel proposal)
    {
        SingletonBehaviour<AvatarEventChecker>.Instance.CheckProposalEvent(false);
    }
    #endregion
    #region 安産祈願
    private void OnConceptionPray()
    {
        var category = SupplementalTutorialModel.Categories.ForceBirthAvatar;
        // OpenAvatarMenuCaseBornBaby becomes the callback that TutorialManager runs around the
        // ForceBirthAvatar tutorial.
        SingletonBehaviour<TutorialManager>.Instance.Insert(category, OpenAvatarMenuCaseBornBaby);
    }

    /// <summary>アバター選択ウィンドウを表示する</summary>
    void OpenAvatarMenuCaseBornBaby()
    {
        if (coupleSelectWindow != null)
        {
            return; //表示中なので何もしない
        }

        //夫婦アバターを取得
        var couples = Game.User.Avatars.CollectCouples();

        //ゲスト状態の夫婦アバターを除く
        couples = couples.FindAll(a => a.husband.IsAvailable && a.wife.IsAvailable);

        // Only couples in which both husband and wife are IsAvailable remain; none left ends with
        // a butler popup.
        if (couples.Count == 0)
        {
            //"仲の良い夫婦がいないよ～。"
            ButlerMessagePopup.Generate(Localization.Get("BornBaby.NoCouple.Message"));
            return;
        }

        //年齢降順
        couples.Sort((a, b) => b.MaxAge.CompareTo(a.MaxAge));

        // Couples arrive sorted by MaxAge descending, e.g. 45 before 30, because the comparer
        // calls b.CompareTo(a).
        coupleSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<MarriedCoupleSelectWindow>("MarriedCoupleSelectWindow");
        coupleSelectWindow.Initialize(Localization.Get("MarriedCoupleSelectWindow.Title"), couples); //"親となるアバターを選択してください"
        coupleSelectWindow.onDecide = OnDecideBearAvatar;
    }

    void OnDecideBearAvatar(AvatarCouple couple)
    {
        // The crystal price comes from the server before the confirm window opens; AddTo ties the
        // subscription to this component's lifetime.
        couple.wife.CheckCrystalsRequiredForImpregnate()
            .WithLock(UIManager.LockType.Transparent)
            .Done(price =>
            {
                ConfirmBearBaby(couple, price);
            }).AddTo(this);
    }

    void ConfirmBearBaby(AvatarCouple couple, int price)
    {
        // Declared before assignment so the Conflict lambda below can close this same window.
        UseDiamondWindow window = null;
        var message = Localization.Format("BornBaby.Confirm.Message", price);
        window = UseDiamondWindow.GenerateYesNo(message, price);
        window.onUseCrystal = (applyMethod) =>
        {
            // Crystals are applied only after Impregnate succeeds; the baby it returns is sent to
            // church with the couple before the menu closes.
            couple.wife.Impregnate(price)
                .WithLock(UIManager.LockType.Transparent)
                .Done(baby =>
                {
                    if (applyMethod != null)
                    {
                        applyMethod(price, Vector3.zero);
                    }
                    GoToChurch(couple, baby);
                    navigation.BaseUI.Close();
                })
                .Conflict((string errorMessage) =>
                {
                    // On conflict the crystal window closes, the server message shows in a butler
                    // popup, and the menu closes once that popup disappears.
                    window.Close();
                    var bubble = ButlerMessagePopup.Generate(errorMessage);
                    bubble.OnDisappeared = () =>
                    {
                        navigation.BaseUI.Close();
                    };
                })
                .AddTo(this);
        };
    }

    void GoToChurch(AvatarCouple couple, AvatarModel baby)
    {
        AvatarManager.Avatars.GoPraingBaby(couple, baby);
    }
    #endregion
    #region 私の家増設
    private void OnMyHouseBonusExpansion(ButlerMenuButton button)
    {
        // Stored before the tutorial insert, because the delayed flow and CollectOptions read this
        // field rather than the button.
        bonusExpansionStatus = button.MyHouseBonusExpansionStatus;
        var category = SupplementalTutorialModel.Categories.MyHouseBonusExpansion;
        SingletonBehaviour<TutorialManager>.Instance.Insert(category, ()=>OnMyHouseBonusExpansionFlow());
    }

    private void OnMyHouseBonusExpansionFlow()
    {
        //執事セリフ
        var message = (bonusExpansionStatus == ButlerMenuButton.BonusExpansionStatus.FirstTime)
            ? Localization.Get("ButlerMenuView.MyHouseExpansion.FirstTime.Comment") //"いらっしゃいませ。あなたのお名前を教えてくださいな。"
            : Localization.Get("ButlerMenuView.MyHouseExpansion.Comment"); //"恋人達には、静かに暮らす場所が必要ですね。\n本館から少し離れた趣のある一軒家はいかがですか？"
        var teOwner = Localization.Get("ButlerMenuView.MyHouseExpansion.Message"); //"私の部屋のアクセス権限を何日使用しますか？"
        // No options means no further expansion is offered, and the refusal popup shows instead of
        // the period window.
        var options = CollectOptions();
        if (options.Count > 0)
        {
            var window = AvatarPeriodWindow.Generate(
                DummyAvatarModelFactory.Butler(),
                message,
                teOwner,
                options,
                AnimationRequest.Avatar.Hate("Sweat")
            );
            window.onSelect = OnExpandSelect;
        }
        else
        {
            ButlerMessagePopup.Generate(
                Localization.Get("ButlerMenuView.MyHouseExpansion.Hate.Comment"),//"...もう十分ではないですか。これ以上は当家の家訓に反します。"
                AnimationRequest.Avatar.Hate("Unwilling"),
                null,
                Localization.Get("ButlerMenuView.MyHouseExpansion.Hate.Message"));//"もう増設できません"
        }
    }

    private List<AvatarPeriodOption> CollectOptions()
    {
        //登録認証期間ダイアログ
        if (bonusExpansionStatus == ButlerMenuButton.BonusExpansionStatus.FirstTime)
        {
            // A first-time expansion offers only the master's first option, always enabled.
            var firstOption = Game.Mst.Config.HouseBonusExpansion.options[0];
            var options = new List<AvatarPeriodOption>();
            options.Add(new AvatarPeriodOption(0, firstOption.period, firstOption.crystal, true));
            return options;
        }
        else
        {
            var config = Game.Mst.Config.HouseBonusExpansion;
            var expands = config.options;
            var enables = new List<bool>();
            // An option is enabled if access has already expired, or if adding its period stays
            // under maxPeriod from now. Example: maxPeriod 30 days, period 7, access until now+25
            // gives now+32, which is not below now+30, so it is disabled; access until now+20
            // gives now+27, so it is enabled.
            var lastExpand = Game.User.HouseExpandUntil.Value;
            var now = GameTime.Now;
            var enableExpand = now + TimeSpan.FromDays(Game.Mst.Config.HouseBonusExpansion.maxPeriod);
            for (int i = 1; i < expands.Length; ++i)
            {
                enables.Add(lastExpand <= now || lastExpand + TimeSpan.FromDays(expands[i].period) < enableExpand); //延長されている場合は延長できない
            }

            // Any() on this list is true whenever it holds an entry, so the empty result comes
            // only when the master has no options past index 0.
            if (!enables.Any())
            {
                return new List<AvatarPeriodOption>();
            }

            var result = new List<AvatarPeriodOption>();
            for (var i = 1; i < expands.Length; i++)
            {
                var option = expands[i];
                var crystal = option.crystal;
                if (bonusExpansionStatus == ButlerMenuButton.BonusExpansionStatus.Continue)
                {
                    // Renewals show the discounted price, e.g. 100 crystals at rate 0.8 gives 80;
                    // Math.Round rounds halves to even, so 62.5 becomes 62.
                    crystal = (int) Math.Round(crystal * Game.Mst.Config.HouseBonusExpansion.earlyRenewalDiscountRate);
                }
                var model = new AvatarPeriodOption(option.category, option.period, crystal, enables[i - 1]);
                result.Add(model);
            }
            return result;
        }
    }

    private void OnExpandSelect(AvatarPeriodWindow periodWindow, int id)
    {
        //ダイアログでdata側を同じ物を指定しているので、Type == optionのcategoryで見つからない事はない
        var expand = Array.Find(Game.Mst.Config.HouseBonusExpansion.options, e => e.category == id);

        //施設増設
        var needCrystal = expand.crystal;
        // Only the Continue status counts as a renewal, and the server call gets the same flag.
        var isRenewal = bonusExpansionStatus == ButlerMenuButton.BonusExpansionStatus.Continue; //BonusExpansionStatus.FirstTime以外は延長

        if (isRenewal)
        {
            //延長の場合は、勿体ぶるがごとくディスカウントレート
            needCrystal = (int)Math.Round(needCrystal * Game.Mst.Config.HouseBonusExpansion.earlyRenewalDiscountRate);
        }

        // A price of zero skips the crystal window and uses a plain yes/no confirm.
        if (needCrystal > 0)
        {
            //ダイヤ消費
            var message = Localization.Get("ButlerMenuView.MyHouseExpansion.UseDiamondWindow.Message"); //"使用権限を延ばしてもいいですか？"

            UseDiamondWindow window = UseDiamondWindow.GenerateYesNo(message, needCrystal);
            window.onUseCrystal = (applyMethod) =>
            {
                //増設処理する
                Game.User.HouseBonusExpand(expand.category, isRenewal)
                    .WithLock(UIManager.LockType.Transparent)
                    //Success
                    .Done(g =>
                    {
                        //成功したらダイヤ消費してるっぽいので一応
                        applyMethod(needCrystal, Vector3.zero);
                        // Deducts the crystals on screen only after HouseBonusExpand succeeds.
                        OnUpdateSuccess(periodWindow);
                    })
                    //Error
                    .Conflict((msg) => OnUpdateConflict(msg, periodWindow, window))
                    .AddTo(this);
            };
        }
        else
        {
            //無料での処理

            //"使用権限を0日に\n設定しますか？"
            var message = Localization.Get("ButlerMenuView.MyHouseExpansion.FirstTime.Confirm.Message");
            // The free path always calls HouseBonusExpand with renewal false.
            var confirmWindow = ConfirmWindow.GenerateYesNo(message);
            confirmWindow.onOK = window =>
            {
                //増設処理する
                Game.User.HouseBonusExpand(expand.category, false)
                    .WithLock(UIManager.LockType.Transparent)
                    .Done(g =>
                    {
                        OnUpdateSuccess(periodWindow);
                    })
                    .AddTo(this);
            };
        }
    }

    void OnUpdateSuccess(AvatarPeriodWindow periodWindow)
    {
        // The avatar list window is presented before the menu and the period window close.
        OpenAvatarListWindow();
        navigation.BaseUI.Close();
        periodWindow.Close();
    }

    void OnUpdateConflict(string message, AvatarPeriodWindow periodWindow, UseDiamondWindow crystalWindow)
    {
        // OK closes the menu, the period window and the crystal window together.
        var window = ConfirmWindow.GenerateOK(message);
        window.onOK = w =>
        {
            navigation.BaseUI.Close();
            periodWindow.Close();
            crystalWindow.Close();
        };
    }

    /// <summary>アバターリストウィンドウを表示</summary>
    private void OpenAvatarListWindow()
    {
        var avatarListWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarListWindow>();
        // Both flags are set on the window right after PresentUI returns it.
        avatarListWindow.EventSkip = true;
        avatarListWindow.BonusExpand = true;
    }

    #endregion

    #region チュートリアル案内を再度読む
    private void OnSupplementalTutorialAgain()
    {
        if (supplementalTutorialAgainView != null) return;

        supplementalTutorialAgainView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SupplementalTutorialAgainView>("SupplementalTutorialAgainView");

        // The view is attached as a child of navigation's BaseUI and then pushed, so its
        // OnBackButton can return with navigation.Back.
        navigation.BaseUI.AddChild(supplementalTutorialAgainView);
        navigation.PushUI(supplementalTutorialAgainView);

        supplementalTutorialAgainView.Initialize(butlerSpeechLebel);
    }
    #endregion

    #region 券でルーレット
    /// <summary>券でルーレット</summary>
    private void OnTicketRoullete()
    {
        // Without an active ticket roulette the flow ends before any tutorial insert.
        if (OprRoulette.ActiveTicketRoulette == null)
        {
            var message = Localization.Get("ButlerMenuView.NoTicketRoulette");
            AvatarConfirmWindow.GenerateOKAsButler(message);
            return;
        }
        var category = SupplementalTutorialModel.Categories.TicketRoulette;
        SingletonBehaviour<TutorialManager>.Instance.Insert(category, () =>
        {
            // The menu is closed, and the roulette window is presented from the OnDisappeared
            // handler rather than straight away.
            navigation.BaseUI.Close();
            navigation.BaseUI.OnDisappeared += () =>
            {
                var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<RouletteWindow>();
                ui.InitializeForTicket(null);
            };
        });
    }
    #endregion
    #endregion
}
