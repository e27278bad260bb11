/*
 * Tooltip dialog listing the recipes a facility can make for an avatar as pages of draggable
 * ItemChooseContent items. Initialize drops recipes above the user's level, sorts the rest, builds
 * one Pager per page and one content per recipe, then shows page 0. Each content reports back
 * through callbacks: a press shows or hides the detail view, a drag start or reset tracks the item
 * being dragged, a selection hides the panel and moves the camera, and a release closes the
 * dialog. Close stops any drag still in progress before the base close and then raises OnClose.
 */
using UnityEngine;
using Model;
using System.Collections.Generic;
using System;
using UniRx;

public class ItemChooseDialog : ToolTipUI
{
    UtilityFacilityBase facility;
    List<MstItemRecipe> mstRecipes;
    AvatarModel avatar;

    /// <summary>
    /// Kept in the same order as mstRecipes, so index i in both lists is the same recipe.
    /// </summary>
    List<ItemChooseContent> itemContents = new List<ItemChooseContent>();
    List<Pager> pagers = new List<Pager>();

    int currentPage;

    /// <summary>
    /// The item being dragged, if any; Close uses it to stop a drag left open.
    /// </summary>
    ItemChooseContent currentDrag;

    [SerializeField] int countPerPage = 4;

    // プレハブ
    [SerializeField] Prefab itemContentPrefab;
    [SerializeField] Prefab pagerPrefab;

    // UI部品
    [SerializeField] UIPanel dragObjectRootPanel;
    [SerializeField] UIButton pagerButton;
    [SerializeField] UIGrid grid;
    [SerializeField] UIGrid pagerGrid;
    [SerializeField] GameObject NGUIAvatar;
    [SerializeField] UILabel avatarPhysicalLabel;

    [SerializeField] GameObject newIcon;

    [SerializeField] Prefab detailUIPrefab;
    [SerializeField] GameObject detailRoot;

    /// <summary>
    /// Lets the trade city planting tutorial be inserted at most once per dialog instance.
    /// </summary>
    bool showTradeCityProductPlanting = true;
    [SerializeField] bool selectedCameraMove; //演出の都合カメラを手前に寄せる選択Icon時のカメラを動かすかどうか

    ProduceDetailUI detail;
    Indicator indicator;

    public System.Action OnClose;

    public void Initialize(UtilityFacilityBase facility, List<MstItemRecipe> mstItemRecipes, AvatarModel avatar, Transform target, Vector3 offset)
    {
        base.Initialize(target, offset);

        this.facility = facility;

        this.mstRecipes = mstItemRecipes;
        this.avatar = avatar;

        //アバター初期化
        var control = AvatarManager.Avatars.GenerateNGUIControl(avatar, NGUIAvatar);
        control.SyncAnimation(avatar);

        //アバター活力表記
        int physical = 0;
        physical = avatar.AvailableWorkload ();
        avatarPhysicalLabel.text = physical.ToString ();

        //level足りてないレシピはリストから除外
        mstRecipes.RemoveAll(r => Game.User.Level < r.RequiredLevel);

        //level順にソート
        mstRecipes.Sort( (l, r) => (l.RequiredLevel * 1000 + l.Id) - (r.RequiredLevel * 1000 + r.Id) );

        // With 9 recipes and 4 per page, 9 / 4 = 2, and the remainder of 1 adds a third page.
        var pageCount = mstRecipes.Count / countPerPage;

        // 端数対応
        if (mstRecipes.Count % countPerPage != 0)
        {
            pageCount++;
        }

        // ページボタン生成
        for (int i = 0; i < pageCount; i++)
        {
            var pager = Util.InstantiateTo<Pager>(pagerGrid.gameObject, pagerPrefab);
            pagers.Add(pager);

            //instantiate順に表示されるようにするため
            pager.name = string.Format("{0:0000}",i);
        }

        // ページが１ページしかないときは、ページボタンは表示しない
        if (pagers.Count == 1)
        {
            pagerButton.gameObject.SetActive(false);
            pagerGrid.gameObject.SetActive(false);
        }

        InstantiatePageContents();
        UpdatePageContents(0);

        if (!TutorialManager.Instance.InTutorial)
        {
            return;
        }

        // The tutorial indicator is created one frame later, tied to this object's lifetime
        // through AddTo.
        Observable.NextFrame()
            .Subscribe(_ =>
            {
                CreateTutorialIndictor();
            })
            .AddTo(this.gameObject);
    }

    //Start時に必要なコンポーネントが初期化される場合がある
    void Start()
    {
        // Keeps dragged items drawn above the main panel.
        dragObjectRootPanel.depth = mainPanel.depth + 1;
    }

