/*
 * A selectable row showing a married couple, with the wife on the left and the husband on the
 * right, each with name, age, gender icon and a loaded avatar view. The owning window reads
 * AvatarCouple, sets IsSelect to move the highlight, and receives taps through onTap, which passes
 * the row itself.
 */
using System;
using UnityEngine;

public class MarriedCoupleSelectItem : MonoBehaviour {
	[SerializeField] UILabel leftAvatarNameLabel;
	[SerializeField] UILabel leftAvatarAgeLabel;
	[SerializeField] GameObject leftAvatarMaleIcon;
	[SerializeField] GameObject leftAvatarFemaleIcon;
	[SerializeField] UIAvatarView leftAvatarView;

	[SerializeField] UILabel rightAvatarNameLabel;
	[SerializeField] UILabel rightAvatarAgeLabel;
	[SerializeField] GameObject rightAvatarMaleIcon;
	[SerializeField] GameObject rightAvatarFemaleIcon;
	[SerializeField] UIAvatarView rightAvatarView;

	[SerializeField] GameObject selectSpriteObj;
	[SerializeField] UIButton button;

	private AvatarCouple couple;
	private bool selected;
	public Action<MarriedCoupleSelectItem> onTap;

	public AvatarCouple AvatarCouple {
		get { return couple; }
	}

	/// <summary>
	/// Keeps the flag and the highlight sprite in step. Within this class, setting it is the only
	/// way selectSpriteObj is shown or hidden.
	/// </summary>
	public bool IsSelect {
		get { return selected; }

		set {
			selected = value;
			selectSpriteObj.SetActive(value);
		}
	}

	/// <summary>
	/// The getter returns whether the button is enabled, so true means usable.
	/// </summary>
	public bool IsEnabled {
		// Uses GetComponent on this GameObject, so it acts on the UIButton attached here, which
		// need not be the serialized button field.
		get { return GetComponent<UIButton>().enabled; }

		set {
			GetComponent<UIButton>().enabled = value;
		}
	}

	public void Initialize(AvatarCouple couple) {
		this.couple = couple;

		leftAvatarNameLabel.text = couple.wife.name;
		leftAvatarAgeLabel.text = AvatarDecorator.AgeText(couple.wife, true);
		leftAvatarMaleIcon.SetActive(true);
		leftAvatarMaleIcon.SetActive(false);
		leftAvatarFemaleIcon.SetActive(true);
		leftAvatarView.Load(couple.wife, null);

		rightAvatarNameLabel.text = couple.husband.name;
		rightAvatarAgeLabel.text = AvatarDecorator.AgeText(couple.husband, true);
		rightAvatarMaleIcon.SetActive(true);
		rightAvatarFemaleIcon.SetActive(false);
		rightAvatarView.Load(couple.husband, null);
	}

	public void OnTap() {
		if (this.onTap != null) {
			this.onTap(this);
		}
	}
}
