/*
 * Loads candidate avatars from the server, builds one grid item per candidate, and, once the
 * player confirms a choice, adopts or inherits it and passes the new avatar to onDecide.
 * ReceiveSettings has to be called first. It fixes the adoption or inheritance mode, and
 * RefreshTitleView starts a countdown when the adoption interval has not yet passed. RefreshView
 * then requests the candidates. While that countdown runs, a tap goes through a crystal payment
 * window and a forced adoption instead of a plain confirm. The counter is shared with that payment
 * window, and it is stopped and cleared on completion, close or destroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;


public class AdoptedChildSelectView : BaseUI
{
    /// <summary>
    /// Seconds the reload button stays disabled after a list has been built, waited out by the
    /// coroutine in _UpdateView.
    /// </summary>
    private const int waitReloadSecond = 3;

    [SerializeField]
    private Prefab adoptedChildItemPrefab;
    [SerializeField]
    private UIGrid avatarContents;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private GameObject backButton;
    [SerializeField]
    private UIButton reloadButton;
    [SerializeField]
    private GameObject loadingIcon;
    [SerializeField]
    private GameObject normalTitle;

    [SerializeField]
    private GameObject remainingTitle;
    [SerializeField]
    private UILabel remainTimeLabel;
    [SerializeField]
    private UILabel amountLabel;

    /// <summary>
    /// Countdown until the next adoption is allowed. OnCompleted and DestroyCounter set it to null,
    /// after which RefreshTitleView always shows the normal title.
    /// </summary>
    private RemainingCounter counter = new RemainingCounter();

    /// <summary>
    /// Candidates from the latest server response, replaced as a whole by each flow's success
    /// handler.
    /// </summary>
    private List<NpcAvatarModel> avatarModels = new List<NpcAvatarModel>();
    private List<AdoptedChildItem> items = new List<AdoptedChildItem>();

    /// <summary>
    /// True only while the countdown runs. Every item reads it at tap time, so an item built before
    /// the countdown ends switches to the plain confirm once OnCompleted clears it.
    /// </summary>
    private bool adoptedTimerOnFlg = false;
    /// <summary>
    /// Chooses InheritanceFlow over AdoptionFlow on each refresh.
    /// </summary>
    private bool inherit;

    /// <summary>
    /// Receives the created avatar after a successful adoption or inheritance.
    /// </summary>
    public System.Action<AvatarModel> onDecide;
    /// <summary>
    /// Raised when the player dismisses the message shown for a conflict response to an adopt or
    /// inherit request.
    /// </summary>
    public System.Action onCreateConflicted;

    public AdoptedChildSelectView()
    {
    }

    /// <summary>
    /// Stores the mode and hides the back button when retirement is forced. It then sets up the
    /// title and countdown before requesting candidates.
    /// </summary>
    public void ReceiveSettings(bool inherit, bool forceRetire)
    {
        this.inherit = inherit;
        this.backButton.SetActive(!forceRetire);

        this.RefreshTitleView();
        this.RefreshView();
    }

    /// <summary>
    /// Shows a loading icon, hides and empties the grid, disables reload and clears the model list
    /// before the request starts. _UpdateView reverses these steps once the response arrives.
    /// </summary>
    private void RefreshView()
    {
        LoadingIcon.InstantiateTo(this.loadingIcon);
        avatarContents.gameObject.SetActive(false);
        Util.DeleteAllChildren(avatarContents.transform);

        Lock();
        this.avatarModels.Clear();
        if (this.inherit)
        {
            InheritanceFlow();
        }
        else
        {
            AdoptionFlow();
        }
    }

    /// <summary>
    /// Requests adoption candidates. On success the list is rebuilt with OnAdoptedChildOK as the
    /// confirm action. On conflict an OK window is shown, and dismissing it navigates back.
    /// </summary>
    private void AdoptionFlow()
    {
        Api.AvatarAdoptableApi.Candidates()
            .Done(npcAvatars =>
            {
                this.avatarModels = npcAvatars.ToList();
                this.UpdateView(OnAdoptedChildOK);
            })
            .Conflict(message =>
            {
                var confirmWindow = ConfirmWindow.GenerateOK(message);
                confirmWindow.onOK = (window) =>
                {
                    if (this.navigation != null) this.navigation.Back();
                };
            })
            .AddTo(this);
    }

    /// <summary>
    /// Plain adoption after the player confirms. On success it records the achievement, switches
    /// off every item's button, registers the avatar with AvatarManager and reports it through
    /// onDecide. On conflict it shows the message and raises onCreateConflicted when the message is
    /// dismissed.
    /// </summary>
    private void OnAdoptedChildOK(NpcAvatarModel npcAvatar, AdoptedChildItem selectItem)
    {
        Game.User.AdoptAvatar(npcAvatar)
            .Done(avatar =>
            {
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.AdoptAvatar);
                AdoptedSelectButtonOff();
                AvatarManager.Instance.RegisterNewAvatar(avatar);

                if (this.onDecide != null) this.onDecide(avatar);
            })
            .Conflict(message =>
            {
                var confirmWindow = ConfirmWindow.GenerateOK(message);
                confirmWindow.onOK = window =>
                {
                    if (this.onCreateConflicted != null)
                    {
                        this.onCreateConflicted();
                    }
                };
            })
            .AddTo(this);
    }

    /// <summary>
    /// Forced adoption during the countdown, passing true to AdoptAvatar. On success, applyMethod
    /// from the crystal window receives the crystal amount computed by the counter, together with
    /// Vector3.zero.
    /// </summary>
    private void OnForceAdoptedChildOK(NpcAvatarModel npcAvatar, AdoptedChildItem selectItem, System.Action<int, Vector3> applyMethod)
    {
        var payCounter = this.counter;
        Game.User.AdoptAvatar(npcAvatar, true)
            .Done(avatar =>
            {
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.AdoptAvatar);
                // The counter taken when the request started is used here, since the field is
                // cleared when the timer completes or the view closes.
                applyMethod.Invoke(payCounter.CalculateAmountOfCrystal(), Vector3.zero);
                AdoptedSelectButtonOff();
                AvatarManager.Instance.RegisterNewAvatar(avatar);

                if (this.onDecide != null) this.onDecide(avatar);
            })
            .Conflict(message =>
            {
                var confirmWindow = ConfirmWindow.GenerateOK(message);
                confirmWindow.onOK = window =>
                {
                    if (this.onCreateConflicted != null)
                    {
                        this.onCreateConflicted();
                    }
                };
            })
            .AddTo(this);
    }

    /// <summary>
    /// Works like AdoptionFlow, but with inheritance candidates and OnInheritedChildOK as the
    /// confirm action.
    /// </summary>
    private void InheritanceFlow()
    {
        AvatarInheritableApi.Candidates()
            .Done(npcAvatars =>
            {
                this.avatarModels = npcAvatars.ToList();
                this.UpdateView(OnInheritedChildOK);
            })
            .Conflict(message =>
            {
                var confirmWindow = ConfirmWindow.GenerateOK(message);
                confirmWindow.onOK = (window) =>
                {
                    if (this.navigation != null) this.navigation.Back();
                };
            })
            .AddTo(this);
    }

    /// <summary>
    /// Inherits into the chosen candidate. Success records the same achievement category as
    /// adoption and reports the avatar. A conflict raises onCreateConflicted after the message is
    /// dismissed.
    /// </summary>
    private void OnInheritedChildOK(NpcAvatarModel npcAvatar, AdoptedChildItem selectItem)
    {
        AvatarInheritableApi.InheritTo(npcAvatar)
            .Done(avatar =>
            {
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.AdoptAvatar);
                AvatarManager.Instance.RegisterNewAvatar(avatar);

                if (this.onDecide != null) this.onDecide(avatar);
            })
            .Conflict(message =>
            {
                var confirmWindow = ConfirmWindow.GenerateOK(message);
                confirmWindow.onOK = window =>
                {
                    if (this.onCreateConflicted != null)
                    {
                        this.onCreateConflicted();
                    }
                };
            })
            .AddTo(this);
    }

    /// <summary>
    /// Removes and destroys one item. When none remain, the whole list is requested again.
    /// Otherwise the grid is flagged to reposition and the scroll view is reset.
    /// </summary>
    private void RemoveItem(AdoptedChildItem item)
    {
        this.items.Remove(item);
        UnityEngine.GameObject.Destroy(item.gameObject);

        if (items.Count <= 0)
        {
            RefreshView();
        }
        else
        {
            this.avatarContents.repositionNow = true;
            this.scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Lock and Unlock only toggle the reload button. RefreshView locks it and _UpdateView unlocks
    /// it, so reload stays disabled from a refresh until waitReloadSecond after its list is built.
    /// </summary>
    private void Lock()
    {
        this.reloadButton.isEnabled = false;
    }
    private void Unlock()
    {
        this.reloadButton.isEnabled = true;
    }

    private void UpdateView(System.Action<NpcAvatarModel, AdoptedChildItem> onSelectOK)
    {
        this.StartCoroutine(_UpdateView(onSelectOK));
    }


    /// <summary>
    /// Builds one item per model, then shows the grid, removes the loading icon and waits
    /// waitReloadSecond before re-enabling reload. The old item objects are already gone by then,
    /// because RefreshView clears the grid's children.
    /// </summary>
    private IEnumerator _UpdateView(System.Action<NpcAvatarModel, AdoptedChildItem> onSelectOK)
    {
        this.items = new List<AdoptedChildItem>();

        for (int i = 0; i < this.avatarModels.Count; i++)
        {
            var avatar = this.avatarModels[i];

            var item = Util.InstantiateTo<AdoptedChildItem>(this.avatarContents.gameObject, this.adoptedChildItemPrefab);
            // Prefixes the zero-padded index to the name. For example, index 7 gives "0007_"
            // followed by the prefab's name, so object names follow list order.
            item.gameObject.name = i.ToString("D4") + "_" + item.gameObject.name;
            item.Initialize(avatar);
            // The branch is chosen when the item is tapped, not when it is built. While the
            // countdown runs, the payment path is taken and onSelectOK is not used, even in
            // inheritance mode.
            item.onAdoptedChild = (npc, selectItem) =>
            {
                if (adoptedTimerOnFlg == false)
                {
                    // 通常採用
                    this.OnSelectCandidate(npc, selectItem, onSelectOK);
                }
                else
                {
                    this.OnForceSelectCandidate(npc, selectItem);
                }
            };
            this.items.Add(item);
        }

        avatarContents.gameObject.SetActive(true);
        this.avatarContents.Reposition();
        this.scrollView.ResetPosition();

        Util.DeleteAllChildren(loadingIcon.transform);

        yield return new WaitForSeconds(waitReloadSecond);
        Unlock();
    }

    /// <summary>
    /// Asks for confirmation with the candidate's name in the message, and runs the confirm action
    /// only when OK is pressed. The UIButtonSe component is removed from the OK button first.
    /// </summary>
    private void OnSelectCandidate(NpcAvatarModel avatar, AdoptedChildItem selectItem, System.Action<NpcAvatarModel, AdoptedChildItem> onSelectOK)
    {
        var message = Localization.Format("AdoptedChildSelectView.Comfirm", avatar.name);
        var yes = Localization.Get("AdoptedChildSelectView.ComfirmOk");
        var no = Localization.Get("AdoptedChildSelectView.ComfirmCancel");

        var confirmWindow = ConfirmWindow.Generate(message, yes, no);
        Destroy(confirmWindow.OkButton.GetComponent<UIButtonSe>());
        confirmWindow.onOK = _ =>
        {
            if (onSelectOK != null) onSelectOK(avatar, selectItem);
        };
    }

    /// <summary>
    /// Opens a crystal payment window bound to the live counter. When crystals are used, the
    /// applyMethod the window supplies is forwarded to OnForceAdoptedChildOK.
    /// </summary>
    private void OnForceSelectCandidate(NpcAvatarModel avatar, AdoptedChildItem selectItem)
    {
        var comment = Localization.Get("ButlerUseCrystalWindow.AdoptedSelect");

        var useCrystalConfirmWindow = ButlerUseCrystalWindow.GenerateYesNo(counter, comment);
        Destroy(useCrystalConfirmWindow.OkButton.GetComponent<UIButtonSe>());
        useCrystalConfirmWindow.onUseCrystal = applyMethod =>
        {
            OnForceAdoptedChildOK(avatar, selectItem, applyMethod);
        };
    }

    public void OnBackButton()
    {
        if (this.navigation != null) this.navigation.Back();
    }

    /// <summary>
    /// Stops the countdown on close as well as on destroy. DestroyCounter's null check makes the
    /// second call do nothing.
    /// </summary>
    public override void Close(bool animation)
    {
        base.Close(animation);
        this.DestroyCounter();
    }

    void OnDestroy()
    {
        this.DestroyCounter();
    }

    void DestroyCounter()
    {
        if (this.counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
            this.counter = null;
        }
    }

    public void OnReloadButton()
    {
        RefreshView();
    }

    private void RefreshTitleView()
    {
        var beforeTime = Game.User.LastAdoptedAt;
        // Example: if the last adoption was 600 seconds ago and AdoptionInterval is 3600, nextTime
        // lies 3000 seconds ahead. The remaining title then shows and the countdown starts. Once
        // 3600 seconds have passed, or after the counter is cleared, the normal title shows.
        var nextTime = beforeTime.AddSeconds(Game.Config.AdoptionInterval);

        if ((GameTime.Now >= nextTime) || (this.counter == null))
        {
            this.normalTitle.SetActive(true);
            this.remainingTitle.SetActive(false);
        }
        else
        {
            this.normalTitle.SetActive(false);
            this.remainingTitle.SetActive(true);

            // Stops any timer running on this counter before re-initializing it with the new time
            // window and handlers, then starts it again.
            RemainingTimeExecuter.StopTimer(this.counter);
            this.counter.Initialize(beforeTime, nextTime);
            this.counter.OnProgress = OnProgress;
            this.counter.OnCompleted = OnCompleted;
            RemainingTimeExecuter.StartTimer(this.counter);

            adoptedTimerOnFlg = true;
            // Fills the time and crystal labels at once instead of waiting for a timer callback.
            OnProgress();
        }
    }

    /// <summary>
    /// Timer callback that shows the remaining time and the current crystal cost from the counter.
    /// </summary>
    public void OnProgress()
    {
        this.remainTimeLabel.text = Localization.Format("AdoptedChildSelectView.RemainingCounter", GameTimeHelper.GetTimeText(counter.RemainSeconds));
        amountLabel.text = counter.CalculateAmountOfCrystal().ToString();
    }

    /// <summary>
    /// Timer end: leaves the forced path, drops the counter and redraws the title. The title now
    /// takes the normal branch because the counter is null.
    /// </summary>
    public void OnCompleted()
    {
        adoptedTimerOnFlg = false;
        counter = null;

        RefreshTitleView();
    }

    /// <summary>
    /// Switches off every item's button. It is called after a successful plain or forced adoption.
    /// </summary>
    private void AdoptedSelectButtonOff()
    {
        foreach (AdoptedChildItem item in items)
        {
            item.ButtonPushOff();
        }
    }
}
