/*
 * Builds the city-party avatar picker. Initialize puts the user's trade-ship avatars into three
 * groups: eligible avatars first, cheapest party price first; then avatars blocked by age or dress
 * code; then married or already-joined avatars. It then fills the header labels and seeds the
 * recycling scroll view. The chosen container is kept in selectingAvatar, whether it comes from
 * OnSelect or from the detail window, and InitItem uses it to restore the highlight on reused
 * rows. OnJoinParty checks the choice with CheckJoinAvatar and pays with money, or offers crystals
 * when money is short. It then runs OpenCutinWindow, which starts SequenceCityParty after the
 * cut-in disappears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class CityPartyAvatarSelectView : BaseUI
{
    [SerializeField]
    private Prefab itemPrefab;
    [SerializeField]
    private UIRollScrollView scrollView;
    [SerializeField]
    private UILabel dressCodeLable;
    [SerializeField]
    private UILabel carryingMoneyLable;
    [SerializeField]
    private UILabel myHouseLable;
    [SerializeField]
    private UILabel participationAmountLable;
    [SerializeField]
    private UILabel ageLimitLable;

    private TradeShipAvatarContainerModel selectingAvatar;
    private List<CityPartyAvatarSelectItem> items;
    private TradeAvatarDetailWindow detailWindow;
    private List<TradeShipAvatarContainerModel> containers;

    public void Initialize()
    {
        var party = Game.User.TradeShip.CurrentCityParty;
        var city = Game.User.TradeShip.CurrentCity.MstCity;
        items = new List<CityPartyAvatarSelectItem>();
        containers = Game.User.TradeShip.AvatarContainers.ToList();
        // LINQ OrderBy is stable, so this age order breaks ties between equal prices in the top
        // group.
        containers.Sort((l, r) => l.Avatar.Age - r.Avatar.Age);

        // 参加まち先頭、参加でき無い人を後ろに集める
        // 先頭
        var top = containers.Where(c => party.GetAvatarState(c.Avatar) == CityPartyModel.AvatarState.None).OrderBy(c => city.CalcPartyPrice(c.Avatar)).ToList();
        // 後部その１ 参加できない人。年齢少ない順
        var second = containers.Where(c => {
            // Age and dress-code failures form the middle group, ordered youngest first.
            var state = party.GetAvatarState(c.Avatar);
            return
                state == CityPartyModel.AvatarState.AgeNotReach ||
                state == CityPartyModel.AvatarState.AgeOverLimit ||
                state == CityPartyModel.AvatarState.DressCodeNotEnough;
        }).OrderBy(c => c.Avatar.Age).ToList();
        // 後部その２　参加済、結婚済
        var last = containers.Where(c => {
            var state = party.GetAvatarState(c.Avatar);
            return state == CityPartyModel.AvatarState.Married || state == CityPartyModel.AvatarState.Participated;
        }).OrderBy(c => c.Avatar.Age).ToList();

       
        // 並びなおし
        containers = new List<TradeShipAvatarContainerModel>();
        // A container whose state matches none of the three groups is left out of the rebuilt
        // list, so it gets no row.
        containers.AddRange(top);
        containers.AddRange(second);
        containers.AddRange(last);

        // Fills the header labels, which do not depend on the rows.
        UpdateView();

        int dataCount = containers.Count;
        // The scroll view gets the total data count and returns the row objects it created; only
        // those rows are tracked in items and filled here by index.
        var list = scrollView.Initialize(dataCount, this.itemPrefab.gameObject, 7);
        for (int i = 0; i < list.Count; i++)
        {
            var item = list[i].GetComponent<CityPartyAvatarSelectItem>();
            // Rows start unselected because selectingAvatar has not been set yet.
            item.Initialize(containers[i], false, false, OnSelect, OnDetail);
            items.Add(item);
        }

        // Hooked up after the first fill; when a row is reused, the scroll view passes the data
        // index and the row object to InitItem.
        scrollView.onUpdateItem = OnCirculateItem;
    }

    private void OnCirculateItem(int number, GameObject item)
    {
        var itemComponent = item.GetComponent<CityPartyAvatarSelectItem>();
        InitItem(itemComponent, number);
    }

    private void InitItem(CityPartyAvatarSelectItem item, int avatarIndex)
    {
        var avatar = containers[avatarIndex];
        // A reference comparison brings the highlight back when the selected container's row
        // scrolls into view again.
        var selected = selectingAvatar == avatar;
        item.Initialize(avatar, selected, false, OnSelect, OnDetail);
    }

    private void UpdateView()
    {
        dressCodeLable.text = Localization.Format("TradeShip.CityParty.AvatarSelect.DressCodeLable", Game.User.TradeShip.CurrentCity.MstCity.DressCode.ToString());
        carryingMoneyLable.text = Game.User.TradeShip.CurrentMoney.ToString();
        myHouseLable.text = Localization.Format("TradeShip.CityParty.AvatarSelect.MyHouseLable", SingletonBehaviour<AvatarManager>.Instance.Workers.Count, IngameController.Instance.User.HouseCapacityWithBonus);
        var party = Game.User.TradeShip.CurrentCityParty;
        // Remaining slots are FriendshipLevel minus the avatars that have already joined, and a
        // null party counts as 0 joined; for example, level 3 with 1 joined shows 2.
        var participatedCount = party != null ? party.ParticipatedAvatarIds.Count : 0;
        participationAmountLable.text = Localization.Format("TradeShip.CityParty.AvatarSelect.ParticipationAmountLable", Game.User.TradeShip.CurrentCity.FriendshipLevel - participatedCount);
        ageLimitLable.text = Localization.Format("TradeShip.CityParty.AvatarSelect.AgeLimitLable", Game.User.TradeShip.CurrentCity.MstCity.PartyRecommendedMinAge, Game.User.TradeShip.CurrentCity.MstCity.PartyRecommendedMaxAge);
    }

    private void OnSelect(CityPartyAvatarSelectItem selectItem)
    {
        // Clears every tracked row before marking the tapped one, so only one row is highlighted.
        foreach (var item in items)
        {
            item.Selection = false;
        }

        selectingAvatar = selectItem.Container;
        selectItem.Selection = true;
    }

    private void OnDetail(CityPartyAvatarSelectItem selectItem)
    {
        // Taps are ignored while a detail window is still referenced, so only one is opened from
        // here.
        if (detailWindow != null)
        {
            return;
        }

        detailWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeAvatarDetailWindow>();
        detailWindow.ButtonText = Localization.Get("TradeShip.CityParty.AvatarSelect.Detail.ButtonLabel");
        // The window gets the full sorted list and starts at the tapped container's position,
        // matched by Id.
        detailWindow.Initialize(containers, containers.FindIndex(c => c.Id == selectItem.Container.Id), true);
        detailWindow.SetTheme(Theme);
        // AddTo ties the subscription to the detail window's lifetime.
        detailWindow.SelectionObservable.Subscribe(ac => {
            selectingAvatar = ac;

            foreach (var item in items)
            {
                item.Selection = false;
            }
            // An avatar picked in the detail window joins the party; its row is highlighted only if
            // it is currently live in the scroll view.
            var avatarItem = items.Find(i => i.Container == ac);
            if (avatarItem != null)
            {
                avatarItem.Selection = true;
            }
            // A choice made in the detail window goes straight into the join flow.
            OnJoinParty();
        }).AddTo(detailWindow);
    }

    public void OnJoinParty()
    {
        var city = Game.User.TradeShip.CurrentCity;
        var party = Game.User.TradeShip.CurrentCityParty;

        if (!CheckJoinAvatar(city, party))
        {
            return;
        }

        // CheckJoinAvatar returned true, so selectingAvatar is set here.
        var avatar = selectingAvatar.Avatar;
        var price = city.MstCity.CalcPartyPrice(avatar);
        if (Game.User.TradeShip.CurrentMoney < price) // 所持金が足りない時はクリスタルで支払いをすることができます
        {
            var crystal = Game.User.TradeShip.CurrentCity.MstCity.CalcPartyCrystal(avatar);
            var window = ButlerUseCrystalWindow.GenerateYesNo(crystal, Localization.Get("TradeShip.CityParty.AvatarSelect.UseCrystal"));
            // In the crystal path, the payment happens inside the callback through applyMethod;
            // the cut-in starts and the detail window closes only after that, and this method
            // returns at once.
            window.onUseCrystal = (applyMethod) =>
            {
                applyMethod(crystal, Vector3.zero);
                StartCoroutine(OpenCutinWindow(avatar, true));
                if (detailWindow != null)
                {
                    detailWindow.Close();
                }
            };
            return;
        }

        // In the money path, the detail window closes before the money is spent.
        if (detailWindow != null)
        {
            detailWindow.Close();
        }

        // The falling-money icon gets the negated price, and then the price is deducted from the
        // trade-ship money.
        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -price);
        Game.User.TradeShip.SpendMoney(price);
        StartCoroutine(OpenCutinWindow(avatar, false));
    }

    /// <summary>
    /// Runs the checks in this order: something is selected, the house is not over capacity, the
    /// party has a slot left, and the avatar's party state is not blocking. Each failure shows its
    /// own message and returns false.
    /// </summary>
    private bool CheckJoinAvatar(TradeShipCityModel city, CityPartyModel party)
    {
        // 未選択
        if (selectingAvatar == null)
        {
            TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityParty.AvatarSelect.NoSelectAvatar"));
            return false;
        }

        // capacityオーバーチェック
        if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver)
        {
            TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityParty.MyHouseInventoryMax"), AnimationRequest.Avatar.Tired());
            return false;
        }

        // 参加上限
        var participatedCount = party != null ? party.ParticipatedAvatarIds.Count : 0;
        // For example, FriendshipLevel 2 with 2 avatars joined gives 0, so the join is refused.
        if (Game.User.TradeShip.CurrentCity.FriendshipLevel - participatedCount <= 0)
        {
            TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityParty.AvatarSelect.LimitOut"), AnimationRequest.Avatar.Unskillful());
            return false;
        }

        var state = party.GetAvatarState(selectingAvatar.Avatar);

        // Each blocking state shows the avatar in a comment window with its own message; here
        // AgeNotReach has separate text, unlike on the row.
        switch (state)
        {
            case CityPartyModel.AvatarState.Married:
                var avatarCommentWindow1 = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", null);
                avatarCommentWindow1.Initialize(
                    selectingAvatar.Avatar,
                    Localization.Get("TradeShip.CityParty.AvatarSelect.Married"),
                    string.Empty,
                    AnimationRequest.Avatar.Unskillful());
                return false;
            case CityPartyModel.AvatarState.AgeOverLimit:
                var avatarCommentWindow2 = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", null);
                avatarCommentWindow2.Initialize(
                    selectingAvatar.Avatar,
                    Localization.Get("TradeShip.CityParty.AvatarSelect.AgeOverLimit"),
                    string.Empty,
                    AnimationRequest.Avatar.Tired());
                return false;
            case CityPartyModel.AvatarState.AgeNotReach:
                var avatarCommentWindow3 = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", null);
                avatarCommentWindow3.Initialize(
                    selectingAvatar.Avatar,
                    Localization.Get("TradeShip.CityParty.AvatarSelect.AgeNotReach"),
                    string.Empty,
                    AnimationRequest.Avatar.Unskillful());
                return false;
            case CityPartyModel.AvatarState.Participated:
                var avatarCommentWindow4 = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", null);
                avatarCommentWindow4.Initialize(
                    selectingAvatar.Avatar,
                    Localization.Get("TradeShip.CityParty.AvatarSelect.Participated"),
                    string.Empty,
                    AnimationRequest.Avatar.Unskillful());
                return false;
            case CityPartyModel.AvatarState.DressCodeNotEnough:
                var avatarCommentWindow5 = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow", null);
                avatarCommentWindow5.Initialize(
                    selectingAvatar.Avatar,
                    Localization.Get("TradeShip.CityParty.AvatarSelect.DressCodeNotEnough"),
                    string.Empty,
                    AnimationRequest.Avatar.Unskillful());
                return false;
            default:
                break;
        }

        return true;
    }

    private IEnumerator OpenCutinWindow(AvatarModel avatar, bool withCrystal)
    {
        // Input is locked for one second before the cut-in and unlocked just before it is
        // presented.
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
        yield return new WaitForSeconds(1);
        SingletonBehaviour<UIManager>.Instance.Unlock();
        var cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CityPartyCutinWindow>();
        cutin.Initialize(avatar);
        // The next step runs only when the cut-in disappears, not when it opens.
        cutin.OnDisappeared = () =>
        {
            OpenPartyPartonasSelectWindow(avatar, withCrystal);
        };
    }

    private void OpenPartyPartonasSelectWindow(AvatarModel avatar, bool withCrystal)
    {
        // The sequence is created and given the avatar and the crystal flag before StartSequence
        // receives UICreater's builder; this view's base UI is closed after that.
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceCityParty>();
        sequence.Initialize(avatar, withCrystal);
        SingletonBehaviour<SequenceManager>.Instance.StartSequence(new UICreater().CreateCityPartyWindow);
        navigation.BaseUI.Close();
    }

    // 参加あばたー選択画面から参加者選択画面への処理が、直接処理すると
    // 分かりづらく長いコードになってるのでちょっと分離。
    class UICreater
    {
        /// <summary>
        /// Opens a new avatar-select window only while the party reports IsParticipated; otherwise
        /// no window is created.
        /// </summary>
        public void CreateCityPartyWindow()
        {
            if (!Game.User.TradeShip.CurrentCityParty.IsParticipated)
            {
                return;
            }

            var peopleSelect = SingletonBehaviour<UIManager>.Instance.PresentUI<CityPartyAvatarSelectWindow>();
            peopleSelect.Initialize();
        }
    }
}
