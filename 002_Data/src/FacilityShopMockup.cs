/*
 * Acts as a placeholder facility that asks FacilityManager to build the real facility at its
 * position and then forwards position, direction, moves, put animation and removal to it. Until
 * the real facility is loaded, caster and receiver flags come from the base class and a loading
 * object can be shown. The shop purchase path keeps the loaded facility disabled and copies its
 * collider shape onto this object; the initialization path activates it and fires onLoaded.
 */
using UniRx;
using UnityEngine;

public class FacilityShopMockup : FacilityBase
{
    #region Public Properties (4)

    /// <summary>
    /// False while a load is pending; IsCaster and IsReceiver switch to the loaded facility only
    /// once it is true.
    /// </summary>
    public bool IsLoaded { get; private set; }

    public override bool IsCaster
    {
        get
        {
            return IsLoaded ? target.IsCaster : base.IsCaster;
        }
    }

    public override bool IsReceiver
    {
        get
        {
            return IsLoaded ? target.IsReceiver : base.IsReceiver;
        }
    }

    public FacilityBase Target
    {
        get
        {
            return target;
        }
    }

    #endregion Public Properties

    #region Public Methods (9)

    /// <summary>
    /// Empty override so the base Start does not run.
    /// </summary>
    public override void Start()
    {
    }

    public void LoadForShopPurchase()
    {
        IsLoaded = false;
        // The callback may come later; position and direction changed meanwhile are copied to the
        // loaded facility at its end.
        SingletonBehaviour<FacilityManager>.Instance.InstantiateFacility(transform.position, Model, delegate(FacilityBase facility)
        {
            DisplayLoading(false);

            target = facility;
            // The loaded facility's behaviour and collider are turned off and its polygon shape
            // copied here, so this object keeps receiving input while it is being placed.
            target.enabled = false;

            PolygonCollider2D col = target.GetComponent<PolygonCollider2D>();
            SwitchCollider(col);
            col.SetEnabled(false);

            // Utility facilities are restored when the layout has an edit target.
            if (IngameController.Layout.EditTarget != null && facility is UtilityFacilityBase)
            {
                facility.Restore(true);
            }

            target.MoveStart();
            target.Position = Position;
            target.Direction = Direction;
            IsLoaded = true;
        }, false, false, false);
    }

    public void LoadForInitialize(bool applyConstruction = true)
    {
        IsLoaded = false;
        // Here the roles swap: this object's collider is turned off and the loaded facility's
        // collider turned on.
        GetComponent<Collider2D>().SetEnabled(false);
        SingletonBehaviour<FacilityManager>.Instance.InstantiateFacility(transform.position, Model, delegate(FacilityBase facility)
        {
            DisplayLoading(false);

            target = facility;
            target.gameObject.SetActive(true);
            target.GetComponent<Collider2D>().SetEnabled(true);
            target.Position = Position;
            target.Direction = Direction;
            IsLoaded = true;
            // onLoaded is fired only on this path, after IsLoaded is set.
            if (onLoaded != null)
            {
                onLoaded(this, target);
            }
        }, applyConstruction, false, true);
    }

    public override Vector3 Position
    {
        get
        {
            return base.Position;
        }
        set
        {
            // Setters forward to the loaded facility, so moving this object moves it too.
            base.Position = value;
            if(target != null)
            {
                target.Position = value;
            }
        }
    }

    public override FacilityModel.Direction Direction
    {
        get
        {
            return base.Direction;
        }
        set
        {
            base.Direction = value;
            if(target != null)
            {
                target.Direction = value;
            }
        }
    }

    /// <summary>
    /// Once loaded, the put animation belongs to the loaded facility and the loading object is
    /// hidden.
    /// </summary>
    public override void UpdatePutAnimation()
    {
        if(target != null)
        {
            target.UpdatePutAnimation();
            DisplayLoading(false);
        }
        else
        {
            base.UpdatePutAnimation();
        }
    }

    public override void MoveStart()
    {
        base.MoveStart();
        // The loading object is shown during a move only while nothing is loaded yet.
        DisplayLoading(target == null);
    }

    public override void MoveEnd()
    {
        base.MoveEnd();

        if (target != null)
        {
            target.MoveEnd();
            DisplayLoading(false);
        }
    }

    public override void Remove()
    {
        // The loaded facility is removed before this object.
        if (target != null)
        {
            target.Remove();
        }
        base.Remove();
    }

    #endregion Public Methods

    #region Method (2)

    [SerializeField]
    private GameObject loadingMock;

    private FacilityBase target;
    public System.Action<FacilityShopMockup, FacilityBase> onLoaded;

    public void DisplayLoading(bool active)
    {
        if (loadingMock == null)
        {
            return;
        }
        loadingMock.SetActive(active);
    }

    private void SwitchCollider(PolygonCollider2D col)
    {
        var myCollider = GetComponent<PolygonCollider2D>();
        // Only the points are copied; this object needs its own PolygonCollider2D.
        myCollider.points = col.points;
    }

    #endregion Method
}
