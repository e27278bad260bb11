/*
 * Shows a two-page window for a university, where each page shows its name and the costumes given
 * by its top male and female pattern IDs. TopGraduateCostumeWindow must receive its MstUniversity
 * through Initialize before Start. Start instantiates both page prefabs, and each page reads that
 * university to fill its label and icons. Paging runs through the grid's UICenterOnChild with the
 * page count fixed at 2, and Close runs the optional callback after the base close.
 */
using UnityEngine;
using System;
using Model;

public class TopGraduateCostumePage : MonoBehaviour
{
  [SerializeField] private Prefab costumeItemIconPrefab;
  [SerializeField] private UILabel universityName;
  [SerializeField] private GameObject maleCostumeIconPos;
  [SerializeField] private GameObject femaleCostumeIconPos;

  public void ShowPageView(MstUniversity mstUniversity) {
    // A page prefab may lack the name label; the icons are still shown.
    if (this.universityName != null) {
      this.universityName.text = mstUniversity.FullName;
    }
    ShowTopGraduateCostumeIcon(mstUniversity);
  }

  private void ShowTopGraduateCostumeIcon(MstUniversity mstUniversity) {
    var costumeCollection = Game.User.Costumes;

    // 学長の衣装(男)
    var maleCostumeObj = Util.InstantiateTo (maleCostumeIconPos, costumeItemIconPrefab);
    // Looks up the master costume by pattern ID, then the user's own item for it, and passes that
    // to the icon.
    InitializeCostumeIcon(maleCostumeObj, costumeCollection.FindByMstCostume(MstCostume.FindByPatternID(mstUniversity.TopMaleCostumePatternId)));

    // 学長の衣装(女)
    var femaleCostumeObj = Util.InstantiateTo (femaleCostumeIconPos, costumeItemIconPrefab);
    InitializeCostumeIcon(femaleCostumeObj, costumeCollection.FindByMstCostume(MstCostume.FindByPatternID(mstUniversity.TopFemaleCostumePatternId)));
  }

  private void InitializeCostumeIcon(GameObject obj, CostumeItemModel model) {
    var costumeIconItem = obj.GetComponent<InventoryCostumeItem>();
    costumeIconItem.Initialize(model);
    costumeIconItem.EnabledAmountLabel = false; // 所持数非表示
    costumeIconItem.EnabledColorPattern = true; // カラーパターンを表示
    costumeIconItem.GenderIconDepth = 449; // 男女アイコンの大文字ダイアログ内での最深部への修正
  }
}

public class TopGraduateCostumeWindow : WindowUI
{
  [SerializeField] private UIGrid grid;
  [SerializeField] private Prefab page1Prefab;
  [SerializeField] private Prefab page2Prefab;
  [SerializeField] private UIButton leftPager;
  [SerializeField] private UIButton rightPager;
  [SerializeField] private GameObject closeButton;
  [SerializeField] private UILabel pageNumberLabel;

  private MstUniversity mstUniversity;
  private Action closeCallback;
  /// <summary>
  /// One-based, either 1 or 2.
  /// </summary>
  private int currentPage = 1;

  public void Initialize(MstUniversity mst, Action action = null)
  {
    this.mstUniversity = mst;
    this.closeCallback = action;
  }

  public void OnTapLeftPager()
  {
    int nextPageIndex = currentPage - 1;
    // On page 1 the index is 0 and nothing moves.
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
    // Stops on the last child, e.g. from page 1 of 2 it centres child 1.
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

    if (direction == UIFlick.Direction.Right) {
      OnTapRightPager();
    } else {
      OnTapLeftPager();
    }

    // Centring comes back 0.1 s after the flick; Invoke finds ActivateCenterOnChild by name.
    Invoke("ActivateCenterOnChild", 0.1f);
  }

  void ActivateCenterOnChild()
  {
    grid.gameObject.GetComponent<UICenterOnChild>().enabled = true;
  }

  private void Start() {
    InitializePageItem(grid.gameObject, page1Prefab);
    InitializePageItem(grid.gameObject, page2Prefab);

    // Lays out both new pages immediately; repositionNow also asks the grid for another layout on
    // its next update.
    grid.repositionNow = true;
    grid.Reposition();

    grid.gameObject.GetComponent<UICenterOnChild>().onCenter = OnSliderOnCenter;

    UpdatePager();
  }

  private void InitializePageItem(GameObject parent, Prefab prefab) {
    var page = Util.InstantiateTo<TopGraduateCostumePage>(parent, prefab);
    page.ShowPageView(mstUniversity);
  }

  private void UpdatePager()
  {
    // The total is fixed at 2, matching the two prefabs added in Start.
    pageNumberLabel.text = string.Format("{0}/{1}", currentPage, 2);

    leftPager.gameObject.SetActive(true);
    rightPager.gameObject.SetActive(true);

    if (currentPage == 1)
    {
      leftPager.gameObject.SetActive(false);
    }

    if (currentPage == 2)
    {
      rightPager.gameObject.SetActive(false);
      // 最後のページへ着いたら閉じるボタンをアクティブ
      closeButton.SetActive(true);
    }
  }

  private void OnSliderOnCenter(GameObject centerObject)
  {
    int index = grid.GetIndex(centerObject.transform);
    currentPage = index + 1;
    UpdatePager();
  }

  public override void Close(bool animation)
  {
    base.Close(animation);
    // Runs the optional callback from Initialize after the base close; with null nothing extra
    // happens.
    if (closeCallback != null) {
      closeCallback();
    }
  }
}
