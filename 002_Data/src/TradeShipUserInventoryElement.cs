/*
 * Displays one inventory product cell. Initialize fills in the optional amount label, selection
 * marker and price, sets up the long-press detail on the same GameObject, and starts loading the
 * icon. Taps go back through the stored callback with this element.
 */
using System;
using UnityEngine;
using UniRx;

public class TradeShipUserInventoryElement : MonoBehaviour {
	[SerializeField]
	UI2DSprite iconSprite;
	
	[SerializeField]
	UILabel amountLabel;

	[SerializeField]
	GameObject priceObject;

	[SerializeField]
	UILabel priceLabel;
	
	[SerializeField]
	UISprite selectSprite;

	Action<TradeShipUserInventoryElement> onSelect;
	SpriteIconLoader iconLoader;
	TradeShipStagingProductContainerModel productModel;
	public TradeShipStagingProductContainerModel StagingProductContainer {
		get { return productModel; }
	}

	public Sprite IconSprite {
		get {
			return iconSprite.sprite2D;
		}
	}

	public void Initialize(TradeShipStagingProductContainerModel productModel, bool showAmountLabel, Action<TradeShipUserInventoryElement> onSelect, int amount, bool selected, bool isMoney) {
		this.productModel					= productModel;
		this.onSelect						= onSelect;

		// The old sprite is cleared first, so a reused cell shows no stale icon while the new one
		// loads.
		this.iconSprite.sprite2D = (Sprite)null;
		if (showAmountLabel) {
            this.amountLabel.gameObject.SetActive(true);
            this.amountLabel.text = amount.ToString();
		} else {
            this.amountLabel.gameObject.SetActive(false);
		}

		if (selected) {
			this.selectSprite.gameObject.SetActive(true);
		} else {
			this.selectSprite.gameObject.SetActive(false);
		}

		if(isMoney) {
			this.priceObject.SetActive(true);
			this.priceLabel.text = productModel.ShopPrice.ToString();
		} else {
			this.priceObject.SetActive(false);
			this.priceLabel.text = string.Empty;
		}

		// A LongPressDetailView must be on the same GameObject; without one, detail is null and
		// the next line throws.
		var detail = this.GetComponent<LongPressDetailView>();
		detail.Initialize(productModel);

		LoadIcon();
	}

	void LoadIcon () {
		// The loader is created on the first load only and reused afterwards.
		if (iconLoader == null) {
			this.iconLoader = new SpriteIconLoader(this.iconSprite, SpriteIconLoader.LoadingIconType.Mini);
		}
		
		iconLoader.Load(productModel.ImagePath);
	}

	void OnSelect () {
		if (this.onSelect != null) {
			this.onSelect(this);
		}
	}
}
