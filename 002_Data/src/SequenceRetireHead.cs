/*
 * Retires the family head and passes the family on to an heir. After a supplemental tutorial, the
 * player picks an inheritable worker, or picks an adopted child when there are none. The
 * AvatarManager retire step then runs, followed by the server inherit call. The chosen heir, the
 * retiree's working state and the new-adoption flag are stored in fields, because each later step
 * reads what an earlier step wrote. A conflict from the inherit call queues a forced head-retire
 * sequence for the heir.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequenceRetireHead : SequenceBase
{
    AvatarModel retireAvatar;
    AvatarModel inheritAvatar;
    /// <summary>
    /// Set by the retire callback and passed to AvatarManager.Inherit, so PlayRetireCutin must run
    /// before PlayInheritCutin.
    /// </summary>
    bool retireWorking;
    /// <summary>
    /// True only when the heir came from SelectAdopted.
    /// </summary>
    bool newAdopted;
    /// <summary>
    /// Set by the Conflict branch of the inherit call and checked at the end of Flow.
    /// </summary>
    bool inheritConflict;
    List<ProposalModel> proposalModels;
    NavigationController navigation;
    

    public void SetParameters(AvatarModel avatar, List<ProposalModel> proposals, NavigationController navi)
    {
        retireAvatar = avatar;
        proposalModels = proposals;
        navigation = navi;
    }


    protected override IEnumerator Flow()
    {
        // Cleared first so that a selection ending without a choice is seen as null below.
        inheritAvatar = null;

        yield return SupplementTutorialInheritance();
        
        var inheritables = SingletonBehaviour<AvatarManager>.Instance.Workers.CollectInheritable();
        if (inheritables.Count > 0)
        {
            yield return SelectInherit(inheritables);
        }
        else
        {
            yield return SelectAdopted();
        }

        // Reached when no heir was chosen: the inherit view was gone without a choice, or creating
        // the adopted child conflicted.
        if (inheritAvatar == null)
        {
            yield return SequenceStop;
        }

        yield return PlayRetireCutin();
        yield return PlayInheritCutin();
        
        if (inheritConflict)
        {
            var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceForceRetireHead>();
            sequence.SetParameters(inheritAvatar);
        }
    }

    IEnumerator SupplementTutorialInheritance()
    {
        bool finish = false;
        
        // The last argument is passed as true, and the sequence waits until the tutorial calls
        // back.
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.InheritanceFamiliy,
                                                            () => { finish = true; }, true);
        
        while (!finish) { yield return null; }
    }


    IEnumerator SelectInherit(AvatarCollection inheritables)
    {
        bool finish = false;

        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<InheritSelectView>("InheritSelectView");
        navigation.BaseUI.AddChild(view);
        navigation.PushUI(view);
        view.ReceiveSettings(retireAvatar, inheritables, proposalModels, false);
        view.onInherit = avatar =>
        {
            inheritAvatar = avatar;
            finish = true;
        };

        // The wait also ends when view compares equal to null, which leaves inheritAvatar null.
        while (!finish && view != null) { yield return null; }
    }


    IEnumerator SelectAdopted()
    {
        bool finish = false;
        
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AdoptedChildSelectView>("AdoptedChildSelectView");
        navigation.BaseUI.AddChild(view);
        navigation.PushUI(view);
        // The wait ends either way: after a decision, or after a failed creation, which leaves
        // inheritAvatar null.
        view.ReceiveSettings(true, false);
        view.onDecide = adoptedChild =>
        {
            inheritAvatar = adoptedChild;
            newAdopted = true;
            finish = true;
        };
        view.onCreateConflicted = () =>
        {
            Debug.LogError("Error: 相続する養子を作成できませんでした.");
            finish = true;
        };

        while (!finish) { yield return null; }
    }


    IEnumerator PlayRetireCutin()
    {
        bool finish = false;

        SingletonBehaviour<AvatarManager>.Instance.Retire(retireAvatar, false, working =>
        {
            retireWorking = working;
            finish = true;
        });

        while (!finish) { yield return null; }
    }


    IEnumerator PlayInheritCutin()
    {
        bool finish = false;

        // On success and on conflict alike, AvatarManager.Inherit runs with the same arguments;
        // only success records the achievement and grants the rank points returned by the server.
        inheritAvatar
            .Inherit()
            .WithLock(UIManager.LockType.Normal)
            .Done(increaseRankPoint =>
            {
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.InheritFamily, 1);
                SingletonBehaviour<AvatarManager>.Instance.Inherit(retireAvatar, inheritAvatar, retireWorking, newAdopted, () =>
                {
                    IngameController.Instance.AddRankPoint(increaseRankPoint, Vector3.zero, IconLauncher.Type.Homing);
                    finish = true;
                });
            })
            .Conflict(msg =>
            {
                // The conflict message goes unused; this flag makes Flow queue
                // SequenceForceRetireHead once the local inherit finishes.
                inheritConflict = true;
                SingletonBehaviour<AvatarManager>.Instance.Inherit(retireAvatar, inheritAvatar, retireWorking, newAdopted, () =>
                {
                    finish = true;
                });
            });
        
        while (!finish) { yield return null; }
    }
}
