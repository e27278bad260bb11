/*
 * Inspector data for a decoration facility: renderers, depth-layered objects, swing and extension
 * settings, and where avatars stand and how they animate. SetVertexPropertyPosition is run from
 * the component's context menu and copies each avatar position's local x and y into the matching
 * vertexProperty entry. GetAvatarAnimationAssetPath turns the stored animation name into a
 * resource path.
 */
using System;
using UnityEngine;

public class DecoFacilityProperty : MonoBehaviour
{
	#region 固定値.

	public SpriteRenderer[] bgSprites;            // 背景スプライトのレンダラ.
	public SpriteRenderer[] projectionSprites;    // 投影スプライトのレンダラ.

	public GameObject[] deepObjects;              // インゲーム
	public GameObject[] middleObjects;
	public GameObject[] shallowObjects;

	public SwingType swingType;                   // スイング設定.
	public UV[] warkableUV;							// 歩行エリアに紐づくUV配列.

	public PutType putType;					// 置かれる側に適応されるプロパティ.
	public Connection connection;           // 機能増設規格.
	public UV[] localTile;					// 機能増設規格.

	public VertexProperty[] vertexProperty;// アバターアニメーション描画時のプロパティ配列.
	public GameObject[] avatarPositions; // アバターの立ち位置.
	public string avatarAnimation; // アバターのアニメーションアセットのパス.

	public FlipPart[] flipParts; // 反転する部品.

	[Serializable]
	public class Connection
	{
		public GameObject[] props;              // 追加設備入状態集合.
		public GameObject[] leftCrossPieces;    // 左の増設で表示するもの.
		public GameObject[] rightCrossPieces;   // 右の増設で表示するもの.
	}

	[Serializable]
	public struct UV
	{
		public int u;
		public int v;
	}

	public enum SwingType
	{
		None,        // 許可しない.
		Tree,        // 季節で変化する街木.
		Farm,
		CherryTree,
	}

	public enum PutType
	{
		Caster,		// 増設を行う設備.
		Receiver,   // 増設ができる設備.
		None,       // 増設に絡まない設備.
	}

	[Serializable]
	public class FlipPart
	{
		public SpriteRenderer renderer; // 対象のスプライトレンダラ.
		public Sprite positiveSprite; // 正の方向のスプライト.
		public Sprite negativeSprite; // 負の方向のスプライト.
	}
	#endregion

	[ContextMenu("SetAvatarPositions")]
	public void SetVertexPropertyPosition()
	{
		var count = avatarPositions.Length;
		if(count == 0)
		{
			return;
		}

		// Array.Resize keeps the existing entries and appends default structs. For example, three
		// positions and one property end with two new entries whose options are null.
		if(vertexProperty.Length < count)
		{
			Array.Resize(ref vertexProperty, count);
		}

		for(var i = 0; i < count; ++i)
		{
			var obj = avatarPositions[i];
			// An empty slot is skipped, and that entry's vertex keeps its old value.
			if(obj == null)
			{
				continue;
			}

			var position = obj.transform.localPosition;
			// The element is a struct, but writing through the array index changes it in place.
			// The z of the local position is dropped.
			vertexProperty[i].vertex.x = position.x;
			vertexProperty[i].vertex.y = position.y;
		}
	}

	public string GetAvatarAnimationAssetPath()
	{
		// Null or empty means the facility has no animation. For example, "walk" gives
		// "AvatarAnimations/walk".
		if(string.IsNullOrEmpty(avatarAnimation))
		{
			return null;
		}
		return "AvatarAnimations/" + avatarAnimation;
	}
}
