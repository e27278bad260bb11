/*
 * Pages through a horizontal list of tutorial content prefabs. A page counter, the left and right
 * pager buttons and a close button are kept in step with whichever child the grid's
 * UICenterOnChild centres. Initialize builds the pages and hooks the centring callback, and every
 * page change, whether from a drag, a pager tap or a flick, flows through OnSliderOnCenter. The
 * close button appears only once the last page has been reached, and closing completes one
 * tutorial step.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlidableWindow : TutorialBaseWindow
{
  [SerializeField] protected UIGrid grid;
  [SerializeField] protected UILabel pageNumberLabel;
  [SerializeField] protected UIButton leftPager;
  [SerializeField] protected UIButton rightPager;
  [SerializeField] protected UILabel title;
  [SerializeField] protected UIScrollView scrollView;
  [SerializeField] protected GameObject closeButton;

  protected List<Prefab> sliderContents;

  /// <summary>
  /// One-based page number; the grid child index is currentPage - 1.
  /// </summary>
  protected int currentPage = 1;

  public void Initialize(string title, List<Prefab> sliderContents)
  {
    this.title.text = title;
    this.sliderContents = sliderContents;

    foreach (Prefab content in sliderContents) {
      Util.InstantiateTo(grid.gameObject, content);
    }

    grid.gameObject.GetComponent<UICenterOnChild>().onCenter = OnSliderOnCenter;

    closeButton.SetActive(false);

    if (sliderContents.Count <= 1) {
      // With a single page there is nothing to scroll, so dragging is turned off.
      scrollView.enabled = false;
    }
  }

  protected virtual void Start()
  {
    UpdatePageNumberLabel();
    UpdatePager();
  }

  protected virtual void OnSliderOnCenter(GameObject centerObject)
  {
    currentPage = grid.GetIndex(centerObject.transform) + 1;
    UpdatePageNumberLabel();
    UpdatePager();
  }

  protected virtual void UpdatePageNumberLabel()
  {
    pageNumberLabel.text = string.Format("{0}/{1}", currentPage, sliderContents.Count);
  }

  protected virtual void UpdatePager()
  {
    leftPager.gameObject.SetActive(true);
    rightPager.gameObject.SetActive(true);

    if (currentPage == 1) {
      leftPager.gameObject.SetActive(false);
    }

    // Once the last page is reached the close button stays on, even if the user pages back, since
    // nothing hides it again.
    if (currentPage == sliderContents.Count) {
      rightPager.gameObject.SetActive(false);

      // 最後のページへ着いたら閉じるボタンをアクティブ
      closeButton.SetActive(true);
    }
  }

  public void OnTapLeftPager()
  {
    // For page 3 this is index 2, and the target is child 1, the previous page; page 1 gives index
    // 0 and returns.
    int nextPageIndex = currentPage - 1;
    if (nextPageIndex <= 0)
    {
      return;
    }

    Transform centerTarget = grid.transform.GetChild(nextPageIndex - 1);
    if (centerTarget == null)
    {
      return;
    }

    grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(centerTarget);
  }

  public void OnTapRightPager()
  {
    int nextPageIndex = currentPage - 1;
    // Stops on the last child; otherwise it centres the next child, e.g. page 2 of 4 moves to
    // child 2.
    if (nextPageIndex >= grid.transform.childCount - 1)
    {
      return;
    }

    Transform centerTarget = grid.transform.GetChild(nextPageIndex + 1);
    if (centerTarget == null)
    {
      return;
    }

    grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(centerTarget);
  }

  public void OnFlick(UIFlick.Direction direction)
  {
    grid.gameObject.GetComponent<UICenterOnChild>().enabled = false;

    if (direction == UIFlick.Direction.Right) {
      OnTapRightPager();
    } else {
      OnTapLeftPager();
    }

    // Centring is off while the pager move is issued and comes back 0.1 s later; Invoke finds
    // ActivateCenterOnChild by name, so renaming it breaks this call.
    Invoke("ActivateCenterOnChild", 0.1f);
  }

  void ActivateCenterOnChild()
  {
    grid.gameObject.GetComponent<UICenterOnChild>().enabled = true;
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
