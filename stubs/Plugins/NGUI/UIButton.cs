// Stand-in for NGUI's UIButton: runs its onClick list when clicked while enabled, and shows its state by colour and sprite.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] Color mDefaultColor;
	[SerializeField] Color mDisabledColor = Color.grey;
	[SerializeField] string mNormalSprite;
	[SerializeField] bool mInitDone;

	/// <summary>
	/// The widget the state shows on: the one on the button's own object.
	/// </summary>
	UIWidget targetWidget { get { return GetComponent<UIWidget>(); } }

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		var widget = targetWidget;
		mDefaultColor = widget != null ? widget.color : Color.white;
		var sprite = widget as UISprite;
		if (sprite != null) mNormalSprite = sprite.spriteName;
	}

	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
			UpdateState();
		}
	}

	public Color disabledColor
	{
		get { return mDisabledColor; }
		set
		{
			mDisabledColor = value;
			UpdateState();
		}
	}

	public string normalSprite
	{
		get
		{
			Init();
			return mNormalSprite;
		}
		set
		{
			Init();
			mNormalSprite = value;
			UpdateState();
		}
	}

	/// <summary>
	/// A button takes clicks while the component is enabled and its collider, if it has one, is enabled.
	/// Setting it switches the collider (or, without one, the component).
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			var col = GetComponent<Collider>();
			if (col != null && !col.enabled) return false;
			var col2D = GetComponent<Collider2D>();
			return col2D == null || col2D.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			var col = GetComponent<Collider>();
			var col2D = GetComponent<Collider2D>();
			if (col != null) col.enabled = value;
			if (col2D != null) col2D.enabled = value;
			if (col == null && col2D == null) enabled = value;
			UpdateState();
		}
	}

	void Start()
	{
		UpdateState();
	}

	void UpdateState()
	{
		Init();
		var widget = targetWidget;
		if (widget == null) return;
		bool on = isEnabled;
		widget.color = on ? mDefaultColor : mDisabledColor;
		var sprite = widget as UISprite;
		if (sprite != null && on && !string.IsNullOrEmpty(mNormalSprite)) sprite.spriteName = mNormalSprite;
	}

	/// <summary>
	/// The click NGUI's camera sends to the object under the finger.
	/// </summary>
	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
