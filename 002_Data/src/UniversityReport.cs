/*
 * Places a diploma icon for an avatar's university degree and collects it when tapped. Collection
 * calls Receive under a normal lock, opens the report window and, once it closes, may run the
 * costume sequence and grant rank points. On success and on conflict alike, the icon is destroyed
 * and onCollect is called.
 */
using UnityEngine;
using UniPromise;

public class UniversityReport
{
    private AvatarModel avatar;
    private UniversityModel university;
    private System.Action<UniversityReport> onCollect;
    private FacilityProduct facilityProduct;
    private UniversityReportWindow window;

    public UniversityReport(AvatarModel avatar, GameObject pos, FieldObject parent, System.Action<UniversityReport> onCollect)
    {
        this.avatar = avatar;
        this.onCollect = onCollect;

        facilityProduct = FacilityProduct.InstantiateTo(pos.transform, parent);
        university = IngameController.Instance.Universities.FindById(avatar.universityDegree.universityId);
        // Tapping the icon calls CollectReport; the icon path depends on the grade the university
        // predicts for this degree.
        facilityProduct.InitializeUniversityReport(avatar.universityDegree, university, _ => CollectReport());
    }

    public AvatarModel Avatar
    {
        get
        {
            return avatar;
        }
    }

    public void CollectReport()
    {
        // The window is stored only when PresentUI hands it over.
        if (window != null)
        {
            return;
        }

        university.Receive(avatar)
            .WithLock(UIManager.LockType.Normal)
            .Done(report =>
            {
                SingletonBehaviour<UIManager>.Instance.PresentUI<UniversityReportWindow>(wd =>
                {
                    window = wd;
                    window.Initialize(report, avatar, university);
                    window.OnDisappeared = () =>
                    {
                        // When a costume pattern was presented, the university costume sequence
                        // starts and the top count and its label go up.
                        if (report.costumePatternPresented)
                        {
                            var seq = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceUniversityCostume>();
                            seq.Initialize(university.MstUniversity);
                            SingletonBehaviour<SequenceManager>.Instance.StartSequence(null);

                            Game.User.IncrementalUniversityTopCount();
                            IngameController.Instance.IngameUIRoot.UpdateUniversityTopCountLabel();
                        }
                        IngameController.Instance.AddRankPoint(report.rankPoint, Vector3.zero, IconLauncher.Type.Homing);
                    };
                });
                Object.Destroy(facilityProduct.gameObject);
                onCollect(this);
            })
            .Conflict(message =>
            {
                ButlerMessagePopup.Generate(message);
                Object.Destroy(facilityProduct.gameObject);
                onCollect(this);
            });
    }
}
