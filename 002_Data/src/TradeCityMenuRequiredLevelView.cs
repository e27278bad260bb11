/*
 * Writes a required level number to a label, given directly or read from a friendship activation's
 * RequiredLevel.
 */
using UnityEngine;
using Model;

public class TradeCityMenuRequiredLevelView : MonoBehaviour
{
	[SerializeField] private UILabel requiredLevelLabel;
	
	public void Initialize(MstCityFriendshipActivation activation)
	{	
		Initialize(activation.RequiredLevel);
	}

	public void Initialize(int activationLevel)
	{
		requiredLevelLabel.text = activationLevel.ToString();
	}
}
