/*
 * Menu for the device-change flow, opening an external page after confirmation or pushing the code
 * input or code check screen onto the current navigation stack.
 */
using UnityEngine;
using UniRx;

public class ModelChangeMenuView : BaseUI
{
	[SerializeField] UIGrid grid;
	[SerializeField] UIButton inputButton;
	[SerializeField] UIButton confirmButton;

    // Use this for initialization
	public virtual void Initialize()
    {
		// Marks the grid for repositioning and repositions it at once, so the buttons are laid out
		// when the window opens.
		this.grid.repositionNow = true;
		this.grid.Reposition();
    }

	public void OnAttentionButton ()
	{
		string text = Localization.Get ("Common.ComfirmWindow.OpenURL");
		var window = ConfirmWindow.GenerateOKCancel (text);
		// The URL opens only if the user chooses OK.
		window.onOK = _ => Application.OpenURL(OfficialSite.ChangeModelURL);
	}

	public void OnCordInputButton ()
	{
		var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<ModelChangeCodeInputView>("ModelChangeCodeInputView");
		// The new view is parented under the navigation base before being pushed, the order both
		// button handlers use.
		this.navigation.BaseUI.AddChild (view);
		this.navigation.PushUI (view);
	}

	public void OnCordConfirmationButton ()
	{
		var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<CodeCheckView>("ModelChangeCodeCheckView");
		this.navigation.BaseUI.AddChild (view);
		this.navigation.PushUI (view);
	}
}
