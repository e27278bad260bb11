/*
 * Window whose Start builds an AvatarListView as its root and passes it the two flags, so the
 * write-only properties must be set before Start.
 */
using UnityEngine;

public class AvatarListWindow : WindowUI
{

	private bool eventSkip;

	private bool bonusExpand;

	#region IChainable

	public bool EventSkip
	{
		set
		{
			this.eventSkip = value;
		}
	}

	public bool BonusExpand
	{
		set
		{
			this.bonusExpand = value;
		}
	}
	#endregion //IChainable

    // Use this for initialization
    void Start()
    {
        var rootUI = UIManager.Instance.GenerateUI<AvatarListView>("AvatarListView");
        this.SetRootUI(rootUI);
        rootUI.Initialize(eventSkip, bonusExpand);
    }
}
