/*
 * Lets a teacher avatar stroke nursery children. Every 0.1 s while the teacher is waiting, it
 * looks for a child avatar beside it. With even odds it turns the two to face each other, plays
 * the child's praise reaction and then plays either a stroke or a working action on the teacher.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeacherControl : MonoBehaviour
{
    /// <summary>
    /// The flag keeps OnEnable from starting a second search loop until OnDisable clears it.
    /// </summary>
    private bool enableCoroutine = false;

    private void OnEnable()
    {
        if (!enableCoroutine)
        {
            enableCoroutine = true;
            StartCoroutine(SearchChild(GetComponent<AvatarControl>()));
        }
    }
    private void OnDisable()
    {
        enableCoroutine = false;
    }

    private IEnumerator SearchChild(AvatarControl teacherAvatar)
    {
        var nursery = FacilityManager.Instance.Nursery;
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (teacherAvatar.ActStatus != ActionStatus.Wait)
            {
                continue;
            }

            // The first nursery avatar in the side region is taken; one without a NurseryChild
            // component is skipped for this pass.
            AvatarControl childAvatar = nursery.AvatarControls.Find(a => CheckRegion(a));
            if (childAvatar == null)
            {
                continue;
            }

            NurseryChild child = childAvatar.gameObject.GetComponent<NurseryChild>();
            if (child == null)
            {
                continue;
            }

            // The integer Range excludes its maximum, so it yields 0 to 999 and half of all passes
            // skip.
            if (Random.Range(0, 1000) < 500)
            {
                continue;
            }

            var childPos = childAvatar.transform.position;
            // Each avatar is turned toward the other, based on which side of the teacher the child
            // stands.
            var childPosLeft = childPos.x < teacherAvatar.transform.position.x;
            childAvatar.SetDirection(true, !childPosLeft);
            teacherAvatar.SetDirection(true, childPosLeft);

            child.PraiseAvatar();
            ChildStroke(teacherAvatar);
        }
    }

    /// <summary>
    /// A child qualifies when it is 16 to 80 units away and within 15 degrees of the horizontal
    /// axis on either side. For example, an offset of (40, 5) has length about 40.3 and an angle of
    /// about 7.1 degrees, so it passes; an offset of (0, 50) is at 90 degrees and fails.
    /// </summary>
    private bool CheckRegion(AvatarControl childAvatar)
    {
        var diff = childAvatar.transform.position - transform.position;
        if (diff.magnitude < 16f || 80f < diff.magnitude)
        {
            return false;
        }
        var minimumAngleToLeftAndRight = 15f;
        var angle = Vector3.Angle(diff, Vector3.right);
        if (minimumAngleToLeftAndRight < angle && angle < 180f - minimumAngleToLeftAndRight)
        {
            return false;
        }
        return true;
    }

    private void ChildStroke(AvatarControl teacherAvatar)
    {
        // The same even split chooses between the stroke action and the working action.
        if (Random.Range(0, 1000) < 500)
        {
            teacherAvatar.TeacherStrokeAction();
        }
        else
        {
            teacherAvatar.TeacherWorkingAction();
        }
    }
}
