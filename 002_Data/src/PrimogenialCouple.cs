/*
 * Root of the family tree; it builds one OffspringCouple per top-level CoupleData at construction
 * and returns that list.
 */
using rallaren;
using System.Collections.Generic;

public class PrimogenialCouple : Couple
{
	private List<OffspringCouple> children;

	public PrimogenialCouple(FamilyTreeModel data)
	{
		this.children = data.children.BatchMap((CoupleData c) => new OffspringCouple(c));
	}

	public override List<OffspringCouple> Children
	{
		get
		{
			return this.children;
		}
	}
}
