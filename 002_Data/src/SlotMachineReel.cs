/*
 * Animates the reel. Update runs only while a spin is in progress: it integrates velocity, scrolls
 * the cells down, adds new cells at the top, and returns cells at the bottom to the pool. Play
 * chains coroutines: accelerate for topSpeedSeconds, wait until the target lines up with a
 * computed brake offset, slow to minVelocity, coast until the target cell reaches y ≤ 0, then
 * bounce to rest. Cells repeat the order of remainPrizeIds, and lastIndex tracks the top cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotMachineReel : MonoBehaviour
{
	public enum PlayType
	{
		Paid,
		Free
	}

	private enum Phase
	{
		Stop,
		Playing,
		Landing
	}

	/// <summary>
	/// Cells are spaced 140 units apart, and 70 is used below as half a cell.
	/// </summary>
	private const int ReelHeight = 140;

	[SerializeField]
	private float maxVelocity = 1500f;

	[SerializeField]
	private float minVelocity = 200f;

	[SerializeField]
	private float upAccelerate = 1200f;

	[SerializeField]
	private float downAccelerate = 300f;

	[SerializeField]
	private float topSpeedSeconds = 2f;

	[SerializeField]
	private int landingFactor = 2;

	private EvtSlotMachine evtSlotMachine;

	[SerializeField]
	private Animator leverAnimator;

	[SerializeField]
	private GameObject prizeGrid;

	[SerializeField]
	private SlotMachinePrizePool pool;

	[SerializeField]
	private Transform reelTop;

	[SerializeField]
	private Transform reelBottom;

	[SerializeField]
	private UISprite[] grayoutSprites;

	[SerializeField]
	private GameObject lightObject;

	[SerializeField]
	private UILabel completedLabel;

	[SerializeField]
	private string leverSound;

	[SerializeField]
	private string spinSound;

	[SerializeField]
	private string stopSound;

	private Dictionary<int, EvtSlotMachinePrize> evtPrizes = new Dictionary<int, EvtSlotMachinePrize>();

	/// <summary>
	/// Defines the cyclic order in which cells enter at the top; the won id is removed after each
	/// spin.
	/// </summary>
	private List<int> remainPrizeIds = new List<int>();

	/// <summary>
	/// Ordered from bottom to top; index 0 is the lowest cell on screen.
	/// </summary>
	private List<SlotMachinePrize> displayingPrizes = new List<SlotMachinePrize>();

	/// <summary>
	/// Index in remainPrizeIds of the topmost displayed cell.
	/// </summary>
	private int lastIndex;

	private int targetPrizeId;

	private Phase phase;

	private SlotMachinePrize stopTarget;

	private float velocity;

	private float acceleration;

	private void Awake()
	{
		// Keeps Update from moving cells until Acceleration enables the component.
		base.enabled = false;
	}

	public void Initialize(SlotMachineModel slotMachine)
	{
		evtSlotMachine = slotMachine.Evt;
		evtPrizes.Clear();
		remainPrizeIds.Clear();
		// Cells from an earlier setup go back to the pool before the lists are rebuilt.
		foreach (SlotMachinePrize displayingPrize in displayingPrizes)
		{
			pool.Return(displayingPrize);
		}
		displayingPrizes.Clear();
		lastIndex = 0;
		if (!slotMachine.ExistsPrize)
		{
			return;
		}
		foreach (int remainPrizeId in slotMachine.RemainPrizeIds)
		{
			EvtSlotMachinePrize evtSlotMachinePrize = evtSlotMachine.FindPrize(remainPrizeId);
			evtPrizes.Add(remainPrizeId, evtSlotMachinePrize);
			remainPrizeIds.Add(remainPrizeId);
			pool.Prepare(evtSlotMachinePrize);
		}
		// Fills the reel: the first cell (the last id) goes at y = -140, then ids wrap from 0
		// upward in 140-unit steps until the top cell is within half a cell of reelTop.
		while (UpdateNextPrize())
		{
		}
	}

	public void Play(int evtSlotMachinePrizeId, PlayType type, Action onStop)
	{
		// In both early returns onStop is never called.
		if (phase != Phase.Stop)
		{
			return;
		}
		if (remainPrizeIds.Count == 0)
		{
			return;
		}
		targetPrizeId = evtSlotMachinePrizeId;
		SingletonBehaviour<SoundManager>.Instance.PlaySound(leverSound);
		switch (type)
		{
		case PlayType.Paid:
			leverAnimator.SetTrigger("PullRed");
			break;
		case PlayType.Free:
			leverAnimator.SetTrigger("PullBlue");
			break;
		}
		StartCoroutine(Playing(onStop));
	}

	public void Grayout(bool gray)
	{
		foreach (UISprite uISprite in grayoutSprites)
		{
			if (gray)
			{
				TweenColor.Begin(uISprite.gameObject, 0.2f, Color.gray);
			}
			else
			{
				TweenColor.Begin(uISprite.gameObject, 0.2f, Color.white);
			}
		}
		lightObject.SetActive(!gray);
	}

	public void SetCompleteView(bool active)
	{
		completedLabel.gameObject.SetActive(active);
		prizeGrid.SetActive(!active);
	}

	public void UpdateView()
	{
		if (stopTarget != null)
		{
			stopTarget.GetIconEnable = true;
		}
	}

	private IEnumerator Playing(Action onStop)
	{
		stopTarget = null;
		phase = Phase.Playing;
		yield return StartCoroutine(Acceleration());
		yield return StartCoroutine(WaitForBrakePoint());
		yield return StartCoroutine(Deceleration());
		phase = Phase.Landing;
		yield return StartCoroutine(Landing());
		yield return StartCoroutine(StopAndBound());
		onStop();
		// The id is removed only after onStop, and cells already on screen stay until they scroll
		// out.
		remainPrizeIds.Remove(targetPrizeId);
		phase = Phase.Stop;
	}

	private void TranslatePrizePosition(float y)
	{
		foreach (SlotMachinePrize displayingPrize in displayingPrizes)
		{
			Vector3 localPosition = displayingPrize.transform.localPosition;
			localPosition.y += y;
			displayingPrize.transform.localPosition = localPosition;
		}
	}

	private IEnumerator Acceleration()
	{
		velocity = 0f;
		acceleration = upAccelerate;
		base.enabled = true;
		yield return new WaitForSeconds(topSpeedSeconds);
	}

	private IEnumerator WaitForBrakePoint()
	{
		// Average speed times the time to slow from max to min. With the defaults: 850 × (1300 /
		// 300) ≈ 3683 units, so downCount = 26 + 2 = 28; with 10 remaining prizes, brakeIndex = 8.
		float downDistance = (maxVelocity + minVelocity) / 2f * (maxVelocity - minVelocity) / downAccelerate;
		int downCount = (int)(downDistance / 140f) + landingFactor;
		int brakeIndex = downCount % remainPrizeIds.Count;
		while (true)
		{
			// Polled each frame until the id brakeIndex places ahead of the top cell, cyclically,
			// is the target.
			int index = (lastIndex + brakeIndex) % remainPrizeIds.Count;
			if (remainPrizeIds[index] == targetPrizeId)
			{
				break;
			}
			yield return null;
		}
	}

	private IEnumerator Deceleration()
	{
		acceleration = 0f - downAccelerate;
		while (velocity > minVelocity)
		{
			yield return null;
		}
	}

	private IEnumerator Landing()
	{
		// Coasts at the speed left after deceleration; AddPrize sets stopTarget during this phase.
		acceleration = 0f;
		while (true)
		{
			// Only a target cell added during Landing counts, so earlier copies of the target pass
			// by.
			if (stopTarget != null && stopTarget.transform.localPosition.y <= 0f)
			{
				break;
			}
			yield return null;
		}
	}

	private IEnumerator StopAndBound()
	{
		SingletonBehaviour<SoundManager>.Instance.PlaySound(stopSound);
		float magnitude = Mathf.Abs(velocity);
		while (true)
		{
			Vector3 localPosition = stopTarget.transform.localPosition;
			// Positive velocity moves cells down. Each time the target is at or below 0 while
			// moving down, it snaps to 0, reverses at 70% of its speed (never more than the last
			// magnitude), and is pulled back by acceleration 1000. Starting at 200, the magnitudes
			// run 140, 98, 68.6 and so on, and the loop ends after the one that falls below 5.
			if (localPosition.y <= 0f && velocity >= 0f)
			{
				acceleration = 1000f;
				velocity = -0.7f * Mathf.Clamp(velocity, 0f, magnitude);
				magnitude = Mathf.Abs(velocity);
				TranslatePrizePosition(0f - stopTarget.transform.localPosition.y);
				if (magnitude < 5f)
				{
					break;
				}
			}
			yield return null;
		}
		velocity = 0f;
		acceleration = 0f;
		base.enabled = false;
	}

	private void AddPrize(int index, Vector3 pos)
	{
		int id = remainPrizeIds[index];
		SlotMachinePrize slotMachinePrize = pool.Require(evtPrizes[id], prizeGrid);
		slotMachinePrize.transform.localPosition = pos;
		displayingPrizes.Add(slotMachinePrize);
		// The initial fill in Initialize runs in Stop phase, so it is silent; each cell entering
		// during a spin plays the spin sound.
		if (phase != Phase.Stop)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(spinSound);
		}
		if (phase == Phase.Landing && stopTarget == null && id == targetPrizeId)
		{
			stopTarget = slotMachinePrize;
		}
	}

	private bool UpdateNextPrize()
	{
		if (displayingPrizes.Count == 0)
		{
			lastIndex = remainPrizeIds.Count - 1;
			AddPrize(lastIndex, new Vector3(0f, -140f, 0f));
			return true;
		}
		SlotMachinePrize slotMachinePrize = displayingPrizes[displayingPrizes.Count - 1];
		Vector3 localPosition = slotMachinePrize.transform.localPosition;
		// A new cell is added once the top cell's upper edge (y + 70) drops below reelTop.
		if (localPosition.y + 70f < reelTop.localPosition.y)
		{
			lastIndex = (lastIndex + 1) % remainPrizeIds.Count;
			AddPrize(lastIndex, new Vector3(0f, slotMachinePrize.transform.localPosition.y + 140f, 0f));
			return true;
		}
		return false;
	}

	private void UpdateBottomPrize()
	{
		if (displayingPrizes.Count != 0)
		{
			SlotMachinePrize slotMachinePrize = displayingPrizes[0];
			Vector3 localPosition = slotMachinePrize.transform.localPosition;
			// At most one bottom cell is returned per frame, once its upper edge is below
			// reelBottom.
			if (localPosition.y + 70f < reelBottom.localPosition.y)
			{
				pool.Return(slotMachinePrize);
				displayingPrizes.Remove(slotMachinePrize);
			}
		}
	}

	private void Update()
	{
		// Speed is clamped to ±maxVelocity; cells move down by velocity × deltaTime.
		velocity = Mathf.Clamp(velocity + acceleration * Time.deltaTime, -1f * maxVelocity, maxVelocity);
		TranslatePrizePosition(-1f * velocity * Time.deltaTime);
		UpdateNextPrize();
		UpdateBottomPrize();
	}
}
