// Stand-in for NGUI's UIRoot: the top of the NGUI hierarchy; it reports the virtual screen height the UI is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	int mHeight = 640;

	/// <summary>
	/// The height of the screen in UI units; the root here keeps one fixed height.
	/// </summary>
	public int activeHeight { get { return mHeight; } }
}
