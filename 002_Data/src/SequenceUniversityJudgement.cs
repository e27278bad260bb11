/*
 * Presents each judged university entry to the player. CheckAndGenerate queues one sequence per
 * entry of each judged and enrolled university, and a static set holds entries whose cut-in is in
 * progress, so a repeated check does not queue them again. Each sequence plays the pass or fail
 * cut-in, then confirms the entry with the server. On success it updates the avatar's degree,
 * enrolls or rejects the avatar in the farm university, grants experience, and destroys the entry.
 * An entry whose avatar no longer exists is destroyed without any cut-in.
 */
using System.Collections;
using System.Collections.Generic;

public class SequenceUniversityJudgement : SequenceBase
{
    /// <summary>
    /// Entries are added in Initialize and removed after their cut-in closes.
    /// </summary>
    static HashSet<UniversityEntryModel> current = new HashSet<UniversityEntryModel>();
    
    UniversityEntryModel entry;
    UniversityModel university;
    AvatarModel avatar;
    

    public void Initialize(UniversityEntryModel entry, UniversityModel university)
    {
        current.Add(entry);
        this.entry = entry;
        this.university = university;
        // It may be null; Flow then destroys the entry instead of playing.
        avatar = Game.User.Avatars.FindByID(entry.avatarId);
    }


    protected override IEnumerator Flow()
    {
        if (avatar == null)
        {
            university.DestroyEntry(entry);
            yield break;
        }
        
        yield return Play();
        yield return Confirm();
    }


    IEnumerator Play()
    {
        bool finish = false;
        CutinJudgementWindow cutin = null;
        // entry.accepted picks the cut-in prefab; both prefabs share the CutinJudgementWindow
        // type.
        if (entry.accepted)
        {
            cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinJudgementWindow>("CutinUniversityPass");
        }
        else
        {
            cutin = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinJudgementWindow>("CutinUniversityFail");
        }
        cutin.Initialize(avatar, university, entry);
        cutin.onWindowClose = () => { finish = true; };

        while (!finish) { yield return null; }
        // The entry leaves the set before Confirm runs. A conflicted confirm keeps the entry
        // alive, so a later check can queue it again.
        current.Remove(entry);
    }


    IEnumerator Confirm()
    {
        bool finish = false;
        
        // The UI stays locked from before the request until either branch has finished.
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

        entry
            .Confirm()
            .Conflict(message =>
            {
                var confirm = ConfirmWindow.GenerateOK(message, null);
                confirm.OnDisappeared = () => { finish = true; };
            })
            .Done(result =>
            {
                if (entry.accepted)
                {
                    IngameController.Instance.Achieve(Model.MstAchievement.Categories.PassUniversity, 1);
                    avatar.universityDegree = result.universityDegree;
                    EnrollUniversity();
                }
                else
                {
                    RejectUniversity();
                }
                // Experience is granted for passes and failures alike.
                IngameController.Instance.AddExp(result.expPoint, UnityEngine.Vector3.zero, IconLauncher.Type.Homing);
                university.DestroyEntry(entry);
                finish = true;
            });
    
        while (!finish) { yield return null; }

        SingletonBehaviour<UIManager>.Instance.Unlock();
    }


    void EnrollUniversity()
    {
        // This local is the farm's university object; the field of the same name is the entry's
        // university model, and both reach Enroll.
        var university = FarmRoot.FixedObjects.GetUniversity();
        if (university != null)
        {
            university.Enroll(avatar, this.university);
        }
    }


    void RejectUniversity()
    {
        var university = FarmRoot.FixedObjects.GetUniversity();
        if (university != null)
        {
            university.Reject(avatar);
        }
    }


    public static void CheckAndGenerate(System.Action onFinish = null)
    {
        foreach (var university in IngameController.Instance.Universities)
        {
            // A university is skipped unless it is both judged and enrolled.
            if (university.IsJudged == false || university.IsEnrolled == false)
            {
                continue;
            }

            foreach (var entry in university.entries)
            {
                if (current.Contains(entry))
                {
                    continue;
                }

                var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceUniversityJudgement>();
                seq.Initialize(entry, university);
            }
        }
        
        // StartSequence is called even when nothing was queued.
        SingletonBehaviour<SequenceManager>.Instance.StartSequence(onFinish);
    }
}
