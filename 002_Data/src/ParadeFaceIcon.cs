/*
 * Sets a UISprite to the face icon name for a parade noble type; a type without a case gets an
 * empty sprite name. The sprite is cached in Awake, so Initialize must run after it.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class ParadeFaceIcon : MonoBehaviour
{
	UISprite sprite;

	void Awake()
	{
		sprite = GetComponent<UISprite>();
	}

	public void Initialize(ParadeNobleType nobleType)
	{
		sprite.spriteName = SpriteName(nobleType);
	}

	string SpriteName(ParadeNobleType nobleType)
	{
		switch(nobleType)
		{
		case ParadeNobleType.Knight:
			return "FaceIconKnight";
		case ParadeNobleType.Minister:
			return "FaceIconMinister";
		case ParadeNobleType.Princess:
			return "FaceIconPrincess";
		case ParadeNobleType.Prince:
			return "FaceIconPrince";
		case ParadeNobleType.Prince2:
			return "FaceIconSecondPrince";
		case ParadeNobleType.Queen:
			return "FaceIconQueen";
		case ParadeNobleType.King:
			return "FaceIconKing";
		default:
			return string.Empty;
		}
	}
}
