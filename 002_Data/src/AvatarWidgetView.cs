/*
 * Builds the avatar detail screen as a navigation UI. Each Initialize variant follows the same
 * order. It sets currentAvatar and avatars, sets any flags or icon options, then calls
 * InitializeWidgets, which instantiates the child widgets from prefabs and reads those flags once.
 * It then adds a context-specific operation widget, adjusts the description widget, and finally
 * calls UpdateView. UpdateView pushes currentAvatar into the navigation bar, skill, operation,
 * ability, description and pager widgets, then emits it through the subject returned by
 * UpdateAsObservable. Switching from the switch widget, the family window or Resume changes
 * currentAvatar and calls UpdateView again. Each variant instantiates a new set of child widgets
 * under the roots.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class AvatarWidgetView : NavigationUI
{
    [SerializeField]
    Prefab avatarSkillWidgetPrefab;

    [SerializeField]
    Prefab avatarAbilityWidgetPrefab;

    [SerializeField]
    Prefab avatarSwitchWidgetPrefab;

    [SerializeField]
    Prefab avatarOperationWidgetPrefab;

    [SerializeField]
    Prefab avatarOperationWidgetNeighborPrefab;

    [SerializeField]
    Prefab avatarOperationMenuWidgetPrefab;

    [SerializeField]
    Prefab avatarOperationMarriageOfferWidgetPrefab;

    [SerializeField]
    Prefab avatarOperationURLProposalWidgetPrefab;

    [SerializeField]
    Prefab avatarOperationSendProposalPrefab;

    [SerializeField]
    Prefab avatarPagerWidgetPrefab;

    [SerializeField]
    Prefab avatarDescriptionWidgetPrefab;

    [SerializeField]
    Transform abilityWidgetRoot;

    [SerializeField]
    Transform switchWidgetRoot;

    [SerializeField]
    Transform skillWidgetRoot;

    [SerializeField]
    Transform descriptionWidgetRoot;

    [SerializeField]
    Transform operationWidgetRoot;

    [SerializeField]
    Transform pagerWidgetRoot;

    /// <summary>
    /// Shared by every callback below. Closures such as the button actions read it when they run,
    /// not when they are created.
    /// </summary>
    private AvatarModel currentAvatar;
    private List<AvatarModel> avatars;
    /// <summary>
    /// Assigned only by InitializeForMyHouse and the neighbor-user InitializeForNeighbor. These are
    /// also the only variants that wire up OpenFamilyWindow, which uses it.
    /// </summary>
    private AvatarCollection allFamilyMembers;
    /// <summary>
    /// True only for more than one avatar. pagerWidget exists only in that case, and UpdateView
    /// checks this flag before touching it.
    /// </summary>
    private bool isMultiple;
    /// <summary>
    /// Both skill flags are read only in InitializeWidgets, so they must be set before it runs.
    /// </summary>
    private bool skillForceOwnFamily;
    private bool skillNoneFamily;
    private AvatarPanel.IconOption iconOption = AvatarPanel.IconOption.Default;
    /// <summary>
    /// Created in Awake. UpdateView emits on it, so Awake must run before any Initialize variant.
    /// </summary>
    private Subject<AvatarModel> viewUpdateSubject;
    private AvatarSkillWidget skillWidget;
    private AvatarAbilityWidget abilityWidget;
    private AvatarSwitchWidget switchWidget;
    private AvatarPagerWidget pagerWidget;
    private AvatarDescriptionWidget descriptionWidget;
    private AvatarOperationBase operationWidget;

    public override void Awake()
    {
        base.Awake();

        viewUpdateSubject = new Subject<AvatarModel>();
    }

    public AvatarOperationBase OperationWidget
    {
        get { return operationWidget; }
    }

    public AvatarSwitchWidget SwitchWidget
    {
        get { return switchWidget; }
    }

    public AvatarAbilityWidget AbilityWidget
    {
        get { return abilityWidget; }
    }

    /// <summary>
    /// 自分の家の Avatar View 初期化。
    /// </summary>
    public AvatarWidgetView InitializeForMyHouse(AvatarModel avatar, List<AvatarModel> avatars)
    {
        this.currentAvatar = avatar;
        this.avatars = avatars;
        
        this.allFamilyMembers = Game.User.Avatars;

        InitializeWidgets();

        var widget = avatarOperationMenuWidgetPrefab.InstantiateTo<AvatarOperationMyHouseWidget>(operationWidgetRoot);

        widget.Initialize(avatar, this);

        operationWidget = widget;

        descriptionWidget.ShowFamily(OpenFamilyWindow);
        descriptionWidget.ShowDressCode();
        
        UpdateView();

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            descriptionWidget.HideFamily();
        }

        return this;
    }

	/// <summary>
	/// 他人の家の Avatar View 初期化
	/// </summary>
	/// <param name="neighborUser">他人のユーザ情報</param>
	/// <param name="selectedIndex">表示対象の Avatar インデックス</param>
	public AvatarWidgetView InitializeForNeighbor(NeighborUserModel neighborUser, AvatarModel visitingAvatar, List<AvatarModel> avatars, int selectedIndex)
    {
        // selectedIndex must be a valid index into avatars, or the list indexer throws.
        // visitingAvatar is passed only to the operation widget.
        this.currentAvatar = avatars[selectedIndex];
        this.avatars = avatars;
        
        allFamilyMembers = neighborUser.Avatars;

        InitializeWidgets();

        var widget = avatarOperationWidgetNeighborPrefab.InstantiateTo<AvatarOperationNeighborWidget>(operationWidgetRoot);

        widget.Initialize(currentAvatar, visitingAvatar, neighborUser.Proposals);

        descriptionWidget.SetNeigbor(neighborUser.AsPlayer());
        descriptionWidget.ShowRelationship();
        descriptionWidget.ShowFamily(OpenFamilyWindow);
        descriptionWidget.HideDressCode();
        
        operationWidget = widget;

        UpdateView();

        return this;
    }

    public AvatarWidgetView InitializeForNeighbor(AvatarModel visitMyAvatar)
    {
		// Set before Initialize so the skill widget receives it in InitializeWidgets.
		skillForceOwnFamily = true;
		Initialize(visitMyAvatar);
        return this;
    }

    public AvatarWidgetView InitializeForChurchTarget(List<AvatarModel> avatars, int selectedIndex, string buttonText = null, Action<AvatarModel> buttonAction = null)
    {
        // iconOption is configured before Initialize because InitializeWidgets hands it to the
        // switch widget.
        iconOption = AvatarPanel.IconOption.Default;

        iconOption.enableProposalIfOtherAvatar = true;
        iconOption.proposalSent = false;
        iconOption.proposalReceived = false;
        iconOption.proposalHesitant = true;

        // The button overload is used only when both a non-empty text and an action are given.
        // Otherwise the plain operation widget is used.
        if (!string.IsNullOrEmpty(buttonText) && buttonAction != null)
        {
            Initialize(avatars, selectedIndex, buttonText, buttonAction);
        }
        else
        {
            Initialize(avatars, selectedIndex);
        }

        descriptionWidget.ShowLastAccesedAt();
        descriptionWidget.ShowRelationship();
        descriptionWidget.HideDressCode();

        return this;
    }

    public AvatarWidgetView InitializeForChurchTarget(AvatarModel avatar, string buttonText = null, Action<AvatarModel> buttonAction = null)
    {
        // Wraps the avatar in a one-element list with index 0, so isMultiple is false and no pager
        // is created.
        return InitializeForChurchTarget(new List<AvatarModel>() { avatar }, 0, buttonText, buttonAction);
    }

    public AvatarWidgetView InitializeForFamilyTree(AvatarModel avatar, string nickname, FamilyTreeRelationEnum relation, string generatePosition)
    {
        skillNoneFamily = true;

        Initialize(avatar);

        // A profile holding only the nickname is built so the description widget can show the
        // family-tree owner. The label is the Relation text for a spouse and the Generation text
        // for every other relation.
        var pro = new Data.UserProfile();
        pro.nickname = nickname;
        var player = new UserProfileModel(pro);
        var str = relation == FamilyTreeRelationEnum.Spouse
                ? Localization.Get("FamilyTree.AvatarDetail.Subject.Relation")
                : Localization.Get("FamilyTree.AvatarDetail.Subject.Generation");
        descriptionWidget.SetNeigbor(player);
        descriptionWidget.AddGeneratePosition(str, generatePosition);
        descriptionWidget.HideDressCode();

        return this;
    }

    public AvatarWidgetView InitializeForMarriageOffer(List<ProposalModel> proposals, int selectedIndex, Action<ProposalModel, Action> onAccept, Action<ProposalModel, Action> onReject)
    {
        // King Of Proposalで提案してきた人の一覧.
        var fromAvatars = new List<AvatarModel>();
        // fromAvatars keeps the order of proposals, so indexes match between the two lists.
        foreach (var proposal in proposals) fromAvatars.Add(proposal.fromAvatar);

        avatars = fromAvatars;

        // Matching is by id and Find returns the first match. Example: for proposals from A, B, A
        // with selectedIndex 2, currentAvatar becomes the first A, at index 0.
        currentAvatar = avatars.Find(a => a.id == proposals[selectedIndex].fromAvatar.id);

        InitializeWidgets();

        var widget = avatarOperationMarriageOfferWidgetPrefab.InstantiateTo<AvatarOperationMarriageOfferWidget>(operationWidgetRoot);

        widget.Initialize(proposals, selectedIndex);

        // The caller's onAccept and onReject receive the proposal and a completion action.
        // Invoking that action navigates back one screen.
        widget.onAccept = (ProposalModel p) =>
        {
            onAccept(p, () =>
            {
                navigation.Back(true);
            });
        };
        widget.onReject = (ProposalModel p) =>
        {
            onReject(p, () =>
            {
                navigation.Back(true);
            });
        };

        operationWidget = widget;

        descriptionWidget.HideDressCode();

        UpdateView();

        return this;
    }

	/// <summary>
	/// コラボレータとして登録できる Avatar 一覧を表示します。
	/// </summary>
    public AvatarWidgetView InitializeForCollaboratorAvatarList(List<AvatarModel> avatars, int selectedIndex)
    {
        skillNoneFamily = true;

        Initialize(avatars, selectedIndex);

        descriptionWidget.ShowOwnerButton();
        descriptionWidget.ShowRelationship();
        descriptionWidget.HideDressCode();
        return this;
    }

    public AvatarWidgetView InitializeForURLProposal(AvatarModel avatar)
    {
        this.currentAvatar = avatar;
        this.avatars = new List<AvatarModel>() { avatar };

        // The theme follows the avatar's sex and is set before the child widgets are created.
        Theme = avatar.IsMale ? SharedPrefab.Find<UITheme>("MaleTheme") : SharedPrefab.Find<UITheme>("FemaleTheme");

        InitializeWidgets();

        var widget = avatarOperationURLProposalWidgetPrefab.InstantiateTo<AvatarOperationURLProposalWidget>(operationWidgetRoot);

        // The widget's action opens the send-proposal selection screen for the given avatar.
        widget.Initialize(avatar, (AvatarModel a) =>
        {
            SendProposal(a);
        });

        operationWidget = widget;

        UpdateView();

        descriptionWidget.ShowRelationship();
        descriptionWidget.HideDressCode();

        return this;
    }

    /// <summary>
    /// index must be valid for avatars. Unlike most variants, the description widget's dress code
    /// is left as InitializeWidgets created it.
    /// </summary>
    public AvatarWidgetView InitializeForSendProposal(List<AvatarModel> avatars, int index, AvatarModel to_avatar, UserProfileModel to_player, Action OnProposeSuccess, Action<string> OnProposeError)
    {
        this.avatars = avatars;
        this.currentAvatar = avatars[index];

        InitializeWidgets();

        var widget = avatarOperationSendProposalPrefab.InstantiateTo<AvatarOperationSendProposal>(operationWidgetRoot);

        widget.Initialize(currentAvatar, to_avatar, to_player, OnProposeSuccess, OnProposeError);

        operationWidget = widget;

        UpdateView();

        return this;
    }

    private void SendProposal(AvatarModel a)
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<SendProposalAvatarSelectView>("SendProposalAvatarSelectView");
        view.Initialize(a);
        // The view is attached under the navigation's base UI before it is pushed.
        navigation.BaseUI.AddChild(view);

        navigation.PushUI(view);        
    }

    /// <summary>
    /// 自分の家以外で使用。ボタンが表示される Avatar View を初期化。
    /// </summary>
    public AvatarWidgetView Initialize(List<AvatarModel> avatars, int selectedIndex, string buttonText, Action<AvatarModel> buttonAction)
    {
        currentAvatar = avatars[selectedIndex];
        this.avatars = avatars;

        InitializeWidgets();

        var widget = avatarOperationWidgetPrefab.InstantiateTo<AvatarOperationWidget>(operationWidgetRoot);

        // The lambda reads currentAvatar when the button is pressed, so after switching it acts on
        // the avatar now shown, not the one selected at setup.
        widget.Initialize(buttonText, () => buttonAction(currentAvatar));

        operationWidget = widget;

        UpdateView();

        return this;
    }

	/// <summary>
	/// 常に単一の Avatar を表示する View 初期化。
	/// </summary>
	/// <param name="avatar">表示する Avatar</param>
    public AvatarWidgetView Initialize(AvatarModel avatar)
    {
        return Initialize(new List<AvatarModel> { avatar }, 0);
    }

    /// <summary>
    /// 基底となる Avatar View 初期化
    /// </summary>
    public AvatarWidgetView Initialize(List<AvatarModel> avatars, int selectedIndex)
    {
        currentAvatar = avatars[selectedIndex];
        this.avatars = avatars;

        InitializeWidgets();

        // This operation widget gets no button text, only the avatar.
        operationWidget = avatarOperationWidgetPrefab.InstantiateTo<AvatarOperationWidget>(operationWidgetRoot);

        operationWidget.Initialize(currentAvatar);

        descriptionWidget.HideDressCode();

        UpdateView();

        return this;
    }

	/// <summary>
	/// 所有者を表示する Avatar View 初期化(ボタン付き)
	/// </summary>
	/// <param name="avatars">表示する Avatar 一覧</param>
	/// <param name="selectedIndex">表示対象の Avatar インデックス</param>
	/// <param name="player">Avatar を所持するプレイヤー</param>
	/// <param name="buttonText">ボタンのテキスト</param>
	/// <param name="buttonAction">ボタンのアクション</param>
    public AvatarWidgetView InitializeForLocation(List<AvatarModel> avatars, int selectedIndex, UserProfileModel player, string buttonText = null, Action<AvatarModel> buttonAction = null)
    {
        this.avatars = avatars;
        this.currentAvatar = avatars[selectedIndex];

        InitializeWidgets();

        // The local variable shadows the field, which is assigned from it afterwards. Without both
        // a non-empty text and an action, this widget is never initialized here and only receives
        // its Avatar from UpdateView.
        var operationWidget = avatarOperationWidgetPrefab.InstantiateTo<AvatarOperationWidget>(operationWidgetRoot);

        if (!string.IsNullOrEmpty(buttonText) && buttonAction != null)
        {
          	operationWidget.Initialize(buttonText, () => buttonAction(currentAvatar));
        }

        this.operationWidget = operationWidget;

        // Set after InitializeWidgets creates the ability widget and before UpdateView assigns its
        // Avatar, which is when permitUseItem is read.
        abilityWidget.permitUseItem = false;

        descriptionWidget.SetOwner(player);
        descriptionWidget.ShowRelationship();
        descriptionWidget.HideDressCode();

		UpdateView();

		return this;
    }

    /// <summary>
    /// Emits on every UpdateView, including the first one at the end of each Initialize variant.
    /// </summary>
    public IObservable<AvatarModel> UpdateAsObservable()
    {
        return viewUpdateSubject;
    }

    private void InitializeWidgets()
    {
        isMultiple = avatars != null && avatars.Count > 1;
        skillWidget = avatarSkillWidgetPrefab.InstantiateTo<AvatarSkillWidget>(skillWidgetRoot);
        abilityWidget = avatarAbilityWidgetPrefab.InstantiateTo<AvatarAbilityWidget>(abilityWidgetRoot);
        switchWidget = avatarSwitchWidgetPrefab.InstantiateTo<AvatarSwitchWidget>(switchWidgetRoot);
        descriptionWidget = avatarDescriptionWidgetPrefab.InstantiateTo<AvatarDescriptionWidget>(descriptionWidgetRoot);

        // Item use in the ability widget reaches ShowAfterUseItem, which plays the matching effect
        // and refreshes the skill widget.
        abilityWidget.OnUsedItem = ShowAfterUseItem;

        skillWidget.Initialize(skillForceOwnFamily, skillNoneFamily);

        switchWidget.IconOption = iconOption;
        switchWidget.Initialize(currentAvatar, avatars);
        // The index argument is ignored; only the switched avatar is used.
        switchWidget.OnChangeAvatar = (int index, AvatarModel switchedAvatar) =>
        {
            currentAvatar = switchedAvatar;

            UpdateView();
        };

        if (isMultiple)
        {
            pagerWidget = avatarPagerWidgetPrefab.InstantiateTo<AvatarPagerWidget>(pagerWidgetRoot);
            pagerWidget.Initialize(currentAvatar, avatars);
        }
    }

    /// <summary>
    /// The checks run in order and the first matching item category wins. The four abilities show
    /// upperValue as reported by the window. The skill categories show the item's master Power
    /// instead. The skill widget is refreshed even when no category matches.
    /// </summary>
    private void ShowAfterUseItem(ItemModel usedItem, int upperValue)
    {
        if (usedItem.Mst.IsVitality())
        {
            switchWidget.ShowVitalityUpEffect(upperValue);
        }
        else if (usedItem.Mst.IsIntelligence())
        {
            switchWidget.ShowIntelligenceUpEffect(upperValue);
        }
        else if (usedItem.Mst.IsCharm())
        {
            switchWidget.ShowCharmUpEffect(upperValue);
        }
        else if (usedItem.Mst.IsPersonality())
        {
            switchWidget.ShowPersonalityUpEffect(upperValue);
        }
        else if (usedItem.Mst.IsFarming())
        {
            switchWidget.ShowFarmingSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsFishing())
        {
            switchWidget.ShowFishingSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsHunting())
        {
            switchWidget.ShowHuntingSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsMining())
        {
            switchWidget.ShowMiningSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsSmithing())
        {
            switchWidget.ShowSmithingSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsCooking())
        {
            switchWidget.ShowCookingSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsTailoring())
        {
            switchWidget.ShowTailoringSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsTalking())
        {
            switchWidget.ShowTalkingSkillUpEffect(usedItem.Mst.Power);
        }
        else if (usedItem.Mst.IsVoyaging())
        {
            switchWidget.ShowVoyagingSkillUpEffect(usedItem.Mst.Power);
        }

        skillWidget.Refresh();
    }

    public override void Resume(bool animation)
    {
        base.Resume(animation);

        // An avatar changed from the my-house menu is adopted only if it belongs to the displayed
        // list. Otherwise the previous currentAvatar stays.
        if (operationWidget is AvatarOperationMyHouseWidget)
        {
            var widget = operationWidget as AvatarOperationMyHouseWidget;
            var changedAvatar = widget.ChangedAvatar;
            if (changedAvatar != null && avatars.Contains(changedAvatar))
            {
                currentAvatar = changedAvatar;
            }
        }

        // During the tutorial the switch widget is not re-initialized and the view is not updated
        // on resume.
        if (!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            switchWidget.Initialize(currentAvatar, avatars);

            UpdateView();
        }
    }

    private void UpdateView()
    {
        // ナビゲーションバー
        var navigationBar = NavigationBar as AvatarNavigationBar;
        // The cast requires the navigation bar to be an AvatarNavigationBar. Any other type yields
        // null and fails here.
        navigationBar.Set(currentAvatar);

		// スキル
		skillWidget.Avatar = currentAvatar;

        // オペレーション
        operationWidget.Avatar = currentAvatar;

        // 能力
        abilityWidget.Avatar = currentAvatar;

        // 説明
        descriptionWidget.Initialize(currentAvatar);

        // アバターページャ
        if (isMultiple)
        {
            pagerWidget.Current = currentAvatar;            
        }

        // 通知
        viewUpdateSubject.OnNext(currentAvatar);
    }

    private void OpenFamilyWindow(AvatarModel targetAvatar)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<FamilyListWindow>("FamilyListWindow");
        window.Initialize(targetAvatar, allFamilyMembers);
        // 家系ウィンドウで Avatar ダイレクト選択
        window.OnAvatarSelected = (AvatarModel selectedAvatar) =>
        {
            // A direct selection replaces currentAvatar, so later switches and Resume start from
            // it.
            currentAvatar = selectedAvatar;
            switchWidget.ShowDirectlyAvatar(selectedAvatar);

            UpdateView();

            window.Close();
        };
        // 親インジケータ選択
        window.OnParentAvatarSelected = (AvatarModel selectedAvatar) =>
        {
            // A parent is shown only temporarily. The view is updated with the parent, then
            // currentAvatar is restored without another update. The widgets keep showing the
            // parent while switches and Resume continue from the previous avatar.
            var _currentAvatar = currentAvatar;
            currentAvatar = selectedAvatar;
            switchWidget.ShowDirectlyAvatar(selectedAvatar);

            UpdateView();

            currentAvatar = _currentAvatar;

            window.Close();
        };
    }

    /// <summary>
    /// Editor menu item that rebuilds all six widgets for preview. It always uses the my-house
    /// operation widget and always creates a pager, without initializing any of them.
    /// </summary>
    [ContextMenu("Instantiate Widget")]
    void InstantiateWidget()
    {
        DestroyWidget();

        skillWidget = avatarSkillWidgetPrefab.InstantiateTo<AvatarSkillWidget>(skillWidgetRoot);
        abilityWidget = avatarAbilityWidgetPrefab.InstantiateTo<AvatarAbilityWidget>(abilityWidgetRoot);
        switchWidget = avatarSwitchWidgetPrefab.InstantiateTo<AvatarSwitchWidget>(switchWidgetRoot);
        descriptionWidget = avatarDescriptionWidgetPrefab.InstantiateTo<AvatarDescriptionWidget>(descriptionWidgetRoot);
        operationWidget = avatarOperationMenuWidgetPrefab.InstantiateTo<AvatarOperationMyHouseWidget>(operationWidgetRoot);
        pagerWidget = avatarPagerWidgetPrefab.InstantiateTo<AvatarPagerWidget>(pagerWidgetRoot);
    }

    [ContextMenu("Destroy Widget")]
    void DestroyWidget()
    {
        // Each widget is destroyed only if it still exists, so the method can run on an empty
        // view.
        if (skillWidget) DestroyImmediate(skillWidget.gameObject);
        if (abilityWidget) DestroyImmediate(abilityWidget.gameObject);
        if (switchWidget) DestroyImmediate(switchWidget.gameObject);
        if (descriptionWidget) DestroyImmediate(descriptionWidget.gameObject);
        if (operationWidget) DestroyImmediate(operationWidget.gameObject);
        if (pagerWidget) DestroyImmediate(pagerWidget.gameObject);
    }
}
