/*
 * A tappable costume tile in the harbor list that shows a costume icon, a campaign marker, a check
 * frame and a sold-out overlay. Press, drag and long-press events drive a small state machine on
 * isLongPress: a long press fires onLongPress once, and the following release or drag ends it with
 * onPressUp or onDrag. Taps and long presses are ignored while the sold-out overlay is active.
 */
using UnityEngine;
using Model;
using System;

public class HarborItem : MonoBehaviour
{
    [SerializeField] private GameObject checkFrame;
    [SerializeField] private GameObject soldOutObject;
    [SerializeField] private GameObject campaignObj;
    [SerializeField] private Prefab iconPrefab;
    [SerializeField] private GameObject iconPos;

    private InventoryCostumeItem costumeItem;
    private CostumePatternLineupModel costumePattern;

    bool isLongPress;
    UILongPress longPress;

    public CostumePatternLineupModel Model
    {
        get
        {
            return costumePattern;
        }
    }

    public Action<HarborItem> onTap;
    public Action<HarborItem> onLongPress;
    public Action onPressUp;
    public Action onDrag;

    void Awake()
    {
        longPress = GetComponent<UILongPress>();
    }

    public void Initialize(CostumePatternLineupModel costumePattern, CostumeItemModel costumeItemModel)
    {
        this.costumePattern = costumePattern;
        UpdateView(costumeItemModel);
    }

    public void SetCheckFrame(bool check)
    {
        checkFrame.SetActive(check);
    }

    public void SetSoldOut(bool soldout)
    {
        soldOutObject.SetActive(soldout);
    }

    void UpdateView(CostumeItemModel costumeItemModel)
    {
        campaignObj.SetActive(costumePattern.IsEvtItem);

        InstantiateItem(costumeItemModel);

        costumeItem.Initialize(costumeItemModel);
        costumeItem.EnabledAmountLabel = false;
    }

    /// <summary>
    /// The icon is created once and reused, so calling Initialize again only refreshes its data.
    /// </summary>
    private void InstantiateItem(CostumeItemModel costumeItemModel)
    {
        if (costumeItem == null)
        {
            costumeItem = Util.InstantiateTo<InventoryCostumeItem>(iconPos, iconPrefab);
        }
    }

    void OnPress(bool isDown)
    {
        if (!isDown)
        {
            if (isLongPress)
            {
                isLongPress = false;
                if (onPressUp != null)
                {
                    onPressUp();
                }
            }

            // Re-enabling the long-press component on release undoes the disable done in OnDrag,
            // so the next press can trigger a long press again.
            longPress.enabled = true;
        }
    }

    void OnDrag()
    {
        if (isLongPress)
        {
            isLongPress = false;
                if (onDrag != null)
                {
                    onDrag();
                }
        }

        longPress.enabled = false;
    }

    public void OnTap()
    {
        if (onTap != null && !soldOutObject.activeSelf)
        {
            onTap(this);
        }
    }

    public void OnLongPressEvent(float pressedTime)
    {
        // Blocks a second report during the same press; the flag is set even for sold-out items,
        // so a release or drag still resets it.
        if (isLongPress)
        {
            return;
        }

        isLongPress = true;
        if (onLongPress != null && !soldOutObject.activeSelf)
        {
            onLongPress(this);
        }
    }
}
