/*
 * Adds a boat object to an exploration facility, which carries exploring avatars out and brings
 * them back. RestoreSlots creates the boat once, hides it and, when no exploration is running,
 * sends it back. After restoration, a started exploration waits until every avatar has entered the
 * boat before playing the departure sound and departing. Completion waits until the boat is idle,
 * plays the arrival sound, sends the boat back, waits again, and only then runs the base
 * completion. At home, a tap while the boat is heading back shows a notice instead of the base
 * handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SeaFacility : ExplorationFacility
{
	/// <summary>	オブジェクト側で使うプレハブ	</summary>
	[SerializeField]
	private Prefab boatPrefab;

	/// <summary>	オブジェクト用に使うデータ	</summary>
	private Boat boat;
	/// <summary>
	/// Set at the end of RestoreSlots; ExplorationStarted starts the departure wait only once this
	/// is true.
	/// </summary>
	private bool isResored = false;

	[SerializeField]
	private string arrivedSe = string.Empty;
	[SerializeField]
	private string departureSe = string.Empty;

	// ----------------------------------------------------------------------------------------

	protected override void RestoreSlots()
	{
		base.RestoreSlots();

		if(boat == null)
		{
			boat = SingletonBehaviour<FarmRoot>.Instance.Instantiate<Boat>(boatPrefab);
			boat.OnTapped = OnTap;
		}

		// 探索中
		boat.gameObject.SetActive(false);
		if(!IsExploring)
		{
			// Back receives true while the game is still loading or a layout edit target exists,
			// and false otherwise.
			if(!IngameController.Instance.Loaded)
			{
				boat.Back(true);
			}
			else if(IngameController.Layout.EditTarget != null)
			{
				boat.Back(true);
			}
			else
			{
				boat.Back(false);
			}
		}

		isResored = true;
	}

	public override void OnTap(bool isHome)
	{
		if(!isHome)
		{
			base.OnTap(false);
			return;
		}

		if (boat.CurrentState == Boat.State.Back) {
			NoticeFieldMessage(Localization.Get("SeaFacility.Notice.MovingBoat"));
			this.PlayTapAnimation();
		}
		else {
			base.OnTap(isHome);
		}
	}

	protected override void ExplorationStarted()
	{
		base.ExplorationStarted();
		if(isResored)
		{
			StartCoroutine(WaitForAvatarArrival());
		}
	}

	/// <summary>	スロットの探索終了	</summary>
	public override void CompleteSlots()
	{
		// An idle boat completes at once; otherwise completion waits for the boat's return.
		if (boat.CurrentState == Boat.State.Idle) { base.CompleteSlots(); }
		else { StartCoroutine(WaitForBoatArrival()); }
	}

	/// <summary>
	/// 船の帰還完了の待ち受け
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitForBoatArrival()
	{
		while (boat.CurrentState != Boat.State.Idle) { yield return null; }

		if(arrivedSe != string.Empty)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(arrivedSe,0);
		}
		boat.Back(false);

		while (boat.CurrentState != Boat.State.Idle) { yield return null; }
		OnBoatArrived();
	}

	/// <summary>
	/// 船に帰還したので、探索終了処理する
	/// </summary>
	private void OnBoatArrived()
	{
		base.CompleteSlots();
	}

	/// <summary>
	/// アバターの到着処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitForAvatarArrival()
	{
		while (AvatarControls.Exists(a => !a.EnteredBoat())) { yield return null; }
		// Departure is skipped when there are no explorers or the first explorer is already
		// returning.
		if (this.Model.explorers.Count <= 0 || this.Model.explorers[0].IsReturn) { yield break; }

		OnAllAvatarArrived();
	}

	
	/// <summary>
	/// アバターも船に帰還済
	/// </summary>
	private void OnAllAvatarArrived()
	{
		if(departureSe != string.Empty)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(departureSe,0);
		}
		boat.Departure();
	}

	/// <summary>
	/// The boat is instantiated separately through FarmRoot, so it is destroyed along with this
	/// facility.
	/// </summary>
	void OnDestroy()
	{
		if(boat != null && boat.gameObject != null)
		{
			Destroy(boat.gameObject);
		}
	}
}
