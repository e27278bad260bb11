/*
 * Tooltip that holds only a RemainingTime for a given counter, anchored to target with a (0, -40,
 * 0) offset and reparented under remainingTimePosition before bounds are computed. The
 * RemainingTime property lets callers reach the timer, for example to close its crystal window.
 */
using System;
using UnityEngine;

public class VoyagingView : ToolTipUI
{
	[SerializeField]
	Prefab remainingTimePrefab;

	[SerializeField]
	GameObject remainingTimePosition;

	RemainingTime remainingTime;

	public RemainingTime RemainingTime
	{
		get
		{
			return remainingTime;
		}
	}

	public void Initialize(RemainingCounter counter, Transform target,
						   Action<int, Action<int, Vector3>> onDiamondUsed = null)
	{
		base.Initialize(target, new Vector3(0, -40, 0));

		remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTime");
		Util.Reparent(remainingTimePosition, remainingTime.gameObject);
		remainingTime.Initialize(counter);
		remainingTime.OnCrystalUsed = onDiamondUsed;

		CalcBounds();
	}
}
