// Stand-in for NGUI's UICenterOnChild: scrolls the scroll view above it so that a chosen child sits in the middle of the view, and reports it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	/// <summary>
	/// Scrolls at once so that the target is at the centre of the view, on the axes the view moves along,
	/// then calls onCenter with it.
	/// </summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		var scrollView = NGUITools.FindInParents<UIScrollView>(transform);
		if (scrollView != null && scrollView.panel != null)
		{
			var panel = scrollView.panel;
			var clip = panel.finalClipRegion;
			var p = panel.cachedTransform.InverseTransformPoint(target.position);
			var offset = new Vector3(clip.x - p.x, clip.y - p.y, 0f);
			if (scrollView.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			if (scrollView.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
			scrollView.MoveRelative(offset);
		}

		if (onCenter != null) onCenter(target.gameObject);
	}
}
