/*
 * Shows one product container with its image, a lock icon that follows the container's Locked
 * flag, and a long-press detail view. Initialize stores the container before SetupView reads it
 * and leaves the icon toned up. ToneDown and ToneUp let callers dim or restore the icon later.
 */
using UnityEngine;

public class TradeShipProductContainerWidget : MonoBehaviour
{
    [SerializeField] private GameObject background;
    [SerializeField] private SpriteIcon productIcon;
    [SerializeField] private UISprite lockIcon;
    [SerializeField] private LongPressDetailView detailView;

    private TradeShipProductContainerModel container;

    public void Initialize(TradeShipProductContainerModel container)
    {
        this.container = container;
        detailView.Initialize(container);
        SetupView();
    }

    public bool Background
    {
        set { background.SetActive(value); }
    }

    private void SetupView()
    {
        productIcon.Load(container.ImagePath);
        lockIcon.gameObject.SetActive(container.Locked);
        ToneUp();
    }

    public void ToneDown()
    {
        productIcon.ToneDown();
    }

    public void ToneUp()
    {
        productIcon.ToneUp();
    }
}
