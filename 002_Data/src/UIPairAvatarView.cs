/*
 * Shows two avatars side by side, each under its own parent. Load releases the earlier controls,
 * shows a loading icon, clears and hides both parents, creates both controls and registers OnReady
 * on both atlases. OnReady runs for each atlas but goes on only once both controls are ready. It
 * then removes the icon, shows both parents and applies the stored flips.
 */
using UnityEngine;

public class UIPairAvatarView : MonoBehaviour
{
    [SerializeField]
	private LoadingIcon.Type loadingIconType;

    [SerializeField]
    private Transform firstAvatarParent;

    [SerializeField]
    private Transform secondAvatarParent;

    [SerializeField]
    private Transform loadingIconPos;
    private LoadingIcon loadingIcon;

    private AvatarModel firstAvatar;
    public NGUIAvatarControl FirstAvatarControl
    {
        get { return firstAvatarControl; }
    }
    private NGUIAvatarControl firstAvatarControl;

    /// <summary>
    /// Takes effect at once and is also stored so that OnReady applies it again when loading ends.
    /// </summary>
    public bool FirstAvatarFlip
    {
        set
        {
            isFirstAvatarFlip = value;
            SetScale( firstAvatarParent, isFirstAvatarFlip );
        }
    }
    private bool isFirstAvatarFlip;

    private AvatarModel secondAvatar;
    public NGUIAvatarControl SecondAvatarControl
    {
        get { return secondAvatarControl; }
    }
    private NGUIAvatarControl secondAvatarControl;

    public bool SecondAvatarFlip
    {
        set
        {
            isSecondAvatarFlip = value;
            SetScale( secondAvatarParent, isSecondAvatarFlip );
        }
    }
    private bool isSecondAvatarFlip;

    /// <summary>
    /// Size shared by both parents; flipping negates only the x component.
    /// </summary>
    [SerializeField]
    private float scale = 1.0f;

    public void Load(
        AvatarModel firstAvatar, bool isFirstAvatarFlip,
        AvatarModel secondAvatar, bool isSecondAvatarFlip )
    {
        ReleaseAtlas();
        this.isFirstAvatarFlip = isFirstAvatarFlip;
        this.isSecondAvatarFlip = isSecondAvatarFlip;

        if ( loadingIcon == null )
        {
            this.loadingIcon = LoadingIcon.InstantiateTo( loadingIconPos, false, loadingIconType );
        }

        this.ResetTransform( firstAvatarParent );
        this.ResetTransform( secondAvatarParent );

        this.firstAvatarControl = AvatarManager.Avatars.GenerateNGUIControl( firstAvatar, this.firstAvatarParent.gameObject );
        this.secondAvatarControl = AvatarManager.Avatars.GenerateNGUIControl( secondAvatar, this.secondAvatarParent.gameObject );

        // Both atlases call the same handler; whichever packs first returns early because the
        // other control is not ready.
        firstAvatarControl.Atlas.PackedCallback = OnReady;
        secondAvatarControl.Atlas.PackedCallback = OnReady;
    }

    private void SetScale( Transform target, bool isFlip )
    {
        // With scale 1.2 and flip on, the result is (-1.2, 1.2, z), and the parent's existing z
        // scale is kept.
        float flippedScale = isFlip ? -1.0f : 1.0f;
        target.localScale = new Vector3( flippedScale * scale, scale, target.localScale.z );
    }

    /// <summary>
    /// Parents are emptied, given unit scale and hidden, so no avatar is visible until both are
    /// ready.
    /// </summary>
    private void ResetTransform( Transform target )
    {
        Util.DeleteAllChildren(target.transform);
        target.localScale = Vector3.one;
        target.gameObject.SetActive( false );
    }

    private void OnReady()
    {
        // Both must be ready, so the first callback returns and only the second one finishes
        // setup.
        if ( !this.firstAvatarControl.IsReady || !this.secondAvatarControl.IsReady )
            return;
        
        if ( loadingIcon != null )
        {
            this.loadingIcon.Destroy();
            loadingIcon = null;
        }
        
        this.firstAvatarParent.gameObject.SetActive( true );
        this.secondAvatarParent.gameObject.SetActive( true );

        SetScale( firstAvatarParent, isFirstAvatarFlip );
        SetScale( secondAvatarParent, isSecondAvatarFlip );
    }

    /// <summary>
    /// Each callback is removed before its control is destroyed, so a destroyed control's atlas
    /// cannot call OnReady. A control or atlas that is null is skipped.
    /// </summary>
    private void ReleaseAtlas()
    {
        if ( this.firstAvatarControl != null &&
             this.firstAvatarControl.Atlas != null )
        {
            firstAvatarControl.Atlas.RemovePackedCallback( OnReady );
            GameObject.Destroy( this.firstAvatarControl.gameObject );
            this.firstAvatarControl = null;
        }
        if ( this.secondAvatarControl != null &&
             this.secondAvatarControl.Atlas != null )
        {
            secondAvatarControl.Atlas.RemovePackedCallback( OnReady );
            GameObject.Destroy( this.secondAvatarControl.gameObject );
            this.secondAvatarControl = null;
        }
    }

    private void OnDestroy()
    {
        ReleaseAtlas();
    }

}
