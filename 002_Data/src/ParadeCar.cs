/*
 * Parade vehicle carrying one ParadeAvatarControl: Initialize registers it as a child and
 * reparents the ride point under it, and tap enabling and taps are forwarded to it. Animations
 * jump directly to fixed stop and move states. A looping move sound is stopped on destroy if it is
 * still marked as playing.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class ParadeCar : FieldObject {

    const string stopStateName = "front@stop_idle_01";
    const string moveStateName = "front@move_idle_01";

    /// <summary>
    /// Hashes are computed once so Play does not rehash the state names per call.
    /// </summary>
    static readonly int stopState = Animator.StringToHash(stopStateName);
    static readonly int moveState = Animator.StringToHash(moveStateName);

    [SerializeField] string moveSeName = string.Empty;
    [SerializeField] GameObject ridePoint;
    [SerializeField] Animator animator;

    ParadeAvatarControl control;
    Collider2D tapCollider;
    bool playSe;

    /// <summary>
    /// Until this runs, control and tapCollider are null and ValidateTap and InvalidateTap skip
    /// them.
    /// </summary>
    public void Initialize(ParadeAvatarControl control)
    {
        this.control = control;
        AddChild(control);
        Util.Reparent(ridePoint, control.gameObject);
        tapCollider = GetComponent<Collider2D>();
    }

    protected virtual void LateUpdate()
    {
        UpdateOrders();
    }

    void OnDestroy()
    {
        if (playSe)
        {
            StopMoveSe();
        }
    }

    /// <summary>
    /// Every child gets a z of 0 rather than a value from its position.
    /// </summary>
    public override float CalculateZ(FieldObject child)
    {
        return 0f;
    }

    public void PlayAnimationStop()
    {
        if (animator == null)
        {
            return;
        }
        animator.Play(stopState);
    }

    public void PlayAnimationMove()
    {
        if (animator == null)
        {
            return;
        }
        animator.Play(moveState);
    }

    public void PlayMoveSe()
    {
        // The flag is set even when no sound name is configured, so OnDestroy still calls
        // StopMoveSe.
        playSe = true;
        if (string.IsNullOrEmpty(moveSeName) == false)
        {
            SoundManager.Instance.PlaySoundLoop(moveSeName, 1f, 1f);
        }
    }

    public void StopMoveSe()
    {
        playSe = false;
        // SoundManager.Exist is checked so destruction does not call into a manager that no longer
        // exists.
        if (string.IsNullOrEmpty(moveSeName) == false && SoundManager.Exist)
        {
            SoundManager.Instance.Stop(true);
        }
    }

    public void ValidateTap()
    {
        if (tapCollider != null)
        {
            tapCollider.SetEnabled(true);
        }
        if (control != null)
        {
            control.ValidateTap();
        }
    }

    public void InvalidateTap()
    {
        if (tapCollider != null)
        {
            tapCollider.SetEnabled(false);
        }
        if (control != null)
        {
            control.InvalidateTap();
        }
    }

    public override void OnTap(bool isHome)
    {
        // The car does nothing itself on tap and skips base.OnTap; each child, including the
        // rider, receives the tap instead.
        foreach (var child in children)
        {
            child.OnTap(isHome);
        }
    }
}
