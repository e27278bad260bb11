/*
 * Turns this operation widget into one labeled button that runs the given action on click,
 * returning the widget so calls can be chained.
 */
using UnityEngine;
using System;

public class AvatarOperationWidget : AvatarOperationBase
{
	[SerializeField] private UIButton button;
	[SerializeField] private UILabel label;
	
	public AvatarOperationWidget Initialize(string buttonText, Action onButtonClick)
	{
		button.gameObject.SetActive(true);
		label.text = buttonText;
		EventDelegate.Add(button.onClick, new EventDelegate.Callback(() => { onButtonClick(); }));
		return this;
	}

	protected override void UpdateWidget()
	{
	}
}
