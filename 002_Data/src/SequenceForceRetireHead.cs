/*
 * Retires the household head and hands the household to an heir. After the retire cut-in and two
 * supplemental tutorials, the player picks an inheritable worker, or an adopted child when no
 * worker qualifies. The heir's inherit request then drives the inherit cut-in. Fields carry state
 * between the steps: the working flag from the retire cut-in and the new-adoption flag both feed
 * AvatarManager.Inherit. A server conflict makes the sequence generate a fresh one with the heir
 * as the next retiree.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class SequenceForceRetireHead : SequenceBase
{
    private AvatarModel retireAvatar;
    private AvatarModel inheritAvatar;
    /// <summary>
    /// Value reported by the retire cut-in callback, passed unchanged to AvatarManager.Inherit.
    /// </summary>
    private bool retireWorking;
    /// <summary>
    /// True only when the heir came from the adopted-child window.
    /// </summary>
    private bool newAdopted;
    private bool inheritConflict;
    /// <summary>
    /// The selection window stays open through the inherit cut-in and is closed afterwards.
    /// </summary>
    private WindowUI selectWindow;

    public void SetParameters(AvatarModel avatar)
    {
        retireAvatar = avatar;
    }

    protected override IEnumerator Flow()
    {
        // リタイアを実行.
        yield return PlayForceRetireCutin();

        // リタイアしたチュートリアルを再生.
        yield return SupplementTutorialForceRetire();

        yield return SupplementTutorialInheritance();

        // 相続.
        var inheritables = SingletonBehaviour<AvatarManager>.Instance.Workers.CollectInheritable();
        selectWindow = null;
        // With no inheritable worker, the player must create an adopted child as heir.
        if (inheritables.Count > 0)
        {
            yield return SelectInherit(inheritables);
        }
        else
        {
            yield return SelectAdopted();
        }
        // Reached when a window disappears, or adoption fails, before an heir is chosen; the
        // inherit step is then skipped.
        if (inheritAvatar == null)
        {
            Debug.LogError("Error: 相続者が選ばれていません.");
            yield break;
        }
        yield return PlayInheritCutin();
        if (selectWindow != null)
        {
            selectWindow.Close();
        }

        // 相続に失敗したら再度リタイアを実行.
        if (inheritConflict)
        {
            // The new sequence is generated with the heir as its retiree.
            var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceForceRetireHead>();
            sequence.SetParameters(inheritAvatar);
        }
    }

    private IEnumerator PlayForceRetireCutin()
    {
        bool finish = false;
        SingletonBehaviour<AvatarManager>.Instance.Retire(retireAvatar, true, working =>
        {
            retireWorking = working;
            finish = true;
        });
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator SupplementTutorialForceRetire()
    {
        bool finish = false;
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarRetire, () => finish = true);
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator SupplementTutorialInheritance()
    {
        bool finish = false;
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.InheritanceFamiliy, () => finish = true);
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator SelectInherit(AvatarCollection inheritables)
    {
        bool finish = false;
        var pc = Game.User.Proposals;
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<InheritSelectWindow>("InheritSelectWindow");
        window.View.ReceiveSettings(retireAvatar, inheritables, pc.Received, true);
        window.View.onInherit = (AvatarModel avatar) =>
        {
            inheritAvatar = avatar;
            finish = true;
        };
        // Closing the window without choosing also ends the wait, leaving inheritAvatar null.
        window.OnDisappeared = () => finish = true;
        selectWindow = window;
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator SelectAdopted()
    {
        bool finish = false;
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AdoptedChildSelectWindow>("AdoptedChildSelectWindow");
        AdoptedChildSelectView view = window.View;
        view.ReceiveSettings(true, true);
        view.onDecide = adoptedChild =>
        {
            inheritAvatar = adoptedChild;
            newAdopted = true;
            finish = true;
        };
        // A failed adoption ends the wait with no heir.
        view.onCreateConflicted = () =>
        {
            Debug.LogError("Error: 相続する養子を作成できませんでした.");
            finish = true;
        };
        window.OnDisappeared = () => finish = true;
        selectWindow = window;
        while (!finish)
        {
            yield return null;
        }
    }

    private IEnumerator PlayInheritCutin()
    {
        bool finish = false;
        // On success the inherit-family achievement is counted once and the inherit animation
        // plays. Rank points are added only after that animation finishes.
        inheritAvatar.Inherit().WithLock(UIManager.LockType.Normal).Done(
            increaseRankPoint =>
            {
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.InheritFamily, 1);
                SingletonBehaviour<AvatarManager>.Instance.Inherit(retireAvatar, inheritAvatar, retireWorking, newAdopted,
                    () =>
                    {
                        IngameController.Instance.AddRankPoint(increaseRankPoint, Vector3.zero, IconLauncher.Type.Homing);
                        finish = true;
                    });
            }).Conflict(msg =>
            {
                // On conflict the inherit animation still plays, but no achievement or rank points
                // are given. This flag makes Flow generate another retire sequence.
                inheritConflict = true;
                SingletonBehaviour<AvatarManager>.Instance.Inherit(retireAvatar, inheritAvatar, retireWorking, newAdopted,
                    () =>
                    {
                        finish = true;
                    });
            }).AddTo(this);
        while (!finish)
        {
            yield return null;
        }
    }
}
