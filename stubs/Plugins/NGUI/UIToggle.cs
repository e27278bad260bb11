// Stand-in for NGUI's UIToggle: an on/off value that runs its onChange list when it changes; toggles of one group exclude each other.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> mList = new List<UIToggle>();

	/// <summary>
	/// The toggle whose onChange list is running.
	/// </summary>
	public static UIToggle current;

	/// <summary>
	/// Toggles with the same group number other than 0 exclude each other.
	/// </summary>
	public int group = 0;

	public bool startsActive = false;

	/// <summary>
	/// Whether the last active toggle of a group may be switched off.
	/// </summary>
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	/// <summary>
	/// Before Start the value is only kept as the starting value.
	/// </summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mIsActive) Set(value);
		}
	}

	void OnEnable()
	{
		if (!mList.Contains(this)) mList.Add(this);
	}

	void OnDisable()
	{
		mList.Remove(this);
	}

	void Start()
	{
		if (mStarted) return;
		mIsActive = startsActive;
		mStarted = true;
	}

	/// <summary>
	/// Clicking a toggle flips it; in a group, clicking the active toggle leaves it on unless it may be none.
	/// </summary>
	void OnClick()
	{
		if (enabled) value = !value;
	}

	/// <summary>
	/// Sets the value; when it changes, the other toggles of the group go off and onChange runs.
	/// </summary>
	public void Set(bool state)
	{
		Set(state, true);
	}

	/// <summary>
	/// As Set(state); onChange runs only when notify is true.
	/// </summary>
	public void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;

		if (state && group != 0)
		{
			foreach (var other in mList.ToArray())
			{
				if (other != this && other.group == group) other.Set(false, notify);
			}
		}
		mIsActive = state;
		if (!notify) return;

		var saved = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = saved;
		}
	}
}
