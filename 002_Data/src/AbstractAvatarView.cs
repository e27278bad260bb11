/*
 * Loads an AvatarModel into a generated NGUI control parented under this object and shows a
 * loading icon until the control's atlas is packed. Once packed, OnReady hides the icon, lets the
 * subclass set up the view and applies the stored flip. Load always starts with Reset, which
 * restores scale and flip and destroys any earlier control through the Control setter. Flip and
 * animation requests are kept in fields so they can be reapplied once a control exists. Subclasses
 * supply SetFlip and may override SetupView, SetScale and the loading icon's position and scale.
 */
using UnityEngine;

public abstract class AbstractAvatarView : MonoBehaviour
{
    [SerializeField]
    protected float scale = 1.0f;

    [SerializeField]
    protected bool flip = false;

	[SerializeField]
	private LoadingIcon.Type loadingIconType;

	/// <summary>
	/// Only the next icon created by ShowLoadingIcon uses this type, because an existing icon is
	/// reused as is.
	/// </summary>
	public LoadingIcon.Type LoadingIconType 
	{
		set
		{
			loadingIconType = value;
		}
	}

    private AvatarModel avatar;
    public AvatarModel Avatar
    {
        get { return avatar; }
    }

    private bool currentFlip;
    /// <summary>
    /// The value is stored so that OnReady applies it again after the atlas is packed; the
    /// immediate SetFlip call may run before the view is set up.
    /// </summary>
    public bool Flip 
    {
        set 
        {
            currentFlip = value;
            SetFlip(currentFlip);
        }
    }

    /// <summary>
    /// Starts as idle, and Load reapplies the stored request to each new control, so a request set
    /// before Load is not lost.
    /// </summary>
    private AnimationRequest currentAnimRequest = AnimationRequest.Idle();
    public AnimationRequest AnimationRequest
    {
        set 
        {
            currentAnimRequest = value;
            SetAnimation(currentAnimRequest);
        }
    }

    protected abstract void SetFlip(bool isFlip);

    protected NGUIAvatarBase control;
    public NGUIAvatarBase Control
    {
        get { return control; }
        // The old control's gameObject is destroyed and its OnReady callback unregistered before
        // the field is replaced, so a late atlas callback cannot reach a replaced control.
        private set { RemoveControl(); control = value; }
    }

	protected LoadingIcon loadingIcon;

    public bool IsReady
    {
        get { return control != null && control.IsReady; }
    }

    /// <summary>
    /// Matches the loading icon's local position, for example (0, 50) by default and (0, 40) in
    /// UITwoSidesAvatarView.
    /// </summary>
    public Vector3 Center {
        get { return new Vector3( 0f, LoadingIconPosY ); }
    }

    protected virtual float LoadingIconPosY
    {
        get { return 50f; }
    }

    protected virtual float LoadingIconScale
    {
        get { return 0.8f; }
    }

	public void PrepareLoadingIcon()
	{
		ShowLoadingIcon();
	}

    public void Load( AvatarModel avatar, AtlasOption atlasOption = null )
    {
        Reset();
        
        this.avatar = avatar;
        Control = GenerateNGUIControl( this.Avatar, atlasOption );
        SetAnimation(currentAnimRequest);

        // GenerateNGUIControl returns null for a parade character when no parade avatars exist,
        // and then the view is left empty with no loading icon.
        if ( control == null )
            return;

        if ( !control.Atlas.IsReady )
        {
            ShowLoadingIcon();
            // OnReady runs when the atlas finishes packing; RemoveControl unregisters it if the
            // control is replaced or this view is destroyed first.
            control.Atlas.PackedCallback = OnReady;
        }
        else
        {
            OnReady();
        }
    }

    /// <summary>
    /// Returns null for a parade character while ParadeAvatars is null, and Load then leaves the
    /// view without a control.
    /// </summary>
    private NGUIAvatarBase GenerateNGUIControl( AvatarModel avatar, AtlasOption atlasOption )
    {
        if ( IsParadeCharacter( avatar ) )
        {
            if ( AvatarManager.ParadeAvatars != null )
            {
                // Passes this.Avatar rather than the parameter; Load assigns the field before
                // calling, so both hold the same model.
                return AvatarManager.ParadeAvatars.GenerateNGUIControl( this.Avatar as DummyAvatarModel, this.gameObject );
            }
            else
            {
                return null;
            }
        }
        else
        {
            return AvatarManager.Avatars.GenerateNGUIControl( this.Avatar, this.gameObject, atlasOption );
        }
    }

    /// <summary>
    /// True only for a DummyAvatarModel whose type is Knight, Minister, Princess, Prince, Prince2,
    /// Queen or King; other dummy types and all non-dummy models return false.
    /// </summary>
    private bool IsParadeCharacter( AvatarModel avatar )
    {
        if ( avatar is DummyAvatarModel )
        {
            DummyAvatarModel dummy = avatar as DummyAvatarModel;

            if ( dummy.type == DummyType.Knight )
            {
                return true;
            }
            else if ( dummy.type == DummyType.Minister )
            {
                return true;
            }
            else if ( dummy.type == DummyType.Princess )
            {
                return true;
            }
            else if ( dummy.type == DummyType.Prince )
            {
                return true;
            }
            else if ( dummy.type == DummyType.Prince2 )
            {
                return true;
            }
            else if ( dummy.type == DummyType.Queen )
            {
                return true;
            }
            else if ( dummy.type == DummyType.King )
            {
                return true;
            }
            
        }

        return false;
    }

    /// <summary>
    /// Scale goes through the virtual SetScale so subclasses can include mirroring, and the flip
    /// falls back to the serialized default.
    /// </summary>
    public void Reset()
    {
        this.SetScale(scale);
        avatar = null;
        currentFlip = flip;
        Control = null;

    }

    /// <summary>
    /// SetFlip runs after SetupView so that the flip applies to the view as it was just set up.
    /// </summary>
    private void OnReady()
    {
        HideLoadingIcon();
        SetupView();
        SetFlip(currentFlip);
    }

    private void RemoveControl()
    {
        if ( control != null )
        {
            control.Atlas.RemovePackedCallback( OnReady );
            GameObject.Destroy( control.gameObject );
        }
    }

    /// <summary>
    /// Ensures the control is destroyed and the atlas callback removed together with this view.
    /// </summary>
    private void OnDestroy()
    {
        RemoveControl();
    }

    /// <summary>
    /// An icon that already exists is kept, so repeated calls do not stack icons; a new one is
    /// placed at LoadingIconPosY and scaled by LoadingIconScale, 0.8 by default.
    /// </summary>
    private void ShowLoadingIcon()
    {
        if ( loadingIcon == null )
        {
			loadingIcon = LoadingIcon.InstantiateTo( this.gameObject, false, loadingIconType );
            loadingIcon.transform.localPosition = new Vector3( 0f, LoadingIconPosY );
            loadingIcon.transform.localScale = new Vector3( LoadingIconScale, LoadingIconScale, 1.0f );
        }
    }

    private void HideLoadingIcon()
    {
        if ( loadingIcon != null )
        {
            GameObject.Destroy( loadingIcon.gameObject );
        }
    }

    protected virtual void SetupView()
    {
    }

    protected virtual void SetScale( float scale )
    {
        this.transform.localScale = new Vector3( scale, scale, 1.0f );
    }

    /// <summary>
    /// With no control this does nothing, but the request stays in currentAnimRequest for the next
    /// Load.
    /// </summary>
    protected virtual void SetAnimation( AnimationRequest animRequest )
    {
        if ( control == null )
            return;
        control.ChangeAnimation( animRequest );
    }
}
