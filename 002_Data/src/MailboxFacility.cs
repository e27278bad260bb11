/*
 * Shows the mailbox with an unread-letter effect, and opens the mailbox window on a home tap,
 * refreshing the effect when letters are read.
 */
using UnityEngine;

/// <summary>
/// 郵便受け施設 1 種を表すインスタンスです.
/// </summary>
public class MailboxFacility : FacilityBase
{
    [SerializeField]
    GameObject unreadEffectObject;
    [SerializeField]
    GameObject unreadEffectAnimationObject;
    
    public override void Start()
    {
        base.Start();
        UpdateView();
    }

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);
        if (!isHome)
        {
            return;
        }
        
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<MailboxWindow>("MailboxWindow");
        // The window is shown at once and filled when the letters finish loading.
        global::Model.LetterModel.Load().Done(letters =>
        {
            window.Initialize(letters);
        }).AddTo(window);

        window.OnReadListener = UpdateView;
    }

    public void UpdateView()
    {
        var unreadCount = IngameController.Instance.User.popularity.unreadLetterCount;
        var existUnread = unreadCount > 0;
        // The effect is suppressed during a tutorial even with unread letters, and the animator
        // flag follows the same value.
        var shouldEffect = SingletonBehaviour<TutorialManager>.Instance.InTutorial
                ? false
                : existUnread;
        unreadEffectObject.SetActive(shouldEffect);
        var animator = unreadEffectAnimationObject.GetComponent<Animator>();
        animator.SetBool("existUnread", shouldEffect);
    }
}
