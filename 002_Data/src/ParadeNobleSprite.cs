/*
 * Swaps a finish button's sprite name according to the parade noble type, taking each name from an
 * inspector-set struct that holds one string per handled type.
 */
using UnityEngine;

public class ParadeNobleSprite : MonoBehaviour
{
	[SerializeField]
	FinishButtonSpriteName finishButtonSpriteName;
	[SerializeField]
	UISprite finishButtonSprite;

	public void SwitchFinishButtonSprite(ParadeNobleType nobleType)
	{
		// Knight and any other type without a case leave the sprite name as it was, so the button
		// keeps whatever sprite it last had.
		switch(nobleType)
		{
		case ParadeNobleType.Minister:
			finishButtonSprite.spriteName = finishButtonSpriteName.minister;
			break;
		case ParadeNobleType.Princess:
			finishButtonSprite.spriteName = finishButtonSpriteName.princess;
			break;
		case ParadeNobleType.Prince:
			finishButtonSprite.spriteName = finishButtonSpriteName.prince;
			break;
		case ParadeNobleType.Prince2:
			finishButtonSprite.spriteName = finishButtonSpriteName.prince2;
			break;
		case ParadeNobleType.Queen:
			finishButtonSprite.spriteName = finishButtonSpriteName.queen;
			break;
		case ParadeNobleType.King:
			finishButtonSprite.spriteName = finishButtonSpriteName.king;
			break;
		}
	}

	/// <summary>
	/// Serialized so each sprite name can be set in the inspector; prince2 goes with Prince2.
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
