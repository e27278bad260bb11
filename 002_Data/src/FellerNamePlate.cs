/*
 * Places a plate at a target plus an offset, shows the name through a localized format and exposes
 * an effect prefab.
 */
using UnityEngine;

public class FellerNamePlate : MessagePlate
{
	[SerializeField]
	private Prefab collectEffect;

	public Prefab CollectEffect { get { return collectEffect; } }

	public void Initialize(GameObject target, Vector3 offset, string name)
	{
		Initialize (target.transform, offset);
		label.text = Localization.Format ("FellerNamePlate.UserName", name);
	}
}
