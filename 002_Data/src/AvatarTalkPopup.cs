/*
 * Shows a speech balloon that follows a field avatar on screen. Initialize puts the message in
 * both the right and left balloons and stores an offset from the avatar. Each frame, the avatar's
 * position plus that offset is projected from the in-game camera onto the UI camera. Reverse
 * switches to the left balloon and mirrors the horizontal offset.
 */
using UnityEngine;

public class AvatarTalkPopup : BaseUI
{
    [SerializeField]
    private Transform balloonRight;
    [SerializeField]
    private UILabel rightLabel;
    [SerializeField]
    private Transform balloonLeft;
    [SerializeField]
    private UILabel leftLabel;

    private FieldAvatarBase control;
    /// <summary>
    /// World-space offset from the avatar; Reverse flips the sign of its x.
    /// </summary>
    private Vector3 offset;

    /// <summary>
    /// Used when no offset is given; only x can be overridden, through the float overload.
    /// </summary>
    private const float defaultOffsetX = 10f;
    private const float defaultOffsetY = 50f;

    #region Initialzier
    public void Initialize(FieldAvatarBase control, string message, bool isResizeFreely = false)
    {
        Initialize(control, message, new Vector3(defaultOffsetX, defaultOffsetY), isResizeFreely);
    }

    public void Initialize(FieldAvatarBase control, string message, float offsetX, bool isResizeFreely = false)
    {
        Initialize(control, message, new Vector3(offsetX, defaultOffsetY), isResizeFreely);
    }

    public void Initialize(FieldAvatarBase control, string message, Vector3 offset, bool isResizeFreely = false)
    {
        this.control = control;
        this.rightLabel.text = message;
        this.leftLabel.text = message;
        this.offset = offset;

        // Width 0 with ResizeFreely lets each label size itself to the message instead of wrapping
        // at a fixed width.
        if (isResizeFreely)
        {
            this.rightLabel.width = 0;
            this.rightLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            this.leftLabel.width = 0;
            this.leftLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        }

        // Always starts with the right balloon shown, even after an earlier Reverse.
        this.balloonRight.gameObject.SetActive(true);
        this.balloonLeft.gameObject.SetActive(false);
    }
    #endregion

    void Update()
    {
        // Does nothing before Initialize sets control, or after the avatar object is destroyed,
        // since destroyed Unity objects compare equal to null.
        if (control != null)
        {
            ApplyLocalOffset();
        }
    }

    void ApplyLocalOffset()
    {
        Vector3 pos = control.transform.position + offset;

        // Converts the world point to screen pixels with the game camera, then back to world space
        // with the UI camera, so the popup sits over the avatar in UI space.
        Vector3 localScreen = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(pos);

        Vector3 worldScreen = UICamera.mainCamera.ScreenToWorldPoint(localScreen);
        // Zeroing z keeps the popup on the UI plane.
        worldScreen.z = 0;
        this.transform.position = worldScreen;
    }

    public void Reverse()
    {
        this.balloonRight.gameObject.SetActive(false);
        this.balloonLeft.gameObject.SetActive(true);

        // Mirrors the offset, so (10, 50) becomes (-10, 50). Calling Reverse twice restores x, but
        // the left balloon stays shown.
        offset.x *= -1;
    }
}
