/*
 * Shows a sequence of tutorial messages in a window, advancing one message per tap and driving a
 * butler character's Animator in step with the text. Initialize stores the message and
 * animation-name lists, then offsets the panel render queues, shows the first message, starts the
 * first animation and sets up the tap icon's bob tween. It must run before any tap, because it
 * fetches the Animator. OnClick advances both indices together, so each animation entry pairs with
 * the message at the same position. Closing advances the tutorial one step unless notice-message
 * mode is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButlerMessageWindow : TutorialBaseWindow
{
  [SerializeField] UILabel label;
  [SerializeField] UIPanel messageAreaPanel;
  [SerializeField] UIPanel butlerPanel;
  [SerializeField] GameObject tapIconObject;
  [SerializeField] GameObject butlerJumboObject;
  /// <summary>
  /// When true, OnDisappear skips completing a tutorial step.
  /// </summary>
  bool noticeMessageMode = false;
  int messageIndex = 0;
  int animationIndex = 0;
  List<string> messages = new List<string>();
  List<string> animationTypes = new List<string>();
  Animator butlerAnimator;

  public bool NoticeMessageMode
  {
    get { return noticeMessageMode; }
    set { noticeMessageMode = value; }
  }

    public void Initialize(List<string> messages, List<string> animationTypes = null)
    {
        this.messages = messages;
        this.animationTypes = animationTypes;

    butlerAnimator = butlerJumboObject.GetComponent<Animator>();

    ApplyRenderQueue();
    SettingLabelText(messageIndex);
    PlayButlerAnimation(animationIndex);
    ApplyTweenPosition();
  }

  /// <summary>
    /// Applys the render queue.
    /// メッセージエリアに描画キューを適用
    /// </summary>
    void ApplyRenderQueue()
    {
        if (this.messageAreaPanel != null)
        {
            // The extra 4 gives the message area a higher queue than the butler panel, which gets
            // the same offset without it, so the message area draws after the butler.
            int add = this.BaseRenderQueue - 5000 + 4;
            this.messageAreaPanel.startingRenderQueue += add;
        }
        if (this.butlerPanel != null)
        {
            int add = this.BaseRenderQueue - 5000;
            this.butlerPanel.startingRenderQueue += add;
        }
    }

  /// <summary>
  /// Settings the label text.
  /// メッセージエリアのテキストを設定
  /// </summary>
  /// <param name="index">Index.</param>
  void SettingLabelText(int index)
  {
    label.text = messages[index];
  }

  /// <summary>
  /// Plays the butler animation.
  /// 執事のアニメーションを再生
  /// </summary>
  /// <param name="index">Index.</param>
  void PlayButlerAnimation(int index)
  {
    if(animationTypes != null) {
      foreach (string type in animationTypes) {
        // Sets each listed name as an Animator bool that is true only for the current entry; a
        // "Loop" entry leaves every flag as it was.
        if(animationTypes[index] != "Loop") {
          butlerAnimator.SetBool(type, animationTypes[index] == type);
        }
      }

      // Restarts from Idle over 0.05 s, but not for "Loop", so the running state is not
      // interrupted.
      if(animationTypes[index] != "Loop") {
        butlerAnimator.CrossFade("Idle", 0.05f);
      }

    } else {
      butlerAnimator.SetBool("Idle", true);
      butlerAnimator.CrossFade("Idle", 0.05f);
    }
  }

  /// <summary>
  /// Applys the tween position.
  /// Tweenを適用
  /// </summary>
  void ApplyTweenPosition()
  {
    var tween = tapIconObject.GetComponent<TweenPosition>();
    var baseLocalPosition = tapIconObject.transform.localPosition;
    tween.from.x = baseLocalPosition.x;
    tween.from.y = baseLocalPosition.y;
    tween.to.x = baseLocalPosition.x;
    // The tween moves the icon from its placed position down 10 units, e.g. from y=40 to y=30; z
    // keeps whatever the tween already had.
    tween.to.y = baseLocalPosition.y - 10.0f;
  }

  /// <summary>
  /// Raises the click event.
  /// ウィンドウをタップ
  /// </summary>
  public void OnClick()
  {
    // On the last message a tap closes instead of advancing, e.g. with 3 messages the tap at index
    // 2 closes.
    if (messageIndex >= messages.Count - 1) {
      Close();
      return;
    }

    messageIndex++;
    animationIndex++;

    PlayButlerAnimation(animationIndex);
    SettingLabelText(messageIndex);
  }

  /// <summary>
  /// Raises the interrupt event.
  /// ウィンドウの非表示時にチュートリアルのステップを次へ
  /// </summary>
  protected override void OnDisappear()
  {
    base.OnDisappear();

    if (!noticeMessageMode) {
      SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
    }
  }
}
