/*
 * Shows two trade cut-ins. CutinActivateOceanRoute fills a city name, description and icon from
 * the destination city of a newly opened ocean route, placing the icon at whichever
 * CutinCityIconPosition marker carries that city's id. CutinOrderFailure fills the received and
 * destination city icons, trust before and after, and the compensation. It then plays its Animator
 * transition while disableHalftoneClose is held true, and clears the flag once the animation
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CutinActivateOceanRoute : CutinWindowBase
{
	[SerializeField]
	private UISprite worldMapSprite;

	[SerializeField]
	private UILabel cityNameLabel;

	[SerializeField]
	private UILabel cityDescription;

	[SerializeField]
	private SpriteIcon cityIcon;

	[SerializeField]
	private List<CutinCityIconPosition> cityIconPosition;

	private global::Model.MstOceanRoute newOceanRoute;

	/// <summary>
	/// The route must be stored before SetLabel and SetNewCityIcon run, since both read
	/// newOceanRoute.ToMstCity.
	/// </summary>
	public void Initialize(global::Model.MstOceanRoute newOceanRoute)
	{
		ReceiveSettings(CutinType.LevelUp);
		this.newOceanRoute = newOceanRoute;
		SetLabel();
		SetNewCityIcon();
	}

	private void SetLabel()
	{
		cityNameLabel.text = newOceanRoute.ToMstCity.Name;
		cityDescription.text = newOceanRoute.ToMstCity.OceanRouteOpenDescription;
	}

	private void SetNewCityIcon()
	{
		// List.Find returns null when no marker's id matches the destination city's id; in that
		// case the icon is hidden instead of being loaded.
		CutinCityIconPosition cutinCityIconPosition = cityIconPosition.Find((CutinCityIconPosition pos) => pos.MstCityId == newOceanRoute.ToMstCity.Id);
		if (cutinCityIconPosition != null)
		{
			cityIcon.Load(newOceanRoute.ToMstCity.MapCityIconPath);
			Util.Reparent(cutinCityIconPosition.gameObject, cityIcon.gameObject);
		}
		else
		{
			cityIcon.gameObject.SetActive(false);
		}
	}
}

/// <summary>
/// Scene marker whose inspector-set city id lets CutinActivateOceanRoute choose where the city icon
/// goes.
/// </summary>
public class CutinCityIconPosition : MonoBehaviour
{
	[SerializeField]
	private int mstCityId;

	public int MstCityId
	{
		get
		{
			return mstCityId;
		}
	}
}

public class CutinOrderFailure : CutinWindowBase
{
	[SerializeField]
	private Animator cutinOrderAnimator;

	[SerializeField]
	private TradeCityIcon receivedCityIcon;

	[SerializeField]
	private UILabel receivedCityNameLabel;

	[SerializeField]
	private TradeCityIcon destinationCityIcon;

	[SerializeField]
	private UILabel destinationCityNameLabel;

	[SerializeField]
	private TradeCityIcon titleReceivedCityIcon;

	[SerializeField]
	private UILabel titleReceivedCityName;

	[SerializeField]
	private UILabel downTrustLabel;

	[SerializeField]
	private UILabel currentTrustLabel;

	[SerializeField]
	private UILabel compensationLabel;

	public void Initialize(TradeShipCityOrderModel cityOrder, TradeShipCityModel oldReceivedCity)
	{
		ReceiveSettings(CutinType.CityOrderFailure);
		// ReturnUnit emits once, so the chain runs a single time: raise disableHalftoneClose, fill
		// the labels, run WaitAnimation as a coroutine through SelectMany, and lower the flag only
		// when that coroutine ends. WaitAnimation is an iterator, so its SetBool runs when the
		// coroutine starts, after UpdateView. AddTo ties the subscription to this object's
		// lifetime.
		Observable.ReturnUnit().Do(delegate
		{
			base.disableHalftoneClose = true;
		}).Do(delegate
		{
			UpdateView(cityOrder, oldReceivedCity);
		})
			.SelectMany(WaitAnimation("isTransition"))
			.Subscribe(delegate
			{
				base.disableHalftoneClose = false;
			})
			.AddTo(this);
	}

	private void UpdateView(TradeShipCityOrderModel cityOrder, TradeShipCityModel oldReceivedCity)
	{
		TradeShipCityModel receivedCity = cityOrder.ReceivedCity;
		Model.MstCity destinationMstCity = cityOrder.MstCityOrder.DestinationMstCity;
		receivedCityIcon.MstCity = receivedCity.MstCity;
		receivedCityNameLabel.text = receivedCity.MstCity.Name;
		destinationCityIcon.MstCity = destinationMstCity;
		destinationCityNameLabel.text = destinationMstCity.Name;
		titleReceivedCityIcon.MstCity = receivedCity.MstCity;
		titleReceivedCityName.text = receivedCity.MstCity.Name;
		// downTrustLabel takes the trust of the oldReceivedCity argument and currentTrustLabel
		// that of cityOrder.ReceivedCity; with 80 and 65 they read "80%" and "65%". Compensation
		// gets a leading minus, so 5000 shows "-5000".
		downTrustLabel.text = string.Format("{0}%", oldReceivedCity.TrustPoint);
		currentTrustLabel.text = string.Format("{0}%", receivedCity.TrustPoint);
		compensationLabel.text = string.Format("-{0}", cityOrder.CompensationMoney);
	}

	/// <summary>
	/// Runs the same flag and animation sequence as Initialize, but fills the view from fixed
	/// sample values.
	/// </summary>
	public void DebugInitialize()
	{
		ReceiveSettings(CutinType.CityOrderFailure);
		Observable.ReturnUnit().Do(delegate
		{
			base.disableHalftoneClose = true;
		}).Do(delegate
		{
			DebugUpdateView();
		})
			.SelectMany(WaitAnimation("isTransition"))
			.Subscribe(delegate
			{
				base.disableHalftoneClose = false;
			})
			.AddTo(this);
	}

	private void DebugUpdateView()
	{
		// Needs Game.Mst.Cities to hold at least two entries; the first is shown as the received
		// city and the second as the destination.
		Model.MstCity receivedCity = Game.Mst.Cities[0];
		Model.MstCity destinationCity = Game.Mst.Cities[1];
		receivedCityIcon.MstCity = receivedCity;
		receivedCityNameLabel.text = receivedCity.Name;
		destinationCityIcon.MstCity = destinationCity;
		destinationCityNameLabel.text = destinationCity.Name;
		titleReceivedCityIcon.MstCity = receivedCity;
		titleReceivedCityName.text = receivedCity.Name;
		downTrustLabel.text = "100%";
		currentTrustLabel.text = "0%";
		compensationLabel.text = "-10000";
	}

	private IEnumerator WaitAnimation(string flgName)
	{
		cutinOrderAnimator.SetBool(flgName, true);
		// Waits one frame after setting the flag so the Animator can enter the new state. Reading
		// normalizedTime at once could still report the previous state, which may already be at or
		// past 1 and end the wait immediately. The loop ends when layer 0's current state has
		// played through once (normalizedTime 1).
		yield return null;
		while (cutinOrderAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}
	}
}
