/*
 * Pairs a costume-and-color key with a held amount, as CostumeItemModel.ItemTuple produces it, and
 * the copy constructor reuses the same key and amount.
 */
using System;

public class CostumeItemTuple
{
	CostumeTuple tuple;
	int amount;

	public CostumeItemTuple (CostumeTuple tuple, int amount)
	{
		this.tuple = tuple;
		this.amount = amount;
	}

	public CostumeItemTuple (Model.MstCostume costume, Model.MstCostumeColor color, int amount) : this(new CostumeTuple(costume, color), amount) {}
	public CostumeItemTuple (CostumeItemTuple other) : this(other.tuple, other.amount) {}

	public Model.MstCostume Costume { get { return tuple.Costume; } }
	public Model.MstCostumeColor Color { get { return tuple.Color; } }
	/// <summary>
	/// CostumeTuple is a struct, so this returns a separate value equal to the stored key.
	/// </summary>
	public CostumeTuple Tuple { get { return new CostumeTuple(Costume, Color); } }
	public int Amount { get { return amount; } }
}
