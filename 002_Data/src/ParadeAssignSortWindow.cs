/*
 * Edits a private copy of a member comparer through toggle buttons and hands that copy to OnDecide
 * when the decide button is pressed, so the caller's comparer never changes here. Initialize
 * mirrors the copy's key, sub key and order onto the toggles. The key handlers then enable the six
 * sub-key toggles for noble keys and clear and disable them for Charm. The isPrince2 flag points
 * the single prince toggle and its face icon at the Prince2 variant.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class ParadeAssignSortWindow : WindowUI {


	[SerializeField] UIToggle charmToggle = null;
	[SerializeField] UIToggle ministerToggle = null;
	[SerializeField] UIToggle princessToggle = null;
	[SerializeField] UIToggle princeToggle = null;
	[SerializeField] UIToggle queenToggle = null;
	[SerializeField] UIToggle kingToggle = null;
	[SerializeField] UIToggle recommendToggle = null;
	[SerializeField] UIToggle hospitalityToggle = null;
	[SerializeField] UIToggle persuadeToggle = null;
	[SerializeField] UIToggle negotiationToggle = null;
	[SerializeField] UIToggle enticementToggle = null;
	[SerializeField] UIToggle inveigleToggle = null;
	[SerializeField] UIToggle ascendingToggle = null;
	[SerializeField] UIToggle descendingToggle = null;
	[SerializeField] ParadeFaceIcon princeFaceIcon = null;


	/// <summary>
	/// Receives the edited copy after the window closes; it may be left null.
	/// </summary>
	public Action<ParadeMemberComparer> OnDecide;
	ParadeMemberComparer comparer = null;
	/// <summary>
	/// Chooses whether the prince toggle sets Key.Prince or Key.Prince2.
	/// </summary>
	bool isPrince2 = false;


	public void Initialize(ParadeMemberComparer comparer, bool isPrince2)
	{
		// Every key or sub-key setter on the copy rebuilds its cached scores, so each toggle press
		// recomputes them.
		this.comparer = new ParadeMemberComparer (comparer);
		this.isPrince2 = isPrince2;

		SetToggle (charmToggle, this.comparer.CurrentKey == ParadeMemberComparer.Key.Charm);
		SetToggle (ministerToggle, this.comparer.CurrentKey == ParadeMemberComparer.Key.Minister);
		SetToggle (princessToggle, this.comparer.CurrentKey == ParadeMemberComparer.Key.Princess);
		SetToggle (princeToggle, this.comparer.CurrentKey == ParadeMemberComparer.Key.Prince);
    SetToggle (queenToggle, this.comparer.CurrentKey == ParadeMemberComparer.Key.Queen);
		SetToggle (kingToggle, this.comparer.CurrentKey == ParadeMemberComparer.Key.King);
		// Charm has no sub key, so its sub-key toggles start cleared and disabled.
		if (this.comparer.CurrentKey == ParadeMemberComparer.Key.Charm) {
			InvalidateSubKeyButtons ();
		}
		else {
			ValidateSubKeyButtons ();
		}

		SetToggle (ascendingToggle, this.comparer.IsAsc);
		SetToggle (descendingToggle, this.comparer.IsDesc);

    if (isPrince2) {
      princeFaceIcon.Initialize(ParadeNobleType.Prince2);
    } else {
      princeFaceIcon.Initialize(ParadeNobleType.Prince);
    }
	}


	/// <summary>
	/// Switching to Charm keeps the stored sub key but hides it. Switching back to a noble key
	/// re-enables the toggles and restores that stored selection.
	/// </summary>
	public void OnCharmButton()
	{
		comparer.CurrentKey = ParadeMemberComparer.Key.Charm;
		InvalidateSubKeyButtons ();
	}


	public void OnMinisterButton()
	{
		comparer.CurrentKey = ParadeMemberComparer.Key.Minister;
		ValidateSubKeyButtons ();
	}


	public void OnPrincessButton()
	{
		comparer.CurrentKey = ParadeMemberComparer.Key.Princess;
		ValidateSubKeyButtons ();
	}


	/// <summary>
	/// One button serves both prince variants, depending on the flag given to Initialize.
	/// </summary>
	public void OnPrinceButton()
	{
    if (isPrince2) {
      comparer.CurrentKey = ParadeMemberComparer.Key.Prince2;
    } else {
      comparer.CurrentKey = ParadeMemberComparer.Key.Prince;
    }
		ValidateSubKeyButtons ();
	}


	public void OnQueenButton()
	{
		comparer.CurrentKey = ParadeMemberComparer.Key.Queen;
		ValidateSubKeyButtons ();
	}


	public void OnKingButton()
	{
		comparer.CurrentKey = ParadeMemberComparer.Key.King;
		ValidateSubKeyButtons ();
	}


	/// <summary>
	/// Sub-key and order handlers only update the copy; they do not touch any toggle or button.
	/// </summary>
	public void OnRecommendButton()
	{
		comparer.CurrentSubKey = ParadeMemberComparer.SubKey.Recommend;
	}


	public void OnHospitalityButton()
	{
		comparer.CurrentSubKey = ParadeMemberComparer.SubKey.Hospitality;
	}


	public void OnPersuadeButton()
	{
		comparer.CurrentSubKey = ParadeMemberComparer.SubKey.Persuade;
	}


	public void OnNegotiationButton()
	{
		comparer.CurrentSubKey = ParadeMemberComparer.SubKey.Negotiation;
	}


	public void OnEnticementButton()
	{
		comparer.CurrentSubKey = ParadeMemberComparer.SubKey.Enticement;
	}


	public void OnInveigleButton()
	{
		comparer.CurrentSubKey = ParadeMemberComparer.SubKey.Inveigle;
	}


	public void OnAscendingButton()
	{
		comparer.CurrentOrder = ParadeMemberComparer.Order.Ascending;
	}


	public void OnDescendingButton()
	{
		comparer.CurrentOrder = ParadeMemberComparer.Order.Descending;
	}


	/// <summary>
	/// Closes before invoking the callback, then passes the same copy the toggles edited.
	/// </summary>
	public void OnDecideButton()
	{
		Close ();
		if (OnDecide != null) {
			OnDecide (comparer);
		}
	}


	/// <summary>
	/// Enables the buttons first, then sets each toggle from the copy's stored sub key.
	/// </summary>
	void ValidateSubKeyButtons()
	{
		recommendToggle.GetComponent<UIButton> ().isEnabled = true;
		hospitalityToggle.GetComponent<UIButton> ().isEnabled = true;
		persuadeToggle.GetComponent<UIButton> ().isEnabled = true;
		negotiationToggle.GetComponent<UIButton> ().isEnabled = true;
		enticementToggle.GetComponent<UIButton> ().isEnabled = true;
		inveigleToggle.GetComponent<UIButton> ().isEnabled = true;

		var said = comparer.CurrentSubKey;
		SetToggle (recommendToggle, said == ParadeMemberComparer.SubKey.Recommend);
		SetToggle (hospitalityToggle, said == ParadeMemberComparer.SubKey.Hospitality);
		SetToggle (persuadeToggle, said == ParadeMemberComparer.SubKey.Persuade);
		SetToggle (negotiationToggle, said == ParadeMemberComparer.SubKey.Negotiation);
		SetToggle (enticementToggle, said == ParadeMemberComparer.SubKey.Enticement);
		SetToggle (inveigleToggle, said == ParadeMemberComparer.SubKey.Inveigle);
	}


	/// <summary>
	/// Clears every toggle before disabling its button.
	/// </summary>
	void InvalidateSubKeyButtons()
	{
		SetToggle (recommendToggle, false);
		SetToggle (hospitalityToggle, false);
		SetToggle (persuadeToggle, false);
		SetToggle (negotiationToggle, false);
		SetToggle (enticementToggle, false);
		SetToggle (inveigleToggle, false);

		recommendToggle.GetComponent<UIButton> ().isEnabled = false;
		hospitalityToggle.GetComponent<UIButton> ().isEnabled = false;
		persuadeToggle.GetComponent<UIButton> ().isEnabled = false;
		negotiationToggle.GetComponent<UIButton> ().isEnabled = false;
		enticementToggle.GetComponent<UIButton> ().isEnabled = false;
		inveigleToggle.GetComponent<UIButton> ().isEnabled = false;
	}


	/// <summary>
	/// UIToggle.Set changes the state without firing as the current toggle. When a UIToggledObjects
	/// component is present, its Toggle runs with UIToggle.current pointed at this toggle, so it
	/// acts on this toggle's value. The previous current toggle is restored afterwards.
	/// </summary>
	void SetToggle(UIToggle toggle, bool state)
	{
		toggle.Set (state);

    UIToggledObjects obj = toggle.GetComponent<UIToggledObjects>();

    if (obj != null) {
      var saved = UIToggle.current;
      UIToggle.current = toggle;
      toggle.GetComponent<UIToggledObjects>().Toggle();
      UIToggle.current = saved;
    }
	}
}
