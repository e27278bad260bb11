/*
 * Shows a tappable icon for something ready to collect on a facility. InstantiateTo spawns the
 * shared prefab under a position transform and registers it as a child of the parent field object.
 * One Initialize variant then picks a sprite path, and InitializeWithPath loads it and stores the
 * callback, which OnTap invokes with this icon only in home mode.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class FacilityProduct : FieldObject
{
    #region Method (3)

    /// <summary>
    /// Set by InitializeWithPath; OnTap calls it without a null check, so an Initialize variant
    /// must run before the icon can be tapped.
    /// </summary>
    private System.Action<FacilityProduct> callback;

    [SerializeField]
    private SpriteRenderer icon;

    private CompositeDisposable disposer;

    /// <summary>
    /// Returns null when pos is null; the parent is optional.
    /// </summary>
    public static FacilityProduct InstantiateTo(Transform pos, FieldObject parent = null)
    {
        if (pos == null)
        {
            return null;
        }

        var instance = pos.gameObject.InstantiateTo<FacilityProduct>(SharedPrefab.Find("FacilityProduct"));
        if (parent != null)
        {
            parent.AddChild(instance);
        }

        return instance;
    }

    private void LoadIcon(string path)
    {
        // The disposer is created on first use and tied to this object's lifetime; Clear disposes
        // whatever an earlier load added to it.
        if (disposer == null)
        {
            disposer = new CompositeDisposable();
            disposer.AddTo(this);
        }
        disposer.Clear();

        // The icon stays blank until the asynchronous load delivers the sprite.
        icon.sprite = null;
        AssetPool.Load<Sprite>(path, disposer).Done(sprite =>
        {
            icon.sprite = sprite;
        });
    }

    private void Start()
    {
        UpdateOrders();
    }

    #endregion Method

    #region Overriden Methods

    public override int RaycastPriority(List<GameObject> hitObjs)
    {
        // A fixed base of 600000 minus the local z; z = 3 gives 599997 and z = -2 gives 600002.
        return 100000 * 6 + -(int)transform.localPosition.z;
    }

    public void InitializeWithPath(string path, System.Action<FacilityProduct> callback)
    {
        LoadIcon(path);
        this.callback = callback;
    }

    public void InitializeAsCrystal(System.Action<FacilityProduct> callback)
    {
        InitializeWithPath("Icons/Item/Crystal_0000", callback);
    }

    public void Initialize(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor, System.Action<FacilityProduct> callback)
    {
        InitializeWithPath(mstCostume.ThumbnailPath(mstCostumeColor), callback);
    }

    public void Initialize(Model.MstItem mstItem, System.Action<FacilityProduct> callback)
    {
        InitializeWithPath(mstItem.ImagePath, callback);
    }

    public void InitializeTutorReport(System.Action<FacilityProduct> callback)
    {
        InitializeWithPath("Icons/Item/item_0011", callback);
    }

    public void InitializeMvpTrophy(BusinessRequestHelperModel.Trophy trophy, System.Action<FacilityProduct> callback)
    {
		string path = null;
		// Only Gold and Silver pick a path; any other value leaves path null.
		switch(trophy)
		{
		case BusinessRequestHelperModel.Trophy.Gold:
			path = "Icons/Item/Item_0012";
			break;
		case BusinessRequestHelperModel.Trophy.Silver:
			path = "Icons/Item/Item_0013";
			break;
		}
		InitializeWithPath(path, callback);
    }

    public void InitializeUniversityReport(UniversityDegreeModel degree, UniversityModel university, System.Action<FacilityProduct> callback)
    {
        // The grade is a prediction made by the university model; an unmatched grade keeps
        // Diploma_00.
        var grade = university.PresumeReceiveReportGrade(degree);
        var path = "Icons/Item/Diploma_00";
        if (grade == UniversityReportModel.Grade.Excellent)
        {
            // An excellent grade on a top degree gets its own diploma icon.
            if (degree.IsTop)
            {
                path = "Icons/Item/Diploma_04";
            }
            else
            {
                path = "Icons/Item/Diploma_03"; // 通常の主席
            }
        }
        else if (grade == UniversityReportModel.Grade.Good)
        {
            path = "Icons/Item/Diploma_02";
        }
        else if (grade == UniversityReportModel.Grade.Satisfactory)
        {
            path = "Icons/Item/Diploma_01";
        }

        InitializeWithPath(path, callback);
    }

    public override void OnTap(bool isHome)
    {
        // Taps outside home mode are ignored.
        if (!isHome)
        {
            return;
        }

        callback(this);
    }

    #endregion Overriden Methods
}
