/*
 * Shows an avatar's production slots in pages of up to ten. Visible slots list busy ones first,
 * oldest start first, then idle ones. The number shown is busy slots plus the avatar's free
 * workload. Visible idle slots go into emptyProduceStocks, and StartProduce fills the first of
 * them. Each page change or completion rebuilds the page and recreates the pager. In the tutorial
 * only the first slot is shown.
 */
using UnityEngine;
using Model;
using System.Collections.Generic;

public class ProduceItemWorkbench : MonoBehaviour
{
    [SerializeField]
    protected Prefab produceStockPrefab;
    
    [SerializeField]
    protected UIGrid produceGrid;

    [SerializeField]
    protected Prefab StockPagerPrefab;

    /// <summary>
    /// One stock view per slot, in slot order. emptyProduceStocks holds only the idle views on the
    /// current page and is rebuilt on every page update.
    /// </summary>
    List<ProduceStock> stocks = new List<ProduceStock>();

    protected List<ProduceStock> emptyProduceStocks = new List<ProduceStock>();

    const int MaxVisibleStockCount = 10;
    
    PagerItem pagerItem;
    
    int currentPage = 0;

    public System.Action OnUtilize;

    Indicator indicator;

    protected AvatarModel avatar;

    protected int remainTimerDepth;
    
    /// <summary>
    /// Pages are 1-based, so the first update uses page 1. Only slots already busy get the
    /// completion callback here; the others get it once production starts.
    /// </summary>
    public void Initialize(AvatarModel avatar, List<FacilitySlot> slots, int remainTimerDepth)
    {
        this.avatar = avatar;
        foreach (var slot in slots)
        {
            var produceStock = InstantiateToStock();
            produceStock.Initialize(slot, remainTimerDepth);
            if (slot.IsUtilizing)
            {
                produceStock.OnCompleted = OnCompleted;
            }
            stocks.Add(produceStock);
        }
        UpdateStocks(1);
    }

    protected virtual ProduceStock InstantiateToStock()
    {
        return produceStockPrefab.InstantiateTo<ProduceStock>(produceGrid.transform);
    }

    void OnDestroy()
    {
        stocks.Clear();
    }

    void UpdateStocks(int page)
    {
        currentPage = page;

        emptyProduceStocks.Clear();
        SetupPager(page);

        // Page 1 starts at index 0 and page 2 at 10.
        var startIndex = MaxVisibleStockCount * (page-1);

        var visibleStockList = GenerateVisibleStockList(startIndex);

        UpdateVisibleStock(visibleStockList, startIndex);

        RepositionPager();
    }

    // 表示リストの生成
    List<ProduceStock> GenerateVisibleStockList(int startIndex)
    {
        var visibleStocks = new List<ProduceStock>();

        // 製作中のスロットだけ抜き出してソートし、表示リストに追加
        var utilizingStocks = stocks.FindAll(s => s.slot.IsUtilizing);
        utilizingStocks.Sort((s1, s2) => GameTime.Compare(s1.slot.SlotModel.startAt, s2.slot.SlotModel.startAt));

        visibleStocks.AddRange(utilizingStocks);

        // 製作していないスロットを抜き出して、表示リストに追加
        var waitingStocks = stocks.FindAll(s => s.slot.IsWaiting);
        visibleStocks.AddRange(waitingStocks);

        // 表示開始位置・終了位置
        int count;
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
            startIndex = 0;
            count = 1;
        } else{
            // With 3 busy slots and 12 free workload, page 2 (start 10) gives 3+12-10 = 5, showing
            // indices 10 to 14. Page 1 gives min(15, 10) = 10.
            count = (utilizingStocks.Count) + avatar.AvailableWorkload() - startIndex;
            count = System.Math.Min(count, MaxVisibleStockCount);
        }

        List<ProduceStock> visibleStockList = null;
        // GetRange throws an ArgumentException (or a subclass) when the count is negative or the
        // range passes the list's end. The rethrow keeps the message and appends the counts used.
        try {
            visibleStockList = visibleStocks.GetRange(startIndex, count);
        }catch(System.ArgumentException e){
            var moreMessage = string.Format(" ===== [all]={0}, [utilizing]={1}, [waiting]={2}, [avatar:{3}({4})]={5}, [start]={6}, [receive]={7}"
                , visibleStocks.Count
                , utilizingStocks.Count
                , waitingStocks.Count
                , avatar.name
                , avatar.id
                , avatar.AvailableWorkload()
                , startIndex
                , count);
            throw new System.ArgumentException(e.Message + moreMessage);
        }


