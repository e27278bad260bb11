/*
 * Runs a timed bonus window for one parade avatar. After a cheer, a random draw may open the
 * window, which shows a tappable icon for a set number of seconds. A tap (Cheer) or the timeout
 * closes it again. The chance and duration come from the avatar's ability through
 * ParadeMemberModel, so Initialize must run before DrawLots. The bonusEnabled flag is the shared
 * state: Validate sets it, Invalidate clears it, and Enabled reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParadeCheerBonusChance : MonoBehaviour
{
	[SerializeField]
	private Animator icon;
	[SerializeField]
	private Collider2D tapCollider;
	[SerializeField]
	private GameObject effect;

	private AvatarControl control;
	private bool bonusEnabled;
	private float percent;
	private float seconds;

	public bool Enabled { get { return bonusEnabled; } }
	public ParadeCheerController CheerController { get { return control.GetComponent<ParadeCheerController> (); } }

	public void Initialize (AvatarControl control)
	{
		var model = control.ModelData;
		this.control = control;
		this.bonusEnabled = false;
		this.percent = ParadeMemberModel.PercentOfBonusChance (model.ability);
		this.seconds = ParadeMemberModel.SecondsOfBonusChance (model.ability);
	}

	void OnDestroy ()
	{
		Invalidate ();
	}

	public void DrawLots ()
	{
		if (Enabled) {
			return;
		}
		// Both float bounds of Random.Range are inclusive. With percent 30, any roll from 0 to 30
		// opens the window, about three draws in ten.
		if (Random.Range (0f, 100f) <= percent) {
			// Started by name so that Invalidate can stop the pending timeout with
			// StopCoroutine("Validate").
			StartCoroutine ("Validate");
		}
	}

	
	IEnumerator Validate ()
	{
		bonusEnabled = true;
		icon.gameObject.SetActive (true);
        tapCollider.SetEnabled (true);

		// Passing true includes inactive children. Each sprite gets the avatar's OrderInLayer, so
		// the icon draws at the avatar's depth.
		foreach (var spr in icon.gameObject.GetComponentsInChildren<SpriteRenderer> (true)) {
			spr.sortingOrder = control.OrderInLayer;
		}
		yield return new WaitForSeconds (seconds);
		Invalidate ();
	}

	public void Cheer ()
	{
		Invalidate ();
		StartCoroutine (Effect ());
	}

	IEnumerator Effect ()
	{
		effect.gameObject.SetActive (true);

		var particleSystems = new List<ParticleSystem>(effect.GetComponentsInChildren<ParticleSystem>());

		// Waits one frame at a time until every particle system under the effect has finished
		// before hiding it.
		while (particleSystems.Exists(p => p.IsAlive())) {
			yield return null;
		}
		effect.gameObject.SetActive (false);
	}

	public void Invalidate ()
	{
		StopCoroutine ("Validate");
		bonusEnabled = false;
		icon.gameObject.SetActive (false);
        tapCollider.SetEnabled (false);
	}
}
