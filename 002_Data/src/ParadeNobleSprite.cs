using UnityEngine;

public class ParadeNobleSprite : MonoBehaviour
{
	[SerializeField]
	FinishButtonSpriteName finishButtonSpriteName;
	[SerializeField]
	UISprite finishButtonSprite;

	/// <summary>
	/// There is no KNIGHT case and no default, so for those the sprite stays as it was.
	/// </summary>
	public void SwitchFinishButtonSprite(ParadeNobleType nobleType)
	{
		switch(nobleType)
		{
		case ParadeNobleType.MINISTER:
			finishButtonSprite.spriteName = finishButtonSpriteName.minister;
			break;
		case ParadeNobleType.PRINCESS:
			finishButtonSprite.spriteName = finishButtonSpriteName.princess;
			break;
		case ParadeNobleType.PRINCE:
			finishButtonSprite.spriteName = finishButtonSpriteName.prince;
			break;
		case ParadeNobleType.SECOND_PRINCE:
			finishButtonSprite.spriteName = finishButtonSpriteName.prince2;
			break;
		case ParadeNobleType.QUEEN:
			finishButtonSprite.spriteName = finishButtonSpriteName.queen;
			break;
		case ParadeNobleType.KING:
			finishButtonSprite.spriteName = finishButtonSpriteName.king;
			break;
		}
	}

	/// <summary>
	/// Serialized so each sprite name can be set in the inspector; prince2 goes with SECOND_PRINCE.
	/// </summary>
	[System.Serializable]
	struct FinishButtonSpriteName
	{
		public string minister;
		public string princess;
		public string prince;
		public string prince2;
		public string queen;
		public string king;
	}
}
