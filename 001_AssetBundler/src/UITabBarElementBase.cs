/*
 * Contract shared by the full and tiny tab elements. Icon and badge may be null, and Initialize
 * supplies the click callback.
 */
using System;
using UnityEngine;

public abstract class UITabBarElementBase : MonoBehaviour
{
	public abstract UITabIcon OptionalIcon { get; }
	public abstract Badge OptionalBadge { get; }
	public abstract bool Selected { get; set; }
	public abstract UIButton Button { get; }

	public abstract void Initialize(Action<UITabBarElementBase> onClick);
}
