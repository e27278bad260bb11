/*
 * Button handler that asks IngameController to move to DNA manipulation.
 */
using UnityEngine;

public class DebugButtonAvatarEditor : MonoBehaviour
{
	public void OnMoveToDNAManipulate(){
		IngameController.Instance.MoveDNAManipulate ();
	}
}
