/*
 * Gives callers two finish hooks: one destroys this object, the other only invokes
 * onDestroyDeadTree if it is set.
 */
using UnityEngine;
using System;

public class AnimationControl : MonoBehaviour
{
	public Action onDestroyDeadTree;

	public void FinishAndDestory()
	{
		Destroy(gameObject);
	}

	public void FinishAndDestoryDeadTree()
	{
		if (onDestroyDeadTree != null) 
		{
			onDestroyDeadTree();
		}
	}
}
