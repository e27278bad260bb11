/*
 * A singleton behaviour with a Visible flag and tag-based Begin and End calls.
 */
using UnityEngine;

public class IntervalLogger : SingletonBehaviour<IntervalLogger>
{
	public bool Visible { get; set; }

	public void Begin(string tag) { }
	public void End(string tag) { }
}
