/*
 * Balloon field object that ignores taps while flying, starts a takeoff animation with an optional
 * sound, and re-enables input on landing, where it moves the summary panel through BalloonManager.
 * Start wires the landing detection and fetches the animator, so Takeoff needs Start to have run
 * first, or balloonAnimator is still null.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class Balloon : FieldObject
{
    [SerializeField] GameObject shinningEffect;

    Animator balloonAnimator;
    AnimatorEventHandler eventHandler;
    bool moving;

	public System.Action<bool> OnTapped;
    public System.Action OnReturned;
    public string takeoffSE;

    /// <summary>
    /// Setting this also toggles the Collider2D, so a moving balloon has its collider disabled and
    /// cannot be tapped.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return moving;
        }
        set
        {
            moving = value;
			GetComponent<Collider2D>().SetEnabled(!value);
        }
    }

    public void Shine(bool shine)
    {
        shinningEffect.SetActive(shine);
    }

	void Start ()
	{
        balloonAnimator = GetComponent<Animator>();
        eventHandler = GetComponent<AnimatorEventHandler>();
        eventHandler.OnStateChanged = (prev, curr) =>
        {
			// Landing is detected when the animator enters the BackIdle state, not by an animation
			// event; the hash is recomputed on every state change.
			if (curr.fullPathHash == Animator.StringToHash("Base Layer.BackIdle"))
			{
				OnLanding();
			}
        };
        UpdateOrders();
	}

    public override void OnTap(bool isHome){
        if (IsMoving){
			return;
        }
        base.OnTap(isHome);

		if(OnTapped != null){
			OnTapped(isHome);
		}
	}

    [ContextMenu("Takeoff")]
    public void Takeoff()
    {
        if (IsMoving)
        {
            return;
        }
        IsMoving = true;
        balloonAnimator.SetTrigger("Takeoff");
        // An empty sound name skips the sound.
        if (takeoffSE != string.Empty)
        {
            SoundManager.Instance.PlaySound(takeoffSE);
        }
    }

    void OnLanding()
    {
        IsMoving = false;
        // On the final shipping of the last day the summary panel slides out instead of in.
        if(BalloonManager.Instance.IsLastDayAndLastShipping()) {
            BalloonManager.Instance.SlideOutSummaryPanel();
        } else {
            BalloonManager.Instance.SlideInSummaryPanel();
        }
        if (OnReturned != null)
        {
            OnReturned();
        }
    }
}
