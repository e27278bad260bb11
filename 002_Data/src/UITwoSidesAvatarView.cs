/*
 * When the control is ready, SetupView finds child transforms whose names contain "Front" and
 * "Back", activates them and copies local position and rotation from the serialized front and back
 * anchors. Flipping mirrors the whole view by negating the x scale, and the loading icon sits at a
 * height of 40.
 */
using UnityEngine;

/// <summary>
/// 正面views と背面views をもつ UIAvatar 表示用クラス.
/// </summary>
public class UITwoSidesAvatarView : AbstractAvatarView
{
    [SerializeField]
    private Transform front;

    [SerializeField]
    private Transform back;

    protected override float LoadingIconPosY
    {
        get { return 40f; }
    }

    protected override void SetupView()
    {
        Transform frontViews = control.transform.SearchTransformWithNameContaining("Front");
        Transform backViews = control.transform.SearchTransformWithNameContaining("Back");

        if ( frontViews != null )
        {
            frontViews.gameObject.SetActive( true );
            CopyTransform( front, frontViews );
        }
        if ( backViews != null )
        {
            backViews.gameObject.SetActive( true );
            CopyTransform( back, backViews );
        }
    }

    protected override void SetFlip( bool isFlip )
    {
        float flippedScale = isFlip ? -1.0f : 1.0f;
        this.transform.localScale = new Vector3( flippedScale * scale, scale, 1.0f );
    }

    /// <summary>
    /// Reset calls this with the serialized flip, so the initial scale is already mirrored when
    /// flip is on; for example scale 0.8 with flip gives (-0.8, 0.8, 1).
    /// </summary>
    protected override void SetScale( float scale )
    {
        float flippedScale = flip ? -1.0f : 1.0f;
        this.transform.localScale = new Vector3( flippedScale * scale, scale, 1.0f );
    }

    /// <summary>
    /// Only position and rotation are copied; the target's scale is kept.
    /// </summary>
    private void CopyTransform( Transform from, Transform to )
    {
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
    }
}
