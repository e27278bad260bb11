/*
 * Builds a paged list of assortment-sale products and routes the buy button to the centered one.
 * Start hooks the grid's centering callback, then runs a coroutine that waits first for the store
 * product list and then for the sale data refresh. Only after both arrive does it create one
 * content per unpurchased sale. The 1-based currentPage, currentContent and the buy button's state
 * are all set in OnSliderOnCenter, which runs whenever a child is centered. The pager taps and
 * flicks move to the neighboring child. DisableSale shows the no-item label when there are no
 * store products, no sales, or any sale lacks matching data.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using Model;

public class AssortmentSaleProductView : ProductListView {
	[SerializeField] UIGrid grid;
	[SerializeField] Prefab contentPrefab;
	[SerializeField] GameObject leftPager;
	[SerializeField] GameObject rightPager;
	[SerializeField] GameObject loadingIcon;
	[SerializeField] GameObject noItemLabel;
	[SerializeField] UIButton byButton;

	AssortmentSaleProductContent currentContent;
	int currentPage = 1;
	
	void Start() {
		grid.gameObject.GetComponent<UICenterOnChild>().onCenter = OnSliderOnCenter;
		StartCoroutine(_Initialize());

	}

	IEnumerator _Initialize() {
		LoadingIcon.InstantiateTo(loadingIcon, false, LoadingIcon.Type.Default);

		List<InAppProduct> products = null;
		// A failure yields an empty list so the wait loop below ends and the sale is disabled; a
		// success arriving after destruction leaves products null.
		InAppPurchase.ProductList(list => {
			if(AlreadyDestroyed()) return;
			products = list;
		}, delegate {
			products = new List<InAppProduct>();
		});

		while(products == null) {
			yield return null;
		}

		if(products.Count == 0) {
			DisableSale();
			yield break;
		}

		bool loaded = false;
		// loaded is set only in the Done callback, so the loop below waits until the sale refresh
		// completes.
		Api.OprApi.UpdateSale().Done(opr => {
			SceneController.Current.OnUpdatedOperationData();
			loaded = true;
		});

		while(!loaded) {
			yield return null;
		}

		if(Game.Opr.assortmentSales == null) {
			DisableSale();
			yield break;
		}

		CreateProducts(products);

		Util.DeleteAllChildren(loadingIcon.transform);
		loadEndObservable.OnNext(Unit.Default);
	}

	void CreateProducts(List<InAppProduct> products) {
		var contentBuffers = GetAssortmentContentBuffers(products);
		if(contentBuffers.Count == 0) {
			DisableSale();
			return;
		}

		foreach(var buffer in contentBuffers) {
			var content = contentPrefab.InstantiateTo<AssortmentSaleProductContent>(grid.gameObject.transform);
			content.Initialize(buffer.assortmentSale, buffer.product);
			// Only the first created content is kept here, so the grid is first centered on it.
			if(currentContent == null) currentContent = content;
			// Zero-padding makes string order match numeric order, e.g. price 480 gives
			// "00000480", which comes before 1200 as "00001200".
			content.name = string.Format("{0:00000000}", buffer.mst.Price);

      // Example: limit 5000, monthTotalPrice 4000, price 1200 gives 5000 < 5200, so this content
      // is disabled; age Over20 skips the check.
      if(age != AgeVerificationView.Age.Over20 &&
				AgeVerificationView.PurchaseLimit(age) < monthTotalPrice + buffer.mst.Price) {
				content.SetEnable(false);
      }
		}

		grid.Reposition();
		// Centering the first content sets currentPage, currentContent and the buy button state.
		OnSliderOnCenter(currentContent.gameObject);
	}

	struct AssortmentContentBuffer {
		public OprAssortmentSale assortmentSale;
		public InAppProduct product;
		public MstInAppProduct mst;
	}
	/// <summary>
	/// Skips already purchased sales. A single sale missing its master or store product empties the
	/// whole list, which makes CreateProducts disable the sale.
	/// </summary>
	List<AssortmentContentBuffer> GetAssortmentContentBuffers(List<InAppProduct> products) {
		var buffers = new List<AssortmentContentBuffer>();
		foreach(var sale in Game.Opr.assortmentSales) {
	 		if(Game.User.assortmentSale.purchasedProductIds.Exists(i => i == sale.productId)) continue;

			var mstProduct = MstInAppProduct.FindByProductID(sale.productId);
			var product = products.Find(p => p.productId == sale.productId);
			if(mstProduct == null || product == null){
				buffers.Clear();
				return buffers;
			}

			var buffer = new AssortmentContentBuffer();
			buffer.assortmentSale = sale;
			buffer.product = product;
			buffer.mst = mstProduct;
			buffers.Add(buffer);
		}
		return buffers;
	}


  /// <summary>
  /// currentPage is 1-based, so index is the 0-based current child. Example: page 3 gives index 2
  /// and centers child 1; the first page returns early.
  /// </summary>
  public void OnTapLeftPager() {
		int index = currentPage - 1;
    if(index <= 0) return;
    
    var childObject = grid.transform.GetChild(index - 1);
    if(childObject == null) return;

    grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(childObject);
    UpdatePager();
  }

  public void OnTapRightPager() {
    int index = currentPage - 1;
    // Returns on the last child so GetChild is never asked for an index past the end.
    if( index >= grid.transform.childCount - 1) return;
    
    var childObject = grid.transform.GetChild(index + 1);
    if(childObject == null) return;

    grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(childObject);
    UpdatePager();
  }


  /** フリックで次の画面を表示させます */
  public void OnFlick(UIFlick.Direction direction) {
    // Centering is off during the flick and is turned back on after 0.1 seconds. Invoke finds the
    // method by name, so the string must match ActivateCenterOnChild. Any direction other than
    // Right goes left.
    grid.gameObject.GetComponent<UICenterOnChild>().enabled = false;
    if(direction == UIFlick.Direction.Right) {
      OnTapRightPager();
    } else {
      OnTapLeftPager();
    }
    Invoke("ActivateCenterOnChild", 0.1f);
  }

  void ActivateCenterOnChild() {
    grid.gameObject.GetComponent<UICenterOnChild>().enabled = true;
  }

  void OnSliderOnCenter(GameObject centerObject) {
    int index = grid.GetIndex(centerObject.transform);
    currentPage = index + 1;
    currentContent = centerObject.GetComponent<AssortmentSaleProductContent>();
    // The buy button follows the centered content's enabled state, which the purchase-limit check
    // in CreateProducts may have turned off.
    byButton.isEnabled = currentContent.Enable;
    UpdatePager();
  }

  void HidePager() {
    leftPager.SetActive(false);
    rightPager.SetActive(false);
  }
  void ShowPager() {
    leftPager.SetActive(true);
    rightPager.SetActive(true);
  }
  /// <summary>
  /// Hides the left pager on page 1 and the right pager on the last page; with a single page both
  /// are hidden.
  /// </summary>
  void UpdatePager() {
    if(currentPage == 1) {
      leftPager.SetActive(false);
    } else {
      leftPager.SetActive(true);
    }

    if(currentPage == grid.GetChildList().Count) {
      rightPager.SetActive(false);
    } else {
      rightPager.SetActive(true);
    }
  }

	/// <summary>
	/// Removes the loading icon, shows the no-item label, disables buying and hides both pagers.
	/// </summary>
	void DisableSale() {
		Util.DeleteAllChildren(loadingIcon.transform);
		noItemLabel.SetActive(true);
		byButton.isEnabled = false;
    HidePager();
	}


	/// <summary>
	/// Passes the currently centered content's product.
	/// </summary>
	public void OnByButtonClick() {
		onClickCallback(currentContent.Product);
	}
}
