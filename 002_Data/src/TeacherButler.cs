/*
 * A visiting butler avatar placed at the centre of its area. When asked to, it waits for the
 * game's normal state, shows a talk balloon for three seconds and then removes it. Tapping it at
 * home opens the butler menu. During a collaboration event the balloon shows the event's field
 * message; otherwise it shows a localized message.
 */
using System.Collections;
using UnityEngine;

public class TeacherButler : VisitedAvatar
{
    private const float dispTalkPopupSeconds = 3f;

    private AvatarTalkPopup talkPopup;
    private ButlerMenuWindow window;

    public void Initialize(AvatarControl control, Vector2 startPos, float sizeU, float sizeV, bool dispMessage)
    {
        base.Initialize(control, startPos, sizeU, sizeV);
        Control.SetVisitedNeighbor(CalcStartPos());
        Control.ChangeLayerByAttribute();
        // Taps reach ExtraTap through the control's extra tap trigger.
        Control.extraTapTrigger = ExtraTap;
        // コラボ用フィールドメッセージを表示
        if (dispMessage)
        {
            StartCoroutine(SwitchShowFieldMessage());
        }
    }

    /// コラボ時は指定したメッセージを出し分ける
    private IEnumerator SwitchShowFieldMessage()
    {
        // Checks once a frame until the game reaches its normal state.
        while (!IngameController.Instance.IsNormalState)
        {
            yield return null;
        }
        string message = !Game.Evt.IsCollaboration
            ? Localization.Get("Butler.TeachInField.Message")
            : Game.Evt.collaboration.fieldMessage;
        // メッセージ未設定なら何もしない
        if (string.IsNullOrEmpty(message))
        {
            yield break;
        }
        talkPopup = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarTalkPopup>();
        talkPopup.Initialize(Control, message, true);
        yield return new WaitForSeconds(dispTalkPopupSeconds);
        // 表示済みのタイミングが稀にあるので表示済み確認
        if (talkPopup != null)
        {
            GameObject.Destroy(talkPopup.gameObject);
        }
    }
    
    private void ExtraTap(bool isHome, AvatarControl control)
    {
        if (!isHome) return;
        // The stored window prevents repeated taps from opening a second menu while one exists.
        if (window == null)
        {
            window = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerMenuWindow>();
        }
    }

    private void OnDestroy()
    {
        // Removes the balloon if the butler is destroyed within the three-second display.
        if (talkPopup != null)
        {
            GameObject.Destroy(talkPopup.gameObject);
        }
    }
}
