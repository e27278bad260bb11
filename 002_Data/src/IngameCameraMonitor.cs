/*
 * OnGUI hook, also run in edit mode, that proceeds only when show is set and an IngameCamera
 * exists during play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class IngameCameraMonitor : MonoBehaviour
{
	public bool show = false;

	public void OnGUI()
	{
		if(show == false) return;
		if(!Application.isPlaying || !IngameCamera.Exist) return;
	}
}
