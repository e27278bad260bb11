/*
 * Holds an inspector-set list of sprite renderers and exposes it as extra background sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeDeadWood : MonoBehaviour
{
	[SerializeField] List<SpriteRenderer> bgSprites = new List<SpriteRenderer>();

	public List<SpriteRenderer> AdditionalBgSprites { get { return bgSprites; } }
}
