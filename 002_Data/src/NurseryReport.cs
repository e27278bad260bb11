/*
 * Places a report icon on a facility and collects it when tapped. Collection calls Receive under a
 * transparent lock, opens a report window or a butler popup depending on whether the avatar is
 * still found, and grants rank and exp once that UI closes. The icon is destroyed and onCollect is
 * called right after the UI opens.
 */
using UnityEngine;
using UniPromise;
using UniRx;

public class NurseryReport
{
    private System.Action<NurseryReport> onCollect;
    private FacilityProduct facilityProduct;
    private NurseryReportModel model;
    private WindowUI window;

    public NurseryReportModel Model
    {
        get
        {
            return model;
        }
    }

    public FacilityProduct Product 
    {
        get
        {
            return facilityProduct;
        }
    }

    public void Initialize(NurseryReportModel model, GameObject pos, FieldObject parent, System.Action<NurseryReport> onCollect)
    {
        this.model = model;
        this.onCollect = onCollect;

        facilityProduct = FacilityProduct.InstantiateTo(pos.transform, parent);
        facilityProduct.InitializeTutorReport(OnCollect);
    }

    public void CollectReport()
    {
        // Blocks a second collection while a window from the first is still referenced.
        if (window != null)
        {
            return;
        }

        model.Receive()
            .WithLock(UIManager.LockType.Transparent)
            .Done(_ =>
            {
                // A missing avatar leads to a butler popup instead of the report window; both
                // grant the points through UpUserStatus.
                var avatar = this.FindNurseryAvatar(model.avatarId);
                if (avatar == null)
                {
                    window = ButlerMessagePopup.Generate(Localization.Get("NurseryReport.ButlerMessage.AlreadyLeft"), this.UpUserStatus, Localization.Get("NurseryReport.ButlerMessage.AlreadyLeft.Supplement"));
                }
                else
                {
                    window = SingletonBehaviour<UIManager>.Instance.PresentUI<NurseryReportWindow>("NurseryReportWindow", null);
                    ((window as NurseryReportWindow)).Initialize(this.model, avatar);
                    window.OnDisappeared = this.UpUserStatus;
                }
                // Runs right after the UI opens, not after the points are granted.
                Object.Destroy(facilityProduct.gameObject);
                onCollect(this);
            });
    }

    private void OnCollect(FacilityProduct product)
    {
        CollectReport();
    }

    private void UpUserStatus()
    {
        if (this.model.RankPoint > 0)
        {
            IngameController.Instance.AddRankPoint(this.model.RankPoint, Vector3.zero, IconLauncher.Type.Homing);
        }

        // The bonus is added only when the base exp is positive: 10 and 5 grant 15, while 0 and 5
        // grant nothing.
        if (this.model.expPoint > 0)
        {
            IngameController.Instance.AddExp(this.model.expPoint + this.model.bonusExpPoint, Vector3.zero, IconLauncher.Type.Homing);
        }
    }

    private AvatarModel FindNurseryAvatar(int avatarId)
    {
        // Searches the unworkable avatars first, then all avatars; null if neither finds one.
        var avatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByIDFromUnworkable(avatarId);
        if (avatar == null)
        {
            avatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(avatarId);
        }
        return avatar;
    }
}
