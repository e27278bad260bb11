/*
 * Shows the player's avatar on the left and a scrollable list of NPC marriage candidates on the
 * right, then runs the proposal flow for the candidate the player picks. Initialize or
 * InitializeForTutorial loads the candidates asynchronously, and a loading icon stands in for the
 * list until RightContentsSet builds one item per candidate. Picking a candidate stores it in
 * selectedAvatar, which each later step reads. OnProposal opens the approach window;
 * OnProposalConfirmed checks house capacity and opens a ring window; OnRingSelected sends the
 * proposal and starts a success or fail sequence before closing the navigation's base UI. In
 * tutorial mode the expiry check and the server request are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;
using UniRx;
using UniPromise;

public class BringFriendView : BaseUI
{
    [SerializeField]
    UIAvatarView avatarView;
    [SerializeField]
    GameObject familyHeadIcon;
    [SerializeField]
    GameObject konkatuIcon;
    [SerializeField]
    UIAvatarNameView avatarNameView;
    [SerializeField]
    Prefab bringFriendItemPrefab;
    [SerializeField]
    UIGrid contentsGrid;
    [SerializeField]
    UIScrollView scrollView;
    [SerializeField]
    UIScrollBar scrollBar;
    [SerializeField]
    Transform loadingIconRoot;
    [SerializeField]
    UILabel myHouseCapacity;
    /// <summary>
    /// Set only by Initialize and left unset by InitializeForTutorial; TryProposal and
    /// OnRingSelected return in tutorial mode before they reach it.
    /// </summary>
    NpcSpouseScheduleModel schedule;
    AvatarModel myAvatar;
    /// <summary>
    /// Candidates in display order; item indices and the detail view's index both refer to
    /// positions in this list.
    /// </summary>
    List<NpcAvatarModel> npcAvatars;
    /// <summary>
    /// Candidate being proposed to. It is set by OnProposal, cleared by the approach window's
    /// cancel, and read by OnProposalConfirmed, OnRingSelected and the result sequences.
    /// </summary>
    NpcAvatarModel selectedAvatar;
    /// <summary>
    /// Each window is opened only while its field tests null, so repeated taps do not stack
    /// duplicates.
    /// </summary>
    ProposeApproachWindow approachWindow;
    SelectRingWindow ringWindow;
    RetirableAvatarListWindow retirableAvatarListWindow;

    /// <summary>
    /// Hides the list and shows a loading icon while candidates are requested. The left side is
    /// filled at once, because it needs only the player's avatar.
    /// </summary>
    public void Initialize(AvatarModel avatar, NpcSpouseScheduleModel schedule)
    {
        this.schedule = schedule;
        myAvatar = avatar;
        var loadingIcon = LoadingIcon.InstantiateTo(loadingIconRoot.gameObject);
        scrollView.gameObject.SetActive(false);
        scrollBar.gameObject.SetActive(false);
        // The Done handlers are chained so npcAvatars is assigned before RightContentsSet reads
        // it; a failure only removes the icon, and a conflict closes the view.
        schedule.Candidates()
            .Done(npc =>
                {
                    npcAvatars = Sort(npc);
                })
            .Done(_ => loadingIcon.Destroy())
            .Done(_ => RightContentsSet())
            .Fail(_ => loadingIcon.Destroy())
            .Conflict(OnCandidatesRequestConflict)
            .AddTo(this);
        LeftContentsSet();
    }

    /// <summary>
    /// Same as Initialize except that tutorial candidates keep their given order (no Sort), there
    /// is no conflict handler, and schedule stays unset.
    /// </summary>
    public void InitializeForTutorial(AvatarModel avatar)
    {
        myAvatar = avatar;
        var loadingIcon = LoadingIcon.InstantiateTo(loadingIconRoot.gameObject);
        scrollView.gameObject.SetActive(false);
        scrollBar.gameObject.SetActive(false);
        TutorialModel.SpouseAvatarCandidates()
            .Done(npc =>
                    npcAvatars = new List<NpcAvatarModel>(npc))
            .Done(_ => loadingIcon.Destroy())
            .Done(_ => RightContentsSet())
            .Fail(_ => loadingIcon.Destroy())
            .AddTo(this);
        LeftContentsSet();
    }

    /// <summary>
    /// Returns a new list without touching the input: new comers first in their original order,
    /// then the rest by name. Example: [Cara, Bea(new), Al, Dan(new)] gives newComers [Bea, Dan],
    /// the rest sorted to [Al, Cara], and the result [Bea, Dan, Al, Cara].
    /// </summary>
    List<NpcAvatarModel> Sort(List<NpcAvatarModel> npcs)
    {
        List<NpcAvatarModel> copy = new List<NpcAvatarModel>(npcs);

        List<NpcAvatarModel> newComers = copy.FindAll(n => n.IsNewComer);
        copy.RemoveAll(n => newComers.Contains(n));

        copy.Sort((a, b) => string.Compare(a.name, b.name));

        copy.InsertRange(0, newComers);

        return copy;
    }

    /// <summary>
    /// Handles a conflict while loading candidates: after the player acknowledges the message, the
    /// whole base UI closes.
    /// </summary>
    void OnCandidatesRequestConflict(string message)
    {
        var window = ConfirmWindow.GenerateOK (message);
        window.onOK = _ =>
        {
            navigation.BaseUI.Close();
        };
    }

    void RightContentsSet()
    {
        for(int i = 0; i < npcAvatars.Count; i++)
        {
            NpcAvatarModel avatar = npcAvatars[i];
            BringFriendItem item = contentsGrid.gameObject.InstantiateTo<BringFriendItem>(bringFriendItemPrefab);
            // Prefixes each item's name with its zero-padded index (index 7 gives "0007"), so
            // ordering the children by name matches npcAvatars for up to 9999 items.
            item.gameObject.name = i.ToString("D4") + item.gameObject.name;
            item.Initialize(avatar, i);
            item.onProposal = OnProposal;
            item.onDetailButton = OnDetail;
            item.onPreviewDefaultCostume = OnPreviewDefaultCostume;
        }
        // Lays out the new children, then shows the scroll view and bar that Initialize hid and
        // scrolls back to the start.
        contentsGrid.repositionNow = true;
        scrollView.gameObject.SetActive(true);
        scrollBar.gameObject.SetActive(true);

        scrollView.ResetPosition();
    }

    void LeftContentsSet()
    {
        avatarView.Load(myAvatar);
        avatarView.Flip = true;
        avatarNameView.Initialize(myAvatar);

        familyHeadIcon.SetActive(myAvatar.IsHead);
        konkatuIcon.SetActive(myAvatar.MarriageActivity);
        UpdateCapacityLabel();
    }

    /// <summary>
    /// Shows the worker count against house capacity and switches to the "full" format once the
    /// count reaches the limit. When the house is expanded, the bonus is added for the full check
    /// and shown as a separate figure. Example: capacity 10, bonus 5, count 15 → full format, since
    /// 15 &gt;= 15; count 12 → plain "12". Unexpanded, capacity 10 and count 10 → full format.
    /// </summary>
    void UpdateCapacityLabel()
    {
        int count = SingletonBehaviour<AvatarManager>.Instance.Workers.Count;
        int capacity = SingletonBehaviour<FacilityManager>.Instance.MyHouse.Model.Capacity;

        if(Game.User.IsHouseExpanded)
        {
            int addCapacity = Game.Mst.Config.HouseBonusExpansion.amount;
            int expandedCapacity = capacity + addCapacity;

            string currentCount = count >= expandedCapacity ? Localization.Format("BringFriendView.MyHouseFullCount", count) : count.ToString();

            myHouseCapacity.text = Localization.Format("BringFriendView.MyHouseExpandedCount", currentCount, capacity, addCapacity);
        }
        else
        {
            string currentCount = count >= capacity ? Localization.Format("BringFriendView.MyHouseFullCount", count) : count.ToString();

            myHouseCapacity.text = Localization.Format("BringFriendView.MyHouseCount", currentCount, capacity);
        }
    }

    /// <summary>
    /// Callback handed to the expansion window. The effect and animator on the label are both
    /// optional, and the label is refreshed to show the new capacity.
    /// </summary>
    void PlayExpandAnimation()
    {
        var effect = myHouseCapacity.GetComponent<Effect>();
        var anim = myHouseCapacity.GetComponent<Animator>();

        if(effect != null)
        {
            effect.Show();
        }

        if(anim != null)
        {
            anim.enabled = true;
        }
        UpdateCapacityLabel();
    }

    /// <summary>
    /// Always allows the proposal in the tutorial. Otherwise an expired schedule blocks it and
    /// shows the time-limit window, which closes the view.
    /// </summary>
    bool TryProposal(NpcAvatarModel model)
    {
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            return true;
        }

        if(schedule.IsExpired)
        {
            FriendTimeLimitOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reached from list items and from the detail view's OK button.
    /// </summary>
    void OnProposal(NpcAvatarModel npcAvatar)
    {
        selectedAvatar = npcAvatar;

        if(TryProposal(selectedAvatar) == false)
        {
            return;
        }

        if(approachWindow == null)
        {
            approachWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("AvatarListProposeWindow");
            approachWindow.Initialize(myAvatar, selectedAvatar);
            approachWindow.SetProposeView();
            approachWindow.onOK = OnProposalConfirmed;
            approachWindow.onCancel = a => selectedAvatar = null;
        }
    }

    /// <summary>
    /// Three outcomes. If the house is full and expandable, the player is offered expansion. If it
    /// is full and not expandable, the butler offers a list of workers to retire. Otherwise a ring
    /// window opens. Neither full-house branch continues the proposal.
    /// </summary>
    void OnProposalConfirmed(AvatarModel avatarModel)
    {
        if(SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver)
        {
            if(SingletonBehaviour<FacilityManager>.Instance.MyHouse.IsExpandable)
            {
                string message = Localization.Get("BringFriendView.MyHouseCapacityOver.Expandable.ConfirmExpand");
                string subMessage = Localization.Get("BringFriendView.MyHouseCapacityOver.Expandable.AvatarMessage");
                var confirm = ConfirmAvatarCommentWindow.GenerateYesNo(message, avatarModel, subMessage);
                confirm.onOK = _ =>
                {
                    var expandWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<InventoryExtensionWindow>();
                    expandWindow.Initialize(SingletonBehaviour<FacilityManager>.Instance.MyHouse.Model, PlayExpandAnimation);
                };
            }
            else
            {
                string message = Localization.Get("BringFriendView.MyHouseCapacityOver.UnExpandable.ButlerMessage");

                AvatarConfirmWindow confirm = AvatarConfirmWindow.GenerateYesNoAsButler(message);
                confirm.onOK = _ =>
                {
                    if(retirableAvatarListWindow == null)
                    {
                        retirableAvatarListWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<RetirableAvatarListWindow>();
                        // Retire candidates are workers that can retire and are not hesitant
                        // proposals, excluding the player's own avatar, sorted by birthday with
                        // the head moved to the front.
                        AvatarCollection retirableAvatarCollection = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(avatar => avatar.CanRetire);
                        retirableAvatarCollection = retirableAvatarCollection.FindAll(avatar => !Game.User.Proposals.Hesitant(avatar));
                        retirableAvatarCollection.Remove(myAvatar);
                        retirableAvatarCollection.SortBirthday(false);
                        retirableAvatarCollection.HeadToFirst();
                        // The label is refreshed when the list closes, since retiring changes the
                        // worker count.
                        retirableAvatarListWindow.OnDisappeared = () => UpdateCapacityLabel();
                        retirableAvatarListWindow.Initialize(retirableAvatarCollection);
                    }
                };
            }
        }
        else
        {
            if(ringWindow == null)
            {
                // The crystal cost depends on the candidate's relationship.
                int needCrystal = CrystalCalculator.ProposalNpc(selectedAvatar.relationship);

                if(SingletonBehaviour<TutorialManager>.Instance.InTutorial)
                {
                    ringWindow = OpenSelectTutorialRingWindow(needCrystal);
                }
                else
                {
                    MstItem ringItem = GetMstRingItem (selectedAvatar);
                    // GetHavingAmount returns -1 when no ring item exists or none is held, so the
                    // > 0 check covers both cases.
                    int havingAmount = GetHavingAmount(Game.User.Items, ringItem);

                    if(ringItem != null && havingAmount > 0)
                    {
                        ringWindow = OpenSelectItemRingWindow(needCrystal, ringItem, havingAmount);
                    }
                    else
                    {
                        ringWindow = OpenSelectCrystalRingWindow(needCrystal);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Payment is chosen by which callback is non-null: both null is a plain proposal, crystal for
    /// the expensive ring, item for a held ring. needAmount is the crystal cost for crystals and 1
    /// for an item.
    /// </summary>
    void OnRingSelected(int needAmount, Action<int,Vector3> applyCrystalMethod, Action<int,Vector3> applyItemMethod)
    {
        if(TryProposal(selectedAvatar) == false)
        {
            return;
        }

        bool useCrystal = applyCrystalMethod != null;
        bool useItem = applyItemMethod != null && !SingletonBehaviour<TutorialManager>.Instance.InTutorial;

        // In the tutorial nothing is sent. The expensive ring only shows a butler message, and the
        // plain ring runs the tutorial success sequence.
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            if(useCrystal)
            {
                List<string> messages = new List<string>();
                messages.Add(Localization.Get("Tutorial.BringFriend.Butler.ExpensiveRingMessage"));
                var message = SingletonBehaviour<UIManager>.Instance.GenerateUI<ButlerMessageWindow>();
                message.Initialize(messages, null);
                message.NoticeMessageMode = true;
                message.Open();
            }
            else
            {
                OnMarryRequestSuccsessForTutorial();
            }

            return;
        }

        // The checks run item first, then crystal; the shown callers never pass both callbacks.
        Promise<AvatarModel> promise = null;
        if(useItem)
        {
            promise = schedule.ProposeWithRing(selectedAvatar);
        }
        else if(useCrystal)
        {
            promise = schedule.ProposeWithCrystal(selectedAvatar);
        }
        else
        {
            promise = schedule.Propose(selectedAvatar);
        }

        promise
            .WithLock(UIManager.LockType.Transparent)
            .Done(avatar => 
            {
                // Payment is applied only after the request succeeds, with Vector3.zero as the
                // position.
                if (useItem)
                {
                    applyItemMethod.Invoke(needAmount, Vector3.zero);
                }

                if(useCrystal)
                {
                    applyCrystalMethod.Invoke(needAmount, Vector3.zero);
                }

                // The returned avatar's id decides the outcome: with an id the marriage succeeded,
                // and without one the fail sequence gets that avatar.
                if(avatar.id.HasValue)
                {
                    OnMarryRequestSuccsess(avatar);
                }
                else
                {
                    OnMarryRequestFail(avatar);
                }
            })
            .Conflict(OnMarryRequestConflict);
    }

    /// <summary>
    /// Tutorial ring window with no item option; its crystal choice only leads to the butler
    /// message in OnRingSelected.
    /// </summary>
    SelectRingWindow OpenSelectTutorialRingWindow(int needCrystal)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SelectRingWindow>();
        window.InitializeTutorial(needCrystal);
        window.onRing = () => OnRingSelected(needCrystal, null, null);
        window.onExpensiveRing = (applyCrystalMethod) => OnRingSelected(needCrystal, applyCrystalMethod, null);

        return window;
    }
    /// <summary>
    /// Item ring window. Choosing the item ring first asks for confirmation, naming the item, then
    /// proposes with an amount of 1.
    /// </summary>
    SelectRingWindow OpenSelectItemRingWindow(int needCrystal, MstItem ringItem, int havingAmount)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SelectRingWindow>();
        window.InitializeItem(ringItem, havingAmount);
        window.onRing = () => OnRingSelected(needCrystal, null, null);
        window.onItemRing = (applyItemMethod) => 
        {
            string message = Localization.Format("BringFriendView.UseItemRing.Message", ringItem.Name);
            var confirm = ConfirmWindow.GenerateYesNo(message);
            confirm.DescriptionLabel.color = Color.white;
            confirm.onOK = _ => OnRingSelected(1, null, applyItemMethod);
        };
        return window;
    }
    /// <summary>
    /// Crystal ring window. The expensive ring asks for confirmation showing the crystal cost
    /// before proposing.
    /// </summary>
    SelectRingWindow OpenSelectCrystalRingWindow(int needCrystal)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<SelectRingWindow>();
        window.InitializeCrystal(needCrystal);
        window.onRing = () => OnRingSelected(needCrystal, null, null);
        window.onExpensiveRing = (applyCrystalMethod) => 
        {
            string message = Localization.Format("BringFriendView.UseExpensiveRing.Message", needCrystal);
            var confirm = ConfirmWindow.GenerateYesNo(message);
            confirm.onOK = _ => OnRingSelected(needCrystal, applyCrystalMethod, null);
        };
        return window;
    }

    /// <summary>
    /// Maps the candidate's relationship to a ring keyword among the master ring items; several
    /// relationships share a keyword. Returns null when no ring item has that keyword or the
    /// relationship is not listed.
    /// </summary>
    MstItem GetMstRingItem (NpcAvatarModel avatar)
    {
        var RingItems = Game.Mst.Items.FindAll(i => i.IsRingItem);
        switch (avatar.relationship) 
        {
        case NpcAvatarModel.Relationship.dreamboat:

            return RingItems.Find(m => m.Keyword == "dreamboat_ring");

        case NpcAvatarModel.Relationship.weirdo:

            return RingItems.Find(m => m.Keyword == "attractive_ring");

        case NpcAvatarModel.Relationship.attractive:

            return RingItems.Find(m => m.Keyword == "attractive_ring");

        case NpcAvatarModel.Relationship.pleasing:

            return RingItems.Find(m => m.Keyword == "pleasing_ring");

        case NpcAvatarModel.Relationship.unsavory:

            return RingItems.Find(m => m.Keyword == "unsavory_ring");

        case NpcAvatarModel.Relationship.newComer:

            return RingItems.Find(m => m.Keyword == "attractive_ring");

        case NpcAvatarModel.Relationship.intelligent:

            return RingItems.Find(m => m.Keyword == "speciality_ring");

        case NpcAvatarModel.Relationship.vital:

            return RingItems.Find(m => m.Keyword == "speciality_ring");

        case NpcAvatarModel.Relationship.charming:

            return RingItems.Find(m => m.Keyword == "speciality_ring");

        default:
            Debug.Log ("relationship is not found");
            return null;
        }
    }

    /// <summary>
    /// Returns -1 when there is no master item or the player holds none of it; otherwise returns
    /// the held amount, which may be 0.
    /// </summary>
    int GetHavingAmount (ItemCollection items, MstItem targetMstItem)
    {
        if (targetMstItem == null) 
        {
            return -1;
        }

        int amount = -1;
        var havingItem = items.FindByMstID (targetMstItem.Id);
        if (havingItem != null) 
        {
            amount = havingItem.amount;
        }
        
        return amount;
    }

    void OnMarryRequestSuccsessForTutorial()
    {
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTutorialMarriageSuccess>();
        // The tutorial sequence receives the candidate's position in npcAvatars.
        sequence.Initialize(myAvatar,selectedAvatar,npcAvatars.IndexOf(selectedAvatar));
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        navigation.BaseUI.Close();
    }

    /// <summary>
    /// Starts the success sequence with the spouse and the selected NPC's rank points, then closes
    /// the base UI.
    /// </summary>
    void OnMarryRequestSuccsess(AvatarModel spouse)
    {
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarriageSuccess>();
        sequence.Initialize(myAvatar,spouse,selectedAvatar.MarriageRankPoint());
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        navigation.BaseUI.Close();
    }

    void OnMarryRequestFail(AvatarModel newAvatar)
    {
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarriageFail>();
        sequence.Initialize(myAvatar,newAvatar);
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        navigation.BaseUI.Close();
    }

    /// <summary>
    /// Closes any open ring window before showing the conflict message; OK closes the whole view.
    /// </summary>
    void OnMarryRequestConflict(string message)
    {
        if(ringWindow != null)
        {
            ringWindow.Close();
        }

        ConfirmWindow confirm = ConfirmWindow.GenerateOK(message);
        confirm.onOK = _ =>  navigation.BaseUI.Close();
    }

    /// <summary>
    /// Opens a detail view over all candidates, starting at index. Its OK button casts the avatar
    /// back and re-enters OnProposal; the view is pushed as a child of the navigation's base UI.
    /// </summary>
    void OnDetail(int index)
    {
        var detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>();
        detailView.Initialize(new AvatarCollection(npcAvatars.Select(a => (AvatarModel)a)), index, Localization.Get("ProposeApproachWindow.Propose.OK"), avatar => OnProposal(avatar as NpcAvatarModel));
        detailView.AbilityWidget.ClarifyingAvatar = myAvatar;
        navigation.BaseUI.AddChild(detailView);
        navigation.PushUI(detailView);
    }

    void OnPreviewDefaultCostume(NpcAvatarModel npcAvatar)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarDefaultCostumeWindow>();
        window.Initialize(npcAvatar, Theme);
    }

    /// <summary>
    /// Shown when the schedule has expired; closing the comment window closes the whole view.
    /// </summary>
    void FriendTimeLimitOver()
    {
        AvatarCommentWindow avatarComment = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>();
        avatarComment.Initialize(myAvatar,
                                 Localization.Get("SequenceBringFriend.FriendTimeLimitOver.Message"), 
                                 Localization.Get("SequenceBringFriend.FriendTimeLimitOver.SubMessage"),
                                 AnimationRequest.Avatar.Idle());
        avatarComment.onClose = () => navigation.BaseUI.Close();
    }
}
