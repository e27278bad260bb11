/*
 * Drives a tab's look from its selected flag. Initialize stores the click callback and zeroes any
 * badge. Selected sets the flag and, on an active object, applies it with an animated transition.
 * OnEnable applies the stored flag instantly, so a value set while inactive takes effect when the
 * tab is shown. Apply also passes the flag to an optional UITabDepth.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(UIButton))]
public class UITabBarElement : UITabBarElementBase
{
	#region Inspector

	// The prefix is needed since there might be multiple layers, e.g. the default layer and a full body layer.
	private const string SelectedStateName = "Base Layer.Selected";
	private const string UnSelectedStateName = "Base Layer.UnSelected";

	// The name of the Mecanim "Selected" parameter.
	private const string SelectedParameterName = "selected";

	[SerializeField]
	private UITabDepth tabDepth;

	[SerializeField]
	private Badge optionalBadge;

	[SerializeField]
	private UITabIcon optionalIcon;

	#endregion

	#region Fields
	/// <summary>
	/// Hashed once, because Animator.Play takes a state hash and needs the layer-prefixed name.
	/// </summary>
	private static readonly int SelectedState = Animator.StringToHash(SelectedStateName);
	private static readonly int UnSelectedState = Animator.StringToHash(UnSelectedStateName);

	private Action<UITabBarElementBase> onClick;

	private Animator animator;
	private UIButton button;

	private bool selected;
	#endregion

	#region Initialization

	public override void Initialize(Action<UITabBarElementBase> onClick)
	{
		this.onClick = onClick;

		// Begin in a sane state:
		if (OptionalBadge != null)
		{
			OptionalBadge.Count = 0;
		}
	}
	#endregion

	#region Properties

	private Animator Animator
	{
		get
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			return animator;
		}
	}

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

	/// <summary>
	/// Only SetBool runs here, so the animator blends to the new state rather than jumping.
	/// </summary>
	public override bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			selected = value;

			// Do immediate change once we've been initialized.
			if (gameObject.activeInHierarchy)
			{
				Apply(false);
			}
		}
	}

	public override Badge OptionalBadge
	{
		get
		{
			return optionalBadge;
		}
	}

	public override UITabIcon OptionalIcon
	{
		get
		{
			return optionalIcon;
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Play jumps straight to the matching state, skipping the transition that SetBool alone would
	/// start.
	/// </summary>
	private void OnEnable()
	{
		Apply(true);
	}

	private void Apply(bool immediate)
	{
		Animator.SetBool(SelectedParameterName, selected);

		if (immediate)
		{
			Animator.Play(selected ? SelectedState : UnSelectedState);
		}

		if (tabDepth != null)
		{
			tabDepth.Selected = selected;
		}
	}

	/// <summary>
	/// Initialize must have set onClick before this runs.
	/// </summary>
	private void OnClick()
	{
		onClick(this);
	}
	#endregion
}
