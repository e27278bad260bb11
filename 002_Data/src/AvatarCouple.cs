/*
 * Pairs a husband and a wife avatar, and MaxAge gives the older one's age.
 */
using UnityEngine;

public class AvatarCouple {
	public AvatarModel husband;
	public AvatarModel wife;
	public int MaxAge { get { return Mathf.Max(husband.Age, wife.Age); } }
}
