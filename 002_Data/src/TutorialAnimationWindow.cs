/*
 * Plays one tutorial animation prefab in a window and shows the close button only when the
 * animation reports its end. Initialize creates the animation object inactive and Start activates
 * it, so playback begins once the window has started. Closing completes one tutorial step.
 */
using UnityEngine;

public class TutorialAnimationWindow : TutorialBaseWindow
{
  [SerializeField] UILabel title;
  [SerializeField] UIGrid grid;
  [SerializeField] GameObject closeButton;

  GameObject animationObj = null;

  public void Initialize(string title, Prefab animationPrefab)
  {
    this.title.text = title;
    animationObj = Util.InstantiateTo(grid.gameObject, animationPrefab);
    animationObj.GetComponent<TutorialAnimation>().AnimationEnd = AnimationEnd;
    animationObj.SetActive(false);
    closeButton.SetActive(false);
  }

  void Start()
  {
    animationObj.SetActive(true);
  }

  void AnimationEnd()
  {
    closeButton.SetActive (true);
  }

  /// <summary>
  /// Raises the interrupt event.
  /// ウィンドウの非表示時にチュートリアルのステップを次へ
  /// </summary>
  protected override void OnDisappear()
  {
    base.OnDisappear();

    SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
  }
}
