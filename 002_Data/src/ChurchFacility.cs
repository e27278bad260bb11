/*
 * Runs the church facility: it links retry and reject icons to avatar event notices, and a tap at
 * home checks rank, available partners or pending proposals, and tutorial state before opening the
 * church window.
 */
using UnityEngine;

public class ChurchFacility : FacilityBase
{
    [SerializeField]
    GameObject retryIcon;
    [SerializeField]
    GameObject rejectIcon;

    public override void Start()
    {
        base.Start();

        // Plain assignment replaces any handler set earlier on the checker.
        SingletonBehaviour<AvatarEventChecker>.Instance.noticeRetry = OnActiveRetryIcon;
        SingletonBehaviour<AvatarEventChecker>.Instance.noticeReject = OnActiveRejectIcon;
    }


    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);

        if (!isHome) { return; }

        if (!Model.IsAvailableRank(IngameController.Instance.User))
        {
            NoticeFieldMessage(FacilityDecorator.LockedMessage(Model));
            return;
        }

        // With no worker able to marry who is not voyaging, the tap can still go ahead if
        // proposals have already been sent.
        if(null == SingletonBehaviour<AvatarManager>.Instance.Workers.Find((AvatarModel m)=> (m.CanMarry && !m.IsVoyaging)))
        {
            //送信中
            var sent = Game.User.Proposals.Sent;
            if (sent.Count == 0)
            {
                NoticeFieldMessage(Localization.Get("ChurchFacility.Notice.NotExists"));
                return;
            }
        }

        // During the tutorial a tap only advances one step and never opens the window.
        if(SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            //チュートリアル中はタイトル遷移で待機中のみ タップ禁止するためどんな状態でも進める
            SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
            return;
        }

        SingletonBehaviour<UIManager>.Instance.PresentUI("ChurchWindow");
    }

    void OnActiveRetryIcon(bool isActive)
    {
        retryIcon.SetActive(isActive);
    }

    void OnActiveRejectIcon(bool isActive)
    {
        rejectIcon.SetActive(isActive);
    }
}
