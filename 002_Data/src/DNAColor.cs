using UnityEngine;

/// <summary>
/// Cell for one owned avatar colour; shows the colour and raises onClick, with no selection or
/// enable state of its own.
/// </summary>
public class DNAColor : MonoBehaviour
{

#region SerializeField
	/// <summary>
	/// Parts of viewer sprite.
	/// </summary>
	[SerializeField] UISprite viewerSprite;
	/// <summary>
	/// the current view selected object
	/// </summary>
	[SerializeField] GameObject selectedObject;
	/// <summary>
	/// Origin object.
	/// </summary>
	[SerializeField] GameObject origin;

#endregion
	
	bool isSelect;

	public System.Action<DNAColor> onClick;

	// dnatraitの情報
	Model.MstAvatarTraitColor mstData;
	public Model.MstAvatarTraitColor MstData {
		get {
			return mstData;
		}
	}

	public bool IsEnable {
		set {
			// Writes through to the UIButton on this object, so one must be attached; there is no
			// getter.
			GetComponent<UIButton>().isEnabled = value;
		}

	}

	/// <summary>
	/// Initialize dna color.
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="isOrigin">If set to <c>true</c> is origin.</param>
	public void Initialize (Model.MstAvatarTraitColor color, bool isOrigin = false)
	{
		mstData = color;
		origin.SetActive (isOrigin);
	
		// Must run after mstData is set, since UpdateView reads its Color.
		UpdateView ();
	}

	/// <summary>
	/// Select the specified bool.
	/// </summary>
	/// <param name="isSelect">If set to <c>true</c> is select.</param>
	public void Select (bool isSelect)
	{
		selectedObject.SetActive (isSelect);
	}

	public void UpdateOrigin (bool isOrigin)
	{
		origin.SetActive (isOrigin);
	}

	/// <summary>
	/// Update the view.
	/// </summary>
	void UpdateView ()
	{
		// 色を変更
		viewerSprite.color = mstData.Color;
	}
	
	/// <summary>
	/// Raises the clicked event.
	/// </summary>
	public void OnClicked ()
	{
		// With no listener attached, a click does nothing.
		if (onClick != null) {
			onClick.Invoke (this);
		}
	}
}
