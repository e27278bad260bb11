// Stand-in for NGUI's UIToggledObjects: shows and hides objects with the value of the toggle beside it.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	public List<GameObject> deactivate = new List<GameObject>();

	void Awake()
	{
		var toggle = GetComponent<UIToggle>();
		if (toggle != null) EventDelegate.Add(toggle.onChange, Toggle);
	}

	/// <summary>
	/// Applies the value of UIToggle.current: the activate objects follow it, the deactivate objects take its opposite.
	/// </summary>
	public void Toggle()
	{
		if (UIToggle.current == null) return;
		bool val = UIToggle.current.value;
		foreach (var go in activate)
		{
			if (go != null) go.SetActive(val);
		}
		foreach (var go in deactivate)
		{
			if (go != null) go.SetActive(!val);
		}
	}
}
