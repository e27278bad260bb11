using UnityEngine;
using Model;

/// <summary>Standarad size preview of Product for Product Enhancing feature.</summary>
public class CityProductEnhanceResultElement : MonoBehaviour
{
	[SerializeField] SpriteIcon productIcon;
	[SerializeField] GameObject successView;
	[SerializeField] GameObject failView;


	/// <summary>Initializes an element.</summary>
	/// <param name="item">Displayed product data.</param>
	/// <param name="isSuccess">Represents a success if true.</param>
	public void Initialize(MstItem item, bool isSuccess)
	{
		// Exactly one of the success and fail views is visible.
		this.successView.gameObject.SetActive(isSuccess);
		this.failView.gameObject.SetActive(!isSuccess);
		this.productIcon.Load(item.ImagePath);
	}
}
