/*
 * Draws text as hidden child TextMesh objects built from one serializable Style. ApplyStyle
 * destroys the children from the previous build and, when a font is set, adds the main text plus
 * effect-colored copies offset around it, then raises onApply. The properties only edit the style,
 * so changes appear after the next ApplyStyle; Awake makes the first call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StyledText : MonoBehaviour
{
	public Action onApply;

	[SerializeField]
	List<TextMesh> textMeshes = new List<TextMesh>();

	public List<TextMesh> textMeshList
	{
		get { return textMeshes; }
	}

	public enum Alignment
	{
		Center,
		Left,
		Right
	}

	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8
	}

	#region Style

	/// <summary>
	/// Settings shared by every generated TextMesh; size is the local box used to place left- or
	/// right-aligned text.
	/// </summary>
	[System.Serializable]
	public class Style
	{
		public Font font;
		public int fontSize = 12;
		public FontStyle fontStyle;

		public string text = string.Empty;
		public float lineSpacing = 0.6f;
		public Vector2 size = new Vector2(120f, 20f);

		public Alignment alignment = Alignment.Center;

		public Effect effectStyle = Effect.None;
		public Color effectColor = Color.black;
		public Vector2 effectDistance = Vector2.one;

		public Color color = Color.white;

		/// <summary>
		/// Copies each field so effect layers can be recolored without touching the main style.
		/// </summary>
		public Style(Style style)
		{
			font = style.font;
			fontSize = style.fontSize;
			fontStyle = style.fontStyle;

			text = style.text;
			lineSpacing = style.lineSpacing;
			size = style.size;

			alignment = style.alignment;

			effectStyle = style.effectStyle;
			effectColor = style.effectColor;
			effectDistance = style.effectDistance;

			color = style.color;
		}

		public Style()
		{
		}
	}

	[SerializeField]
	Style style = new Style();

	public Font font
	{
		get { return style.font; }
		set { style.font = value; }
	}

	public int fontSize
	{
		get { return style.fontSize; }
		set { style.fontSize = value; }
	}

	public FontStyle fontStyle
	{
		get { return style.fontStyle; }
		set { style.fontStyle = value; }
	}

	public string text
	{
		get { return style.text; }
		set { style.text = value; }
	}

	public float lineSpacing
	{
		get { return style.lineSpacing; }
		set { style.lineSpacing = value; }
	}

	public float width
	{
		get { return style.size.x; }
		set { style.size.x = value; }
	}

	public float height
	{
		get { return style.size.y; }
		set { style.size.y = value; }
	}

	/// <summary>
	/// Box centered on the local origin; e.g. size (120, 20) spans x -60..60 and y -10..10.
	/// </summary>
	public Rect bounce
	{
		get
		{
			var halfSize = 0.5f * style.size;
			return new Rect(-halfSize.x, -halfSize.y, style.size.x, style.size.y);
		}
	}

	public Alignment alignment
	{
		get { return style.alignment; }
		set { style.alignment = value; }
	}

	public Effect effectStyle
	{
		get { return style.effectStyle; }
		set { style.effectStyle = value; }
	}

	public Color effectColor
	{
		get { return style.effectColor; }
		set { style.effectColor = value; }
	}

	public Vector2 effectDistance
	{
		get { return style.effectDistance; }
		set { style.effectDistance = value; }
	}

	public Color color
	{
		get { return style.color; }
		set { style.color = value; }
	}

	#endregion
	
	void Awake()
	{
		ApplyStyle();
	}

	[ContextMenu("Apply Style")]
	public void ApplyStyle()
	{
		// Immediate destruction lets repeated calls, including from the context menu in the
		// editor, replace earlier children instead of stacking duplicates.
		foreach (var textMesh in textMeshes)
		{
			DestroyImmediate(textMesh.gameObject);
		}

		textMeshes.Clear();

		// With no font nothing is built and onApply is not raised.
		if (style.font == null)
		{
			return;
		}

		var mainPos = Vector3.zero;

		// Left or right alignment places the main text on that edge of the box; e.g. width 120
		// with Left gives x = -60.
		if (style.alignment != Alignment.Center)
		{
			var rect = bounce;
			mainPos = new Vector3(style.alignment == Alignment.Left ? rect.xMin : rect.xMax, 0f);
		}

		AddText("mainText", style, mainPos);

		if (style.effectStyle != Effect.None)
		{
			var styleCopy = new Style(style);
			styleCopy.color = style.effectColor;
			float x = style.effectDistance.x;
			float y = style.effectDistance.y;
			// Effect copies sit 0.1 along local z from the main text.
			float offsetZ = 0.1f;

			// Every effect gets this bottom-right copy, and Shadow stops here; e.g. distance (1,
			// 1) places it at (1, -1, 0.1) from the main text.
			AddText("effectBottomRight", styleCopy, new Vector3(x, -y, offsetZ) + mainPos);

			// Outline adds the other three diagonals for four copies; Outline8 also adds the four
			// straight neighbours for eight.
			if (style.effectStyle == Effect.Outline || style.effectStyle == Effect.Outline8)
			{
				AddText("effectTopLeft", styleCopy, new Vector3(-x, y, offsetZ) + mainPos);
				AddText("effectTopRight", styleCopy, new Vector3(x, y, offsetZ) + mainPos);
				AddText("effectBottomLeft", styleCopy, new Vector3(-x, -y, offsetZ) + mainPos);

				if (style.effectStyle == Effect.Outline8)
				{
					AddText("effectLeft", styleCopy, new Vector3(-x, 0.0f, offsetZ) + mainPos);
					AddText("effectRight", styleCopy, new Vector3(x, 0.0f, offsetZ) + mainPos);
					AddText("effectTop", styleCopy, new Vector3(0.0f, y, offsetZ) + mainPos);
					AddText("effectBottom", styleCopy, new Vector3(0.0f, -y, offsetZ) + mainPos);
				}
			}
		}

		if (onApply != null)
			onApply();
	}

	/// <summary>
	/// Creates one hidden child TextMesh at pos on this object's layer and records it so the next
	/// ApplyStyle destroys it.
	/// </summary>
	void AddText(string name, StyledText.Style style, Vector3 pos)
	{
		var go = new GameObject(name);
		go.transform.parent = transform;
		Util.Normalize(go.transform);

		go.layer = gameObject.layer;
		go.transform.localPosition = pos;
		go.transform.localRotation = Quaternion.identity;
		go.hideFlags = HideFlags.HideInHierarchy;

		var textMesh = go.AddComponent<TextMesh>();
		textMesh.font = style.font;
		// fontSize drives characterSize, the glyph scale, rather than the TextMesh font size.
		textMesh.characterSize = style.fontSize;
		textMesh.fontStyle = style.fontStyle;
		textMesh.text = style.text;
		textMesh.lineSpacing = style.lineSpacing;
		textMesh.color = style.color;
		textMesh.richText = true;

		// Anchor and line alignment both follow the alignment, so multi-line text lines up on the
		// anchored edge.
		if (style.alignment == Alignment.Left)
			textMesh.anchor = TextAnchor.MiddleLeft;
		else if (style.alignment == Alignment.Right)
			textMesh.anchor = TextAnchor.MiddleRight;
		else
			textMesh.anchor = TextAnchor.MiddleCenter;

		if (style.alignment == Alignment.Left)
			textMesh.alignment = TextAlignment.Left;
		else if (style.alignment == Alignment.Right)
			textMesh.alignment = TextAlignment.Right;
		else
			textMesh.alignment = TextAlignment.Center;

		var meshRenderer = go.GetComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = style.font.material;
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.receiveShadows = false;

		textMeshes.Add(textMesh);
	}
}
