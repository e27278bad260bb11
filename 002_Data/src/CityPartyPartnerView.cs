/*
 * Shows the player's avatar beside a scrollable list of party NPCs and runs the marriage proposal
 * flow for whichever NPC is picked. Initialize builds one item per NPC and wires each item's
 * callbacks to the costume preview, detail and proposal handlers. A proposal first checks the
 * party's expiry, then opens a confirmation window, then a ring selection window that offers
 * either a matching ring item the user owns or crystals. The chosen option sends one of three
 * propose requests to the city controller, and the reply plays a success or failure sequence, or
 * shows a conflict message, before the navigation's base UI closes. selectedAvatar carries the
 * chosen NPC between these steps.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class CityPartyPartnerView : BaseUI {
    [SerializeField]
    private Prefab itemPrefab;
    [SerializeField]
    private UIAvatarView avatarView;
    [SerializeField]
    private GameObject familyHeadIcon;
    [SerializeField]
    private GameObject captainIcon;
    [SerializeField]
    private UIAvatarNameView avatarNameView;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UIScrollView scrollView;

    private AvatarModel avatar;
    private List<NpcAvatarModel> npcs;
    /// <summary>
    /// NPC chosen in OnProposal; the ring lookup, the propose request and the success sequence's
    /// rank points all read it, and cancelling the approach window sets it back to null.
    /// </summary>
    private NpcAvatarModel selectedAvatar;
    /// <summary>
    /// Created only while null, so once it exists, later OnProposal calls update selectedAvatar
    /// without opening another approach window.
    /// </summary>
    private ProposeApproachWindow approachWindow;
    /// <summary>
    /// Set when a ring selection window opens; while it is non-null, OnProposalConfirmed returns at
    /// once.
    /// </summary>
    private SelectRingWindow ringWindow;

    public void Initialize(TradeShipAvatarContainerModel container, List<NpcAvatarModel> npcs)
    {
        this.avatar = container.Avatar;
        this.npcs = npcs;

        this.familyHeadIcon.SetActive(avatar.IsHead);
        this.captainIcon.SetActive(container.IsCaptain);
        this.avatarView.Load(avatar);
        this.avatarView.Flip = true;
        this.avatarView.Control.ChangeAnimation(AnimationRequest.Avatar.Idle("CityParty"));
        this.avatarNameView.Initialize(avatar);

        // Counts from 0 in npcs order, so each item's number equals that NPC's index in npcs, the
        // same list OnDetail turns into an AvatarCollection.
        var number = 0;
        foreach (var each in npcs.AsEnumerable()) {
            var item = this.itemPrefab.InstantiateTo<CityPartyPartnerItem>(grid.transform);
            item.Initialize(each, number);
            number++;
            item.onPreviewDefaultCostume = OnPreviewDefaultCostume;
            item.onDetailButton = OnDetail;
            item.onProposal = OnProposal;
        }

        // Runs after every item has been added to the grid, so the scroll position is set against
        // the filled list.
        scrollView.ResetPosition();
    }

    private void OnPreviewDefaultCostume(NpcAvatarModel npcAvatar) {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarDefaultCostumeWindow>();
        window.Initialize(npcAvatar, Theme);
    }

    private void OnDetail(int index)
    {
        // Wraps all npcs as AvatarModel and opens at index; the view's confirm button uses the
        // propose OK text and casts the chosen avatar back to NpcAvatarModel for OnProposal.
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>();
        view.Initialize(
            new AvatarCollection(npcs.Select(a => (AvatarModel)a)),
            index,
            Localization.Get("ProposeApproachWindow.Propose.OK"),
            (AvatarModel npc) =>
            {
                OnProposal(npc as NpcAvatarModel);
            }
        );
        view.AbilityWidget.ClarifyingAvatar = avatar;
        // Added as a child of the navigation's base UI before being pushed onto the navigation.
        this.navigation.BaseUI.AddChild(view);
        this.navigation.PushUI(view, true);
    }

    #region 求婚へのプロセス
    /// <summary>
    /// A null ExpiresAt fails the GameTime type pattern, so only a party with a set expiry earlier
    /// than GameTime.Now is stopped here.
    /// </summary>
    private void OnProposal(NpcAvatarModel model)
    {
        // 時間制限切れの場合はアラートして終了
        if (Game.User.TradeShip.CurrentCityParty.ExpiresAt is GameTime expiresAt && expiresAt < GameTime.Now)
        {
            TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityParty.TimeOut"));
            // After the time-out alert the expiry is set to null and the whole base UI closes, so
            // no approach window opens.
            Game.User.TradeShip.CurrentCityParty.UpdateExpiresAt(null);
            this.navigation.BaseUI.Close();
            return;
        }

        // Stored before the window check, so the NPC picked last is the one the later steps use.
        this.selectedAvatar = model;

        if (this.approachWindow == null)
        {
            this.approachWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("AvatarListProposeWindow");
            this.approachWindow.Initialize(avatar, selectedAvatar);
            this.approachWindow.SetProposeView();
            this.approachWindow.onOK = this.OnProposalConfirmed;
            // Cancelling drops the selection but leaves approachWindow set.
            this.approachWindow.onCancel = (m) => { this.selectedAvatar = null; };
        }
    }

    // 確認画面からの決定で求婚できる状況にあるか確かめて、リング選択ウインドウを表示
    private void OnProposalConfirmed(AvatarModel avatarModel)
    {
        if (this.ringWindow != null) return;

        // The crystal cost depends on the NPC's relationship and is computed even when a ring item
        // will be offered.
        int needCrystal = CrystalCalculator.ProposalNpc(selectedAvatar.relationship);
        var ringItemMst = this.GetMstRingItem(selectedAvatar);
        var amount = GetHavingAmount(Game.User.TradeShip.ProductContainers, ringItemMst);
        // 求婚アイテムあり
        if (ringItemMst != null && amount > 0)
        {
            ringWindow = OpenSelectItemRingWindow(needCrystal, ringItemMst, amount);
            return;
        }

        // Reached when no matching ring is found or none is held; GetHavingAmount returns -1 for a
        // null ring, which also fails the amount > 0 test.
        ringWindow = OpenSelectCrystalRingWindow(needCrystal);
    }

    /// <summary>
    /// Maps the relationship to a ring keyword, then returns the MstItem of the first owned ring
    /// container with that keyword, or null; for example an intelligent, vital or charming NPC
    /// looks for "speciality_ring", and weirdo and newComer share "attractive_ring". An unlisted
    /// relationship logs a message.
    /// </summary>
    private MstItem GetMstRingItem(NpcAvatarModel avatar)
    {
        var items = Game.User.TradeShip.ProductContainers.FindAll(i => i.IsItem);
        var rings = items.FindAll(i => i.MstItem.IsRingItem);
        var keyWord = string.Empty;
        switch (avatar.relationship)
        {
            case NpcAvatarModel.Relationship.dreamboat:
                keyWord = "dreamboat_ring";
                break;
            case NpcAvatarModel.Relationship.weirdo:
            case NpcAvatarModel.Relationship.attractive:
            case NpcAvatarModel.Relationship.newComer:
                keyWord = "attractive_ring";
                break;
            case NpcAvatarModel.Relationship.pleasing:
                keyWord = "pleasing_ring";
                break;
            case NpcAvatarModel.Relationship.unsavory:
                keyWord = "unsavory_ring";
                break;
            case NpcAvatarModel.Relationship.intelligent:
            case NpcAvatarModel.Relationship.vital:
            case NpcAvatarModel.Relationship.charming:
                keyWord = "speciality_ring";
                break;
            default:
                Debug.Log("relationship is not found");
                break;
        }

        var model = rings.Find(r => r.MstItem.Keyword == keyWord);
        return (model == null) ? null : model.MstItem;
    }

    /// <summary>
    /// Counts matching containers, not quantities inside them: three containers of the same ring Id
    /// give 3.
    /// </summary>
    private int GetHavingAmount(List<TradeShipProductContainerModel> items, MstItem targetMstItem)
    {
        if (targetMstItem == null)
        {
            return -1;
        }
        var count = -1;
        count = items.FindAll(i => i.MstItem.Id == targetMstItem.Id).Count;


        return count;
    }

    /// <summary>
    /// The plain ring option proposes with the crystal figure and no apply method; the item ring
    /// option asks for yes/no confirmation naming the ring, then proposes with needAmount 1, no
    /// crystal method, the item apply method and the ring.
    /// </summary>
    private SelectRingWindow OpenSelectItemRingWindow(int needCrystal, MstItem ringItem, int havingAmount)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SelectRingWindow>();
        window.InitializeItem(ringItem, havingAmount);

        window.onRing = () =>
        {
            OnRingSelected(needCrystal, null);
        };

        window.onItemRing = (applyItemMethod) =>
        {
            var message = Localization.Format("BringFriendView.UseItemRing.Message", ringItem.Name);
            var confirmWindow = ConfirmWindow.GenerateYesNo(message, null);
            confirmWindow.DescriptionLabel.color = Color.white; // 色上書き
            confirmWindow.onOK = (c) =>   OnRingSelected(1, null, applyItemMethod, ringItem);
        };

        return window;
    }

    private SelectRingWindow OpenSelectCrystalRingWindow(int needCrystal)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SelectRingWindow>();
        window.InitializeCrystal(needCrystal);

        window.onRing = () =>
        {
            OnRingSelected(needCrystal, null);
        };

        // The expensive ring option confirms with the crystal cost in the message and then
        // proposes with the crystal apply method.
        window.onExpensiveRing = (applyCrystalMethod) =>
        {
            var message = Localization.Format("BringFriendView.UseExpensiveRing.Message", needCrystal);
            var confirmWindow = ConfirmWindow.GenerateYesNo(message, null);
            confirmWindow.onOK = (c) =>      OnRingSelected(needCrystal, applyCrystalMethod);
        };

        return window;
    }

    /// <summary>
    /// Picks the request by priority: item, then crystal, then plain propose. During the tutorial
    /// the item path is off, and since the item path passes no crystal method, an item ring chosen
    /// in the tutorial falls through to plain Propose.
    /// </summary>
    private void OnRingSelected(int needAmount, Action<int, Vector3> applyCrystalMethod, Action<int, Vector3> applyItemMethod = null, MstItem item = null)
    {
        var useCrystal = (applyCrystalMethod != null);
        var useItem = (applyItemMethod != null && !SingletonBehaviour<TutorialManager>.Instance.InTutorial);

        UniPromise.Promise<AvatarModel> promise = null;
        if (useItem)
        {
            promise = TradeManager.CityController.ProposeWithRing(selectedAvatar.hashCode, item);
        }
        else if (useCrystal)
        {
            promise = TradeManager.CityController.ProposeWithCrystal(selectedAvatar.hashCode);
        }
        else
        {
            promise = TradeManager.CityController.Propose(selectedAvatar.hashCode);
        }

        // The apply callbacks run only after the request completes, with needAmount (1 on the item
        // path) and Vector3.zero.
        promise.Done((avatar) =>
        {
            if (useItem)
            {
                applyItemMethod(needAmount, Vector3.zero);
            }

            if (useCrystal)
            {
                applyCrystalMethod(needAmount, Vector3.zero);
            }


            // A non-null id on the returned avatar is taken as an accepted proposal; otherwise the
            // returned avatar goes to the failure sequence.
            if (avatar.id != null)
            {
                this.OnMarryRequestSuccsess(avatar);
            }
            else
            {
                this.OnMarryRequestFail(avatar);
            }
        }).Conflict(message => OnMarryRequestConflict(message));
    }

    private void OnMarryRequestSuccsess(AvatarModel spouse)
    {
        var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceCityPartyMarriageSuccess>();
        // The sequence gets the player's avatar, the returned spouse and the rank points of the
        // selected NPC; StartSequence runs only after Initialize.
        seq.Initialize(
            avatar,
            spouse,
            selectedAvatar.MarriageRankPoint());
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        this.navigation.BaseUI.Close();
    }

    private void OnMarryRequestFail(AvatarModel newAvatar)
    {
        var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarriageFail>();
        seq.Initialize(avatar, newAvatar);
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        this.navigation.BaseUI.Close();
    }

    /// <summary>
    /// Shows an OK window with a tired animation; pressing OK runs the optional callback, which no
    /// caller here passes, and then closes the base UI.
    /// </summary>
    private void OnMarryRequestConflict(string message, Action callback = null)
    {
        var confirmWindow = AvatarConfirmWindow.GenerateOK(message, avatar, AnimationRequest.Avatar.Tired());
        confirmWindow.onOK = (d) =>
        {
            if (callback != null)
            {
                callback();
            }
            this.navigation.BaseUI.Close();
        };
    }
    #endregion
}
