/*
 * Lists the current business's requests and runs its overall countdown. Initialize sets up owner
 * or visitor controls, fills in the event period and banner, then asks BusinessManager for a fresh
 * BusinessModel. A dispatching business is drawn by UpdateView; otherwise the view reports the end
 * time through onShorten and closes after a finish message. UpdateView rebuilds the grid with one
 * BusinessRequestItem per own request, followed by the friend requests, and wires their callbacks
 * back here. Item completion goes through OnComplete, and a conflict goes through
 * OnConflictFinish, which reloads the business before redrawing.
 */
using System;
using UnityEngine;
using UniRx;

public class BusinessSituationView : BaseUI
{
    [SerializeField] Prefab itemPrefab;
    [SerializeField] Prefab friendItemPrefab;
    [SerializeField] GameObject loadingIconPos;
    [SerializeField] UIGrid grid;
    [SerializeField] BannerLoader bannerLoader;
    [SerializeField] UILabel periodLabel;
    [SerializeField] UIButton startingButton;
    [SerializeField] UIButton rewardButton;
    [SerializeField] UILabel remainCountLabel;
    [SerializeField] GameObject disableRemainCount;
    [SerializeField] GameObject BusinessTimers;
    [SerializeField] GameObject friendBusinessTimers;
    [SerializeField] GameObject remainingTimePos;
    [SerializeField] GameObject friendRemainingTimePos;
    [SerializeField] GameObject friendUserName;
    [SerializeField] UILabel friendUserNameLabel;

    BusinessRewardView businessRewardView;
    CollaboratorAvatarListView collaboratorAvatarListView;

    RemainingCounter counter;
    RemainingTimeBar remainingTimeBar;

    BusinessModel business;
    UserModel user;

    /// <summary>
    /// Receives the business end time whenever this view stamps it or an item completes.
    /// </summary>
    public Action<GameTime> onShorten;

    public void Initialize(UserModel user)
    {

        this.user = user;
        GenerateInitializeView();

        var evtBusiness = EvtBusiness.Current;

        if (evtBusiness != null)
        {
            periodLabel.text = Localization.Format("BusinessView.Period", evtBusiness.startAt.ToString("M/d H:mm"), evtBusiness.endAt.ToString("M/d H:mm"));
            bannerLoader.LoadImage(evtBusiness.bannerPath, true);
        }

        LoadingIcon.InstantiateTo(loadingIconPos, false, LoadingIcon.Type.Default);
        // AddTo(this) ties the returned subscription to this component.
        BusinessManager.Instance.RefreshBusiness().Done(business =>
        {
            this.business = business;

            if (business.IsDispatching)
            {
                UpdateView();
            }
            else
            {
                // A business that is not dispatching has ended. endAt is stamped to now so
                // onShorten can report it, and the wording depends on whether the viewer owns the
                // business.
                business.endAt = GameTime.Now;

                if (onShorten != null && business.endAt != null)
                {
                    onShorten(business.endAt.Value);
                }

                var message = Localization.Get("BusinessSituationView.Neighbor.Finished.Message");

                if (Game.User.Id == business.userId)
                {
                    message = Localization.Get("BusinessSituationView.MyBusiness.Finished.Message");
                }

                var window = ConfirmWindow
                    .GenerateOK(message);
                // Closes only after the message window disappears, and only if this view still has
                // a navigation base.
                window.OnDisappeared = () =>
                {
                    if (navigation != null && navigation.BaseUI != null)
                    {
                        navigation.BaseUI.Close();
                    }
                };
            }
        }).AddTo(this);
    }

    /// <summary>
    /// The owner sees their own timer bar plus the start and reward buttons. A visitor sees the
    /// friend's name, and the friend timer bar only in the home scene. startingButton ends up
    /// disabled in both cases.
    /// </summary>
    void GenerateInitializeView()
    {
        if (Game.User.Id == user.Id)
        {
            BusinessTimers.SetActive(true);
            friendBusinessTimers.SetActive(false);
            friendUserName.SetActive(false);
            GenerateRemainingTime(remainingTimePos);

            startingButton.gameObject.SetActive(true);
            rewardButton.gameObject.SetActive(true);
        }
        else
        {
            BusinessTimers.SetActive(false);
            friendUserName.SetActive(true);

            if (SceneContext.IsHome)
            {
                friendBusinessTimers.SetActive(true);
                GenerateRemainingTime(friendRemainingTimePos);
            }

            friendUserNameLabel.text = UserDecorator.FamilyName(user);

            startingButton.gameObject.SetActive(false);
            rewardButton.gameObject.SetActive(false);
        }

        // The bar stays hidden until SetRemianingTimer runs with a loaded business.
        if (remainingTimeBar != null)
        {
            remainingTimeBar.gameObject.SetActive(false);
        }

        startingButton.isEnabled = false;
    }

