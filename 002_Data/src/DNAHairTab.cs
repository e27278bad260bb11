/*
 * Three-way toggle for the hair sub-tab. The chosen button is disabled and shows its active
 * sprite, while the other two stay enabled with their disabled sprites. Each click handler first
 * updates the visuals, then records the type in CurrentHairTabType and reports it through
 * onTabChanged. Initialize shows the front hair state without invoking the callback.
 */
using UnityEngine;

public class DNAHairTab : MonoBehaviour
{
	#region SerializeField

	[SerializeField] UIButton frontHairButton;
	[SerializeField] UISprite frontHairActive;
	[SerializeField] UISprite frontHairDisable;
	[SerializeField] UIButton backHairButton;
	[SerializeField] UISprite backHairActive;
	[SerializeField] UISprite backHairDisable;
	[SerializeField] UIButton specialHairButton;
	[SerializeField] UISprite specialHairActive;
	[SerializeField] UISprite specialHairDisable;

	#endregion

	public System.Action<DNAHairTabType> onTabChanged;

	/// <summary>
	/// Public field that DNACommon reads to map the hair tab to a trait category. It defaults to
	/// FrontHair, value 0, which matches the state Initialize shows.
	/// </summary>
	public DNAHairTabType CurrentHairTabType;

	/// <summary>
	/// 前髪を選択状態にする。
	/// </summary>
	public void Initialize ()
	{
		FrontHairTabActive ();
	}




	public void OnFrontHairClicked ()
	{
		FrontHairTabActive ();
		// The type is set before invoking onTabChanged because DNACommon's handler reads
		// CurrentHairTabType rather than its argument.
		CurrentHairTabType = DNAHairTabType.FrontHair;
		if (onTabChanged != null) {
			onTabChanged.Invoke (CurrentHairTabType);
		}
	}

	private void FrontHairTabActive ()
	{
		// The selected tab's button is disabled, so clicking it again does not raise onTabChanged
		// a second time.
		frontHairButton.isEnabled = false;
		frontHairActive.gameObject.SetActive (true);
		frontHairDisable.gameObject.SetActive (false);

		backHairButton.isEnabled = true;
		backHairActive.gameObject.SetActive (false);
		backHairDisable.gameObject.SetActive (true);

		specialHairButton.isEnabled = true;
		specialHairActive.gameObject.SetActive (false);
		specialHairDisable.gameObject.SetActive (true);
	}


	public void OnBackHairClicked ()
	{
		BackHairActive ();
		CurrentHairTabType = DNAHairTabType.BackHair;
		if (onTabChanged != null) {
			onTabChanged.Invoke (CurrentHairTabType);
		}
	}

	private void BackHairActive ()
	{
		frontHairButton.isEnabled = true;
		frontHairActive.gameObject.SetActive (false);
		frontHairDisable.gameObject.SetActive (true);

		backHairButton.isEnabled = false;
		backHairActive.gameObject.SetActive (true);
		backHairDisable.gameObject.SetActive (false);

		specialHairButton.isEnabled = true;
		specialHairActive.gameObject.SetActive (false);
		specialHairDisable.gameObject.SetActive (true);
	}

	public void OnSpecialHairClicked ()
	{
		SpecialHairActive ();
		CurrentHairTabType = DNAHairTabType.SpecialHair;
		if (onTabChanged != null) {
			onTabChanged.Invoke (CurrentHairTabType);
		}
	}

	private void SpecialHairActive ()
	{
		frontHairButton.isEnabled = true;
		frontHairActive.gameObject.SetActive (false);
		frontHairDisable.gameObject.SetActive (true);

		backHairButton.isEnabled = true;
		backHairActive.gameObject.SetActive (false);
		backHairDisable.gameObject.SetActive (true);

		specialHairButton.isEnabled = false;
		specialHairActive.gameObject.SetActive (true);
		specialHairDisable.gameObject.SetActive (false);
	}



	/// <summary>
	/// Explicit values 0 to 2; FrontHair being 0 makes it the field's default value.
	/// </summary>
	public enum DNAHairTabType
	{
		FrontHair = 0,
		BackHair = 1,
		SpecialHair = 2,
	}
}
