/*
 * Drives the ticket-priced roulette panel: it shows the price, the user's roulette-ticket count
 * and a banner, and animates the price on play presses. Initialize must run first because it looks
 * up the ticket item definition that the balance, confirmation and fee steps use. ConfirmPlay
 * rejects at once if tickets are short and otherwise resolves when the user accepts a yes/no
 * dialog. ConsumeFee then removes the tickets and shows a falling icon.
 */
using UnityEngine;
using UniLinq;
using System;
using UniRx;

[System.Serializable]
class RouletteTicketContents : RouletteContentsBase
{
	private const string pressFlag = "pressing";
	private const string clickTrigger = "click";

    [SerializeField]
    private Animator priceAnimator;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private UILabel havingCurrencyLabel;
    [SerializeField]
    private BannerLoader banner;

	Model.MstItem mstTicket;

	public override void Initialize (OprRoulette roulette)
	{
		base.Initialize (roulette);

		// Takes the first item definition flagged as a roulette ticket.
		mstTicket = Game.Mst.Items.Find (i => i.IsRouletteTicket ());
	}

    public override void UpdateView()
    {
        priceLabel.text = oprRoulette.price.ToString();
        UpdateHavingCurrency();
        UpdateBanner();
    }

    private void UpdateHavingCurrency()
    {
		ItemModel ticket = Game.User.Items.FindByMstID (mstTicket.Id);
		havingCurrencyLabel.text = ticket.amount.ToString();
    }

    private void UpdateBanner()
    {
        banner.LoadImage(oprRoulette.bannerImagePath, true);
    }

	#region

	public override void OnPlayClicked()
	{
		priceAnimator.SetTrigger (clickTrigger);
	}

	public override void OnPlayPress( bool isPressed )
	{
		priceAnimator.SetBool (pressFlag, isPressed);
	}

	public override void OnApplicationPause(bool state)
	{
		// On resume (state false), the pressing flag is cleared so that the price animation does
		// not stay held down.
		if (!state)
		{
			priceAnimator.SetBool(pressFlag, false);
		}
	}
	#endregion

    public override UniPromise.Promise<Unit> ConfirmPlay( bool multiple )
    {
		var deferred = new UniPromise.Deferred<Unit>();
		int price = Game.User.GetRoulettePrice (oprRoulette, multiple);
		ItemModel ticket = Game.User.Items.FindByMstID (mstTicket.Id);
		if (! ticket.IsEnough (price))
		{
			AvatarConfirmWindow.GenerateOKAsButler (Localization.Get ("RouletteView.Ticket.NotEnough.Message"));
			deferred.Reject(new RouletteTicketNotEnoughException ());
			return deferred;
		}

		string message = Localization.Format ("RouletteView.Ticket.Confirm.Message", price);
		ConfirmWindow confirm = ConfirmWindow.GenerateYesNo (message);
		confirm.onOK = context =>
			{
				// Checked again on OK: an inactive roulette rejects the promise and closes the
				// dialog instead of resolving it.
				if (!oprRoulette.IsActive)
				{
					deferred.Reject(new RouletteNotActiveException());
					confirm.Close();
					return;
				}
				deferred.Resolve(Unit.Default);
			};
		return deferred;
    }

    public override void ConsumeFee( int fee, Vector3 worldWheelPos )
    {
		Game.User.Items.UseItem (mstTicket.Id, fee);
		// The falling icon is given the negated fee as its amount.
		SingletonBehaviour<IconLauncher>.Instance.CreateFallProductIcon(worldWheelPos, -fee, mstTicket.ImagePath);
        UpdateHavingCurrency();
    }
}
