using UnityEngine;
using Model;

/// <summary>
/// Cell for one avatar part; shows the male or female thumbnail and can be covered as not
/// available.
/// </summary>
public class DNATrait : MonoBehaviour
{
	// dnatraitの情報
	Model.MstAvatarTrait mstData;

	#region SerializeField

	/// <summary>
	/// Selectedしている時に移させるオブジェクト
	/// </summary>
	[SerializeField] GameObject selectedObject;
	/// <summary>
	/// 初期値を表すオブジェクト
	/// </summary>
	[SerializeField] GameObject origin;
	/// <summary>
	/// アバター画像表示用。
	/// </summary>
	[SerializeField] UI2DSpriteLoader partsImageLoader;
	[SerializeField] GameObject notAvailable;
	[SerializeField] UILabel nameLabel;

	#endregion

	bool isSelect;

	/// <summary>
	/// アバターの性別を入れる。
	/// </summary>
	AvatarModel.Gender gender;

	public Model.MstAvatarTrait MstData {
		get {
			return mstData;
		}
	}

	public bool IsEnable {
		set {
			GetComponent<UIButton>().isEnabled = value;
		}
	}

	public System.Action<DNATrait> onClick;

	public void NotAbvailable ()
	{
		// Also blocks OnClicked, since both read the same object's activeSelf.
		notAvailable.SetActive (true);
	}

	public bool IsAbvailable ()
	{
		return !notAvailable.activeSelf;
	}

	/// <summary>
	/// パーツ情報の初期化。
	/// </summary>
	/// <param name="trait">Trait.</param>
	/// <param name="gender">アバターの性別</param>
	/// <param name="isOrigin">If set to <c>true</c> is origin.</param>
	public void Initialize (Model.MstAvatarTrait trait, AvatarModel.Gender gender, bool isOrigin = false)
	{
		mstData = trait;
		this.gender = gender;

		origin.SetActive (isOrigin);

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


	void UpdateView ()
	{
		// Any gender other than Male uses the female thumbnail.
		if (gender == AvatarModel.Gender.Male) {
			partsImageLoader.Load (mstData.ThumbnailMaleResourcePath);
		} else {
			partsImageLoader.Load (mstData.ThumbnailFeMaleResourcePath);
		}

		partsImageLoader.Depth = 0;

		nameLabel.text = mstData.Name;

		// 購入ボタン
		notAvailable.SetActive (false);
	}

	public void OnClicked ()
	{
		if (notAvailable.activeSelf) {
			return;
		}
		if (onClick != null) {
			onClick.Invoke (this);
		}
	}

}
