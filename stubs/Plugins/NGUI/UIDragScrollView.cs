// Stand-in for NGUI's UIDragScrollView: hands presses on its object to the scroll view it lies in.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	[SerializeField] UIScrollView mScroll;

	/// <summary>
	/// The scroll view to drag: the closest one above this object unless one is given.
	/// </summary>
	public UIScrollView scrollView
	{
		get
		{
			if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(transform);
			return mScroll;
		}
		set { mScroll = value; }
	}

	void OnPress(bool pressed)
	{
		if (enabled && scrollView != null) scrollView.Press(pressed);
	}
}
