/*
 * Drives the crystal-priced roulette panel and cycles a preview through the roulette's decoration
 * prizes. Initialize must run before UpdateView because it builds the prize list that the preview
 * reads. ConfirmPlay opens a diamond-use window and keeps the apply callback that the window hands
 * back. ConsumeFee later calls that callback once with the fee. OnConflict discards the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using System.Collections;
using UniRx;

[System.Serializable]
class RouletteCrystalContents : RouletteContentsBase
{
	private const string pressFlag = "pressing";
	private const string clickTrigger = "click";
	private const float countDownSeconds = 7.0f;

	[SerializeField]
	private Animator priceAnimator;
	[SerializeField]
	private UILabel priceLabel;
	[SerializeField]
	private UILabel havingCurrencyLabel;
	[SerializeField]
	private BannerLoader banner;
	[SerializeField]
	private UILabel termLabel;
	[SerializeField]
	private BannerLoader kingTrendBanner;
	[SerializeField]
	private UIFacilityView facilityView;
	/// <summary>
	/// Holds only prizes that pass IsDecoration, in roulette order; NextPreview and PrevPreview
	/// wrap around this list.
	/// </summary>
	private List<OprRoulettePrize> decorationPrizes = new List<OprRoulettePrize>();
	private OprRoulettePrize currentPreviewPrize = null;
	private Coroutine previewCoroutine;
	/// <summary>
	/// True while facilityView is loading a preview; it blocks the arrow buttons and holds back the
	/// auto-advance.
	/// </summary>
	private bool loading = false;
	/// <summary>
	/// Seconds left before PreviewRoutine advances; the arrow buttons reset it so that a manual
	/// choice stays on screen for the full period.
	/// </summary>
	private float countDown;
	private UseDiamondWindow useDiamondWindow;
	private Action<int, Vector3> crystalApplyCallBack;

    public override void Initialize(OprRoulette roulette)
	{
		base.Initialize (roulette);

		if (oprRoulette.roulettePrizes != null)
		{
			decorationPrizes = oprRoulette.roulettePrizes
				.Where(p => IsDecoration(p))
				.ToList();
		}

		if (decorationPrizes.Count > 0)
		{
			// With no decorations, currentPreviewPrize stays null and UpdatePreview does nothing.
			currentPreviewPrize = decorationPrizes[0];
		}
	}

	private void Start()
	{
		if (previewCoroutine != null) {
			StopCoroutine (previewCoroutine);
		}
		previewCoroutine = StartCoroutine (PreviewRoutine());
	}

	private bool IsDecoration(OprRoulettePrize prize)
	{
		if (prize == null)
		{
			return false;
		}

		if (prize.PrizeType != OprRoulettePrize.Type.Decoration)
		{
			return false;
		}

		// Excluding prizes without a facility id lets UpdatePreview read
		// mstDecorationFacilityId.Value directly.
		if (prize.mstDecorationFacilityId == null)
		{
			return false;
		}

		return true;
	}

    public override void UpdateView()
    {
		priceLabel.text = oprRoulette.price.ToString();
		UpdateHavingCurrency ();
		UpdateBanner ();
		UpdateTerm ();
		UpdatePreview ();
    }

    private void UpdateHavingCurrency()
    {
		havingCurrencyLabel.text = Game.User.Crystal.ToString ();
    }

    private void UpdateBanner()
    {
		banner.LoadImage (oprRoulette.bannerImagePath, true);
		SetKingTrendBanner();
    }
    
	private void UpdateTerm()
	{
		var startAt = oprRoulette.startAt.ToString("M/d H:mm");

		string endAt = string.Empty;
		if (oprRoulette.endAt != null)
		{
			endAt = oprRoulette.endAt.Value.ToString("M/d H:mm");
		}

        termLabel.text = Localization.Format ("RouletteView.CrystalContents.Term", startAt, endAt); 
	}

	private void UpdatePreview()
	{
		if (currentPreviewPrize == null)
		{
			return;
		}

		int mstFacilityId = currentPreviewPrize.mstDecorationFacilityId.Value;

		loading = true;
		facilityView.Load(mstFacilityId, delegate
			{
				loading = false;
			});
	}

	public void SetKingTrendBanner()
	{
		// The banner is hidden unless kingTrendFlg is set, and its image loads only when a related
		// event also exists.
		kingTrendBanner.gameObject.SetActive(oprRoulette.kingTrendFlg);
		if (oprRoulette.kingTrendFlg && oprRoulette.relatedEvent.eventType != OprRoulette.RelatedEventType.NoEvent)
		{
			kingTrendBanner.LoadImage(oprRoulette.relatedEvent.kingTrendBannerPath, false);
		}
	}

	public override void OnPlayClicked()
	{
		priceAnimator.SetTrigger(clickTrigger);
	}

	public override void OnPlayPress( bool isPressed )
	{
		priceAnimator.SetBool(pressFlag, isPressed);
	}

	public override void OnApplicationPause(bool state)
	{
		if (!state)
		{
			priceAnimator.SetBool(pressFlag, false);
		}
	}

    /// <summary>
    /// With a positive price, this branch settles the promise only from the window's onUseCrystal
    /// callback. With a zero or lower price, it settles at once and rejects if the roulette is no
    /// longer active.
    /// </summary>
    public override UniPromise.Promise<Unit> ConfirmPlay( bool multiple )
    {
		var deferred = new UniPromise.Deferred<Unit>();
		int price = Game.User.GetRoulettePrice(oprRoulette, multiple);
		if (price > 0)
		{
			string notice = GetNotice(oprRoulette, multiple);
			string question = Localization.Get ("RouletteView.UseDiamondWindow.Message");
			useDiamondWindow = UseDiamondWindow.GenerateYesNo(question, price, notice);

			if (oprRoulette.sale != null)
			{
				useDiamondWindow.SortLabelLayer((l, r) => string.Compare(r.name, l.name));
			}

			useDiamondWindow.onUseCrystal = 
				delegate(Action<int, Vector3> applyMethod)
				{
					// Activity is checked again when the user confirms; an inactive roulette
					// rejects the promise and closes the window.
					if (! oprRoulette.IsActive)
					{
						deferred.Reject(new RouletteNotActiveException ());
						useDiamondWindow.Close();
						return;
					}

					// Kept for ConsumeFee, which passes it the fee and the wheel position.
					crystalApplyCallBack = applyMethod;
					deferred.Resolve(Unit.Default);
				};
		}
		else if (!oprRoulette.IsActive)
		{
			deferred.Reject(new RouletteNotActiveException ());
		}
		else
		{
			deferred.Resolve(Unit.Default);
		}
		return deferred;
    }

	/// <summary>
	/// Returns no notice once the user has played this roulette's sale. Otherwise it explains the
	/// multiple-play count or the single-play discount.
	/// </summary>
	private string GetNotice(OprRoulette roulette, bool isMultiple)
	{
		if (Game.User.IsPlayedRouletteSale(roulette))
		{
			return string.Empty;
		}

		if (isMultiple)
		{
			// 複数回の場合　単発が使われる説明
			return Localization.Format ("Roulette.SaleSelected.Disocunt.Multiple", roulette.sale.multiplePlayCount);
		}

		// 複数回が足されずに1回割引を適用する説明
		return Localization.Format ("Roulette.SaleSelected.Disocunt", 1);
	}

    public override void ConsumeFee( int fee, Vector3 worldWheelPos )
    {
		// A zero fee or a missing callback charges nothing, but the callback is still cleared and
		// the balance label refreshed.
		if (fee > 0 && crystalApplyCallBack != null)
		{
			crystalApplyCallBack(fee, worldWheelPos);
		}

		crystalApplyCallBack = null;
		UpdateHavingCurrency ();
    }

	/// <summary>
	/// ルーレット開始したときに競合するUIが飛んできたとき
	/// </summary>
	public override void OnConflict()
	{
		// Closing the pending window and dropping the callback means a later ConsumeFee charges
		// nothing.
		if (useDiamondWindow != null) {
			useDiamondWindow.Close ();
		}
		crystalApplyCallBack = null;

		base.OnConflict();
	}

	#region ボタンイベントハンドラ

	/// <summary>
	/// 左ボタン押されたとき
	/// </summary>
	public void OnLeftButton()
	{
		if (loading) {
			return;
		}
		PrevPreview();
		countDown = countDownSeconds;
	}

	/// <summary>
	/// 右ボタン押されたとき
	/// </summary>
	public void OnRightButton()
	{
		if (loading) {
			return;
		}
		NextPreview ();
		countDown = countDownSeconds;
	}
	#endregion

	#region プレビュー機能

	/// <summary>
	/// 次の景品プレビュー
	/// </summary>
	private void NextPreview()
	{
		if (decorationPrizes.Count <= 1)
		{
			return;
		}

		// Wraps forward: with 3 prizes and the current one at index 2, nextIndex becomes 3 and
		// resets to 0.
		int nextIndex = decorationPrizes.IndexOf (currentPreviewPrize) + 1;
		if (nextIndex >= decorationPrizes.Count)
		{
			nextIndex = 0;
		}

		currentPreviewPrize = decorationPrizes [nextIndex];

		UpdatePreview ();
	}

	/// <summary>
	/// 前の景品プレビュー
	/// </summary>
	private void PrevPreview()
	{
		if (decorationPrizes.Count <= 1)
		{
			return;
		}

		// Wraps backward: from index 0, nextIndex is -1 and becomes Count - 1, the last prize.
		int nextIndex = decorationPrizes.IndexOf (currentPreviewPrize) - 1;
		if (nextIndex < 0)
		{
			nextIndex = decorationPrizes.Count - 1;
		}

		currentPreviewPrize = decorationPrizes [nextIndex];

		UpdatePreview ();
	}

	private IEnumerator PreviewRoutine()
	{
		while (true)
		{
			countDown = countDownSeconds;
			// Advances only after countDownSeconds have elapsed and no load is pending. The
			// countdown keeps falling during a load, so the switch comes as soon as the load ends.
			while (countDown > 0 || loading)
			{
				countDown -= Time.deltaTime;
				yield return null;
			}

			NextPreview ();
		}
	}
	#endregion
	
}