    void UpdateView()
    {
        remainCountLabel.text = business.RemainStartCount.ToString();
        // Removes the loading icon and any previous items, so repeated calls rebuild the grid
        // instead of appending to it.
        Util.DeleteAllChildren(loadingIconPos.transform);
        Util.DeleteAllChildren(grid.transform);
        SetRemianingTimer();

        // itemIndex carries over between both loops. For example, 3 own and 2 friend requests
        // produce item000 to item004, own requests first.
        int itemIndex = 0;
        foreach (var requestModel in business.businessRequests)
        {
            var item = InstantiateItem(itemIndex, itemPrefab, requestModel);
            item.onTapped = OnRequestItemClicked;
            item.onComplete = OnComplete;
            item.onConflictFinish = OnConflictFinish;

            // For the owner, each shown request is recorded in BusinessStorage. That is the store
            // the state label checks to decide whether to blink.
            if (business.userId == Game.User.Id)
            {
                BusinessStorage.Record(requestModel);
            }

            itemIndex++;
        }

        foreach (var requestModel in business.friendBusinessRequests)
        {
            var item = InstantiateItem(itemIndex, friendItemPrefab, requestModel);
            item.onTapped = OnRequestItemClicked;
            item.onComplete = OnComplete;
            item.onConflictFinish = OnConflictFinish;

            if (business.userId == Game.User.Id)
            {
                BusinessStorage.Record(requestModel);
            }

            itemIndex++;
        }

        grid.Reposition();
    }

    private BusinessRequestItem InstantiateItem(int index, Prefab prefab, BusinessRequestModel rm)
    {
        var item = Util.InstantiateTo<BusinessRequestItem>(grid.gameObject, prefab);
        item.gameObject.name = string.Format("item{0:000}", index);
        // Items and their timers draw one depth layer above this view.
        item.Initialize(business, rm, BaseDepth + 1);
        return item;
    }

    void ShowReward()
    {
        // Created on the first press and reused afterwards.
        if (businessRewardView == null)
        {
            businessRewardView = UIManager.Instance.GenerateUI<BusinessRewardView>("BusinessRewardView");
        }
        navigation.BaseUI.AddChild(businessRewardView, true);
        navigation.PushUI(businessRewardView, true);
        businessRewardView.Initialize();
    }

    void OnRequestItemClicked(BusinessRequestModel rm)
    {
        var window = UIManager.Instance.PresentUI<CollaboratorAvatarListWindow>("CollaboratorAvatarListWindow", null);
        window.Initialize(rm);
    }

    private void GenerateRemainingTime(GameObject remainingTimePosObj)
    {
        if (remainingTimeBar != null)
        {
            return;
        }

        var baseDepth = BaseDepth + 1;
        remainingTimeBar = UIManager.Instance.GenerateUI<RemainingTimeBar>("BusinessRemainingTime");
        Util.Reparent(remainingTimePosObj, remainingTimeBar.gameObject);
        remainingTimeBar.BaseDepth = baseDepth;
    }

    /// <summary>
    /// Does nothing when no bar was made, which is the case for a visitor outside the home scene.
    /// Requires business.startAt and endAt to have values. Any earlier counter is stopped first, so
    /// only one runs.
    /// </summary>
    void SetRemianingTimer()
    {
        if (remainingTimeBar == null)
        {
            return;
        }

        remainingTimeBar.gameObject.SetActive(true);

        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }

        counter = new RemainingCounter();
        counter.Initialize(business.startAt.Value, business.endAt.Value);
        RemainingTimeExecuter.StartTimer(counter);
        remainingTimeBar.Initialize(counter);
    }

    public void OnShowRewardButton()
    {
        ShowReward();
    }

    public void OnBannerTap()
    {
        var evtBusiness = EvtBusiness.Current;
        Application.OpenURL(evtBusiness.webUrl);
    }

    public void OnTrendButtonTap()
    {
        // The trend view is built in a callback passed to TutorialManager.Insert for the
        // BusinessKingTrend category.
        TutorialManager.Instance.Insert
        (
            SupplementalTutorialModel.Categories.BusinessKingTrend,
            () =>
            {
                var trendView = UIManager.Instance.GenerateUI<KingTrendView>();
                navigation.BaseUI.AddChild(trendView, true);
                navigation.PushUI(trendView, true);
                trendView.Initialize(EvtBusiness.Current.kingTrends);
            },
            true
         );
    }

    /// <summary>
    /// An item finished: report the end time, and restart the bar with the business's current times
    /// if it is still dispatching.
    /// </summary>
    void OnComplete()
    {
        if (onShorten != null && business.endAt != null)
        {
            onShorten(business.endAt.Value);
        }
        if (business.IsDispatching)
        {
            SetRemianingTimer();
        }
    }

    void OnDestroy()
    {
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }
    }

    /// <summary>
    /// Reloads after a conflict dialog. The owner always gets a redraw. A visitor gets a redraw
    /// while the business is dispatching; otherwise the view closes after the finished message.
    /// </summary>
    void OnConflictFinish()
    {
        BusinessManager.Instance.RefreshBusiness().Done(business =>
        {
            this.business = business;

            if (Game.User.Id == business.userId || business.IsDispatching)
            {
                UpdateView();
            }
            else
            {
                var message = Localization.Get("BusinessSituationView.Neighbor.Finished.Message");
                var window = ConfirmWindow
                    .GenerateOK(message);
                window.OnDisappeared = () =>
                {
                    if (navigation != null && navigation.BaseUI != null)
                    {
                        navigation.BaseUI.Close();
                    }
                };
            }
        }).AddTo(this);
    }
}
