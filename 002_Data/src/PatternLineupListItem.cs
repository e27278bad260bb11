/*
 * Represents one row in a pattern lineup list. Initialize builds a costume icon for the pattern
 * item and shows its name and a received mark. Touch input arrives as NGUI press and drag
 * messages, plus long-press events from a UILongPress component. Each is forwarded to the owner's
 * delegates. The isLongPress flag records that a long press fired, so the following release or
 * drag reports its end once. A drag also switches long-press detection off until the finger is
 * released.
 */
using Model;
using UnityEngine;

public class PatternLineupListItem : MonoBehaviour
{
    const int GenderIconDepth = 400;

    /// <summary>
    /// アイテム名称
    /// </summary>
    [SerializeField] UILabel nameLabel;

    /// <summary>
    /// アイテム生成Tr
    /// </summary>
    [SerializeField] GameObject patternIconPos;
    
    /// <summary>
    /// アイテム受け取り状態フラグ
    /// </summary>
    [SerializeField] GameObject receivedIcon;

    /// <summary>
    /// アイテムプレハブ（アイコン用）
    /// </summary>
    [SerializeField] Prefab patternIconPrefab;

    private InventoryCostumeItem patternIcon;
    private MstItem costumeItem;
    private bool isReceived;
    private bool isLongPress;
    private UILongPress longPress;
    
    public System.Action<PatternLineupListItem> onTap;
    public System.Action<PatternLineupListItem> onLongPress;
    public System.Action onPressUp;
    public System.Action onDrag;
    
    /// <summary>
    /// Returns -1 until Initialize has supplied an item.
    /// </summary>
    public int MstItemId {
        get {
            var id = -1;
            if (costumeItem != null) {
                id = costumeItem.Id;
            }
            return id;
        }
    }

    void Awake()
    {
        longPress = GetComponent<UILongPress>();
    }

    public void Initialize(MstItem item, bool isReceived)
    {
        costumeItem = item;
        this.isReceived = isReceived;

        // The costume is looked up by using the item's id as a pattern id.
        var costume = MstCostume.FindByPatternID(costumeItem.Id);

        // Re-initializing destroys the previous icon so that icons don't pile up under the same
        // parent.
        if (patternIcon != null) {
            Object.Destroy(patternIcon.gameObject);
        }
        patternIcon = patternIconPrefab.InstantiateTo<InventoryCostumeItem>(patternIconPos.transform);
        patternIcon.Initialize(new CostumeItemModel(costume));
        patternIcon.GenderIconDepth = GenderIconDepth;
        patternIcon.EnabledAmountLabel = false;
        receivedIcon.SetActive(this.isReceived);
        nameLabel.text = costumeItem.Name;
    }

    private void OnPress(bool isDown)
    {
        if (!isDown) {
            if (isLongPress) {
                isLongPress = false;
                if (onPressUp != null) {
                    onPressUp();
                }
            }
            // Long-press detection is turned back on at every release, undoing the switch-off done
            // by OnDrag.
            longPress.enabled = true;
        }
    }

    private void OnDrag()
    {
        if (isLongPress) {
            isLongPress = false;
            if (onDrag != null) {
                onDrag();
            }
        }
        // Long-press detection is turned off while dragging, so a scroll can't turn into a long
        // press.
        longPress.enabled = false;
    }

    public void OnTap()
    {
        if (onTap != null) {
            onTap(this);
        }
    }

    public void OnLongPressEvent(float pressedTime)
    {
        // Repeated long-press events during one hold are ignored after the first.
        if (isLongPress) { return; }
        isLongPress = true;
        if (onLongPress != null) {
            onLongPress(this);
        }
    }
}
