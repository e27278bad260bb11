/*
 * Request state badge: layers the text one depth above its background and toggles the animator's
 * blink flag.
 */
using UnityEngine;

public class BusinessStateLabel : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] UILabel label;
    [SerializeField] UISprite background;


    public void SetDepth(int d)
    {
        background.depth = d;
        label.depth = d + 1;
    }

    public void Blink(bool b)
    {
        animator.SetBool("blink", b);
    }
}
