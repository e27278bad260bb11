/*
 * Shows the lineup of one of four lucky bags, chosen by tabs, as a recycling scroll list, and
 * previews a tapped costume color on a mannequin panel. Changing the tab redraws the tabs and
 * fetches that bag's lineup under a transparent lock; the list is built only when the fetch
 * completes. Items exist only for the containers the scroll view hands out and are reinitialized
 * as it scrolls. The panel is opened through UIManager, switched while open, and closed by a
 * repeat tap, a press elsewhere, a scroll or destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LuckyBagLineupView : BaseUI
{
    [Serializable]
    struct UsedTabs
    {
        public UISprite frist;
        public UISprite second;
        public UISprite third;
        public UISprite fourth;
    }
    [Serializable]
    struct UnusedTabs
    {
        public UISprite frist;
        public UISprite second;
        public UISprite third;
        public UISprite fourth;
    }

    [Serializable]
    struct TabLabels
    {
        public UILabel frist;
        public UILabel second;
        public UILabel third;
        public UILabel fourth;
    }

    // 種類
    enum LuckyBagType
    {
        /// <summary>
        /// Values 0 to 3 index Game.Evt.luckyBagSale.luckyBags and choose the tab; the buttons call
        /// them small, medium, large and limited.
        /// </summary>
        First,
        Second,
        Third,
        Fourth,
    }

    /// <summary>
    /// Horizontal offsets of the mannequin panel from this view's local x; the side used depends on
    /// where the tap happened.
    /// </summary>
    const  float MannequinPanelRightPositionX = 192.0f;
    const  float MannequinPanelLeftPositionX  = -192.0f;

    [SerializeField] UsedTabs usedTabs;
    [SerializeField] UnusedTabs unusedTabs;
    [SerializeField] TabLabels tabLabels;

    [SerializeField] Prefab listItemPrefab;
    [SerializeField] UIGrid grid;
    [SerializeField] UIMultiColumnRollScrollView scrollView;
    [SerializeField] UISprite areaBackground;
    [SerializeField] ApparelPressDetector[] pressDetectors;

    // 選択ラッキーバッグ
    int currentLuckyBagIndex;

    // ラインナップ一覧リスト
    List<LuckyBagLineupModel> lineups = new List<LuckyBagLineupModel>();

    // マネキン管理
    private Model.MstCostume selectMstCostume;
    /// <summary>
    /// The selection is remembered so a second tap on the same icon closes the panel instead of
    /// reloading it.
    /// </summary>
    private Model.MstCostumeColor selectMstCostumeColor;
    private MannequinPanel mannequinPanel;

    public void Initialize()
    {
        // currentLuckyBagIndex starts at 0, so the first bag's tab and lineup show first.
        UpdateView();

        // マネキン出す/閉じる処理
        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = OnPressOther;
        }
    }

    void UpdateView()
    {
        UpdateTabs();
        GetListItems();
    }

    void UpdateTabs()
    {
        usedTabs.frist.gameObject.SetActive(currentLuckyBagIndex == (int)LuckyBagType.First);
        usedTabs.second.gameObject.SetActive(currentLuckyBagIndex == (int)LuckyBagType.Second);
        usedTabs.third.gameObject.SetActive(currentLuckyBagIndex == (int)LuckyBagType.Third);
        usedTabs.fourth.gameObject.SetActive(currentLuckyBagIndex == (int)LuckyBagType.Fourth);

        unusedTabs.frist.gameObject.SetActive(currentLuckyBagIndex != (int)LuckyBagType.First);
        unusedTabs.second.gameObject.SetActive(currentLuckyBagIndex != (int)LuckyBagType.Second);
        unusedTabs.third.gameObject.SetActive(currentLuckyBagIndex != (int)LuckyBagType.Third);
        unusedTabs.fourth.gameObject.SetActive(currentLuckyBagIndex != (int)LuckyBagType.Fourth);

        // All four labels read the sale's first four bags, so the sale needs at least four
        // entries.
        tabLabels.frist.text = Game.Evt.luckyBagSale.luckyBags[(int)LuckyBagType.First].name;
        tabLabels.second.text = Game.Evt.luckyBagSale.luckyBags[(int)LuckyBagType.Second].name;
        tabLabels.third.text = Game.Evt.luckyBagSale.luckyBags[(int)LuckyBagType.Third].name;
        tabLabels.fourth.text = Game.Evt.luckyBagSale.luckyBags[(int)LuckyBagType.Fourth].name;
    }

    void GetListItems()
    {
        // The list is cleared at once and later replaced, not filled, by the fetched list, after
        // which the items are built.
        lineups.Clear();
        LuckyBagLineupModel.Lineups(Game.Evt.luckyBagSale.luckyBags[currentLuckyBagIndex]).
                            WithLock(UIManager.LockType.Transparent).
                            Done(lineups => { this.lineups = lineups; }).
                            Done(_ => GenerateListItems()).
                            Conflict(message => ConfirmWindow.GenerateOK(message, null));
    }

    void GenerateListItems()
    {
        // Prefabを利用した生成に合わせて、一度Destroyしておく
        Util.DeleteAllChildren(grid.transform);
        // The scroll view gets an empty GameObject as its template and returns the containers it
        // made; the template is destroyed right after.
        var template = new GameObject();
        var containers = scrollView.Initialize(lineups.Count, template, 2);
        Destroy(template);
        // Only as many items are created as there are containers, possibly fewer than the lineup;
        // InitForItemAtIndex reuses them for the rest.
        for (int i = 0; i < Mathf.Min(lineups.Count, containers.Count); i++)
        {
            var lineup    = lineups[i];
            var listItem  = listItemPrefab.InstantiateTo<LuckyBagLineupListItem>(containers[i].transform);
            InitializeViewItem(listItem, lineup, i);
        }
        grid.repositionNow = true;
        scrollView.ResetPosition();

        scrollView.onUpdateItem = InitForItemAtIndex;
    }

    void InitializeViewItem(LuckyBagLineupListItem item, LuckyBagLineupModel lineup, int index)
    {
        // UIGridでは並び順を制御できないため、本来GameObjectが持っているname要素に加えて
        item.gameObject.name = index.ToString("D4") + "_" + item.gameObject.name;

        item.Initialize(lineup.MstCostumeId);
        item.onIconTap = OnIconTap;
    }

    void InitForItemAtIndex(int index, List<Transform> transforms)
    {
        // Container i shows lineup index + i. With index 6, four containers and eight lineups,
        // containers 0 and 1 show entries 6 and 7, and containers 2 and 3 are hidden, as is any
        // container without a list item.
        for (int i = 0; i < transforms.Count; i++)
        {
            int itemIndex = index + i;
            var items = transforms[i].GetComponentsInChildren<LuckyBagLineupListItem>(true);
            if (itemIndex < lineups.Count && items.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);

                var item = items[0];

                InitializeViewItem(item, lineups[itemIndex], itemIndex);
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        // A panel still open when this view is destroyed is closed with it.
        CloseMannequinPanel();
    }

    //############ button ############
    public void OnSmallLuckyBagButtonClicked()
    {
        // Pressing the tab already selected does nothing, so the same lineup is not fetched twice.
        if (currentLuckyBagIndex == (int)LuckyBagType.First)
        {
            return;
        }
        currentLuckyBagIndex = (int)LuckyBagType.First;

        UpdateView();
    }

    public void OnMediumLuckyBagButtonClicked()
    {
        if (currentLuckyBagIndex == (int)LuckyBagType.Second)
        {
            return;
        }
        currentLuckyBagIndex = (int)LuckyBagType.Second;

        UpdateView();
    }

    public void OnLargeLuckyBagButtonClicked()
    {
        if (currentLuckyBagIndex == (int)LuckyBagType.Third)
        {
            return;
        }
        currentLuckyBagIndex = (int)LuckyBagType.Third;

        UpdateView();
    }

    public void OnLimitedLuckyBagButtonClicked()
    {
        if (currentLuckyBagIndex == (int)LuckyBagType.Fourth)
        {
            return;
        }
        currentLuckyBagIndex = (int)LuckyBagType.Fourth;

        UpdateView();
    }

    public void OnPercentageButtonClicked()
    {
        // The window gets the lineup list currently held, which is the last one fetched.
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LuckyBagLineupPercentageWindow>();
        window.Initialize(lineups, currentLuckyBagIndex);
        window.Open();
    }

    void OnIconTap(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
    {
        if (selectMstCostume == mstCostume &&
            selectMstCostumeColor == mstCostumeColor)
        {
            CloseMannequinPanel();
        }
        else
        {
            OpenMannequinPanel(mstCostume, mstCostumeColor);
        }
    }

    //############ マネキン画面 ############
    // このView上の表示以外をTapしたらマネキン解除
    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        CloseMannequinPanel();
    }

    public void OnScrollChange()
    {
        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose()
    {
        yield return null;
        CloseMannequinPanel();
    }

    void OpenMannequinPanel(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
    {
        selectMstCostume = mstCostume;
        selectMstCostumeColor = mstCostumeColor;

        // The panel is created once; while it stays open, later taps only load another avatar into
        // it.
        if (mannequinPanel == null)
        {
            mannequinPanel = SingletonBehaviour<UIManager>.Instance.PresentUI<MannequinPanel>();
            mannequinPanel.BaseDepth = BaseUI.NextUnusedPanelDepth();
            mannequinPanel.Initialize(selectMstCostume, selectMstCostumeColor);
            mannequinPanel.Open();
        }
        else
        {
            mannequinPanel.LoadAvatar(selectMstCostume, selectMstCostumeColor);
        }

        var position = mannequinPanel.transform.localPosition;
        var mousePosition = Input.mousePosition;
        // A tap on the left half of the screen puts the panel 192 units right of this view, and
        // otherwise 192 units left. With a 1080-pixel-wide screen the split is at 540, and 540
        // itself counts as left.
        if (mousePosition.x <= Screen.width / 2)
        {
            // 右寄せに表示する
            var myselfPosition = this.transform.localPosition;
            position.x = myselfPosition.x + LuckyBagLineupView.MannequinPanelRightPositionX;
        }
        else
        {
            // 左寄せに表示する
            position.x = this.transform.localPosition.x + LuckyBagLineupView.MannequinPanelLeftPositionX;
        }
        mannequinPanel.transform.localPosition = position;
    }

    public void CloseMannequinPanel()
    {
        // Returns at once when no panel is open, so repeated calls from presses, scrolls and
        // closing do nothing.
        if (mannequinPanel == null)
        {
            return;
        }

        mannequinPanel.Close();
        mannequinPanel = null;

        // With the selection cleared, the next tap on the same icon opens the panel again.
        selectMstCostume = null;
        selectMstCostumeColor = null;
    }
}
