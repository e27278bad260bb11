/*
 * Keeps two lists of staging models: the ship's unlocked product containers as loaded, and the
 * working selection. Initialize fills both lists with the same instances, so reference equality in
 * Except and in Remove separates untouched originals from new containers. Add reuses an unselected
 * original of the same product before it builds a new one. Remove takes money-bought containers
 * first, then new ones. Every change rebuilds the scroll view and shows the last item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class TradeShipStagingContainerListView : MonoBehaviour {
	[SerializeField]
	Prefab elementPrefab;

	[SerializeField]
	UIMultiColumnRollScrollView scrollView;

	/// <summary>
	/// This is the element display count passed to the scroll view's Initialize.
	/// </summary>
	[SerializeField]
	int selectScrollViewDispCount = 9;

	Action<TradeShipStagingProductContainerModel> onSelect;

	List<TradeShipStagingProductContainerModel>	originalContainers;
	public List<TradeShipStagingProductContainerModel> OriginalContainers {
		get { 
			return this.originalContainers; 
		}
	}

	List<TradeShipStagingProductContainerModel> selectProductContainers;
	public List<TradeShipStagingProductContainerModel> SelectProductContainers {
		get { 
			return this.selectProductContainers;
		}
	}

	public bool IsSelectedKioskDisposable {
		get { 
			return this.SelectProductContainers.Exists(cc=>cc.IsKioskDisposable);
		}
	}

	public void Initialize (Action<TradeShipStagingProductContainerModel> onSelect) {
		this.onSelect = onSelect;

		// Both lists are recreated, so calling Initialize again discards any staged edits.
		this.originalContainers				= new List<TradeShipStagingProductContainerModel>();
		this.selectProductContainers		= new List<TradeShipStagingProductContainerModel>();

		var normalContainers = 
			Game.User.TradeShip.ProductContainers.Where(c => !c.Locked);
		foreach (var container in normalContainers) {
			// The same model object goes into both lists, which lets later reference comparisons
			// match originals.
			var model = new TradeShipStagingProductContainerModel(container.Data);
			this.originalContainers.Add(model);
			this.selectProductContainers.Add(model);
		}
		
		SetupSelectProductScrollView();
	}
	
	void SetupSelectProductScrollView () {
		this.scrollView.Initialize<TradeShipStagingContainerElement>(
			this.selectProductContainers.Count,
			this.elementPrefab.gameObject,
			this.selectScrollViewDispCount,
			this.InitElementAtIndex);
	}

	void InitElementAtIndex (int index, TradeShipStagingContainerElement element) {
		element.Initialize(this.selectProductContainers[index], OnSelect);
	}

	void RefleshView () {
		this.SetupSelectProductScrollView();
		
		// An empty selection skips scrolling, because the last index would be -1.
		if(this.selectProductContainers.Count == 0) { 
			return;
		}

		scrollView.ShowIndexItem(this.selectProductContainers.Count - 1);
	}

	public bool HasDifferences {
		get {
			return this.originalContainers
				.Difference(this.selectProductContainers)
				.ToList().Count()
				> 0;
		}
	}

	public void Add (TradeShipStagingProductContainerModel product, bool isMoney = false) {

		// This finds originals of the same product that are not currently selected. Example: two
		// originals of product A, one removed earlier; adding A again restores that original
		// rather than building a new container, so it is not sent as an addition.
		var containerList = this.originalContainers
			.Where(c => c.Category == product.Category
			       && c.ProductId == product.ProductId
			       && c.ProductSubId == product.ProductSubId)
			.Except(this.selectProductContainers)
			.ToList();

		TradeShipStagingProductContainerModel container = null;

		if (containerList.Count > 0) {
			//選択ボタンをタップしてから保存ボタンを押すまではデータベースには保存されないので
			//元の船内在庫からコンテナを取得する
			container = containerList.First(); 
		} else {
			//新規でコンテナを作成する
			container = TradeShipStagingProductContainerModel.Build(product.Category, product.ProductId, product.ProductSubId, isMoney);
		} 

		this.selectProductContainers.Add(container);
		
		RefleshView();
	}
	
	public void Remove (TradeShipStagingProductContainerModel product) {
		var containers = new List<TradeShipStagingProductContainerModel>(this.selectProductContainers);

		containers.MoveToTop(c=>c.IsNew);
		// These moves make Find reach money-bought containers, then new ones, before originals of
		// the same product.
		containers.MoveToTop(c=>c.IsBoughtMoney); //新規購入分

		var container = containers
			.Find(c=>
			      c.Category == product.Category
			      && c.ProductId == product.ProductId
			      && c.ProductSubId == product.ProductSubId);

		// When nothing matches, container is null and List.Remove leaves the selection unchanged.
		this.selectProductContainers.Remove(container);
		
		RefleshView();
	}
	
	/// <summary>
	/// This counts staged containers of the same category, product and sub-id whose money-bought
	/// flag equals isMoney.
	/// </summary>
	public int Count (TradeShipStagingProductContainerModel product, bool isMoney) {
		var countMax = 
			this.selectProductContainers.FindAll(element=>
														element.Category == product.Category
			      										&& element.ProductId == product.ProductId
			      										&& element.ProductSubId == product.ProductSubId && element.IsBoughtMoney == isMoney);
	
		return countMax.Count;
	}

	void OnSelect (TradeShipStagingContainerElement selectElement) {
		if (this.onSelect != null) {
			this.onSelect(selectElement.StagingProductContainer);
		}
	}
}
