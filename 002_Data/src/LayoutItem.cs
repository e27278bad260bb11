using UnityEngine;

/// <summary>
/// レイアウト一覧に用いる、個々のレイアウトのUI部品
/// </summary>
[RequireComponent(typeof(UITexture))]
public class LayoutItem : MonoBehaviour {
  /// <summary>
  /// 配置・削除に用いるチェックボックス
  /// </summary>
  [SerializeField]
  GameObject checkbox = null;

  /// <summary>
  /// 使用中を表すアイコン
  /// </summary>
  [SerializeField]
  GameObject inUseIcon = null;

  /// <summary>
  /// 所持中レイアウトのコンテンツ部分
  /// </summary>
  [SerializeField]
  GameObject ownedContents = null;
  
  /// <summary>
  /// 未所持レイアウトのコンテンツ部分
  /// </summary>
  [SerializeField]
  GameObject notOwnContents = null;

  /// <summary>
  /// 未配置を表すアイコン
  /// </summary>
  [SerializeField]
  GameObject unplacedIcon = null;

  /// <summary>
  /// サムネイルのcaptured時に表示する領域
  /// </summary>
  [SerializeField]
  GameObject capturedArea = null;

  /// <summary>
  /// サムネイルのno捕獲の時に表示する領域
  /// </summary>
  [SerializeField]
  GameObject noCaptureArea = null;

  /// <summary>
  /// サムネイルのno捕獲時に表示する領域
  /// </summary>
  [SerializeField]
  GameObject noCaptureNoDataArea = null;

  /// <summary>
  /// 他プレイヤーのレイアウトから自分たちのレイアウトへコピーするボタン
  /// </summary>
  [SerializeField]
  GameObject copyToButton = null;

  [SerializeField]
  GameObject banInputObject = null;

  /// <summary>
  /// 所持中レイアウトの名前を表示するためのラベル
  /// </summary>
  [SerializeField]
  UILabel ownedLayoutName = null;

  /// <summary>
  /// 未所持レイアウトの名前を表示するためのラベル
  /// </summary>
  [SerializeField]
  UILabel notOwnLayoutName = null;

  /// <summary>
  /// 名前入力フォーム
  /// </summary>
  [SerializeField]
  UIInput nameInput = null;

  /// <summary>
  /// レイアウトのサムネイルを表示するフォーム
  /// </summary>
  [SerializeField]
  UITexture uiTexture = null;

  /// <summary>
  /// 必要クリスタル表示領域
  /// </summary>
  [SerializeField]
  UILabel crystalAmountLabel = null;

  /// <summary>
  /// 所持中レイアウトのコンテンツ部分クリック時のコールバック
  /// </summary>
  public System.Action<Model.LayoutModel> onOwnedContentClicked;

  /// <summary>
  /// 未所持レイアウトのコンテンツ部分クリック時のコールバック
  /// </summary>
  public System.Action<int> onNotOwnContentClicked;

  /// <summary>
  /// コピーするボタンクリック時のコールバック
  /// </summary>
  public System.Action<Model.LayoutModel> onCopyToButtonClicked;

  /// <summary>
  /// 名前変更時のコールバック
  /// </summary>
  public System.Action<LayoutItem, Model.LayoutModel, string> onChangeName;

  /// <summary>
  /// バン入力オブジェクトクリック時のコールバック
  /// </summary>
  public System.Action<Model.LayoutModel> onBanInputObjectClicked;

  /// <summary>
  /// モデル
  /// 所持レイアウトの場合のみ用いる
  /// </summary>
  private Model.LayoutModel layoutModel;

  /// <summary>
  /// Set only by InitializeForNotOwnContents; it is what OnNotOwnContentClicked hands to the
  /// screen, so an unowned item reports 0 until initialized.
  /// </summary>
  private int notOwnLayoutNumber;

  /// <summary>
  /// 自分のレイアウト情報かどうか
  /// </summary>
  private bool isOwnedLayout;

  public LayoutItem() {}

  /// <summary>
  /// 所持レイアウトとして初期化
  /// レイアウト一覧画面で用いる
  /// </summary>
  /// <param name="layout">レイアウトモデル</param>
  public void InitializeForOwnedContents(Model.LayoutModel layout) {
    // The flag must be set before SwitchContents so that exactly one of the owned and unowned
    // content roots is active.
    isOwnedLayout = true;
    SwitchContents(isOwnedLayout);

    // 基本的な設定
    layoutModel = layout;
    checkbox.SetActive(false);
    copyToButton.SetActive(false);
    // The ban input object is shown only for dummy layouts here; SwitchBanInputObject can change
    // it later.
    banInputObject.SetActive(layout.IsDummy);

    // 受け取ったモデルで見た目を更新
    UpdateOwnedContents(layout);
  }

  /// <summary>
  /// 未所持レイアウトとして初期化する
  /// レイアウト一覧画面で用いる
  /// </summary>
  /// <param name="layoutNumber">レイアウト番号</param>
  public void InitializeForNotOwnContents(int layoutNumber) {
    isOwnedLayout = false;
    notOwnLayoutNumber = layoutNumber;
    SwitchContents(isOwnedLayout);
    UpdateNotOwnContents(layoutNumber);
  }

  private void SwitchContents(bool isOwned) {
    ownedContents.SetActive(isOwned);
    notOwnContents.SetActive(!isOwned);
  }

