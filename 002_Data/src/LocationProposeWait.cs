/*
 * Shows the localized matching text with a gray spinner at its anchor as soon as the object wakes.
 */
using UnityEngine;
using SocketIO;
using UniRx;
using UniPromise;

using Random = UnityEngine.Random;

public class LocationProposeWait : MonoBehaviour
{
	[SerializeField]
	private GameObject loadingIconPos;

	[SerializeField]
	private UILabel label;


	void Awake()
	{
		label.text = Localization.Get("LocationWaitPanel.Matching");
		LoadingIcon.InstantiateTo(loadingIconPos, true, LoadingIcon.Type.Gray);
	}

}
