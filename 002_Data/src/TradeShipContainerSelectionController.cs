/*
 * Wraps each container model in a deactivatable container, moves the captain avatar to the front,
 * and tracks a multi-selection over the wrapped containers. The first selection decides which kind
 * stays active. Selecting an avatar while nothing is selected deactivates every product container,
 * and selecting a product first deactivates every avatar. Unselecting the last item, or calling
 * UnselectAll, reactivates both kinds. The selected avatar and product lists are rebuilt on every
 * read by filtering the current selection on model type.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// TradeShipContainerのためのControllerクラス
/// </summary>
public class TradeShipContainerSelectionController
{
    public List<TradeShipDeactivatableContainer> containers { get; private set; }

    private MultiSelector<TradeShipDeactivatableContainer> Selector { get; set; }

    public TradeShipContainerSelectionController(List<TradeShipContainerModel> models)
    {
        containers = models.Select(c => new TradeShipDeactivatableContainer(c)).ToList();
        // キャプテンを最初に持ってくる
        containers.MoveToTop(c => c.Model is TradeShipAvatarContainerModel ? (c.Model as TradeShipAvatarContainerModel).IsCaptain : false);
        Selector = new MultiSelector<TradeShipDeactivatableContainer>();
    }

    public bool IsAnySelected { get { return Selector.IsAnySelected; } }

    /// <summary>
    /// True while nothing is selected, so it must be read before Selector.Select runs; after that
    /// call IsAnySelected is already true.
    /// </summary>
    private bool IsFirstSelected { get { return !Selector.IsAnySelected; } }

    private List<TradeShipDeactivatableContainer> Selecteds { get { return Selector.Selecteds; } }

    public bool IsCaptainIncludeInUnselecteds
    {
        get
        {
            // Example: with 3 avatars and the captain plus one other selected, the count is 1 and
            // the property returns false. With all 3 selected, or the captain unselected, or no
            // avatars at all, it returns true.
            var notSelectedCount = AvatarContainers.Count - SelectedAvatars.Count; // 未選択数
            return !(
                SelectedAvatars.Any(a => a.IsCaptain) && notSelectedCount > 0 // キャプテンが選択状態で且つ未選択数が1以上の場合
            );
        }
    }

    public bool IsAvatarSelected
    {
        get { return SelectedAvatars.Count != 0; }
    }

    public bool IsProductSelected
    {
        get { return SelectedProducts.Count != 0; }
    }

    public bool IsLockProductSelected
    {
        get { return SelectedProducts.Any(p => p.Locked); }
    }

    private List<TradeShipDeactivatableContainer> AvatarContainers
    {
        get { return containers.Where(c => (c.Model is TradeShipAvatarContainerModel)).ToList(); }
    }

    private List<TradeShipDeactivatableContainer> ProductContainers
    {
        get { return containers.Where(c => (c.Model is TradeShipProductContainerModel)).ToList(); }
    }

    public List<TradeShipAvatarContainerModel> SelectedAvatars
    {
        get { return Selecteds.Select(item => item.Model).Where(model => model is TradeShipAvatarContainerModel).Select(model => model as TradeShipAvatarContainerModel).ToList(); }
    }

    public List<TradeShipProductContainerModel> SelectedProducts
    {
        get { return Selecteds.Select(item => item.Model).Where(model => model is TradeShipProductContainerModel).Select(model => model as TradeShipProductContainerModel).ToList(); }
    }

    public bool IsSelected(TradeShipDeactivatableContainer container)
    {
        return Selector.IsSelected(container);
    }

    public void Select(TradeShipDeactivatableContainer container)
    {
        // The type check runs only on a first selection, so a container of any other model type
        // throws only when nothing is selected yet.
        if (IsFirstSelected)
        {
            if (container.Model is TradeShipAvatarContainerModel)
            {
                DeactiveProducts();
            }
            else if (container.Model is TradeShipProductContainerModel)
            {
                DeactiveAvatars();
            }
            else
            {
                throw new System.ArgumentOutOfRangeException();
            }
        }

        Selector.Select(container);
    }

    public void Unselect(TradeShipDeactivatableContainer container)
    {
        Selector.Unselect(container);
        // Containers are reactivated only when the selection becomes empty; removing one of
        // several selected items leaves the other kind deactivated.
        if (!Selector.IsAnySelected)
        {
            ActiveAvatars();
            ActiveProducts();
        }
    }

    public void UnselectAll()
    {
        Selector.UnselectAll();
        ActiveAvatars();
        ActiveProducts();
    }

    private void ActiveAvatars()
    {
        AvatarContainers.ForEach(c => c.Active());
    }

    private void DeactiveAvatars()
    {
        AvatarContainers.ForEach(c => c.Deactive());
    }

    private void ActiveProducts()
    {
        ProductContainers.ForEach(c => c.Active());
    }

    private void DeactiveProducts()
    {
        ProductContainers.ForEach(c => c.Deactive());
    }
}
