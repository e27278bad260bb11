/*
 * Lists one avatar's family in a fixed order: father, mother, spouse, the avatar itself, children,
 * then siblings. Relatives are resolved from the collection passed to Initialize, with adopted
 * avatars not counted as children; a parent or spouse missing from it is fetched by id from the
 * API into a row that fills in later. After layout the scroll bar is placed near the base avatar,
 * and tapping a row makes it the only selected one and reports its avatar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class FamilyListWindow : WindowUI
{
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIScrollBar scrollBar;
    [SerializeField] private GameObject   itemPrefab;
    [SerializeField] private UIGrid       grid;
    AvatarModel baseAvatar;
    AvatarModel father;
    AvatarModel mother;
    AvatarModel spouse;
    List<AvatarModel> children;
    List<AvatarModel> siblings;
    AvatarCollection allFamily = new AvatarCollection();
    /// <summary>
    /// Rows in creation order, including API-loaded rows, so selection can be cleared across all of
    /// them.
    /// </summary>
    protected List<FamilyListItem> itemList = new List<FamilyListItem>();

    public Action<AvatarModel> OnAvatarSelected;
    public Action<AvatarModel> OnParentAvatarSelected;

    public void Initialize( AvatarModel baseAvatar, List<AvatarModel> allFamily)
    {
        this.baseAvatar = baseAvatar;
        this.allFamily = new AvatarCollection(allFamily);

        CollectFamily();
        
        UpdateListView();
    }

    void CollectFamily()
    {
        father   = allFamily.FindFather( baseAvatar, adoptedIsChild: false );
        mother   = allFamily.FindMother( baseAvatar, adoptedIsChild: false );
        spouse   = allFamily.FindSpouse( baseAvatar );
        children = allFamily.CollectChildren( baseAvatar, adoptedIsChild: false );
        siblings = allFamily.CollectSiblings( baseAvatar, adoptedIsChild: false );
    }
    
    void UpdateListView()
    {
        // "create" items
        {
            // Rebuilds from scratch: both the tracked rows and the grid's children are cleared.
            itemList.Clear();

            Util.DeleteAllChildren(grid.transform);
            
            int itemCount = 0;
            
            if ( this.father != null ) {
                RenderAvatar( this.father, itemCount++ );
            }
            else {

                // A missing parent is fetched only when its id is set and the base avatar belongs
                // to the current user's family and is not adopted.
                if (this.baseAvatar.fatherId != null
                 && this.baseAvatar.familyId == Game.User.Id
                 && this.baseAvatar.origin != AvatarModel.Origin.Adopted
                ) {
                    this.RenderRetiredAvatar(this.baseAvatar.fatherId.Value, itemCount++);
                }
            }
            
            if ( this.mother != null ) {
                RenderAvatar( this.mother, itemCount++ );
            }
            else {

                if (this.baseAvatar.motherId != null
                 && this.baseAvatar.familyId == Game.User.Id
                 && this.baseAvatar.origin != AvatarModel.Origin.Adopted
                ) {
                    this.RenderRetiredAvatar(this.baseAvatar.motherId.Value, itemCount++);
                }
            }
            
            if ( this.spouse != null ) {
                RenderAvatar( this.spouse, itemCount++ );
            }
            else {
                // A missing spouse is fetched whenever a spouse id exists, with no family or
                // origin check.
                if (this.baseAvatar.spouseId != null)
                    this.RenderRetiredAvatar(this.baseAvatar.spouseId.Value, itemCount++);
            }

            RenderAvatar( this.baseAvatar, itemCount++ );
            // center is one past the base avatar's index, so the base sits at center - 1.
            var center = itemCount;
            
            foreach ( var child in children )
            {
                RenderAvatar( child, itemCount++ );
            }
            foreach ( var sibling in siblings )
            {
                RenderAvatar( sibling, itemCount++ );
            }
            
            grid.repositionNow = true;
            grid.Reposition();

            // currentIndex to scrollValue
            {
                // Example: father, mother, spouse, the base at index 3 and two children give
                // itemCount 6 and center 4; the condition holds and the value is (3 - 1) / (6 - 3)
                // ≈ 0.67. If the base is the first or last row, or there are at most three rows,
                // the view is reset instead.
                var currentIndex = center - 1;
                var maxIndex     = center + 1;
                if ( currentIndex > 0 && maxIndex <= itemCount && itemCount > 3 ) {
                    scrollBar.value = (float)(currentIndex-1) / (float)( itemCount - 3 );
                }
                else {
                    scrollView.ResetPosition();
                }
            }
        }
    }
    
    void RenderAvatar( AvatarModel model, int index )
    {
        var item = Util.InstantiateTo<FamilyListItem>( grid.gameObject, itemPrefab );
        item.gameObject.name = index.ToString("D4") + "_" + item.gameObject.name;
        // Relationship text is computed from the base avatar's point of view.
        item.Initialize(model, this.baseAvatar);
        item.onTap = OnTapItem;
        itemList.Add( item );
    }

    /// <summary>
    /// The row is added at once so list order holds, and it is initialized when the API returns the
    /// avatar; until then its Start shows the loading placeholder.
    /// </summary>
    void RenderRetiredAvatar(int avatarId, int index)
    {
        var item = Util.InstantiateTo<FamilyListItem>(grid.gameObject, itemPrefab);
        item.gameObject.name = index.ToString("D4") + "_" + item.gameObject.name;
        item.onTap = OnTapItem;

        // 引退アバター情報の取得(apiから取り寄せる)
        Api.AvatarApi.Show(avatarId)
        .Done(model => {
            item.Initialize(model, this.baseAvatar);
        })
        .AddTo(this);

        itemList.Add(item);
    }
    
    /// <summary>
    /// Ignored while the window animates or nobody listens; otherwise clears every row's selection,
    /// selects the tapped one and reports its avatar.
    /// </summary>
    void OnTapItem( FamilyListItem listItem, AvatarModel model )
    {
        if ( IsAnimating ) return;

        if (OnAvatarSelected == null) return;

        foreach ( var item in itemList )
        {
            item.Selected = false;
        }
        listItem.Selected = true;
        OnAvatarSelected( model );
    }

    /// <summary>
    /// Same flow as OnTapItem, but it reports to OnParentAvatarSelected.
    /// </summary>
    void OnTapItemForParent ( FamilyListItem listItem, AvatarModel model )
    {
        if ( IsAnimating ) return;

        if (OnParentAvatarSelected == null) return;

        foreach ( var item in itemList )
        {
            item.Selected = false;
        }
        listItem.Selected = true;
        this.OnParentAvatarSelected( model );
    }
}
