/*
 * Tracks how many of one master costume a player holds, split by color, and keeps a cached sum
 * across all colors. Each color lives in a CostumeItemColorModel. Every change goes through
 * FindOrCreateColor and then UpdateTotalAmount, so TotalAmount stays correct only while counts
 * change through IncreaseAmount and DecreaseAmount. Reads such as AmountOfColor, IsEnough and
 * ItemTuple also go through FindOrCreateColor, so reading a color with no entry adds an entry with
 * amount 0 to the list. The static helpers map image paths to item icon paths.
 */
using System;
using System.Collections.Generic;
using UniLinq;

public class CostumeItemModel
{
	int totalAmount;
	Model.MstCostume mstCostume;
	List<CostumeItemColorModel> colors;

	/// <summary>
	/// Each raw color entry is wrapped together with the costume's master color list, and the total
	/// is computed once here and then cached.
	/// </summary>
	public CostumeItemModel (Data.CostumeItem data, Model.MstCostume mstCostume)
	{
		this.mstCostume = mstCostume;
		colors = data.colors.Select(d => new CostumeItemColorModel(d, mstCostume.Colors)).ToList();
		UpdateTotalAmount();
	}

	/// <summary>
	/// Resolves the master costume from the data's mstCostumeId through Game.Mst.Costumes.
	/// </summary>
	public CostumeItemModel (Data.CostumeItem data) : this (data, Game.Mst.Costumes.FetchById(data.mstCostumeId)) {}
	/// <summary>
	/// Starts from an empty color list, so the total is 0 until colors are added.
	/// </summary>
	public CostumeItemModel (Model.MstCostume mstCostume) : this( new Data.CostumeItem() { colors = new List<Data.CostumeItemColor>() }, mstCostume) {}

	/// <summary>
	/// Keeps the given list itself rather than copying it, and Clone relies on this to hand over
	/// the list it has just built.
	/// </summary>
	public CostumeItemModel (List<CostumeItemColorModel> colors, Model.MstCostume mstCostume)
	{
		this.mstCostume = mstCostume;
		this.colors = colors;
		UpdateTotalAmount();
	}

	public Model.MstCostume MstCostume { get { return mstCostume; } }
	public int TotalAmount { get { return totalAmount; } }
	/// <summary>
	/// Builds one tuple per master color and creates zero-amount entries for any colors not yet
	/// held.
	/// </summary>
	public List<CostumeItemTuple> ItemTuples { get { return mstCostume.Colors.Select(c => ItemTuple(c)).ToList(); } }

	/// <summary>
	/// Each color model is copied through its own Clone, while the master costume reference is
	/// shared with the original.
	/// </summary>
	public CostumeItemModel Clone ()
	{
		var colorsClone = new List<CostumeItemColorModel>();
		foreach (var color in colors) {
			colorsClone.Add(color.Clone());
		}
		return new CostumeItemModel(colorsClone, mstCostume);
	}

	/// <summary>
	/// Matches on the color model's MstCostumeColor using ==. When nothing matches, it appends a
	/// new entry with amount 0, which leaves the total unchanged.
	/// </summary>
	CostumeItemColorModel FindOrCreateColor(Model.MstCostumeColor mstCostumeColor)
	{
		var csiModel = colors.Find((c) => c.MstCostumeColor == mstCostumeColor);
		if (csiModel == null) {
			var newColor = new Data.CostumeItemColor() { mstCostumeColorId = mstCostumeColor.Id, amount = 0 };
			csiModel = new CostumeItemColorModel(newColor, mstCostume.Colors);
			colors.Add(csiModel);
		}
		return csiModel;
	}

	void UpdateTotalAmount ()
	{
		totalAmount = colors.Sum((c) => c.Amount);
	}

	public int AmountOfColor(Model.MstCostumeColor mstCostumeColor)
	{
		var csi = FindOrCreateColor(mstCostumeColor);
		return csi.Amount;
	}

	public void IncreaseAmount(Model.MstCostumeColor mstCostumeColor, int amount)
	{
		var csi = FindOrCreateColor(mstCostumeColor);
		csi.IncreaseAmount(amount);
		UpdateTotalAmount();
	}

	public void DecreaseAmount(Model.MstCostumeColor mstCostumeColor, int amount)
	{
		var csi = FindOrCreateColor(mstCostumeColor);
		csi.DecreaseAmount(amount);
		UpdateTotalAmount();
	}

	public bool IsEnough (Model.MstCostumeColor mstColor, int useAmount)
	{
		return AmountOfColor(mstColor) >= useAmount;
	}

	public CostumeItemTuple ItemTuple (Model.MstCostumeColor mstCostumeColor)
	{
		return ItemTuple (FindOrCreateColor (mstCostumeColor));
	}

	CostumeItemTuple ItemTuple (CostumeItemColorModel color)
	{
		if (color == null) {
			return null;
		}
		return new CostumeItemTuple(mstCostume, color.MstCostumeColor, color.Amount);
	}

	public static string ExtractGenderIconPath(string imagePath)
	{
		// Only the last '/' segment is checked: "Costume/m012" yields the male icon,
		// "Costume/f012" the female one, and any other first letter throws.
		var elements = imagePath.Split('/');
		var filename = elements[elements.Length-1];
		if (filename.StartsWith("m")) {
			return "Icons/Item/CostumeMale";
		} else if (filename.StartsWith("f")) {
			return "Icons/Item/CostumeFemale";
		}
		throw new Exception(imagePath + " does not contain gender info");
	}

	public static string GetParadeIconPath()
	{
		return "Icons/Item/ParadePrincess";
	}

	public static string GetPrincessIconPath()
	{
		return "Icons/Item/CostumePrincess";
	}
}
