/*
 * Shows a supplemental tutorial as swipeable pages loaded from an asset at runtime. Initialize
 * hides the pager UI and starts a coroutine that shows a loading icon and waits for the asset. It
 * then collects the pages named Page00 to Page19, each with a localized or default title,
 * instantiates them into the grid and hooks centring. Start waits on the assetLoadEnd flag before
 * setting up the pager, so the two coroutines meet through that flag. Closing unloads the asset
 * and calls onComplete without completing a tutorial step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SupplementTutorialWindow : TutorialBaseWindow
{
  /// <summary>
  /// Page names are probed from Page00 to Page19; pages beyond that are never looked up.
  /// </summary>
  private const int MaxPage = 20;
  [SerializeField] private UIGrid grid;
  [SerializeField] private GameObject pageNumber;
  [SerializeField] private UILabel pageNumberLabel;
  [SerializeField] private UIButton leftPager;
  [SerializeField] private UIButton rightPager;
  [SerializeField] private UILabel title;
  [SerializeField] private UIScrollView scrollView;
  [SerializeField] private GameObject closeButton;
  [SerializeField] private GameObject loadingPos;

  private SupplementalTutorial tutorial;
  private List<string> titles = new List<string>();
  private List<GameObject> sliderContents = new List<GameObject>();
  private int currentPage = 1;
  /// <summary>
  /// Set by WaitForAssetLoad after the pages exist; AsyncStart polls it, so pager setup runs only
  /// after loading.
  /// </summary>
  private bool assetLoadEnd = false;

  public Action onComplete;

  public void Initialize(SupplementalTutorial tutorial)
  {
    this.tutorial = tutorial;
    title.text = string.Empty;

    pageNumber.SetActive(false);
    leftPager.gameObject.SetActive(false);
    rightPager.gameObject.SetActive(false);
    closeButton.SetActive(false);

    StartCoroutine(WaitForAssetLoad());
  }

  private IEnumerator WaitForAssetLoad()
  {
    LoadingIcon loading = LoadingIcon.InstantiateTo(loadingPos, false, LoadingIcon.Type.Default);
    tutorial.LoadAsset();

    // Polls once per frame until the asset reports ready, with no timeout.
    while (!tutorial.AssetIsReady)
    {
      yield return null;
    }
    Destroy(loading.gameObject);

    PreparePage();
    assetLoadEnd = true;
    yield break;
  }

  private void PreparePage()
  {
    for (int i = 0; i < MaxPage; i++)
    {
      string pageName = string.Format("Page{0:00}", i);
      GameObject page = tutorial.FindPage(pageName);
      if (page == null)
      {
        // Missing numbers are skipped, so Page00 and Page02 give two pages numbered 1 and 2.
        continue;
      }

      // The key is built per asset and page; when it is absent, the tutorial's own title is used
      // for that page.
      string key = string.Format("SupplementTutorialTitle.{0}.{1}", tutorial.asset, pageName);

      // まずはDB上のTitle

      // Localizeにあればそのデータになる
      string defaultValue = tutorial.title;
      if (Localization.Exists(key))
      {
        defaultValue = Localization.Get(key);
      }

      titles.Add(defaultValue);
      sliderContents.Add(page);
    }

    // Needs at least one page to have been found.
    title.text = titles[0];
    foreach (GameObject content in sliderContents)
    {
      GameObject obj = Util.InstantiateTo(grid.gameObject, content);
      // Each instantiated page gets the tutorial manager's font attached.
      SingletonBehaviour<TutorialManager>.Instance.AttachFont(obj);
    }

    // Lays out the new children immediately, rather than waiting for the grid's own update.
    grid.Reposition();
    grid.gameObject.GetComponent<UICenterOnChild>().onCenter = OnSliderOnCenter;
    UpdatePageNumberLabel();
  }

  /// <summary>
  /// Raises the interrupt event.
  /// ウィンドウの非表示時にチュートリアルのステップを次へ
  /// </summary>
  protected override void OnDisappear()
  {
    // ウィンドウ閉じたら アセットアンロード
    tutorial.UnloadAsset();

    base.OnDisappear();
    if (onComplete != null)
    {
      onComplete();
    }
  }

  private void Start()
  {
    StartCoroutine("AsyncStart");
  }

  /// <summary>
  /// Started by name from Start, and so it can also be stopped by name.
  /// </summary>
  private IEnumerator AsyncStart()
  {
    while (!assetLoadEnd)
    {
      yield return null;
    }

    UpdatePageNumberLabel();
    UpdatePager();

    if (sliderContents.Count <= 1)
    {
      scrollView.enabled = false;
    }
  }

  private void OnSliderOnCenter(GameObject centerObject)
  {
    int index = grid.GetIndex(centerObject.transform);
    // The title changes only for indices inside the loaded list, but the page number still
    // updates.
    if (index < sliderContents.Count)
    {
      title.text = titles[index];
    }

    currentPage = index + 1;
    UpdatePageNumberLabel();
    UpdatePager();
  }

  private void UpdatePageNumberLabel()
  {
    pageNumber.SetActive(true);
    pageNumberLabel.text = string.Format("{0}/{1}", currentPage, sliderContents.Count);
  }

  private void UpdatePager()
  {
    leftPager.gameObject.SetActive(true);
    rightPager.gameObject.SetActive(true);

    if (currentPage == 1)
    {
      leftPager.gameObject.SetActive(false);
    }

    // Reaching the last page turns the close button on, and nothing turns it off again.
    if (currentPage == sliderContents.Count)
    {
      rightPager.gameObject.SetActive(false);

      // 最後のページへ着いたら閉じるボタンをアクティブ
      closeButton.SetActive(true);
    }
  }

  public void OnTapLeftPager()
  {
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
    // Stops on the last child; otherwise it centres the child after the current one.
    int nextPageIndex = currentPage - 1;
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

    if (direction == UIFlick.Direction.Right)
    {
      OnTapRightPager();
    }
    else
    {
      OnTapLeftPager();
    }

    // Centring comes back 0.1 s after the flick; Invoke finds the method by name.
    Invoke("ActivateCenterOnChild", 0.1f);
  }

  void ActivateCenterOnChild()
  {
    grid.gameObject.GetComponent<UICenterOnChild>().enabled = true;
  }

  protected override void PlayOpenSound()
  {
    // Plays the open sound through PlaySound rather than the base class's PlaySoundImmediate.
    SingletonBehaviour<SoundManager>.Instance.PlaySound(openSe, 1f, 1f, 2);
  }
}
