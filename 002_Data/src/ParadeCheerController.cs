/*
 * Handles cheers for one parade avatar. Each accepted cheer adds points to the noble, plays the
 * cheer pose and a random sound, then blocks further cheers for 0.8 seconds before drawing for a
 * bonus chance. Initialize must run after Awake and before any cheer, because it sets the noble
 * and spawns the bonus-chance child that every other method uses. While the bonus window is open,
 * Cheer returns 0 and only BonusCheer scores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(AvatarControl))]
public class ParadeCheerController : MonoBehaviour
{
	private const float WaitSeconds = 0.8f;

	private int cheerPoint;
	private int bonusCheerPoint;
	private bool cheerEnable = true;

	private AvatarControl control;
	private ParadeNobleModel noble;
	private ParadeCheerBonusChance bonusChance;

	#region UnityEvents

	void Awake ()
	{
		this.control = GetComponent<AvatarControl> ();
	}

	#endregion

	public void Initialize (ParadeNobleModel noble)
	{
		this.noble = noble;

        var model = control.ModelData;
        // Point values come from the avatar's ability, read once here.
        cheerPoint = ParadeMemberModel.CheerPoint( model.ability);
        bonusCheerPoint = ParadeMemberModel.BonusCheerPoint( model.ability);

		control.SetDirection (false, true);
		control.ParadeStatusWait ();

		var prefab = SharedPrefab.Find ("ParadeCheerBonusChance");
		// The bonus-chance object is a child of the avatar, so OnDestroy destroys it explicitly.
		bonusChance = prefab.InstantiateTo<ParadeCheerBonusChance> (control.transform);
		bonusChance.Initialize (control);
	}

	void OnDestroy ()
	{
		if (bonusChance.gameObject != null) {
			GameObject.Destroy (bonusChance.gameObject);
		}
	}

	public int Cheer ()
	{
		if (!cheerEnable) {
			return 0;
		}
		if (bonusChance.Enabled) {
			return 0;
		}
		noble.Cheer (cheerPoint);
		StartCoroutine (CheerAction ());
		return cheerPoint;
	}

	public int BonusCheer ()
	{
		if (!bonusChance.Enabled) {
			return 0;
		}
		noble.Cheer (bonusCheerPoint);
		bonusChance.Cheer ();
		StartCoroutine (CheerAction ());

		return bonusCheerPoint;
	}

	IEnumerator CheerAction ()
	{
		// Cheer returns 0 until this flag is reset after the wait.
		cheerEnable = false;

		control.ParadeCheer ();

		PlayCheerSound ();

		yield return new WaitForSeconds (WaitSeconds);

		cheerEnable = true;
		control.ParadeStatusWait ();

		// The draw happens only after the pose returns to waiting, so a new bonus window opens
		// between cheers.
		bonusChance.DrawLots ();
	}

	private void PlayCheerSound()
	{
		// No sound plays while the window is open. After BonusCheer, bonusChance.Cheer has already
		// closed the window, so its sound still plays.
		if (bonusChance.Enabled) {
			return;
		}

		var seList = new List<string>()
		{
			"se_parade1", 
			"se_parade2", 
			"se_parade3", 
			"se_parade4", 
			"se_parade6",
		};

		SingletonBehaviour<SoundManager>.Instance.PlaySound(seList.Sample(), 0);
	}

	public void InvalidateBonusChance ()
	{
		bonusChance.Invalidate ();
	}
}
