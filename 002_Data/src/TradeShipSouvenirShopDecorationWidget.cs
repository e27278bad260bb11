/*
 * Shows the decoration souvenir currently selected in the shop, lets the user pick how many to
 * buy, and keeps the total crystal price in step with that count. Initialize subscribes to the
 * shared selection. A souvenir fills the title, description, size, amount selector and cost line,
 * and null resets everything to zero. The owning panel reads Amount and AvailablePurchase to size
 * and enable a purchase.
 */
using UniRx;
using UnityEngine;
using Model;

public class TradeShipSouvenirShopDecorationWidget : MonoBehaviour
{
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel decorationSizeLabel;
	[SerializeField] UILabel amountLabel;
	[SerializeField] UILabel paymentCrystalLabel;
	[SerializeField] MaterialItem materialItem;
	[SerializeField] SetAmountView amountView;

	private ReactiveProperty<bool> availablePurchase = new ReactiveProperty<bool>();

	public IReadOnlyReactiveProperty<bool> AvailablePurchase {
		get {	return availablePurchase;	}
	}

	/// <summary>
	/// The current count on the amount selector. The panel multiplies it by the unit crystal price
	/// when it builds the purchase.
	/// </summary>
	public int Amount
	{
		get { return amountView.NumCount; }
	}

	public void Initialize(IReadOnlyReactiveProperty<MstCitySouvenir> mstCitySouvenir)
	{
		mstCitySouvenir.Subscribe(mst => {
			if (mst != null) {
				UpdateView(mst);
			} else {
				InitializeView();
			}
		}).AddTo(this);
	}

	void InitializeView()
	{
		titleLabel.text = Localization.Get("TradeShip.SouvenirShop.DecorationDetail.Title");
		descriptionLabel.text = string.Empty;
		decorationSizeLabel.text = Localization.Format("TradeShip.SouvenirShop.DecorationDetail.Size", string.Empty, string.Empty, string.Empty);
		amountLabel.text = 0.ToString();
		paymentCrystalLabel.text = 0.ToString();
		// Zeroes the amount selector, so Amount reads 0 while nothing is selected.
		amountView.Initialize(0, 0, 0, 0);
		materialItem.gameObject.SetActive(false);
		availablePurchase.Value = false;
	}

	void UpdateView(MstCitySouvenir souveir)
	{
		MstFacility facility = MstFacility.FindByID(souveir.ProductId);
		titleLabel.text = facility.Name;
		descriptionLabel.text = MstShop.FindByFacilityID(facility.Id).Description;
		decorationSizeLabel.text = Localization.Format("TradeShip.SouvenirShop.DecorationDetail.Size", facility.SizeU, "x", facility.SizeV);
		// The callback runs when the count changes and recomputes the total and the
		// owned-versus-needed line. For example, a unit price of 30 with a count of 3 shows 90.
		amountView.Initialize(1, 99, 99, 1, () => {
			paymentCrystalLabel.text = (souveir.CrystalAmount * amountView.NumCount).ToString();
			UpdateMaterialCrystalAmountLabel(souveir);
		});
		paymentCrystalLabel.text = (souveir.CrystalAmount * amountView.NumCount).ToString();
		// Decorations can always be selected for purchase. Whether enough crystals are owned is
		// only shown, not enforced here.
		availablePurchase.Value = true;
		materialItem.gameObject.SetActive(true);
		UpdateMaterialCrystalAmountLabel(souveir);
	}

	void UpdateMaterialCrystalAmountLabel(MstCitySouvenir souveir)
	{
		materialItem.Initialize(Game.Mst.Items.FindById(10000));
		// Compares owned crystals against the total for the chosen count, not the unit price, so
		// the red or green colour and the check mark follow the amount selector.
		int crystalAmount = souveir.CrystalAmount * amountView.NumCount;
		int ownCrystalAmount = IngameController.Instance.User.Crystal;
		string color = ownCrystalAmount < crystalAmount ? "[FF0000]" : "[00FF00]";
		materialItem.SetAmountLabelText(string.Format(color + "{0}[-]/{1}", ownCrystalAmount, crystalAmount));
		materialItem.SetCheck(ownCrystalAmount >= crystalAmount);
	}

	void Start()
	{
		InitializeView();
	}
}
