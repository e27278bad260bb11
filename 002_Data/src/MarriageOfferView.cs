/*
 * Lists marriage proposals offered to one avatar, with the avatar on the left and one
 * OfferAvatarItem per proposal on the right. It runs the accept, reject, reject-all and block
 * flows for those proposals. Initialize picks the offered proposals from the user's proposal
 * store, then loads friend data before building the right side and setting up reject-all. Accept
 * and reject go through confirm windows and lock the UI around server calls. On a conflict they
 * show an avatar comment window and then drop the proposal. After server changes, RefreshView
 * reloads the proposals, rebuilds both sides and backs out when none remain.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

public class MarriageOfferView : BaseUI
{
    private AvatarModel avatarModel;
    private List<ProposalModel> proposalModels = new List<ProposalModel>();
    private List<FriendModel> friendModels = new List<FriendModel>();

    [SerializeField] private float avatarScale = 1.5f;
    [SerializeField] private UIGrid grid;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private Prefab uiAvatarPrefab;
    [SerializeField] private GameObject uiAvatarPos;
    [SerializeField] private UILabel avatarAgeLabel;
    [SerializeField] private UILabel avatarNameLabel;
    [SerializeField] private GameObject avatarMaleIcon;
    [SerializeField] private GameObject avatarFemaleIcon;
    [SerializeField] private GameObject offerAvatarContentsObj;
    [SerializeField] private GameObject offerAvatarItemPrefab;
    [SerializeField] private GameObject loadingIcon;
    [SerializeField] private UIButton rejectAllButton;
    /// <summary>
    /// Blocks a second accept from starting while one is running; it is reset in the tutorial
    /// callback, after either accept outcome and on conflict.
    /// </summary>
    private bool isAccept = false;
    private LoadingIcon loading;

    /// <summary>
    /// OnDetail opens the detail view only while this field is null.
    /// </summary>
    private AvatarWidgetView marriageDetailView;

    public void Initialize(AvatarModel avatar) {
        avatarModel = avatar;
        proposalModels = Game.User.Proposals.SelectOfferedModels(avatar);
        // Reject-all stays disabled until friend loading ends and SetRejectAllButton decides.
        rejectAllButton.isEnabled = false;

        SetLeftContents();

        StartLoading();
        
        // The chained steps run after friends load: the loading icon goes, offer items are built
        // with friend data in place, then reject-all is set.
        LoadFriends().Done(_ => EndLoading())
            .Done(_ => SetRightContents())
            .Done(_ => SetRejectAllButton());
    }

    private Promise<Unit> LoadFriends () {
        // In the tutorial no friend request is made and friendModels stays empty, so every item
        // gets null friend entries.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
            return new ResolvedPromise<Unit>(Unit.Default);
        } else {
            return ProposalModel.FriendsFor(avatarModel)
                .Done(f => this.friendModels = f)
                .AsUnit()
                .AddTo(this);
        }
    }

    private void StartLoading () {
        // The null check keeps repeated starts from adding a second icon; EndLoading clears the
        // children and the field so the next start makes a fresh one.
        if (loading == null) {
            loading = LoadingIcon.InstantiateTo(loadingIcon);
        }
    }

    private void EndLoading () {
        if (loading != null) {
            Util.DeleteAllChildren(loadingIcon.transform);
            loading = null;
        }
    }

    private void RefreshView() {
        rejectAllButton.isEnabled = false;
        StartLoading();
        SingletonBehaviour<AvatarEventChecker>.Instance.ReloadProposal(delegate(ProposalCollection collection) {
            // The reload is asynchronous; if the view was destroyed in the meantime, the callback
            // returns before touching any widget.
            if (AlreadyDestroyed()) return;
            EndLoading();
            proposalModels = collection.SelectOfferedModels(avatarModel);
            // Old offer items are deleted first because SetRightContents only appends.
            Util.DeleteAllChildren(offerAvatarContentsObj.transform);
            SetLeftContents();
            SetRightContents();
            SetRejectAllButton();
            // When no offers remain after the reload, the view navigates back by itself.
            if (proposalModels.Count <= 0) {
                OnBackButton();
            }
        });
    }

    private void SetRejectAllButton() {
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
            rejectAllButton.isEnabled = false;
        } else {
            // Enabled only while at least one proposal is still pending; if every proposal is
            // already answered, it stays off.
            rejectAllButton.isEnabled = proposalModels.Exists(p => p.Pending);
        }
    }

    private void SetLeftContents()
    {
        Util.DeleteAllChildren(uiAvatarPos.transform);
        var avatarPanel = Util.InstantiateTo<AvatarPanel>(uiAvatarPos, uiAvatarPrefab);
        avatarPanel.Initialize(avatarModel, proposalModels, true, AnimationRequest.Avatar.Idle());
        avatarPanel.SetScale(avatarScale);

        avatarAgeLabel.text = AvatarDecorator.AgeText(avatarModel);
        avatarNameLabel.text = avatarModel.name;
        avatarMaleIcon.SetActive(avatarModel.IsMale);
        avatarFemaleIcon.SetActive(avatarModel.IsFemale);
    }

    private void SetRightContents() {
        // One item is built per proposal, in proposalModels order.
        foreach (var proposal in proposalModels) {
            var offerAvatarItem = Util.InstantiateTo<OfferAvatarItem>(offerAvatarContentsObj, offerAvatarItemPrefab);
            // A sender can match as real and as game friend separately; either lookup is null when
            // there is no match.
            var friend = friendModels.Find(f => f.User.Id == proposal.fromAvatar.user.id && f.Category == FriendCategory.real);
            var bestFriend = friendModels.Find(f => f.User.Id == proposal.fromAvatar.user.id && f.Category == FriendCategory.game);
            offerAvatarItem.Initialize(proposal, friend, bestFriend, this.navigation);
            offerAvatarItem.onDetail = OnDetail;
            // Items pass no follow-up action; the detail view is given OnAccept and OnReject
            // directly and can supply its own.
            offerAvatarItem.onAccept = p => OnAccept(p, null);
            offerAvatarItem.onReject = p => OnReject(p, null);
            offerAvatarItem.onBlock = OnBlock;
        }
        grid.repositionNow = true;
        scrollView.ResetPosition();
    }

    public void OnBackButton()
    {
        if (navigation != null) navigation.Back(true);
    }

    private void OnDetail (ProposalModel proposal) {
        if (marriageDetailView != null) return;

        marriageDetailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>("AvatarWidgetView");
        marriageDetailView.InitializeForMarriageOffer(
            proposalModels,
            proposalModels.FindIndex(p => p.id == proposal.id),
            OnAccept,
            OnReject);
        navigation.BaseUI.AddChild(marriageDetailView);
        navigation.PushUI(marriageDetailView);
    }

    private void OnAccept(ProposalModel proposal, Action onHesitant) {
        // flow is the final yes/no step; it runs either directly or after the butler's extra
        // confirm below.
        Action flow = () => {
            var comment = Localization.Format("MarriageOfferView.AcceptConfirm", avatarModel.name);
            var acceptConfirm = ConfirmWindow.GenerateYesNo(comment, "ProposeAcceptWindow");
            GameObject.Destroy(acceptConfirm.OkButton.GetComponent<UIButtonSe>());
            acceptConfirm.onOK = d => OnAcceptOK(proposal, onHesitant);
        };

        var shoppingCarts = IngameController.Instance.ShoppingCarts;
        // True when any shopping cart entry targets this avatar.
        var topCostumeSelected = Array.Exists(shoppingCarts, c => c.avatarId == avatarModel.id);
        var mst = Model.MstProduct.FindByMstCostume(avatarModel.costume.Mst);

        // A disposable top costume stops the accept with a butler message and is checked first; a
        // cart holding this avatar stops it next; only otherwise does the accept go on.
        if (mst.IsDisposable) {
            var butlerMessage = Localization.Get("MarriageOfferView.TopCostume.ButlerMessage");
            var suppliment = Localization.Get("MarriageOfferView.TopCostume.ButlerMessage.Supplement");

            ButlerMessagePopup.Generate(butlerMessage, null, suppliment);
        } else if (topCostumeSelected) {
            var butlerMessage = Localization.Get("MarriageOfferView.Shopping.ButlerMessage");
            var suppliment = Localization.Get("MarriageOfferView.Shopping.ButlerMessage.Supplement");

            ButlerMessagePopup.Generate(butlerMessage, null, suppliment);
        } else {
            var workers = SingletonBehaviour<AvatarManager>.Instance.Workers;
            // Only workers whose proposal state is not hesitant are counted.
            var requiredWorkers = workers.FindAll(m => !Game.User.Proposals.Hesitant(m));
            // With fewer than six such workers, e.g. five, the butler asks for an extra yes before
            // flow; with six or more, flow runs at once.
            if (requiredWorkers.Count < 6) {
                var comment = Localization.Get("MarriageOfferView.Marry.ButlerConfirm");
                var okWindow = AvatarConfirmWindow.GenerateYesNoAsButler(comment);
                okWindow.onOK = _ => flow();
            } else {
                flow();
            }
        }
    }

    private void OnAcceptOK(ProposalModel proposal, Action onHesitant) {
        if (isAccept) return;
        isAccept = true;
        // In the tutorial a step is completed and a scripted marriage runs; when it is done the
        // base UI closes and the marry sequence starts with the tutorial rank point.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
            SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
            
            TutorialModel.AuntMarriage(avatarModel).WithLock().Done(_ => {
                navigation.BaseUI.Close();
                var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarry>();
                sequence.Initialize(avatarModel, TutorialModel.marryRankPoint);
                SingletonBehaviour<SequenceManager>.Instance.StartSequence();
                isAccept = false;
            }).AddTo(this);

        } else {
            // This lock is released in the Done callback or in OnConflict.
            SingletonBehaviour<UIManager>.Instance.Lock();
            proposal.Accept().Done(newProposal => {
                SingletonBehaviour<UIManager>.Instance.Unlock();
                // The marrying avatar is looked up among workers by toAvatarId; List.Find yields
                // null if none matches.
                var avatar = SingletonBehaviour<AvatarManager>.Instance.Workers.Find(m => m.id == proposal.toAvatarId);
                // A compatibility of zero or more counts as success: the marriage sequence starts,
                // the proposal is marked Accepted and the base UI closes. A negative value shows
                // the avatar's refusal; when that window closes, onHesitant runs, the list
                // refreshes and the AvatarRebel supplemental tutorial is queued.
                if (proposal.compatibility >= 0) {
                    var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceProposalMarry>();
                    sequence.Initialize(avatar, newProposal);
                    SingletonBehaviour<SequenceManager>.Instance.StartSequence();
                    proposal.state = ProposalModel.State.Accepted;
                    navigation.BaseUI.Close();
                    isAccept = false;
                } else {
                    var avatarComment = Localization.Get("MarriageOfferView.ProblemAvatarComment");
                    var windowComment = Localization.Get("MarriageOfferView.ProblemWindowComment");
                    var commentWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
                    commentWindow.Initialize(avatar, avatarComment, windowComment, AnimationRequest.Avatar.Hate());
                    commentWindow.onClose = () => {
                        if (onHesitant != null) onHesitant();
                        RefreshView();
                        isAccept = false;
                        SingletonBehaviour<TutorialManager>.Instance.Insert (SupplementalTutorialModel.Categories.AvatarRebel);
                    };
                }
            }).Conflict(err => {
                // On conflict, the proposal is dropped once the comment window has disappeared.
                OnConflict(proposal, err, AnimationRequest.Avatar.Hate(), () => RemoveAndCheckProposals(proposal));
                isAccept = false;
            }).AddTo(this);
        }
    }

    private void RemoveAndCheckProposals(ProposalModel proposal) {
        // The match is made by sender avatar id, not by proposal id, so the first proposal from
        // the same sender is the one removed.
        var m = proposalModels.Find(model => model.fromAvatar.id == proposal.fromAvatar.id);
        if (m != null) {
            proposalModels.Remove(m);
            // The list is rebuilt when proposals remain, otherwise the base UI is closed if there
            // is navigation; the store removal below happens in both cases.
            if (proposalModels.Count > 0) {
                Util.DeleteAllChildren(offerAvatarContentsObj.transform);
                SetRightContents();
                SetRejectAllButton();
            } else if (navigation != null) {
                navigation.BaseUI.Close();
            }
            Game.User.Proposals.Remove(m);
        }
    }

    private void OnReject(ProposalModel proposal, Action onSuccess) {
        var comment = Localization.Get("MarriageOfferView.RejectConfirm");
        // The reject window supplies an optional error_id, which is passed to the server along
        // with the reject.
        OpenProposeRejectWindow(comment, (error_id) => {
            SingletonBehaviour<UIManager>.Instance.Lock();
            proposal.Reject(error_id)
                .Done(model => {
                    if (onSuccess != null) onSuccess();
                    OnRejectSuccess(model);
                })
                .Conflict(err => OnConflict(proposal, err, AnimationRequest.Avatar.Idle(), () => RemoveAndCheckProposals(proposal)));
        });
    }

    private void OnBlock(ProposalModel proposal) {
        OpenBlockWindow(proposal);
    }

    private void OpenProposeRejectWindow(string message, Action<int?> onReject) {
        var proposeRejectWindow = ConfirmWindow.GenerateYesNo(message, "ProposeRejectWindow") as ProposeRejectWindow;
        proposeRejectWindow.onReject = onReject;
    }

    private void OnRejectSuccess(ProposalResultPoint resultPoint) {
        // Unlock runs even when the view is already destroyed, so the lock taken before the
        // request is always released on success.
        SingletonBehaviour<UIManager>.Instance.Unlock();
        if (!AlreadyDestroyed()) {
            // Only one reward is shown: exp when it is non-zero, otherwise the rank point; e.g.
            // exp 10 and rankPoint 5 shows only the exp.
            if (resultPoint.exp != 0) {
                IngameController.Instance.AddExp(resultPoint.exp, Vector3.zero, IconLauncher.Type.Popup);
            } else if (resultPoint.rankPoint != 0) {
                IngameController.Instance.AddRankPoint(resultPoint.rankPoint, Vector3.zero, IconLauncher.Type.Popup);
            }
            RefreshView();
        }
    }

    private void OnConflict(ProposalModel proposal, string err, AnimationRequest animRequest, Action onOk = null) {
        SingletonBehaviour<UIManager>.Instance.Unlock();
        var avatar = SingletonBehaviour<AvatarManager>.Instance.Workers.Find(m => m.id == proposal.toAvatarId);
        // The split error must supply both the avatar's line and the window text under the two
        // keys read below.
        var format = ProposalModel.ErrorMassageSplit(err);
        var commentWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
        commentWindow.Initialize(avatar, format["AvatarComment"], format["WindowComment"], animRequest);
        // onOk runs when the comment window disappears, not when it opens.
        commentWindow.OnDisappeared = () => {
            if (onOk != null) onOk();
        };
    }

    private void OpenBlockWindow(ProposalModel proposal) {
        var comment = Localization.Format("Common.BlockConfirm", proposal.fromAvatar.user.nickname);
        var blockWindow = ColorMessageConfirmWindow.GenerateYesNo(comment);
        // The block request runs under a lock and refreshes the list once it is done.
        blockWindow.onOK = _ => Api.ProposalBlockUserApi.Block(proposal.fromAvatar.user.id)
            .WithLock()
            .Done(u => RefreshView())
            .AddTo(this);
    }

    public void OnRejectAllButton() {
        // An avatar with marriage activity cannot reject all; a butler message is shown and no
        // request is sent.
        if (avatarModel.MarriageActivity) {
            var message = Localization.Get("MarriageOfferView.ButlerMessage.CannotRejectAll");
            ButlerMessagePopup.Generate(message);
            return;
        }
        var rejectAllComment = Localization.Get("MarriageOfferView.RejectAllConfirm");
        OpenProposeRejectWindow(rejectAllComment, (error_id) => {
            SingletonBehaviour<UIManager>.Instance.Lock();
            var ids = new List<int>();
            foreach (var p in proposalModels) {
                // Only pending proposals contribute their sender avatar ids.
                if (p.Pending) ids.Add(p.fromAvatarId);
            }
            // The first proposal makes the call and is the one dropped on conflict; at least one
            // proposal must exist, and the button is only enabled while one is pending.
            var proposal = proposalModels[0];
            proposal.RejectAll(ids, error_id)
                .Done(result => OnRejectSuccess(result))
                .Conflict(err => OnConflict(proposal, err, AnimationRequest.Avatar.Idle(), () => RemoveAndCheckProposals(proposal)));
        });
    }
}
