/*
 * Serves as a value key for a costume and color pair and compares the two master ids rather than
 * object references, so it can be used as a dictionary key or compared with ==.
 */
using System;
using UnityEngine;

public struct CostumeTuple : IEquatable<CostumeTuple>
{
	public CostumeTuple (Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
	{
		Costume = mstCostume;
		Color = mstCostumeColor;
	}

	public CostumeTuple (CostumeTuple other) : this (other.Costume, other.Color) {}

	public Model.MstCostume Costume { get; private set; }
	public Model.MstCostumeColor Color { get; private set; }

	public override bool Equals (object obj)
	{
		return (obj is CostumeTuple) && Equals((CostumeTuple)obj);
	}
	public bool Equals (CostumeTuple tuple)
	{
		if (Costume.Id != tuple.Costume.Id) {
			return false;
		}
		if (Color.Id != tuple.Color.Id) {
			return false;
		}
		return true;
	}
	public override int GetHashCode ()
	{
		// Example: costume id 3 and color id 5 hash to 3 * 65536 + 5 = 196613. Tuples that are
		// equal get equal hashes, because both the hash and Equals use only the two ids.
		return Costume.Id * 65536 + Color.Id;
	}
	public static bool operator == (CostumeTuple lhs, CostumeTuple rhs)
	{
		return lhs.Equals(rhs);
	}
	public static bool operator != (CostumeTuple lhs, CostumeTuple rhs)
	{
		return !(lhs == rhs);
	}
}
