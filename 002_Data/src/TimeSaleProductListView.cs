/*
 * Pages through time sale offers one at a time. A coroutine waits for the store product list, then
 * for the server sale data, then builds one content per sale sorted by price and signals
 * loadEndObservable. Empty or missing data instead shows the no-item label and disables the buy
 * button. OnSliderOnCenter keeps currentPage, the buy button and the pager arrows in step with the
 * centered child. The buy button hands that child's product to onClickCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using System.Linq;

public class TimeSaleProductListView : ProductListView
{
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private Prefab contentPrefab;
	[SerializeField]
	private GameObject leftPager;
	[SerializeField]
	private GameObject rightPager;
	[SerializeField]
	private GameObject loadingIcon;
	[SerializeField]
	private GameObject noItemLabel;
	[SerializeField]
	private UIButton byButton;

	private TimeSaleProductContent currentContent;
	/// <summary>
	/// 1-based index of the centered content; the pager buttons subtract one to get a child index.
	/// </summary>
	private int currentPage = 1;

	private void Start()
	{
		grid.gameObject.GetComponent<UICenterOnChild>().onCenter = OnSliderOnCenter;

		StartCoroutine(_Initialize());
	}

	/**
	 * 初期化
	 **/
	IEnumerator _Initialize()
	{
		// ローディング
		LoadingIcon.InstantiateTo(loadingIcon);

		// ストアからの商品情報取得
		List<InAppProduct> products = null;
		// Success keeps the list only while this view still exists; failure substitutes an empty
		// list so the wait below ends and the sale is disabled.
		InAppPurchase.ProductList((list) => {
			if(!this.AlreadyDestroyed())
			{
				products = list;
			}
		}, delegate {
			products = new List<InAppProduct>();
		});

		while(products == null)
		{
			yield return null;
		}

		if(products.Count == 0)
		{
			DisableTimeSale();
			yield break;
		}

		// サーバからタイムセール情報取得
		bool loaded = false;
		// loaded is set only on success, so the wait below continues until the sale data arrives.
		var oprApi = Api.OprApi.UpdateSale().Done((_) => {
			SceneController.Current.OnUpdatedOperationData();
			loaded = true;
		});

		while(!loaded)
		{
			yield return null;
		}

		// サーバデータがnullの場合、タイムセールはない
		if(Game.Opr.timeSales == null)
		{
			DisableTimeSale();
			yield break;
		}

		// セールリストの作成
		CreateProducts(products);

		// ローディング削除
		Util.DeleteAllChildren(loadingIcon.transform);
        
		// データロード完了
		this.loadEndObservable.OnNext(Unit.Default);
	}

	private void CreateProducts(List<InAppProduct> products)
	{
		var buffers = GetTimeSaleContentBuffers(products);
		if(buffers.Count == 0)
		{
			DisableTimeSale();
			return;
		}

		foreach(var buffer in buffers)
		{
			var content = contentPrefab.InstantiateTo<TimeSaleProductContent>(grid.gameObject.transform);
			content.Initialize(buffer.timeSale, buffer.before, buffer.after);
			// The first content is the selection until a child is centered. Names set below are
			// the price padded to eight digits, so 980 becomes "00000980" and sorts before
			// "00001200".
			if(currentContent == null)
			{
				currentContent = content;
			}

			// 値段順にソートするために、並べ替え機能を使う
			(content as UnityEngine.Object).name = string.Format("{0:00000000}", buffer.mst.Price);

			// Any age other than Over20 has a monthly limit: with a limit of 5000 and 4500 spent,
			// a 980 product totals 5480 and its content is disabled.
			if(age != AgeVerificationView.Age.Over20 && AgeVerificationView.PurchaseLimit(age) < monthTotalPrice + buffer.mst.Price)
			{
				content.SetEnable(false);
			}
		}

		// 並べ替え
		grid.Reposition();

		// Paging starts from the first content after sorting.
		OnSliderOnCenter(grid.GetChildList()[0].gameObject);
	}



	List<TimeSaleContentBuffer> GetTimeSaleContentBuffers(List<InAppProduct> products)
	{
		var contents = new List<TimeSaleContentBuffer>();
		foreach(var timeSale in Game.Opr.timeSales)
		{
			var beforeMst = Model.MstInAppProduct.FindByProductID(timeSale.beforeProductId);
			var afterMst = Model.MstInAppProduct.FindByProductID(timeSale.afterProductId);

			var beforeItem = products.Find(p => p.productId == timeSale.beforeProductId);
			var afterItem = products.Find(p => p.productId == timeSale.afterProductId);

			// One missing master entry or store product clears everything collected, so the sale
			// is shown complete or not at all.
			if(beforeMst == null || afterMst == null || beforeItem == null || afterItem == null)
			{
				contents.Clear();
				return contents;
			}

			contents.Add(new TimeSaleContentBuffer {
				timeSale = timeSale,
				after = afterItem,
				before = beforeItem,
				mst = afterMst,
			});
		}

		return contents;
	}

	/**
	 * 前へボタン
	 **/
	public void OnTapLeftPager()
	{
		// 左側データ
		var pagerNumber = currentPage - 1;

		// pagerNumber is the current child's zero-based index; at 0 nothing lies to the left. From
		// page 3 it is 2, so child 1 is centered.
		if(pagerNumber <= 0)
		{
			return; // 最初の要素
		}

		var pager = grid.transform.GetChild(pagerNumber - 1);
		if(pager == null)
		{
			return; // 最初の要素
		}

		// 表示物を動かす
		grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(pager);

		// ページャの書き換え
		UpdatePager();
	}

	/**
	 * 後ろへボタン
	 **/
	public void OnTapRightPager()
	{
		// 右側データ
		var pagerNumber = currentPage - 1;

		// The last child has index childCount - 1; from page 2 of 3 the index is 1, so child 2 is
		// centered.
		if(pagerNumber >= grid.transform.childCount - 1)
		{
			return; // 最後の要素
		}

		var pager = grid.transform.GetChild(pagerNumber + 1);
		if(pager == null)
		{
			return; // 最後の要素
		}

		// 表示物を動かす
		grid.gameObject.GetComponent<UICenterOnChild>().CenterOn(pager);

		// ページャの書き換え
		UpdatePager();
	}

	/**
	 * フリック操作時
	 **/
	public void OnFlick(UIFlick.Direction direction)
	{
		// Centering is switched off while the flick becomes a page step and switched back on 0.1
		// seconds later.
		grid.gameObject.GetComponent<UICenterOnChild>().enabled = false;
		if(direction == UIFlick.Direction.Right)
		{
			OnTapRightPager();
		}
		else
		{
			OnTapLeftPager();
		}

		Invoke("ActivateCenterOnChild", 0.1f);
	}

	void ActivateCenterOnChild()
	{
		grid.gameObject.GetComponent<UICenterOnChild>().enabled = true;
	}

	/**
	 * 中央にスライダーが来た時の処理
	 **/
	private void OnSliderOnCenter(GameObject centerObject)
	{
		var index = grid.GetIndex(centerObject.transform);

		currentPage = index + 1;
		currentContent = centerObject.GetComponent<TimeSaleProductContent>();
		// A content disabled by the purchase limit leaves the buy button disabled while it is
		// centered.
		byButton.isEnabled = currentContent.Enable;

		UpdatePager();
	}

	private void HidePager()
	{
		leftPager.SetActive(false);
		rightPager.SetActive(false);
	}

	private void ShowPager()
	{
		leftPager.SetActive(true);
		rightPager.SetActive(true);
	}

	/**
	 * ページャの表示変更
	 **/
	void UpdatePager()
	{
		// With three contents, page 1 hides the left arrow, page 3 hides the right and page 2
		// shows both.
		if(currentPage == 1)
		{
			leftPager.SetActive(false);
		}
		else
		{
			leftPager.SetActive(true);
		}

		if(currentPage == grid.GetChildList().Count)
		{
			rightPager.SetActive(false);
		}
		else
		{
			rightPager.SetActive(true);
		}
	}

	private void DisableTimeSale()
	{
		Util.DeleteAllChildren(loadingIcon.transform);
		noItemLabel.SetActive(true);
		byButton.isEnabled = false;
		HidePager();
	}

	public void OnByButtonClick()
	{
		onClickCallback(currentContent.Product);
	}

	private struct TimeSaleContentBuffer
	{
		public OprTimeSale timeSale;
		public InAppProduct before;
		public InAppProduct after;
		public Model.MstInAppProduct mst;
	}
}
