// Stand-in for NGUI's UIInput: a text field that keeps its value, shows it (or its default text) on its label and runs onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] UILabel mLabel;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;

	/// <summary>
	/// The label that shows the text: the one under the input, made when there is none.
	/// </summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null)
			{
				mLabel = GetComponentInChildren<UILabel>(true);
				if (mLabel == null)
				{
					var go = new GameObject("Label");
					go.transform.SetParent(transform, false);
					go.layer = gameObject.layer;
					mLabel = go.AddComponent<UILabel>();
				}
				if (mDefaultText == null) mDefaultText = mLabel.text;
				UpdateLabel();
			}
			return mLabel;
		}
		set
		{
			mLabel = value;
			UpdateLabel();
		}
	}

	/// <summary>
	/// The text the label shows while the value is empty; it starts as the label's own text.
	/// </summary>
	public string defaultText
	{
		get
		{
			if (mDefaultText == null && label != null) mDefaultText = label.text;
			return mDefaultText;
		}
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>
	/// No keyboard focus is kept here, so there is none to drop.
	/// </summary>
	public void RemoveFocus() { }

	/// <summary>
	/// What the return key does: runs the onSubmit list.
	/// </summary>
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	void UpdateLabel()
	{
		if (mLabel == null) return;
		mLabel.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? "") : mValue;
	}
}
