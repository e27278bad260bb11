/// <summary>
/// クリスタルを消費するときに表示するConfirmWindow
/// </summary>
public abstract class CrystalRequestConfirmWindow : ConfirmWindow {
	[UnityEngine.SerializeField]
	private UITable okButtonTable;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject crystalPreview;
	[UnityEngine.SerializeField]
	private UILabel crystalLabel;

	protected CrystalRequest crystalRequest;

	/// <summary>
	/// Setting the request shows the cost preview only for a non-null request with a positive
	/// Crystal value. It then repositions the OK button table so the layout follows the preview's
	/// visibility.
	/// </summary>
	public virtual CrystalRequest CrystalRequest {
		get {
			return crystalRequest;
		} set {
			crystalRequest = value;
			if (crystalRequest != null && crystalRequest.Crystal > 0) {
				crystalLabel.text = crystalRequest.Crystal.ToString();
				crystalPreview.SetActive(true);
			} else {
				crystalPreview.SetActive(false);
			}
			okButtonTable.Reposition();
		}
	}
	
	public override void OnOKButtonClicked() {
		// Missing or free requests skip the charge check. When RequireChargeIfNeeded returns true,
		// the window stays open and onOK is not called.
		if (crystalRequest != null && crystalRequest.Crystal > 0) {
			// クリスタル不足の場合、課金画面へ遷移する。
			if (crystalRequest.RequireChargeIfNeeded()) {
				return;
			}
		}
		base.OnOKButtonClicked();
	}
}
