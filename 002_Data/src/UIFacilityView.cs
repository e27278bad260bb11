/*
 * Shows a facility inside a width by height box. Load destroys any earlier facility, shows a
 * loading icon and asks FacilityManager to create the facility asynchronously. The callback
 * parents the facility here, shrinks it to fit, centers it on the box and restores it. If this
 * view was destroyed before the callback, the new facility is destroyed instead.
 */
using UnityEngine;
using UniLinq;

public class UIFacilityView : MonoBehaviour
{
    [SerializeField]
    private float width = 100f;

    [SerializeField]
    private float height = 100f;

    private NGUIFacility facility;

    private LoadingIcon loadingIcon;

    /// <summary>
    /// Corners centered on the origin in the order bottom-left, top-left, top-right, bottom-right;
    /// a 100 by 100 box gives (-50,-50), (-50,50), (50,50), (50,-50).
    /// </summary>
    private System.Collections.Generic.List<Vector3> LocalCorners
    {
        get
        {
            float leftX = -0.5f * width;
            float bottomY = -0.5f * height;
            float rightX = leftX + width;
            float topY = bottomY + height;

            var corners = new System.Collections.Generic.List<Vector3>();
            corners.Add( new Vector3( leftX, bottomY ) );
            corners.Add( new Vector3( leftX, topY ) );
            corners.Add( new Vector3( rightX, topY ) );
            corners.Add( new Vector3( rightX, bottomY ) );
            return corners;
        }
    }

    private System.Collections.Generic.List<Vector3> WorldCorners
    {
        get
        {
            Transform cachedTransform = this.transform;
            return LocalCorners.Select( (Vector3 c) => 
			                           {
				return cachedTransform.TransformPoint(c);
			} ).ToList();
        }
    }

    /// <summary>
    /// The x midpoint comes from the top-left and top-right corners and the y midpoint from the
    /// bottom-left and top-left corners. The two-argument Vector3 constructor leaves z at 0, so the
    /// centering below also sets the facility's world z so that its center's z becomes 0.
    /// </summary>
    private Vector3 WorldCenter
    {
        get
        {
            var corners = WorldCorners;
            return 0.5f * new Vector3( corners[2].x + corners[1].x,
                                       corners[1].y + corners[0].y );
        }
    }

    public void Load( int mstFacilityId, System.Action onLoaded = null )
    {
        Load( Model.MstFacility.FindByID( mstFacilityId ), onLoaded );
    }

    public void Load( Model.MstFacility mstFacility, System.Action onLoaded = null )
    {
        if ( this.facility != null )
        {
            GameObject.Destroy( this.facility.gameObject );
            this.facility = null;
        }

        SetLoadingIcon();

        FacilityManager.Instance.InstantiateUIFacility( mstFacility, (NGUIFacility f) =>
            {
                // Unity's overloaded null check is true once this component has been destroyed,
                // which is how the callback detects that the view is gone.
                if ( this == null || this.gameObject == null )
                {
                    if ( f.gameObject != null )
                    {
                        GameObject.Destroy (f.gameObject);
                    }
                    return;
                }

                RemoveLoadingIcon();

                this.facility = f;
                Util.Reparent( this.transform, facility.transform );
                AdjustCorners();
                this.facility.Restore();

                if ( onLoaded != null )
                {
                    onLoaded();
                }
            }
        );
    }

    private void SetLoadingIcon()
    {
        if ( loadingIcon != null )
            return;
        loadingIcon = LoadingIcon.InstantiateTo( this.gameObject, false, LoadingIcon.Type.Default );
    }

    private void RemoveLoadingIcon()
    {
        if ( loadingIcon == null )
            return;

        loadingIcon.Destroy();
        loadingIcon = null;
    }

    private void AdjustCorners()
    {
        // adjust size
        float facilityWidth = Mathf.Abs(this.facility.Width) > 0.001f ? this.facility.Width : this.width;
        float facilityHeight = Mathf.Abs(this.facility.Height) > 0.001f ? this.facility.Height : this.height;
        // The smaller ratio is used and only applied to shrink: with a 100 by 100 box, a 200 by 50
        // facility gets min(0.5, 2) = 0.5, while an 80 by 80 facility gets 1.25 and keeps its
        // scale.
        float f = Mathf.Min( this.width / facilityWidth, 
                                   this.height / facilityHeight );
        if ( f < 1.0f )
        {
            this.facility.transform.localScale = new Vector3( f, f, 1.0f );
        }

        // adjust center
        Vector3 center = WorldCenter;
        Vector3 facilityCenter = this.facility.WorldCenter;
        Vector3 difference = center - facilityCenter;
        Vector3 currentPosition = this.facility.transform.position;
        this.facility.transform.position = currentPosition + difference;
    }
}
