using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hierarchy and text helpers for GameObjects and NGUI labels; also usable as extension methods.
/// </summary>
public static class Util
{
	/// <summary>
	/// Destroys every child of the parent; the children leave the parent at once, so a grid
	/// repositioned in the same frame no longer counts them.
	/// </summary>
	public static void DeleteAllChildren(this Transform parent)
	{
		var children = new List<Transform>();
		foreach (Transform child in parent)
		{
			children.Add(child);
		}
		parent.DetachChildren();
		foreach (var child in children)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Moves every child of from under to, keeping their local position, rotation and scale.
	/// </summary>
	public static void ChangeParentAllChildren(Transform from, Transform to)
	{
		var children = new List<Transform>();
		foreach (Transform child in from)
		{
			children.Add(child);
		}
		foreach (var child in children)
		{
			child.SetParent(to, false);
		}
	}

	/// <summary>
	/// Instantiates the prefab (a GameObject, a component of one, or a Prefab) under the parent.
	/// </summary>
	public static GameObject InstantiateTo(this GameObject parent, UnityEngine.Object prefab)
	{
		var original = prefab is Component ? ((Component)prefab).gameObject : (GameObject)prefab;
		var obj = (GameObject)UnityEngine.Object.Instantiate(original);
		Reparent(parent, obj);
		return obj;
	}

	public static T InstantiateTo<T>(this GameObject parent, UnityEngine.Object prefab) where T : Component
	{
		return InstantiateTo(parent, prefab).GetComponent<T>();
	}

	public static T InstantiateTo<T>(this GameObject parent, T prefab) where T : Component
	{
		return InstantiateTo(parent, prefab.gameObject).GetComponent<T>();
	}

	/// <summary>
	/// Puts the child under the parent at the parent's origin, unrotated and unscaled.
	/// </summary>
	public static void Reparent(GameObject parent, GameObject child)
	{
		Reparent(parent.transform, child.transform);
	}

	public static void Reparent(Transform parent, Transform child)
	{
		child.parent = parent;
		Normalize(child);
	}

	public static void Normalize(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Calls action on root and on every GameObject below it, active or not.
	/// </summary>
	public static void ScanTree(GameObject root, Action<GameObject> action)
	{
		action(root);
		foreach (Transform child in root.transform)
		{
			ScanTree(child.gameObject, action);
		}
	}

	/// <summary>
	/// Every T on root and below it, active or not.
	/// </summary>
	public static List<T> GetAllComponents<T>(this GameObject root) where T : Component
	{
		var list = new List<T>();
		ScanTree(root, g => list.AddRange(g.GetComponents<T>()));
		return list;
	}

	/// <summary>
	/// The colour as six hex digits, "RRGGBB", as NGUI's BBCode reads it.
	/// </summary>
	public static string ConvertToColorCode(Color color)
	{
		return string.Format("{0:X2}{1:X2}{2:X2}", ToByte(color.r), ToByte(color.g), ToByte(color.b));
	}

	/// <summary>
	/// The NGUI colour tag "[RRGGBB]" that colours the text after it.
	/// </summary>
	public static string GetColorBBCode(Color color)
	{
		return "[" + ConvertToColorCode(color) + "]";
	}

	/// <summary>
	/// The text in the colour: "[RRGGBB]text[-]".
	/// </summary>
	public static string FormatTextColorBBCode(string text, Color color)
	{
		return GetColorBBCode(color) + text + "[-]";
	}

	private static int ToByte(float value)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(value) * 255f);
	}
}
