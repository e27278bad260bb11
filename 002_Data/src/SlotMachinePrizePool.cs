/*
 * Pools prize cells so that reel scrolling reuses inactive objects. Prepare creates a hidden cell
 * ahead of time. Require takes the first pooled cell with a matching prize id, or builds one,
 * optionally reparents it, and activates it. Return moves the cell back under the pool,
 * deactivates it, and lists it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotMachinePrizePool : MonoBehaviour
{
	[SerializeField]
	private Prefab prizePrefab;

	private List<SlotMachinePrize> pool = new List<SlotMachinePrize>();

	public void Prepare(EvtSlotMachinePrize evt)
	{
		InstantiatePrize(evt);
	}

	public SlotMachinePrize Require(EvtSlotMachinePrize evt, GameObject parent = null)
	{
		// Only the first match is taken; preparing the same id twice leaves two cells for it.
		SlotMachinePrize slotMachinePrize = pool.Find((SlotMachinePrize i) => i.Model.id == evt.id);
		if (slotMachinePrize == null)
		{
			slotMachinePrize = InstantiatePrize(evt);
		}
		// A freshly built cell has already been added to the pool, so it is removed here in both
		// cases.
		pool.Remove(slotMachinePrize);
		if (parent != null)
		{
			slotMachinePrize.transform.parent = parent.transform;
		}
		slotMachinePrize.gameObject.SetActive(value: true);
		return slotMachinePrize;
	}

	public void Return(SlotMachinePrize prize)
	{
		prize.transform.parent = base.transform;
		pool.Add(prize);
		prize.gameObject.SetActive(value: false);
	}

	private SlotMachinePrize InstantiatePrize(EvtSlotMachinePrize evt)
	{
		SlotMachinePrize slotMachinePrize = Util.InstantiateTo<SlotMachinePrize>(base.gameObject, prizePrefab);
		slotMachinePrize.Initialize(evt);
		slotMachinePrize.gameObject.SetActive(value: false);
		pool.Add(slotMachinePrize);
		return slotMachinePrize;
	}
}
