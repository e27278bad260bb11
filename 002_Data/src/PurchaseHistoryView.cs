/*
 * Shows paid and free crystal counts fetched from the user API, with labels blank until the
 * response arrives.
 */
using UnityEngine;
using UniRx;

public class PurchaseHistoryView : BaseUI {
	[SerializeField] private UILabel purchaseCrystalLabel;
	[SerializeField] private UILabel freeCrystalLabel;

	public PurchaseHistoryView ()
	{
	}

    public void Initialize()
    {
		this.purchaseCrystalLabel.text = string.Empty;
		this.freeCrystalLabel.text = string.Empty;
		// The transparent lock blocks input while the request runs; both amounts use the same
		// localized format.
		Api.UserApi.CrystalDistribution ().WithLock (UIManager.LockType.Transparent).Done (data => {
			this.purchaseCrystalLabel.text = Localization.Format ("PurchaseHistoryView.CrystalAmount", data.paidCrystal);
			this.freeCrystalLabel.text = Localization.Format ("PurchaseHistoryView.CrystalAmount", data.freeCrystal);
		});
    }

	public void OnBackButtonClicked ()
	{
        if(navigation != null)
        {
            navigation.Back();
        }
	}
}
