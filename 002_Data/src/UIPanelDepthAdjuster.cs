/*
 * On Awake, takes the next unused depth and starting render queue from BaseUI and switches the
 * panel to start-at render queue mode, so its queue begins at that value instead of being assigned
 * automatically.
 */
using UnityEngine;

/// <summary>
/// UIPanel の depth を他の UI と被らないようにセットするスクリプト.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIPanelDepthAdjuster : MonoBehaviour {

	private const int defaultRenderQueue = 3000;
	private const int incrementRenderQueue = 100;
	
	void Awake()
	{
		UIPanel panel = GetComponent<UIPanel>();
		panel.depth = BaseUI.NextUnusedPanelDepth();
		panel.renderQueue = UIPanel.RenderQueue.StartAt;
		panel.startingRenderQueue = BaseUI.NextUnusedRenderQueue();
	}
}
