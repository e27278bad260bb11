/*
 * Lists avatars in a recycling scroll view so the player can pick up to a set number of them, and
 * reports the choice through onDecide when the window disappears. One of the ReceiveSettings
 * methods runs before the window opens. Each fills the avatar list and the selection limit, and
 * sets whether proposal events are checked and proposal icons shown. On appear the window may
 * reload proposals and run pending avatar events and close, or else it builds the items with the
 * first avatar preselected. When a facility is set and a chosen avatar is stuck in a rut there, a
 * warning is shown instead and onDecide is not fired.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AvatarSelectWindow : WindowUI
{
    #region [Property & Field] Sound
    public string decideButtonSe = "se_common_decide";
    #endregion

    #region [Property & Field] Unity
    [SerializeField]
    private UILabel titleNameLabel;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private UIRollScrollView scrollView;

    [SerializeField]
    private GameObject loadingIcon;

    [SerializeField]
    private GameObject maxAvatarRoot;

    [SerializeField]
    private UILabel maxAvatarLabel;
    #endregion

    #region [Properties] Private
    /// <summary>
    /// Selection limit; SettingsCommon keeps it at least 1.
    /// </summary>
    private int selectCountMax;
    private DisplayNumType displayNumType;
    /// <summary>
    /// When set, OnAppear reloads proposals and runs pending avatar events before building items.
    /// </summary>
    private bool checkProposal;
    /// <summary>
    /// When set, OnAppear reloads proposals and items show proposal icons.
    /// </summary>
    private bool useProposal;
    private Model.MstFacility facility;
    /// <summary>
    /// Set to true by OnDecideButton only when no warning is shown; OnDisappear fires onDecide only
    /// while it is true.
    /// </summary>
    private bool decide;
    /// <summary>
    /// Animation to use for each avatar; entries take priority over the default tired animation in
    /// InitItem.
    /// </summary>
    private Dictionary<AvatarModel, AnimationRequest> animationDictionary;
    /// <summary>
    /// Copy of the caller's list, so the RemoveAll in EventCheck and the tutorial reordering do not
    /// change that list.
    /// </summary>
    private List<AvatarModel> avatarModels = new List<AvatarModel>();
    protected List<AvatarSelectItem> itemList = new List<AvatarSelectItem>();
    protected List<AvatarModel> selectAvatars = new List<AvatarModel>();
    #endregion
    #region [Properties] Public
    public Action<List<AvatarModel>> onDecide;
    /// <summary>
    /// True once the selected count reaches the limit; with a limit of 3 and 3 selected it is true,
    /// and with 2 selected it is false.
    /// </summary>
    public bool IsSelectMax
    {
        get { return selectAvatars.Count < selectCountMax ? false : true; }
    }
    private int maxAvatar;
    #endregion

    #region [Public Methods] Unity
    /// <summary>
    /// Proposal events are checked only when the user's own avatar is hesitant, and proposal icons
    /// are not shown.
    /// </summary>
    public void ReceiveSettings(string title, DisplayNumType numType, List<AvatarModel> sortedList = null, Model.MstFacility mstFacility = null, int selectCount = 1)
    {
        facility = mstFacility;
        SettingsCommon(title, numType, sortedList, selectCount);

        var proposal = Game.User.Proposals;
        checkProposal = proposal.IsMyAvatarHesitant();
        useProposal = false;
    }

    /// <summary>
    /// Always shows proposal icons, and checks events only at home.
    /// </summary>
    public void ReceiveSettingsProposal(string title, DisplayNumType numType, List<AvatarModel> sortedList = null, Model.MstFacility mstFacility = null, int selectCount = 1)
    {
        facility = mstFacility;
        SettingsCommon(title, numType, sortedList, selectCount);

        /// 出動中・訓練中は表示を変えてあるのでチェックされない
        bool inHome = SceneContext.IsHome;
        checkProposal = inHome;
        useProposal = true;
    }

    /// <summary>
    /// Neither checks events nor shows proposal icons.
    /// </summary>
    public void ReceiveSettingsWithoutEvent(string title, DisplayNumType numType, List<AvatarModel> sortedList = null, Model.MstFacility mstFacility = null, int selectCount = 1)
    {
        facility = mstFacility;
        SettingsCommon(title, numType, sortedList, selectCount);
        checkProposal = false;
        useProposal = false;
    }

    /// <summary>
    /// The facility is cleared, so FindBoredAvatar returns null and no rut warning can appear.
    /// </summary>
    public void ReceiveSettingsChangeClothes(string title, DisplayNumType numType, List<AvatarModel> sortedList = null, int selectCount = 1, bool forceAdultFlg = false)
    {
        SettingsCommon(title, numType, sortedList, selectCount);
        this.facility = null;
        this.checkProposal = false;
        this.useProposal = false;
    }

    /// <summary>
    /// Replaces any earlier dictionary with an idle animation for each avatar; Dictionary.Add
    /// throws if the list contains the same avatar twice.
    /// </summary>
    public void SetIdleAnimation(List<AvatarModel> avatars)
    {
        animationDictionary = new Dictionary<AvatarModel, AnimationRequest>();
        foreach (var avatar in avatars)
        {
            animationDictionary.Add(avatar, AnimationRequest.Idle());
        }
    }

    /// <summary>
    /// Keeps the caller's dictionary itself, not a copy.
    /// </summary>
    public void SetAnimationDictinary(Dictionary<AvatarModel, AnimationRequest> dictionary)
    {
        animationDictionary = dictionary;
    }

    /// <summary>
    /// Uses selectCountMax, so it must run after a ReceiveSettings call. Example: maxAvatar 10 and
    /// limit 3 give 10 - 3 + 1 = 8, shown with 10. This matches the OnTapAvatar formula with the
    /// one avatar that is preselected.
    /// </summary>
    public void SetMaxAvatar(int maxAvatar)
    {
        this.maxAvatar = maxAvatar;
        maxAvatarRoot.SetActive(true);
        int now = maxAvatar - selectCountMax + 1;
        int max = maxAvatar;

        maxAvatarLabel.text = Localization.Format("AvatarSelectWindow.MaxAvatarText", now, max);
    }

    void SettingsCommon(string title, DisplayNumType numType, List<AvatarModel> sortedList, int selectCount)
    {
        // A zero or negative count becomes a single selection.
        if (selectCount <= 0)
        {
            selectCount = 1;
        }

        // Without a caller's list, all current workers from AvatarManager are offered.
        List<AvatarModel> avatars = sortedList ?? SingletonBehaviour<AvatarManager>.Instance.Workers;

        avatarModels = new List<AvatarModel>(avatars);
        titleNameLabel.text = title;

        displayNumType = numType;
        selectCountMax = selectCount;
    }

    /// <summary>
    /// Runs the event checker, then drops avatars that are now in neither the workers nor the
    /// unworkers list. Returns true when the checker queued sequences, which are started here, and
    /// the caller then closes the window.
    /// </summary>
    bool EventCheck()
    {
        SingletonBehaviour<AvatarEventChecker>
            .Instance
            .CheckAllEvent(false, false);

        var workable = SingletonBehaviour<AvatarManager>.Instance.Workers;
        var unworkable = SingletonBehaviour<AvatarManager>.Instance.Unworkers;

        avatarModels.RemoveAll(m => !workable.Contains(m) && !unworkable.Contains(m));

        if (SingletonBehaviour<SequenceManager>.Instance.Empty)
        {
            return false;
        }

        SingletonBehaviour<SequenceManager>.Instance.StartSequence();
        return true;
    }

    /// <summary>
    /// Clears the spinner created in WillAppear and builds the items.
    /// </summary>
    void UpdateView()
    {
        Util.DeleteAllChildren(loadingIcon.transform);
        GenerateItem();
    }

    /// <summary>
    /// Ignored when nothing is selected. The window closes first, and the decision is reported
    /// later from OnDisappear.
    /// </summary>
    public void OnDecideButton()
    {
        if (selectAvatars.Count <= 0)
        {
            return;
        }

        Close();

        // With a warning, decide stays false, so onDecide is not fired; a comment window explains
        // why, and closing it inserts the rebel tutorial.
        var unhappyModel = FindBoredAvatar(selectAvatars);

        if (unhappyModel != null)
        {
            decide = false;

            var title = Localization.Get("AvatarSelectWindow.Mannerism.AvatarComment");
            var message = Localization.Get("AvatarSelectWindow.Mannerism.WindowComment");
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>(
                "AvatarCommentWindow",
                null);
            window.Initialize(unhappyModel,
                              title,
                              message,
                              AnimationRequest.Avatar.Tired());
            window.onClose = () =>
            {
                SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarRebel);
            };
        }
        else
        {
            if (decideButtonSe != string.Empty)
            {
                SingletonBehaviour<SoundManager>.Instance.PlaySound(decideButtonSe);
            }
            decide = true;
        }
    }

    /// <summary>
    /// Returns the first selected avatar that can begin work, does not already work at this
    /// facility and is stuck in a rut there; returns null when no facility is set.
    /// </summary>
    AvatarModel FindBoredAvatar(List<AvatarModel> avatars)
    {
        if (facility == null)
        {
            return null;
        }

        foreach (var model in avatars)
        {
            if (!model.CanBeginWork)
            {
                continue;
            }

            // すでに同じ施設で働いている
            if (CheckWorking(model, facility))
            {
                continue;
            }

            if (model.IsStuckInARutAt(facility))
            {
                return model;
            }
        }

        return null;
    }

    /// <summary>
    /// True only when the model has an id, can begin work, a facility is given, its avatar control
    /// is found, and that control's current facility has the same Id.
    /// </summary>
    bool CheckWorking(AvatarModel model, Model.MstFacility f)
    {
        if (model == null || !model.id.HasValue)
        {
            return false;
        }

        /// WORKING 以外の時は見なくて良い
        if (!model.CanBeginWork)
        {
            return false;
        }

        if (f == null)
        {
            return false;
        }

        var avatarControl = AvatarManager.Avatars.FindByID(model.id.Value);

        if (avatarControl == null)
        {
            return false;
        }

        if (avatarControl.Facility == null)
        {
            return false;
        }

        if (avatarControl.Facility.MstData.Id != f.Id)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The spinner added here is removed by UpdateView once the items are built.
    /// </summary>
    protected override void WillAppear()
    {
        LoadingIcon.InstantiateTo(loadingIcon);
    }

    /// <summary>
    /// With neither flag set, items are built at once. Otherwise they wait for the proposal reload,
    /// and AlreadyDestroyed stops the callback from touching a destroyed window. When checkProposal
    /// is set and EventCheck starts sequences, the window closes without building items.
    /// </summary>
    protected override void OnAppear()
    {
        if (checkProposal || useProposal)
        {
            SingletonBehaviour<AvatarEventChecker>
                .Instance
                .ReloadProposal(c =>
                {
                    if (!AlreadyDestroyed())
                    {
                        if (checkProposal)
                        {
                            if (EventCheck())
                            {
                                Close();
                            }
                            else
                            {
                                UpdateView();
                            }
                        }
                        else
                        {
                            UpdateView();
                        }
                    }
                });
        }
        else
        {
            UpdateView();
        }

        base.OnAppear();
    }

    /// <summary>
    /// Passes the selectAvatars list itself, not a copy.
    /// </summary>
    protected override void OnDisappear()
    {
        if (decide && onDecide != null)
        {
            onDecide.Invoke(selectAvatars);
        }

        base.OnDisappear();
    }

    protected override void WillDisappear()
    {
        // Removes the tutorial indicator that GenerateItem added.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            Tutorial.IndicatorFactory.Remove();
        }
        base.WillDisappear();
    }
    #endregion

    #region [Public Methods] Private
    /// <summary>
    /// Clears both lists; InitializeScrollView then preselects the first avatar again. In the
    /// tutorial, the head avatar is moved to index 0, the only row InitItem leaves enabled.
    /// </summary>
    protected virtual void GenerateItem()
    {
        itemList.Clear();
        selectAvatars.Clear();

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            var head = avatarModels.Find(a => a.IsHead);
            if (head != null)
            {
                avatarModels.Remove(head);
                avatarModels.Insert(0, head);
            }
        }

        InitializeScrollView();

        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            // The indicator is only added when at least one item exists.
            if (itemList.Count > 0)
            {
                Tutorial.IndicatorFactory.GenerateForUI(this.gameObject,new Vector2(0, -250),Indicator.Direction.Down, false,Indicator.LabelType.None);
            }
        }
    }

    /// <summary>
    /// Tapping a selected row deselects it only in multi-select, so a single selection can never
    /// become empty. Tapping an unselected row in single-select clears all others first, so the tap
    /// moves the selection. In multi-select it is added until the limit is reached, and later taps
    /// are ignored. Example: maxAvatar 10, limit 3, 2 selected gives 10 - 3 + 2 = 9.
    /// </summary>
    protected virtual void OnTapAvatar(AvatarSelectItem item)
    {
        if (item.IsSelect)
        {
            if (selectAvatars.Count > 0 && selectCountMax > 1)
            {
                item.Select(false);
                selectAvatars.Remove(item.avatar);
            }
        }
        else
        {
            if (selectCountMax == 1)
            {
                foreach (var i in itemList)
                {
                    i.Select(false);
                }
                selectAvatars.Clear();
            }

            if (!IsSelectMax)
            {
                item.Select(true);
                selectAvatars.Add(item.avatar);
            }
        }

        if (maxAvatarRoot.activeSelf)
        {
            int now = maxAvatar - selectCountMax + selectAvatars.Count;

            maxAvatarLabel.text = Localization.Format("AvatarSelectWindow.MaxAvatarText", now, maxAvatar);
        }
    }
    #endregion

    #region [Method] Private
    /// <summary>
    /// The scroll view may create a different number of rows than the model count, and the loop
    /// covers the smaller of the two. Only the first model is added to the selection.
    /// </summary>
    private void InitializeScrollView()
    {
        List<GameObject> scrollObjects =
            scrollView.Initialize(this.avatarModels.Count, this.itemPrefab, 6);

        for (int i = 0; i < scrollObjects.Count; i++)
        {
            //ScrollView.Initializeに渡した数が生成されたアイテム数になるとは限らないので
            //ここでは渡してるmodelの数を超えないようにbreakして数の調整をする
            if (i >= this.avatarModels.Count)
            {
                break;
            }

            var item = scrollObjects[i].GetComponent<AvatarSelectItem>();

            if (i == 0)
            {
                this.selectAvatars.Add(this.avatarModels[i]);
            }

            InitItem(item, i);
            lockButtons.Add(item.ItemButton);
            itemList.Add(item);
        }

        // Reused rows are rebound through OnCirculateItem as they scroll.
        this.scrollView.onUpdateItem = this.OnCirculateItem;
    }

    /// <summary>
    /// The number is used as an index into avatarModels.
    /// </summary>
    private void OnCirculateItem(int number, GameObject item)
    {
        var selectclothItem = item.GetComponent<AvatarSelectItem>();
        this.InitItem(selectclothItem, number);
    }

    /// <summary>
    /// Binds a row to a model. The tired animation goes to avatars stuck in a rut at the facility
    /// unless they already work there, and a dictionary entry overrides it. The selected state is
    /// restored from selectAvatars, so a reused row shows the right state.
    /// </summary>
    protected virtual void InitItem(AvatarSelectItem item, int avatarIndex)
    {
        var model = this.avatarModels[avatarIndex];

        AnimationRequest? a = null;

        if (!CheckWorking(model, facility) && model.IsStuckInARutAt(facility))
        {
            a = AnimationRequest.Avatar.Tired();
        }

        if (animationDictionary != null && animationDictionary.ContainsKey(model))
        {
            a = animationDictionary[model];
        }

        item.Initialize(model, displayNumType, useProposal, a);

        if (displayNumType == DisplayNumType.Vitality)
        {
            item.SetWorkSpeedSlider();
        }

        item.onTap = this.OnTapAvatar;

        // Matches by id, not by reference.
        bool isSelected = selectAvatars.Exists(selected => selected.id == model.id);

        item.Select(isSelected);

        // In the tutorial, every row except index 0 is deselected, removed from the selection and
        // disabled.
        if (
            SingletonBehaviour<TutorialManager>.Instance.InTutorial
            &&
            avatarIndex != 0
        )
        {
            item.Select(false);
            selectAvatars.Remove(item.avatar);
            item.IsEnabled = false;
        }
    }
    #endregion
}
