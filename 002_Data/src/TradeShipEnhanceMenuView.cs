/*
 * Menu of the four ship upgrade categories, placed at a target transform's position. Initialize
 * throws when the ship has no next grade, then UpdateView resets every button and label before
 * showing a max label for each category whose level is met. Clicking a met category opens an OK
 * notice about grading up instead of upgrading. Any other click opens TradeShipEnhanceWindow with
 * a callback that closes this menu and then reports the category through onUpgraded.
 */
using System;
using UnityEngine;

public class TradeShipEnhanceMenuView : BaseUI
{
	[SerializeField]
	private UIButton capacityButton;
	[SerializeField]
	private UIButton durabilityButton;
	[SerializeField]
	private UIButton velocityButton;
	[SerializeField]
	private UIButton fuelButton;

	[SerializeField]
	private UILabel capacityMaxLabel;
	[SerializeField]
	private UILabel durabilityMaxLabel;
	[SerializeField]
	private UILabel velocityMaxLabel;
	[SerializeField]
	private UILabel fuelMaxLabel;

	private TradeShipModel tradeShip;
	private Action<UpgradeCategory> onUpgraded;

	public void Initialize(Transform target, TradeShipModel tradeShip, Action<UpgradeCategory> onUpgraded)
	{
		this.tradeShip = tradeShip;
		this.onUpgraded = onUpgraded;

		// The check runs before the position or any label is touched, so a rejected ship leaves
		// the view unchanged.
		if (!tradeShip.IsExistNextGrade)
		{
			throw new Exception("このViewはグレードカンスト時には対応していません");
		}

		transform.position = target.position;

		UpdateView();
	}

	private void ResetView()
	{
		// Buttons stay enabled even for met categories, because their click handlers must still
		// run to show the grade-up notice.
		capacityButton.isEnabled = true;
		capacityMaxLabel.gameObject.SetActive(false);
		
		durabilityButton.isEnabled = true;
		durabilityMaxLabel.gameObject.SetActive(false);

		velocityButton.isEnabled = true;
		velocityMaxLabel.gameObject.SetActive(false);

		fuelButton.isEnabled = true;
		fuelMaxLabel.gameObject.SetActive(false);
	}

	private void UpdateView()
	{
		// Resetting first means only the categories met right now end up with a visible max label.
		ResetView();

		if (tradeShip.IsMetCapacityLevel)
		{
			capacityMaxLabel.gameObject.SetActive(true);
		}
		if (tradeShip.IsMetDurabilityLevel)
		{
			durabilityMaxLabel.gameObject.SetActive(true);
		}
		if (tradeShip.IsMetVelocityLevel)
		{
			velocityMaxLabel.gameObject.SetActive(true);
		}
		if (tradeShip.IsMetFuelLevel)
		{
			fuelMaxLabel.gameObject.SetActive(true);
		}


	}

	public void OnCancel()
	{
		Close();
	}

	private void ShowEnhanceWindow(UpgradeCategory category)
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeShipEnhanceWindow>();
		// When the window reports success, this menu closes first and the caller is told which
		// category was upgraded.
		window.Initialize(tradeShip, category, () =>
				  {
					  Close();
					  onUpgraded(category);
				  });
	}

	public void OnClickCapacity()
	{
		// A met level means this category cannot go further at the current grade, so the notice
		// replaces the upgrade window.
		if (tradeShip.IsMetCapacityLevel)
		{
			OpenGradeUpAnnounceWindow();
			return;
		}
		ShowEnhanceWindow(UpgradeCategory.Capacity);

	}
	public void OnClickDurability()
	{
		if (tradeShip.IsMetDurabilityLevel)
		{
			OpenGradeUpAnnounceWindow();
			return;
		}
		ShowEnhanceWindow(UpgradeCategory.Durability);
	}

	public void OnClickVelocity()
	{
		if (tradeShip.IsMetVelocityLevel)
		{
			OpenGradeUpAnnounceWindow();
			return;
		}
		ShowEnhanceWindow(UpgradeCategory.Velocity);
	}

	public void OnClickFuel()
	{
		if (tradeShip.IsMetFuelLevel)
		{
			OpenGradeUpAnnounceWindow();
			return;
		}
		ShowEnhanceWindow(UpgradeCategory.Fuel);
	}

	private void OpenGradeUpAnnounceWindow()
	{
		ConfirmWindow.GenerateOK(Localization.Get("TradeShip.EnhanceMenuView.GradeUpAnnounce"), null);
	}
}
