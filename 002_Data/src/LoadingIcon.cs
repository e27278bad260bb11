/*
 * Creates a loading spinner prefab under a parent, raises its panel depth above the nearest
 * enclosing UI and tints all its sprites by type. Callers keep the returned instance and remove it
 * with Destroy.
 */
using System;
using UnityEngine;

/// <summary>
/// NGUIのコンポーネント保持していないローディング用UIのプレハブをDepthを調整して呼ぶクラス
/// </summary>
public class LoadingIcon : MonoBehaviour
{
	public enum Type
	{
		Default,
		Gray,
	}

	[Serializable]
	public class TypeColor
	{
		public Type type;
		public Color tintColor;
	}

	private int Depth
	{
		get { return this.panel.depth; }
		set { this.panel.depth = value; }
	}

	private int RenderQueue
	{
		set
		{
			// Switching the panel to StartAt makes it use startingRenderQueue instead of an
			// automatic queue.
			this.panel.renderQueue = UIPanel.RenderQueue.StartAt;
			this.panel.startingRenderQueue = value;
		}
	}

	private Color TintColor
	{
		set
		{
			foreach (UISprite sprite in Util.GetAllComponents<UISprite>(gameObject)) {
				sprite.color = value;
			}
		}
	}

	[SerializeField] UIPanel panel;
	[SerializeField] TypeColor[] typeColors;

	public static LoadingIcon InstantiateTo(GameObject parent, bool isMini = false, Type type = Type.Default)
	{
		string loadingIconKey = isMini ? "LoadingIconMini" : "LoadingIcon";
		LoadingIcon loadingIcon = Util.InstantiateTo<LoadingIcon>(parent, SharedPrefab.Find(loadingIconKey));
		loadingIcon.Depth = loadingIcon.AdjustDepth();
		// typeColors must hold an entry for the requested type, because Array.Find returns null
		// otherwise.
		loadingIcon.TintColor = Array.Find(loadingIcon.typeColors, c => c.type == type).tintColor;
		return loadingIcon;
	}

	public static LoadingIcon InstantiateTo(Transform parent, bool isMini = false, Type type = Type.Default)
	{
		return InstantiateTo(parent.gameObject, isMini, type);
	}

	/// <summary>
	/// Searches upward for a WindowUI, then a BaseUI, then a UIPanel, and returns that one's top
	/// depth plus adjust. For example, a window whose MaxDepth is 7 gives 8. If none is found, the
	/// panel keeps its current depth.
	/// </summary>
	private int AdjustDepth(int adjust = 1)
	{
		WindowUI window = NGUITools.FindInParents<WindowUI>(this.gameObject);
		if (window != null) {
			return window.MaxDepth + adjust;
		}

		BaseUI ui = NGUITools.FindInParents<BaseUI>(this.gameObject);
		if (ui != null) {
			return ui.MaxDepth + adjust;
		}

		UIPanel p = NGUITools.FindInParents<UIPanel>(this.gameObject);
		if (p != null) {
			return p.depth + adjust;
		}

		return Depth;
	}

	public void Destroy()
	{
		// Unity's null comparison makes a call after destruction return here.
		if (this.gameObject == null) {
			return;
		}

		UnityEngine.Object.Destroy(this.gameObject);
	}
}
