/*
 * Minimal tab with no icon or badge: both properties return null, and selection is shown only
 * through the button's enabled flag.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UITabBarElementTiny : UITabBarElementBase
{
	private UIButton button;

	private bool selected;

	private Action<UITabBarElementBase> onClick;

	public override UIButton Button
	{
		get
		{
			if (button == null)
			{
				button = GetComponent<UIButton>();
			}

			return button;
		}
	}

	public override Badge OptionalBadge
	{
		get
		{
			return null;
		}
	}

	public override UITabIcon OptionalIcon
	{
		get
		{
			return null;
		}
	}

	public override bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			selected = value;

			// We do direct change once we've been initialized.
			if (gameObject.activeInHierarchy)
			{
				// The selected tab's button is disabled, so it cannot be clicked again, and a
				// deselected one is re-enabled.
				Button.isEnabled = !selected;
			}
		}
	}

	public override void Initialize(Action<UITabBarElementBase> onClick)
	{
		this.onClick = onClick;
	}

	private void OnClick()
	{
		onClick(this);
	}
}
