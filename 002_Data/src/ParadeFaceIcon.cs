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

	/// <summary>
	/// KNIGHT and the rest have fixed sprite names; any other value gives an empty sprite name.
	/// </summary>
	string SpriteName(ParadeNobleType nobleType)
	{
		switch(nobleType)
		{
		case ParadeNobleType.KNIGHT:
			return "FaceIconKnight";
		case ParadeNobleType.MINISTER:
			return "FaceIconMinister";
		case ParadeNobleType.PRINCESS:
			return "FaceIconPrincess";
		case ParadeNobleType.PRINCE:
			return "FaceIconPrince";
		case ParadeNobleType.SECOND_PRINCE:
			return "FaceIconSecondPrince";
		case ParadeNobleType.QUEEN:
			return "FaceIconQueen";
		case ParadeNobleType.KING:
			return "FaceIconKing";
		default:
			return string.Empty;
		}
	}
}
