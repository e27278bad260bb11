using UnityEngine;
using Model;

/// <summary>Fixed size preview of Products for Product Enhancing feature.</summary>
public abstract class CityProductEnhanceElement : MonoBehaviour
{
	[SerializeField] SpriteIcon productIcon;
	[SerializeField] Prefab successWidgetPrefab;
	[SerializeField] Transform successWidgetPosition;

	[SerializeField] GameObject containerAmountView;
	[SerializeField] UILabel containerAmountLabel;

	[SerializeField] GameObject crystalAmountView;
	[SerializeField] UILabel crystalAmountLabel;

	[SerializeField] UILabel noToolLabel;

	CityProductEnhanceSuccessWidget spawnedSuccessWidget;
	

	/// <summary>Initializes an element.</summary>
	/// <param name="item">Displayed product data.</param>
	/// <param name="showContainerAmount">Decide of showing ContainerAmount view, or not.</param>
	public void Initialize(MstItem item, bool showContainerAmount)
	{
		// The element can be reused, so Reset hides the optional views before this initializer
		// turns on the ones it needs.
		Reset();
		this.productIcon.Load(item.ImagePath);
		this.ApplyContainerAmount(item, showContainerAmount);
	}

	/// <summary>Initializes an element.</summary>
	/// <param name="tool">Displayed tool data.</param>
	/// <param name="showContainerAmount">Decide of showing ContainerAmount view, or not.</param>
	public void Initialize(MstEnhanceTool tool, bool showContainerAmount)
	{
		Reset();
		this.productIcon.Load(tool.UseMstItem.ImagePath);
		this.ApplyContainerAmount(tool.UseMstItem, showContainerAmount);
		this.ApplySuccessWidget(tool.BonusSuccessProbability);
	}
	
	/// <summary>Initializes an element for used when unselect the tool.</summary>
	public void InitializeForToolEmpty()
	{
		Reset();
		this.noToolLabel.gameObject.SetActive(true);
		this.productIcon.gameObject.SetActive(false);
	}

	/// <summary>Initializes an element for used when select the <i>Crystal</i> as tool.</summary>
	/// <param name="crystalAmount">Amount of crystal of use.</param>
	/// <param name="showCrystalAmount">Decide of showing CrystalAmount view, or not.</param>
	public void InitializeForCrystal(int crystalAmount, bool showCrystalAmount)
	{
		Reset();
		this.crystalAmountView.gameObject.SetActive(showCrystalAmount);
		this.crystalAmountLabel.text = crystalAmount.ToString();

		// The crystal icon is fetched by its fixed item id.
		var crystalItem = Game.Mst.Items.FetchById(10000);

		this.productIcon.Load(crystalItem.ImagePath);
		var successWidget = this.successWidgetPrefab.InstantiateTo<CityProductEnhanceSuccessWidget>(this.successWidgetPosition);
		this.spawnedSuccessWidget = successWidget;
		// A crystal selection always shows as a guaranteed 100 percent.
		successWidget.Initialize(100);
	}


	void ApplyContainerAmount(MstItem mstItem, bool showAmount)
	{
		int amount = Game.User.TradeShip.CountInContainer(mstItem);
		this.containerAmountView.gameObject.SetActive(showAmount);
		this.containerAmountLabel.text = amount.ToString();
		// The count label is written even when hidden; toning only applies while the count is
		// shown.
		if (!showAmount) {
			return;
		}
		if (amount > 0) {
			this.productIcon.ToneUp();
		}
		else {
			this.productIcon.ToneDown();
		}
	}

	void ApplySuccessWidget(int percentage)
	{
		// No widget is created for a zero or negative bonus, so a tool without a bonus shows only
		// its icon.
		var instantiated = (percentage > 0);
		if (instantiated) {
			var widget = this.successWidgetPrefab.InstantiateTo<CityProductEnhanceSuccessWidget>(this.successWidgetPosition);
			this.spawnedSuccessWidget = widget;
			widget.Initialize(percentage);
		}
	}

	/// <summary>Resets effect to initial state.</summary>
	void Reset()
	{
		this.containerAmountView.gameObject.SetActive(false);
		this.crystalAmountView.gameObject.SetActive(false);
		this.noToolLabel.gameObject.SetActive(false);
		this.productIcon.gameObject.SetActive(true);
		if (this.spawnedSuccessWidget != null) {
			Destroy(this.spawnedSuccessWidget.gameObject);
			this.spawnedSuccessWidget = null;
		}
	}
}

public class CityProductEnhanceElementHorizonShrink : CityProductEnhanceElement {}
public class CityProductEnhanceElementVerticalShrink : CityProductEnhanceElement {}
public class CityProductEnhanceElementWide : CityProductEnhanceElement {}
