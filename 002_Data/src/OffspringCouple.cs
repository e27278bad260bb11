/*
 * Wraps one CoupleData node of a family tree. It exposes the head flags and generations from that
 * data and creates FamilyRecord objects for the blood relative and optional spouse. It also builds
 * child couples lazily. The BloodRelative and Spouse records are null until their Instantiate
 * methods run.
 */
using rallaren;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OffspringCouple : Couple
{
	private FamilyRecord bloodRelative;

	private FamilyRecord spouse;

	private List<OffspringCouple> children;

	protected CoupleData data;

	public FamilyRecord BloodRelative
	{
		get
		{
			return this.bloodRelative;
		}
	}

	public FamilyRecord Spouse
	{
		get
		{
			return this.spouse;
		}
	}

	public bool IsBloodRelativeHead
	{
		get
		{
			return this.data.bloodRelative.isHead;
		}
	}

	public int BloodRelativeHeadGeneration
	{
		get
		{
			return this.data.bloodRelative.headGeneration;
		}
	}

	public bool IsSpouseHead
	{
		get
		{
			return this.data.spouse.isHead;
		}
	}

	public int SpouseHeadGeneration
	{
		get
		{
			return this.data.spouse.headGeneration;
		}
	}

	public bool IsAdopted
	{
		get
		{
			return this.data.isAdopted;
		}
	}

	public OffspringCouple(CoupleData data)
	{
		this.data = data;
	}

	public bool HasSpouse()
	{
		return this.data.spouse != null;
	}

	public FamilyRecord InstantiateBloodRelative(GameObject panel, GameObject prefab)
	{
		// A head keeps the Head relation even when it appears as a blood relative; everyone else
		// in this slot is Other.
		FamilyTreeRelationEnum relation = (!this.data.bloodRelative.isHead) ? FamilyTreeRelationEnum.Other : FamilyTreeRelationEnum.Head;
		this.bloodRelative = this.InstantiateFamilyRecord(panel, prefab, this.data.bloodRelative, relation);
		return this.bloodRelative;
	}

	public FamilyRecord InstantiateSpouse(GameObject panel, GameObject prefab)
	{
		// A spouse who is also a head shows as Head rather than Spouse. Call only when HasSpouse
		// is true, since data.spouse is read without a null check.
		FamilyTreeRelationEnum relation = (!this.data.spouse.isHead) ? FamilyTreeRelationEnum.Spouse : FamilyTreeRelationEnum.Head;
		this.spouse = this.InstantiateFamilyRecord(panel, prefab, this.data.spouse, relation);
		return this.spouse;
	}

	private FamilyRecord InstantiateFamilyRecord(GameObject panel, GameObject prefab, FamilyRecordData recordData, FamilyTreeRelationEnum relation)
	{
		// NGUITools.AddChild instantiates the prefab under panel; the prefab must carry a
		// FamilyRecord component.
		GameObject recordObject = NGUITools.AddChild(panel, prefab);
		FamilyRecord record = recordObject.GetComponent<FamilyRecord>();
		record.Setup(recordData, relation);
		return record;
	}

	/// <summary>
	/// Built on first read and cached, so later reads return the same child objects along with any
	/// records created on them.
	/// </summary>
	public override List<OffspringCouple> Children
	{
		get
		{
			return this.children ?? (this.children = this.data.children.Map((CoupleData c) => new OffspringCouple(c)).ToList<OffspringCouple>());
		}
	}

	/// <summary>
	/// Walks this couple and its descendants breadth first, calling action on a whole generation
	/// before the next. For example, A with children B and C, where B has D, is visited as A, B, C,
	/// D.
	/// </summary>
	public void ApplyToDescendent(Action<OffspringCouple> action)
	{
		List<OffspringCouple> generation;
		List<OffspringCouple> nextGeneration;
		for (generation = new List<OffspringCouple>
		{
			this
		}; generation.Count > 0; generation = nextGeneration)
		{
			// The next generation is collected before action runs on the current one.
			nextGeneration = generation.Map((OffspringCouple c) => c.Children).Flatten<OffspringCouple, List<OffspringCouple>>().ToList<OffspringCouple>();
			generation.Each(action);
			generation.Clear();
		}
	}
}
