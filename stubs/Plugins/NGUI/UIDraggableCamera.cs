// Stand-in for NGUI's UIDraggableCamera: a camera that moves when the UI under it is dragged.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>
	/// Moves the camera against the drag, so that what is under the finger follows it.
	/// </summary>
	internal void Drag(Vector2 delta)
	{
		transform.localPosition -= (Vector3)delta;
	}
}
