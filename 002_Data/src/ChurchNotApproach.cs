/*
 * One row class serves the heart-broken, arranged-marriage and extend-inventory prefabs, and each
 * button forwards to its own callback.
 */
using UnityEngine;
using UniRx;


public class ChurchNotApproach : ChurchContentBase
{
	[SerializeField]
	UILabel diamondLabel;

	public void Initialize(int n, AvatarModel m, int? diamond = null)
	{
		base.Initialize(n, m);
		// Only some prefabs have diamondLabel; a null diamond shows a dash.
		if (diamondLabel != null)
		{
			if (diamond != null)
				diamondLabel.text = diamond.ToString();
			else
				diamondLabel.text = "-";
		}
	}

	public void OnArrangedMarriageButton()
	{
		if (onArrangedMarriageButton != null)
			onArrangedMarriageButton(this, avatarModel);
	}

	public void OnExtendInventoryButton()
	{
		if (onExtendInventoryButton != null)
			onExtendInventoryButton(this, avatarModel);
	}

	public void OnHeartBrokenButton()
	{
		if (onHeartBrokenButton != null)
			onHeartBrokenButton(this, avatarModel);
	}
}