  /// <summary>
  /// 所持レイアウトとしてUIのデータを更新する
  /// </summary>
  /// <param name="layout">レイアウトモデル</param>
  private void UpdateOwnedContents(Model.LayoutModel layout) {
    // 非アクティブで未配置の場合は 未配置アイコンを表示
    unplacedIcon.SetActive(!layout.Activatable && !layout.IsDummy);

    // 使用中であれば使用中アイコンを表示
    inUseIcon.SetActive(layout.Active);

    // RefreshLayoutName reads layoutModel, so layoutModel must already be assigned, which
    // InitializeForOwnedContents does before calling this.
    RefreshLayoutName();
  }

  private void UpdateNotOwnContents(int layoutNumber) {
    notOwnLayoutName.text = Localization.Format("Layout.Default.Name", layoutNumber);
    // LayoutSettings is indexed from zero while layout numbers start at 1, so number N reads entry
    // N-1; a number of 0 or above the table length throws instead of showing a price.
    crystalAmountLabel.text = Game.Mst.LayoutSettings[layoutNumber - 1].CrystalAmount.ToString();
  }

  /// <summary>
  /// サムネイルを設定する
  /// 読み込んだテクスチャから表示用テクスチャを作成する
  /// </summary>
  /// <param name="texture">Texture.</param>
  public void ApplyThumbnail(Texture2D texture) {
    // ローカルにサムネイルを持っている場合(texture != null == 保存したデータを使用)
    capturedArea.SetActive(texture != null);

    // サムネイルを持っていない(プレイ中)
    noCaptureArea.SetActive(texture == null && !layoutModel.IsDummy);

    // サムネイルを持っていない(未プレイ)
    noCaptureNoDataArea.SetActive(texture == null && layoutModel.IsDummy);

    // テクスチャが見つからない場合なにもしない
    if (texture == null) {
      // The three areas above are already switched, so a null texture still shows the right
      // placeholder; the previous mainTexture stays assigned but is not enabled here.
      return;
    }

    // テクスチャを反映
    uiTexture.mainTexture = texture;
    // The texture is enabled only after a texture is assigned, which keeps an empty UITexture from
    // being drawn.
    uiTexture.enabled = true;
  }

  /// <summary>
  /// チェックボックスを見えるようにする
  /// </summary>
  public void ShowCheckBox() {
    checkbox.SetActive(true);
  }

  /// <summary>
  /// チェックボックスを見えなくする
  /// </summary>
  public void HideCheckBox() {
    checkbox.SetActive(false);
  }

  public void ShowCopyToButton() {
    copyToButton.SetActive(true);
  }

  public void HideCopyToButton() {
    copyToButton.SetActive(false);
  }

  /// <summary>
  /// レイアウト名表示を更新する
  /// </summary>
  public void RefreshLayoutName() {
    // Null and empty names both fall back to the localized default built from the layout number,
    // so the input field and label never show an empty name.
    bool isEmpty = layoutModel.Name == null || layoutModel.Name == string.Empty;
    if (isEmpty) {
      // The input field and the label are set to the same text so that editing starts from what is
      // displayed.
      nameInput.value = Localization.Format("Layout.Default.Name", layoutModel.LayoutNumber);
      ownedLayoutName.text = Localization.Format("Layout.Default.Name", layoutModel.LayoutNumber);
      return;
    }

    // レイアウトに名前があれば反映
    nameInput.value = layoutModel.Name;
    ownedLayoutName.text = layoutModel.Name;
  }

  /// <summary>
  /// Lets the screen change the ban input object after initialization without rebuilding the item.
  /// </summary>
  public void SwitchBanInputObject(bool active) {
    banInputObject.SetActive(active);
  }

  /// <summary>
  /// 所持レイアウトのコンテンツ部分クリック時のコールバック
  /// </summary>
  public void OnOwnedContentClicked() {
    // Each click handler sends nothing when no callback is assigned; the owned, copy and ban
    // handlers send layoutModel, which is null unless the item was initialized as owned.
    if (onOwnedContentClicked != null) {
      onOwnedContentClicked(layoutModel);
    }
  }

  /// <summary>
  /// 未所持レイアウトのコンテンツ部分クリック時のコールバック
  /// </summary>
  public void OnNotOwnContentClicked() {
    if (onNotOwnContentClicked != null) {
      onNotOwnContentClicked(notOwnLayoutNumber);
    }
  }

  /// <summary>
  /// コピーボタンクリック時のコールバック
  /// </summary>
  public void OnCopyToButtonClicked() {
    if (onCopyToButtonClicked != null) {
      onCopyToButtonClicked(layoutModel);
    }
  }

  /// <summary>
  /// バン入力オブジェクトクリック時のコールバック
  /// </summary>
  public void OnBanInputObjectClicked() {
    if (onBanInputObjectClicked != null) {
      onBanInputObjectClicked(layoutModel);
    }
  }

  /// <summary>
  /// 名前の変更が済んだ時に呼ばれるコールバック
  /// </summary>
  public void OnSubmit() {
    if (onChangeName != null) {
      // The raw input text is passed without trimming or checks, together with this item so the
      // screen can call RefreshLayoutName after applying or rejecting the name.
      onChangeName(this, layoutModel, nameInput.value);
    }
  }
}
