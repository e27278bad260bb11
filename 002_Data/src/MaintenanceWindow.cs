/*
 * Maintenance notice built on the error window: detail goes to its own label, and the OK button
 * text depends on whether the Title scene is active. The web button asks for confirmation before
 * opening the news page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MaintenanceWindow : ErrorWindow
{
	[SerializeField]
	private UILabel detailLabel;

	[SerializeField]
	private UILabel okButtonLabel;

	public override void Initialize (string error, string detail, int? code = null)
	{
		base.Initialize (error, detail, code);
		detailLabel.text = detail;
		NGUITools.UpdateWidgetCollider(detailLabel.gameObject);
		if(SceneManager.GetActiveScene().name == "Title")
		{
			okButtonLabel.text = Localization.Get("MaintenanceWindow.OK");
		}
		else
		{
			okButtonLabel.text = Localization.Get("MaintenanceWindow.Title");
		}
	}

	public void OnWebButton()
	{
		var openConfirm = ConfirmWindow.GenerateOKCancel(Localization.Get ("Common.ComfirmWindow.OpenURL"));
		openConfirm.onOK = (_) => {
			Application.OpenURL (OfficialSite.WhatsNewURL);
		};
	}
}
