/*
 * Checks a UIInput's text length on submit; over the limit, it shows an OK dialog whose OK clears
 * the input.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class InputCharacterLimiter : MonoBehaviour
{
	[SerializeField]
	private int characterLimit;

	private UIInput input;

	[SerializeField]
	private bool onAwakeSetSubmitEvent = true;

	public int CharacterLimit
	{
		get {
			return characterLimit;
		}
	}

	void Awake()
	{
		input = gameObject.GetComponent<UIInput>();
		input.label.overflowMethod = UILabel.Overflow.ClampContent;

		if(onAwakeSetSubmitEvent)
		{
			SetSubmitEvent();
		}
	}

	public void OnSubmit()
	{
		Debug.Log("-------OnSubmit-------");
		// Only longer text triggers the dialog: with a limit of 10, 11 characters do and 10 do
		// not.
		if(input.value.Length > characterLimit)
		{
			var window = OpenConfirm();

			window.onOK = (x) => {
				input.value = string.Empty;
			};
		}
	}

	private ConfirmWindow OpenConfirm()
	{
		return ConfirmWindow.GenerateOK(Localization.Format("InputCharacterLimiter.Message", characterLimit));
	}

	private void SetSubmitEvent()
	{
		var eventDele = new EventDelegate(this, "OnSubmit");

		// Clear drops any submit handlers set up elsewhere, so OnSubmit is the only one left.
		input.onSubmit.Clear();
		input.onSubmit.Add(eventDele);
	}
}
