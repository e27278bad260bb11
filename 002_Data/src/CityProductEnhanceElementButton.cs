/*
 * One button that stands for a material, a tool, the no-tool option or the crystal option,
 * depending on which initializer runs. Each initializer instantiates a preview element under
 * elementPosition, stores its tap callback, sets the enabled state and shows or hides the crystal
 * background. Material and tool buttons are enabled only when the container holds at least one of
 * the item; the no-tool and crystal initializers enable the button unconditionally. OnTap invokes
 * whichever callbacks were stored, passing along the stored material or tool.
 */
using System;
using UnityEngine;
using Model;

/// <summary>Button with material (also usable as tool) information of Product Enhancing.</summary>
[RequireComponent(typeof(UIButton))]
public class CityProductEnhanceElementButton : MonoBehaviour
{
	[SerializeField] Prefab elementPrefab;
	[SerializeField] Transform elementPosition;

	[SerializeField] GameObject crystalBackground;


	/// <summary>
	/// Each initializer fills only its own pair of fields, so OnTap can tell the button's role from
	/// which callback is non-null.
	/// </summary>
	MstEnhanceProduct material;
	MstEnhanceTool tool;
	Action<MstEnhanceProduct> onTapMaterial;
	Action<MstEnhanceTool> onTapTool;
	Action onTapNone;
	Action onTapCrystal;

	
	public UIButton button {
		// Looked up on every access; RequireComponent guarantees that a UIButton exists on this
		// object.
		get { return this.GetComponent<UIButton>(); }
	}

	/// <summary>Initializes the button for representing a as-material.</summary>
	public void Initialize(MstEnhanceProduct material, Action<MstEnhanceProduct> onTap)
	{
		this.material = material;
		this.onTapMaterial = onTap;

		var element = this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(this.elementPosition);
		// The true argument makes the element show how many of the item are in the container.
		element.Initialize(material.BaseMstItem, true);

		ApplyEnables(material.BaseMstItem);

		SetupNormalBackground();
	}

	/// <summary>Initializes the button for representing a as-tool.</summary> 
	public void Initialize(MstEnhanceTool tool, Action<MstEnhanceTool> onTap)
	{
		this.tool = tool;
		this.onTapTool = onTap;

		var element = this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(this.elementPosition);
		element.Initialize(tool, true);

		ApplyEnables(tool.UseMstItem);

		SetupNormalBackground();
	}

	/// <summary>Initializes the button for representing a tool-empty option.</summary>
	public void InitializeForToolEmpty(Action onTap)
	{
		this.onTapNone = onTap;

		var element = this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(this.elementPosition);
		element.InitializeForToolEmpty();

		SetActiveButton(true);

		this.SetupNormalBackground();
	}

	/// <summary>Initializes the button for representing a crystal-tool.</summary>
	public void InitializeForCrystal(int crystalAmount, Action onTap)
	{
		this.onTapCrystal = onTap;

		var element = this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(this.elementPosition);
		element.InitializeForCrystal(crystalAmount, true);

		SetActiveButton(true);

		// Only the crystal option gets this background; every other initializer hides it.
		this.SetupCrystalBackground();
	}


	/// <summary>
	/// Enables the button only when the stock is positive, e.g. a count of 0 disables it.
	/// </summary>
	void ApplyEnables(MstItem item)
	{
		int amount = Game.User.TradeShip.CountInContainer(item);
		var active = (amount > 0);
		SetActiveButton(active);
	}

	void SetActiveButton(bool flag) {
		this.button.isEnabled = flag;
	}

	void SetupNormalBackground() {
		this.crystalBackground.gameObject.SetActive(false);
	}

	void SetupCrystalBackground() {
		this.crystalBackground.gameObject.SetActive(true);
	}


	/// <summary>Call when tapped.</summary>
	public void OnTap()
	{
		// Each callback is checked for null, because a button has at most one of them set.
		if (null != onTapMaterial) {
			onTapMaterial(this.material);
		}
		if (null != onTapTool) {
			onTapTool(this.tool);
		}
		if (null != onTapNone) {
			onTapNone();
		}
		if (null != onTapCrystal) {
			onTapCrystal();
		}
	}
}
