/*
 * Scales the base time-shortening crystal cost by the cart amount; for example, 3 crystals per
 * unit and 4 units cost 12.
 */
using UnityEngine;
using UniRx;

public class ShoppingCartCounter : RemainingCounter
{
	private ShoppingCartModel shoppingCartModel;

	public ShoppingCartCounter(ShoppingCartModel model)
	{
		shoppingCartModel = model;
	}

	public override int CalculateAmountOfCrystal()
	{
		int count = shoppingCartModel.amount;
		int crystalPerUnit = base.CalculateAmountOfCrystal();
		return crystalPerUnit * count;
	}

}
