/*
 * Lists the recipes an avatar can produce, split into fixed-size pages. Initialize drops recipes
 * above the user's level and sorts the rest. It then creates one pager dot per page and one
 * content entry per recipe, and shows page 0. Pressing an entry opens a shared detail panel, and
 * dropping one on a stock slot raises OnUtilize with its recipe. In the tutorial, a press
 * indicator sits on the first entry, and pressing an entry hands control to onItemPress.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;
using UniRx;

public class ProduceItemChooseDialog : MonoBehaviour
{
    [SerializeField]
    GameObject detailRoot;

    List<MstItemRecipe> mstRecipes;

    AvatarModel avatar;

    [SerializeField]
    int countPerPage = 4;

    int currentPage;

    List<ProduceItemContent> itemContents = new List<ProduceItemContent>();

    ProduceDetailUI detail;

    [SerializeField]
    Prefab itemContentPrefab;

    [SerializeField]
    Prefab pagerPrefab;

    List<Pager> pagers = new List<Pager>();

    [SerializeField]
    UIButton pagerButton;

    [SerializeField]
    UIGrid grid;

    [SerializeField]
    UIGrid pagerGrid;

    public System.Action<MstItemRecipe> OnUtilize;

    [SerializeField]
    GameObject NGUIAvatar;

    [SerializeField]
    UILabel avatarPhysicalLabel;

    [SerializeField]
    Prefab detailUIPrefab;
    
    [SerializeField]
    GameObject newIcon;

	public void Initialize(AvatarModel avatar, List<MstItemRecipe> mstItemRecipes)
	{
        mstRecipes = mstItemRecipes;
        this.avatar = avatar;
        var control = AvatarManager.Avatars.GenerateNGUIControl(avatar, NGUIAvatar, null);
        control.SyncAnimation(avatar);
        UpdateAvatarPhysicalLabel();
		
		// RemoveAll edits the caller's list itself, because mstRecipes refers to the list that was
		// passed in.
		mstRecipes.RemoveAll((r)=>{
			return Game.User.Level < r.RequiredLevel;
		});

        // The key is level times 1000 plus Id. With Ids below 1000 this orders by level, then Id:
        // level 1 Id 999 gives 1999, which sorts before level 2 Id 5 at 2005.
        mstRecipes.Sort((l, r) => {
            var lValue = l.RequiredLevel * 1000 + l.Id;
            var rValue = r.RequiredLevel * 1000 + r.Id;
            return lValue - rValue;
        });

        // Ceiling division: 9 recipes at 4 per page give 2, then 3 after the remainder check. 0
        // recipes give 0 pages.
        var pageCount = mstRecipes.Count / countPerPage;
        if (mstRecipes.Count % countPerPage != 0)
        {
            pageCount++;
        }

        for (var i = 0; i < pageCount; i++)
        {
            var pager = pagerPrefab.InstantiateTo<Pager>(pagerGrid.transform);
            // Names are zero-padded to four digits, so page 3 is named 0003.
            pager.name = string.Format("{0:0000}", i);
            pagers.Add(pager);
        }
        // With exactly one page, the pager button and dots are hidden; with zero pages they stay
        // visible.
        if(pagers.Count == 1){
            pagerButton.gameObject.SetActive(false);
            pagerGrid.gameObject.SetActive(false);
        }

        InstantiatePageContents();

        UpdatePageContents(0);
        
        // The delayed subscription is bound to this GameObject by AddTo, so it is dropped if the
        // dialog is destroyed before the next frame.
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial){
            // itemContents.Lengthが0と、Nguiのエラーが出る。
            Observable.NextFrame().Subscribe(_ =>{
                CreateIndicator();
            }).AddTo(gameObject);
        }
	}
	
	/// <summary>
	/// Public so the view can refresh the number after starting production changes the avatar's
	/// workload.
	/// </summary>
	public void UpdateAvatarPhysicalLabel(){
		var physical = avatar.AvailableWorkload();
		avatarPhysicalLabel.text = physical.ToString();
	}

    /// <summary>
    /// The detail panel is created lazily on the first press and reused for every later press.
    /// </summary>
    void InitializeDetail(MstItemRecipe recipe)
    {
        if (detail == null)
        {
            detail = detailUIPrefab.InstantiateTo<ProduceDetailUI>(detailRoot.transform);
        }

        detail.Initialize(recipe, avatar);
    }

    /// <summary>
    /// Entries are named level_id, so level 3 Id 12 becomes 0003_0012. Each entry's callbacks route
    /// press, drag, release and drop back into this dialog. For a butler avatar every entry is
    /// disabled and greyed.
    /// </summary>
    void InstantiatePageContents()
    {
        var col = SingletonBehaviour<AvatarManager>.Instance.Collection;
        foreach (var recipe in mstRecipes)
        {
            var content = itemContentPrefab.InstantiateTo<ProduceItemContent>(grid.transform);
            content.name = string.Format("{0:0000}_{1:0000}", recipe.RequiredLevel, recipe.Id);
            content.Initialize(recipe, recipe.isSkillOk(col));
            content.OnItemPress = OnItemPress;
            content.OnDragStart = OnItemCatch;
            content.OnDragMove = OnItemDrag;
            content.OnRelease = OnRelease;
            content.OnStartProduce = OnItemRelease;

			if(avatar.IsButler){
				content.SetActiveItem(false);
			}

            itemContents.Add(content);
        }
    }

    /// <summary>
    /// Shows indices in [page*countPerPage, (page+1)*countPerPage), so page 1 at 4 per page shows 4
    /// to 7. itemContents indices match mstRecipes because both come from the same sorted list.
    /// </summary>
    void UpdatePageContents(int page)
    {
        for (var i = 0; i < mstRecipes.Count; i++)
        {
            var isActive = (page * countPerPage) <= i && i < ((page + 1) * countPerPage);
            itemContents[i].gameObject.SetActive(isActive);
        }
        currentPage = page;
        grid.Reposition();

        for(int i=0;i<pagers.Count;i++){
            pagers[i].Active = currentPage == i;
        }
        
       UpdateNewIcon();
    }
    
    /// <summary>
    /// Only recipes on pages after the current one are checked. From page 0 at 4 per page, the scan
    /// starts at index 4, so new recipes on or before the current page never light the icon.
    /// </summary>
    void UpdateNewIcon(){
        var visibleNew = false;
        for (var i = (currentPage+1) * countPerPage; i < mstRecipes.Count; i++)
        {
            if(RecipeStorage.IsNewRecipe(mstRecipes[i])){
                visibleNew = true;
                break;
            }
        }
        newIcon.SetActive(visibleNew);
    }

    public void OnPagerButton()
    {
        if (pagers.Count <= 0)
        {
            Debug.LogWarning("ページないよー.");
            return;
        }

        // Wraps around: from the last page it returns to page 0.
        UpdatePageContents((currentPage + 1) % pagers.Count);
    }

    /// <summary>
    /// A null recipe signals a press release and hides the detail. In the tutorial, a press removes
    /// the indicator and calls onItemPress. A release recreates the indicator only when the field
    /// holds none.
    /// </summary>
    void OnItemPress(MstItemRecipe recipe)
    {
        if (recipe != null)
        {
            detailRoot.SetActive(true);
            InitializeDetail(recipe);
            
            if(SingletonBehaviour<TutorialManager>.Instance.InTutorial && indicator != null){
                Tutorial.IndicatorFactory.Remove();
                onItemPress();
            }
        }else{
            detailRoot.SetActive(false);
            
            if(SingletonBehaviour<TutorialManager>.Instance.InTutorial && indicator == null){
                CreateIndicator();
            }
        }        
    }
    
    /// <summary>
    /// The entry being dragged is kept so StopDraging can end the drag when the view closes;
    /// release clears it.
    /// </summary>
    ProduceItemContent currentDrag;

    void OnItemCatch(ProduceItemContent content){
        currentDrag = content;        
    }
    
    void OnItemDrag(Vector3 delta){
        
    }
    
    /// <summary>
    /// Fires when an entry is dropped on a ProduceStock, forwarding its recipe to whoever set
    /// OnUtilize.
    /// </summary>
    void OnItemRelease(MstItemRecipe recipe){
        if(OnUtilize != null){
            OnUtilize(recipe);
        }
    }
    
    void OnRelease(ProduceItemContent content){
        currentDrag = null;
        // In the tutorial, the indicator is torn down and rebuilt after every release.
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial){
            Tutorial.IndicatorFactory.Remove();
            CreateIndicator();
        }
    }
    
    public void StopDraging(){
        if(currentDrag != null)
            currentDrag.StopDragging(null);
    }
    
    Indicator indicator;

    public System.Action onItemPress;

    public void CreateIndicator(){
        // Reads itemContents[0], so at least one entry must exist when this is called.
        indicator = Tutorial.IndicatorFactory.GenerateForUI(itemContents[0].gameObject, new Vector2(0,-30), Indicator.Direction.Up, false, Indicator.LabelType.Press);
        Util.Reparent(gameObject, indicator.gameObject);
    }
}
