/*
 * Shows a button with the remaining time of the timed sale and the assortment sale. While it is
 * shown, a UniRx subscription re-renders it every frame. It hides itself and disposes the
 * subscription once neither sale is active. When both sales are active, the one ending sooner
 * picks the label, the subtitle and the tab the charge window is forced to.
 */
using System;
using UnityEngine;
using UniRx;

/// <summary>時限セール情報（要サーバ通信）</summary>
public class CrystalTimeSaleButton : MonoBehaviour
{
	[SerializeField]
	private UILabel remainTimeLabel;
	[SerializeField]
	private Color32 InflameLabelColor;

	[SerializeField]
	private GameObject buttonObject;
	[SerializeField]
	private GameObject timeSaleSubTitle;
	[SerializeField]
	private GameObject assortmentSaleSubTitle;

	private IDisposable disposable;
	private Action onClicked;

	/// <summary>
	/// A missing sale counts as inactive, so callers never see a null sale here.
	/// </summary>
	bool IsTimeSaleActive {
		get { return Game.User.timeSale != null && Game.User.timeSale.IsActive; }
	}

	bool IsAssortmentSaleActive {
		get { return Game.User.assortmentSale != null && Game.User.assortmentSale.IsActive; }
	}

	bool IsSaleActive {
		get { return IsTimeSaleActive || IsAssortmentSaleActive; }
	}

	/// <summary>初期化</summary>
	public void Initialize(Action onClicked)
	{
		this.onClicked = onClicked;
		if (IsSaleActive) {
			ShowView();
		} else {
			HideView();
		}
	}

	/// <summary>アップデート</summary>
	private void ObserveInterval()
	{
		// The previous subscription is disposed first so repeated calls never stack per-frame
		// updates; AddTo also ends it when this object is destroyed.
		if (disposable != null) {
			disposable.Dispose();
		}
		disposable = UniRx.Observable.EveryGameObjectUpdate().Subscribe (_ => UpdateView()).AddTo(this);
	}

	/// <summary>表示</summary>
	private void ShowView()
	{
		if (!IsSaleActive) {
			return;
		}
		buttonObject.SetActive (true);
		UpdateView();
		ObserveInterval();
	}

	/// <summary>非表示</summary>
	private void HideView()
	{
		buttonObject.SetActive (false);
		if (disposable != null) {
			disposable.Dispose();
		}
	}

	private void UpdateView()
	{
		if (IsSaleActive) {
			buttonObject.SetActive (true);
			UpdateContents();
		} else {
			// HideView disposes the subscription, so per-frame updates stop until Initialize shows
			// the view again.
			HideView();
		}
	}

	private void UpdateContents()
	{
		if (IsTimeSaleActive && IsAssortmentSaleActive) {
			var timeSale = Game.User.timeSale;
			var assortmentSale = Game.User.assortmentSale;

			// If both times are equal, the assortment sale wins; for example 300 versus 300 goes
			// to the else branch.
			if (timeSale.RemainTime < assortmentSale.RemainTime) {
				// During the flagged period, the remaining time is rendered with the serialized
				// colour converted to a colour code.
				if (timeSale.IsInflameTime) {
					remainTimeLabel.text = timeSale.RemainingTimeToString (Util.ConvertToColorCode (InflameLabelColor));
				} else {
					remainTimeLabel.text = timeSale.RemainingTimeToString ();
				}
				timeSaleSubTitle.SetActive (true);
				assortmentSaleSubTitle.SetActive (false);
			} else {
				remainTimeLabel.text = assortmentSale.RemainingTimeToString ();
				timeSaleSubTitle.SetActive (false);
				assortmentSaleSubTitle.SetActive (true);
			}
		} else if (IsTimeSaleActive && !IsAssortmentSaleActive) {
			var timeSale = Game.User.timeSale;
			if (timeSale.IsInflameTime) {
				remainTimeLabel.text = timeSale.RemainingTimeToString(Util.ConvertToColorCode(InflameLabelColor));
			} else {
				remainTimeLabel.text = timeSale.RemainingTimeToString();
			}
			timeSaleSubTitle.SetActive (true);
			assortmentSaleSubTitle.SetActive (false);
		} else if (!IsTimeSaleActive && IsAssortmentSaleActive) {
			remainTimeLabel.text = Game.User.assortmentSale.RemainingTimeToString();
			timeSaleSubTitle.SetActive (false);
			assortmentSaleSubTitle.SetActive (true);
		}
	}

	public void OnClicked()
	{
		if (onClicked != null) {
			onClicked();
		}

		// The window opens before the checks, so it opens unforced when neither sale is active.
		var chat = SingletonBehaviour<UIManager>.Instance.PresentUI<CrystalChargeWindow> ();
		var timeSale = Game.User.timeSale;
		var assortmentSale = Game.User.assortmentSale;

		// Uses the same sooner-ending rule as UpdateContents, so the forced tab matches the label
		// shown.
		if (IsTimeSaleActive && IsAssortmentSaleActive) {
			if (timeSale.RemainTime < assortmentSale.RemainTime) {
				chat.ForceTimeSale ();
			} else {
				chat.ForceAssortmentSale ();
			}
			return;
		}

		if (IsTimeSaleActive) {
			chat.ForceTimeSale ();
			return;
		}

		if (IsAssortmentSaleActive) {
			chat.ForceAssortmentSale ();
			return;
		}
	}
}
