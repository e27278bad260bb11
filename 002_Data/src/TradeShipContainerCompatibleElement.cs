/*
 * Wraps one container row that can show either an avatar or a product, choosing the sub-element
 * from the model's runtime type. Initialize hides both sub-elements, shows the matching one and
 * stores its callback. Products report selection changes through the selection mark and get a
 * long-press detail view, while avatars report taps through OnClicked. IsTouchActive turns the
 * active sub-element and the mark on or off, which can also switch its tone through the base
 * element's enable hooks.
 */
using System;
using UnityEngine;
using UniRx;

public class TradeShipContainerCompatibleElement: MonoBehaviour
{
    public enum ElementMode
    {
        Invalid,
        Avatar,
        Product
    }

    [SerializeField] private TradeShipContainerAvatarBaseElement avatarElement;
    [SerializeField] private TradeShipContainerProductElement productElement;
    [SerializeField] private GameObject productTapTrigger;
    [SerializeField] private SelectionMark selection;

    private Action<TradeShipAvatarContainerModel> onClickAvatar;
    private bool isTouchActive = true;


    public SelectionMark Selection {
        get { return selection; }
    }

    public ElementMode Mode { get; private set; }

    public bool IsAvatar {
        get { return Mode == ElementMode.Avatar; }
    }

    public bool IsProduct {
        get { return Mode == ElementMode.Product; }
    }

    public TradeShipAvatarContainerModel AvatarModel {
        get { return avatarElement.Container as TradeShipAvatarContainerModel; }
    }

    public TradeShipProductContainerModel ProductModel {
        get { return productElement.Container as TradeShipProductContainerModel; }
    }

    public bool IsTouchActive {
        get { return isTouchActive; }
        // Before any Initialize, Mode is Invalid, so the product element is the one toggled.
        set { 
            isTouchActive = value;

            if (IsAvatar) {
                avatarElement.enabled = isTouchActive;
            }
            else {
                productElement.enabled = isTouchActive;
            }
            selection.enabled = isTouchActive;
        }
    }


    /// <summary>
    /// Both sub-elements are hidden before one is shown, so a reused row never shows both.
    /// </summary>
    private void Reset()
    {
        avatarElement.gameObject.SetActive(false);
        productElement.gameObject.SetActive(false);
    }

    /// <summary>
    /// A null container, or any other container type, throws.
    /// </summary>
    public void Initialize(TradeShipContainerModel container, Action<bool> onSelect, Action<TradeShipAvatarContainerModel> onClickAvatar = null)
    {
        if (container is TradeShipAvatarContainerModel) {
            InitializeWithAvatar(container as TradeShipAvatarContainerModel, onClickAvatar);
        }
        else if (container is TradeShipProductContainerModel) {
            InitializeWithProduct(container as TradeShipProductContainerModel, onSelect);
        }
        else {
            throw new Exception("Avatar or Product did not excist in model");
        }
    }

    private void InitializeWithAvatar(TradeShipAvatarContainerModel container, Action<TradeShipAvatarContainerModel> onClickAvatar)
    {
        Mode = ElementMode.Avatar;
        Reset();

        avatarElement.Initialize(container);
        avatarElement.gameObject.SetActive(true);

        this.onClickAvatar = onClickAvatar;
    }

    private void InitializeWithProduct(TradeShipProductContainerModel container, Action<bool> onSelect)
    {
        Mode = ElementMode.Product;
        Reset();

        productElement.Initialize(container);
        productElement.gameObject.SetActive(true);
        selection.Initialize(flag => { onSelect(flag); });

        var tapTrigee = productTapTrigger.GetComponent<LongPressDetailView>();
        tapTrigee.Initialize(container);
    }

    /// <summary>
    /// Only avatar rows receive a tap callback; without one, a tap does nothing.
    /// </summary>
    public void OnClicked()
    {
        if (onClickAvatar != null) {
            onClickAvatar(AvatarModel);
        }
    }
}
