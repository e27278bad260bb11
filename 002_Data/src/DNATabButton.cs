/*
 * Tab button for one trait category that shows an active or inactive object and reports its
 * category through onSelect when clicked. It does not select itself: the owner answers onSelect by
 * calling Select on each tab.
 */
using UnityEngine;

public class DNATabButton : MonoBehaviour
{
	#region SerializeField

	[SerializeField] GameObject activeObj;
	[SerializeField] GameObject deActiveObj;
	[SerializeField] Model.MstAvatarTrait.Categories category;

	#endregion
	bool isSelect;

	public bool IsSelect {
		get {
			return isSelect;
		}
	}
	public System.Action<Model.MstAvatarTrait.Categories> onSelect;

	void Start ()
	{
		UpdateView ();
	}

	/// <summary>
	/// 選択。
	/// </summary>
	/// <param name="isSelect">If set to <c>true</c> is select.</param>
	public void Select (bool isSelect)
	{
		this.isSelect = isSelect;
		UpdateView ();
	}

	/// <summary>
	/// 現在値を画面に反映。
	/// </summary>
	void UpdateView ()
	{
		activeObj.SetActive (isSelect);
		deActiveObj.SetActive (!isSelect);
	}

	/// <summary>
	/// このオブジェクトのボタンに当たる。
	/// </summary>
	public void OnSelect ()
	{
		// A click on the already selected tab is ignored, so its category is not reported again.
		if (isSelect) {
			return;
		}
		if (onSelect != null) {
			onSelect.Invoke (category);
		}
	}
}