    void InstantiatePageContents()
    {
        foreach (var recipe in mstRecipes)
        {
            var content = Util.InstantiateTo<ItemChooseContent>(grid.gameObject, itemContentPrefab);
            content.name = string.Format("{0:0000}_{1:0000}",recipe.RequiredLevel,recipe.Id);
            content.Initialize(facility, recipe, avatar, mainPanel);
            content.OnItemPress = OnItemPress;
            content.OnFieldDrop = OnFieldDrop;
            content.OnDragStart = OnDragStart;
            content.OnDragReset = OnDragReset;
            content.OnRelease = OnItemRelease;
            content.OnSelected = OnSelected;
            itemContents.Add(content);
        }
    }

    void UpdatePageContents(int page)
    {
        for (int i = 0; i < mstRecipes.Count; i++)
        {
            // Page 1 with 4 per page shows indices 4 to 7 and hides the others.
            var show = (page * countPerPage) <= i && i < (page + 1) * countPerPage;
            itemContents[i].gameObject.SetActive(show);
        }

        currentPage = page;
        grid.Reposition();

        for (int i = 0; i < pagers.Count; i++)
        {
            pagers[i].Active = currentPage == i;
        }

        UpdateNewIcon();
    }

    void UpdateNewIcon()
    {
        bool isNew = false;

        // Only recipes on later pages are checked, so on the last page the new mark is always
        // hidden.
        for (var i = ((currentPage + 1) * countPerPage); i < mstRecipes.Count; i++)
        {
            var recipe = mstRecipes[i];
            if (RecipeStorage.IsNewRecipe(recipe))
            {
                isNew = true;
                break;
            }
        }

        if (newIcon != null)
        {
            newIcon.SetActive(isNew);
        }
    }

    // 次ページを表示
    public void OnPagerButton()
    {
        // Wraps to the first page after the last; with 3 pages, page 2 goes to 0.
        UpdatePageContents((currentPage + 1) % pagers.Count);
    }

    void OnItemPress(MstItemRecipe recipe)
    {
        if (recipe != null)
        {
            ShowDetail(recipe);
            
            // The facility's utilize indicator is shown only while the tutorial indicator created
            // for this dialog exists.
            if (TutorialManager.Instance.InTutorial && indicator != null)
            {
                facility.ShowTutorialUtilizeIndicator();
            }
            
        }
        else
        {
            HideDetail();
            
            facility.HideTutorialUtilizeIndicator();
        }
    }

    void OnFieldDrop(ItemChooseContent content)
    {
        
    }

    void OnDragStart(ItemChooseContent content)
    {
        currentDrag = content;
    }

    void OnDragReset(ItemChooseContent content)
    {
        currentDrag = null;
    }

    void OnSelected(ItemChooseContent content, bool success)
    {
        // Only the first selection hides the panel and moves the camera; the camera move depends
        // on success and selectedCameraMove.
        if (mainPanel.gameObject.activeSelf)
        {
            mainPanel.gameObject.SetActive(false);

            if (success && selectedCameraMove)
            {
                IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.WideFingerPoint, true);
            } 
            else
            {
                IngameCamera.Instance.ToNormalCamera(NormalCamera.Mode.Fixed, true);
            }
        }
    }

    void OnItemRelease(ItemChooseContent content)
    {
        if (content.Recipe.MstItem.TradeItem && showTradeCityProductPlanting)
        {
            showTradeCityProductPlanting = false;
            TutorialManager.Instance.Insert(SupplementalTutorialModel.Categories.TradeCityProductPlanting);
        }

        // Closes without animation once an item is released onto the field.
        Close(false);

        currentDrag = null;
    }

    void ShowDetail(MstItemRecipe recipe)
    {
        if (detailUIPrefab == null)
        {
            return;
        }

        if (detailRoot == null)
        {
            return;
        }

        if (detail == null)
        {
            detail = detailUIPrefab.InstantiateTo<ProduceDetailUI>(detailRoot.transform);
        }

        detail.Initialize(recipe, avatar);
        detailRoot.SetActive(true);
    }

    void HideDetail()
    {
        if (detailRoot == null)
        {
            return;
        }

        detailRoot.SetActive(false);
    }



    public override void Close(bool animation)
    {
        // Stops a drag still in progress before the base close runs.
        if( currentDrag != null )
        {
            currentDrag.StopDragging(null);
        }

        base.Close(animation);

        if( OnClose != null)
        {
            OnClose();
        }
    }

    void CreateTutorialIndictor()
    {
        if (TutorialManager.Instance.InTutorial && indicator == null)
        {
            // Points at the first item in the list, which is the lowest level recipe after
            // sorting.
            indicator = Tutorial.IndicatorFactory.GenerateForUI(itemContents[0].gameObject, new Vector2(0.0f, -25.0f), Indicator.Direction.Up, true, Indicator.LabelType.Press);
        }
    }
}