        return visibleStockList;
    }
    
    /// <summary>
    /// The pager is destroyed and rebuilt on every update, so the offsets RepositionPager adds
    /// always start from the prefab's positions instead of piling up.
    /// </summary>
    void SetupPager(int page)
    {
        if (pagerItem != null)
        {
            Destroy(pagerItem.gameObject);
        }
        
        pagerItem = StockPagerPrefab.InstantiateTo<PagerItem>(transform);
        var maxPage = CalcMaxPage();
        pagerItem.Initialize(page, maxPage);
        pagerItem.onNextPage = OnChangePage;
        pagerItem.onPrevPage = OnChangePage;
    }

    void OnChangePage(int pageNum)
    {
        UpdateStocks(pageNum);
    }
    
    /// <summary>
    /// Ceiling of (busy + workload) / 10, with at least 1. A total of 15 gives 14/10+1 = 2, 10
    /// gives 1, and 0 gives -1/10+1 = 1.
    /// </summary>
    int CalcMaxPage(){
        var utilizingCount = stocks.FindAll(s => s.slot.IsUtilizing).Count;
        var maxPage = ((utilizingCount + avatar.AvailableWorkload() - 1) / MaxVisibleStockCount) + 1;
        return maxPage;
    }

    void RepositionPager(){
        var maxPage = CalcMaxPage();
        // With one page the pager is hidden. Otherwise the next button shifts by the rightmost
        // slot's x, the previous button by the leftmost x, and the label by the lowest y.
        if (maxPage == 1)
        {
            pagerItem.gameObject.SetActive(false);
        }
        else
        {
            // 縦のreposition
            var childs = produceGrid.GetChildList();
            // Extents start at 0, so minX and minY never exceed 0 and maxX never drops below 0,
            // even when every slot lies on one side.
            var minX = 0f;
            var maxX = 0f;
            var minY = 0f;
            foreach(var child in childs){
                var p = child.localPosition;
                if(minX > p.x) minX = p.x;
                if(maxX < p.x) maxX = p.x;
                if(minY > p.y) minY = p.y;
            }

            // 'next'位置の調整
            var nextPosition = pagerItem.nextPageButton.transform.localPosition;
            nextPosition.x += maxX;
            pagerItem.nextPageButton.transform.localPosition = nextPosition;
            
            var prevPosition = pagerItem.prevPageButton.transform.localPosition;
            prevPosition.x += minX;
            pagerItem.prevPageButton.transform.localPosition = prevPosition;

            var pageLabelPosition = pagerItem.pageLabel.transform.parent.localPosition;
            pageLabelPosition.y += minY;
            pagerItem.pageLabel.transform.parent.localPosition = pageLabelPosition;
            
            EnableToNextPage();
        }
    }

    /// <summary>
    /// Next page is enabled only while no idle slot is visible, so the current page has to be
    /// filled before moving on.
    /// </summary>
    protected void EnableToNextPage()
    {
        if(pagerItem.nextPageButton.gameObject.activeSelf)
            pagerItem.nextPageButton.isEnabled = emptyProduceStocks.Count == 0;
    }

    void UpdateVisibleStock(List<ProduceStock> visibleStocks, int startIndex)
    {
        // 表示リストを初期化
        for (var i = 0; i < stocks.Count; i += 1)
        {
            // Exists compares by reference, so this only checks whether this very view is in the
            // visible list.
            var isVisible = visibleStocks.Exists(s => s == stocks[i]);
            stocks[i].gameObject.SetActive(isVisible);

            if (!isVisible)
            {
                continue;
            }
            // The absolute index is used: the second visible slot on page 2 gets index 11, is
            // named 0011, and shows 12.
            var slotNumber = startIndex + visibleStocks.IndexOf(stocks[i]);
            var stock = stocks[i];
            stock.UpdateSlotNumber(slotNumber + 1);
            stock.name = string.Format("{0:0000}", slotNumber);
            if (!stock.slot.IsUtilizing)
            {
                // 空きスロットの登録
                emptyProduceStocks.Add(stock);
            }
            stock.UpdateDropItemView();
        }

        produceGrid.Reposition();
    }

    public void StartProduce(MstItemRecipe recipe)
    {
        // Does nothing when no idle slot is visible.
        if (emptyProduceStocks.Count <= 0)
        {
            return;
        }

        var stock = emptyProduceStocks[0];
        // In the tutorial, a successful start also shortens the timer and unlocks the UI that the
        // view locked.
        stock.slot.OnUtilizeSuccessCallBack = ()=>{
            if(SingletonBehaviour<TutorialManager>.Instance.InTutorial){
                stock.slot.Counter.ExecuteShortenTime();
                SingletonBehaviour<UIManager>.Instance.Unlock();
            }
        };
        // Failure does nothing, while the success callback and the third callback both run
        // ExecuteAfterUtilize.
        stock.slot.Utilize(recipe,
            avatar,
            true,
            () => ExecuteAfterUtilize(stock, recipe),
            ()=>{}, // Fail
            ()=> ExecuteAfterUtilize(stock, recipe));
    }

    protected void ExecuteAfterUtilize(ProduceStock stock, MstItemRecipe recipe)
    {
        // The recipe record is updated before the destroyed check, so it is kept even if the
        // workbench closed while the request was pending.
        RecipeStorage.UpdateRecord(recipe);
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        if(this == null){
            return;
        }

        stock.UpdateDropItemView();
        stock.OnCompleted = OnCompleted;
        emptyProduceStocks.Remove(stock);

        if (OnUtilize != null)
        {
            OnUtilize();
        }
        
		EnableToNextPage();
    }

    /// <summary>
    /// Clamps the page when the page count shrinks, so page 3 with a maximum of 2 is rebuilt as
    /// page 2.
    /// </summary>
    protected void OnCompleted(ProduceStock stock)
    {
        if(this == null){
            return;
        }
        var maxPage = CalcMaxPage();
        if(currentPage > maxPage){
            currentPage = maxPage;
        }
        UpdateStocks(currentPage);
    }
    
    /// <summary>
    /// The indicator is created only once, on the first grid child, and is drawn at the timer
    /// depth.
    /// </summary>
    public void CreateIndicator(){
        if(indicator != null)
            return;

        var child = produceGrid.GetChild(0);
        var obj = child.gameObject;
        indicator = Tutorial.IndicatorFactory.GenerateForUI(obj, new Vector2(0, -20), Indicator.Direction.Up, false, Indicator.LabelType.None);
        Util.Reparent(gameObject, indicator.gameObject);
        indicator.BaseDepth = remainTimerDepth;
    }
}
