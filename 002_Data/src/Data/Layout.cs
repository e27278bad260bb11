/*
 * A serializable layout made of position, stock, slot, tree facility and animal facility lists
 * plus active and activatable flags, and a copy constructor for duplicating one.
 */
namespace Data
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class Layout
	{
		// nullable
		public int? id;
		public int layoutNumber;
		public string name;
		public List<LayoutPosition> positions;
		public List<LayoutStock> stocks;
		public List<LayoutSlot> slots;
		public List<LayoutTreeFacility> treeFacilities;
		public List<LayoutAnimalFacility> animalFacilities;
		public bool active;
		public bool activatable;

		public Layout() { }

		/// <summary>
		/// Copies scalars directly and gives each list a new List instance, so adding to or
		/// removing from the copy's lists leaves other's lists unchanged; the list elements
		/// themselves are carried over as List&lt;T&gt; copies them, meaning class-typed entries
		/// stay shared between both layouts. A null list in other becomes an empty list here, so a
		/// copy never has null lists even when the source does.
		/// </summary>
		public Layout(Layout other)
		{
			this.id = other.id;
			this.layoutNumber = other.layoutNumber;
			this.name = other.name;
			// Null-to-empty conversion here and in the following four lines means code reading a
			// copied layout can iterate without null checks.
			this.positions = other.positions == null ? new List<LayoutPosition>() : new List<LayoutPosition>(other.positions);
			this.stocks = other.stocks == null ? new List<LayoutStock>() : new List<LayoutStock>(other.stocks);
			this.slots = other.slots == null ? new List<LayoutSlot>() : new List<LayoutSlot>(other.slots);
			this.treeFacilities = other.treeFacilities == null ? new List<LayoutTreeFacility>() : new List<LayoutTreeFacility>(other.treeFacilities);
			this.animalFacilities = other.animalFacilities == null ? new List<LayoutAnimalFacility>() : new List<LayoutAnimalFacility>(other.animalFacilities);
			this.active = other.active;
			this.activatable = other.activatable;
		}
	}
}
