/*
 * Drives the InventoryItem on the same GameObject to show one item, tints its icon by
 * availability, and shows a selection cursor when tapped. Awake fetches that InventoryItem, so
 * Initialize and UpdateView rely on Awake having run. UpdateView looks up the nearest parent
 * WindowUI once, caches it, and uses its transform as the tips target. Setting IsAvailable does
 * not redraw the icon; UpdateView must be called afterwards.
 */
using System;
using UnityEngine;

/// <summary>
///   <para>Avatarに使用可能なパワーアップアイテムを自コンポーネントではInventoryItemPrefab単体だけ参照し、</para>
///   <para>利用可否とDetailReviewの表示有無を自ビューで表示設定する。</para></summary>
public class UseAvatarPowerUpItem : MonoBehaviour
{
    [SerializeField]
    private GameObject selectCursor;

    private InventoryItem inventoryItem;

    public System.Action<UseAvatarPowerUpItem> onTap;
    private bool isAvailable;
    private ItemModel model;
    private WindowUI rootUI;

    [SerializeField]
    private Vector3 fixingInventoryItemPos = Vector3.zero;

    [SerializeField]
    private Color enableIconColor = Color.white;
    [SerializeField]
    private Color disableIconColor = Color.gray;

    public ItemModel Model
    {
        get
        {
            return model;
        }
    }

    public bool IsAvailable
    {
        get { return isAvailable; }
        set { isAvailable = value; }
    }

    void Awake()
    {
        inventoryItem = GetComponent<InventoryItem>();
    }

    public void Initialize(ItemModel model, bool isAvailable)
    {
        this.model = model;
        this.isAvailable = isAvailable;
        UpdateView();
    }

    /// <summary>
    ///   <para>Viewの変更を行う。外部でItemModelを変更した場合、利用可否を変更した場合に使用する。</para>
    /// </summary>
    public void UpdateView()
    {
        if (rootUI == null)
        {
            rootUI = GetComponentInParent<WindowUI>();
        }
        // Reapplies the model, offset and tips target on every call, so external changes to the
        // model show up here.
        inventoryItem.Initialize(model);
        inventoryItem.Offset = fixingInventoryItemPos;
        inventoryItem.TipsTarget = rootUI.transform;
        SetIconColor(isAvailable);
    }

    public void OnUseAvatarPowerUpItem()
    {
        // Turns the cursor on before reporting the tap. This class only turns it off through
        // SetActiveSelectCursor.
        selectCursor.SetActive(true);
        if (onTap != null) onTap(this);
    }

    public void SetActiveSelectCursor(bool isActive)
    {
        selectCursor.SetActive(isActive);
    }

    private void SetIconColor(bool isAvailable)
    {
        var iconColor = isAvailable ? enableIconColor : disableIconColor;
        inventoryItem.SetColor(iconColor);
    }
}
