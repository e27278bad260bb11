using UnityEngine;

/// <summary>
/// Transform search called as an extension method, beside TransformExtension.
/// </summary>
public static class TransformFindExtension
{
	/// <summary>
	/// Searches the whole hierarchy below the transform, depth first, for a child with the name;
	/// null when there is none. The transform itself is not matched.
	/// </summary>
	public static Transform FindInChildren(this Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child;
			}
			var found = child.FindInChildren(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
