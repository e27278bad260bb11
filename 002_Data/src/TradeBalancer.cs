/*
 * Drives the scale animation. It keeps a total per pan, shows each pan's icon only while its total
 * is positive, and feeds the left-minus-right difference to the Animator. Animator updates wait
 * until Start has run, and Start then applies whatever totals were set before it.
 */
using UnityEngine;

public class TradeBalancer : MonoBehaviour
{
    [SerializeField]
    Animator animator;

    [SerializeField]
    GameObject leftIcon;

    [SerializeField]
    GameObject rightIcon;

    int right;
    int left;

    /// <summary>
    /// Last difference pushed to the Animator; each new difference is compared with it to choose
    /// between a trigger and an integer update.
    /// </summary>
    public int value = 0;

    bool isStarted = false;

    /// <summary>
    /// The right total comes first; unlike the Add, Remove and Put methods, this plays no sound.
    /// </summary>
    public void Initialize(int right, int left)
    {
        this.right = right;
        this.left = left;

        ShowIcon();
        ChangeAnimation();
    }

    public void AddRight(int value)
    {
        right += value;
        ShowIcon();
        ChangeAnimation();

        PlaySound();
    }

    public void AddLeft(int value)
    {
        left += value;
        ShowIcon();
        ChangeAnimation();

        PlaySound();
    }

    public void RemoveRight()
    {
        right = 0;
        ShowIcon();
        ChangeAnimation();

        PlaySound();
    }

    public void RemoveLeft()
    {
        left = 0;
        ShowIcon();
        ChangeAnimation();

        PlaySound();
    }

    public void PutRight(int value)
    {
        right = value;
        ShowIcon();
        ChangeAnimation();

        PlaySound();
    }

    public void PutLeft(int value)
    {
        left = value;
        ShowIcon();
        ChangeAnimation();

        PlaySound();
    }

    void Start()
    {
        isStarted = true;

        ChangeAnimation();
    }

    void ShowIcon()
    {
        leftIcon.SetActive(left > 0);
        rightIcon.SetActive(right > 0);
    }

    void ChangeAnimation()
    {
        if (!isStarted) return;

        var diff = left - right;

        // When the scale already leans left and still does, this fires OverLeft instead of setting
        // the integer. For example, value 60 followed by left 120 and right 40 gives diff 80 and
        // the trigger.
        if (value > 0 && diff > 0)
        {
            animator.SetTrigger("OverLeft");
            value = diff;
        }
        else if (value < 0 && diff < 0)
        {
            animator.SetTrigger("OverRight");
            value = diff;
        }
        else
        {
            // Any change of side, or a zero on either side, sets the "Value" integer directly.
            value = left - right;
            animator.SetInteger("Value", value);
        }
    }

    void PlaySound()
    {
        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_trade_balance", 0);
    }
}
