/*
 * Maps a world position inside the farm's move area to a sprite sorting order, and finds the
 * highest order among an object's sprites. Initialize must run first, because
 * CalculateOrderInLayer divides by the stored bounds size.
 */
using UnityEngine;

public class OrderInLayerManager
{
	/// <summary>施設の地面を表すレイヤー名。</summary>
	public const string FacilityGroundLayerName = "FacilityGround";
	/// <summary>
	/// 味方側ユニット（施設、棟梁、八百万神）を表すレイヤー名。
	/// 施設の地面表示より手前に表示したいものを指定する。
	/// </summary>
	public const string FacilityCasterLayerName = "FacilityCaster";
	/// <summary>
	/// 攻撃対象側ユニット（ヴァナル、サビーナ、エネミー）を表すレイヤー名。
	/// 施設の地面表示より手前に表示したいものを指定する。
	/// </summary>
	public const string ProjToGroundLayerName = "ProjectionToGround";
	/// <summary>土台、地面表示のオブジェの共通レイヤー名。いずれよくないかも知れない。</summary>
	public const string DefaultLayerName = "Default";
	/// <summary>農場プロダクトの共通レイヤー名です(sortingOrder調整でタップ優先度を調整する）</summary>
	public const string FacilityProductLayerName = "FacilityProduct";
	/// <summary>パーティクル用のレイヤー。ヴァナルやサビーナなどよりも高い位置に表示するものを指定する。
	/// </summary>
	public const string ParticleLayerName = "Particle";

	/// <summary>orderInLayerの最小値。</summary>
	public const int minOrderNum = -28000;
	/// <summary>orderInLayerの最大値。</summary>
	public const int maxOrderNum = 32000;
	public const int bulkSetArrowOrderNum = 32001; // bulkSetArrowOrderNumが設定されているモノはmaxOrderNum以下に下がらない

	/// <summary>
	/// byZ30を求めるときの基準座標から見たx座標の分割数。
	/// 上下の数字はなんとなく決めた。
	/// ワールドのサイズに依存しがちで、自動にできないかなあ。
	/// </summary>
	const int ySplit = 245; // ワールド座標で1単位高さに2.5分割
	const int xSplit = 244; // ワールド座標で1単位横幅に2.75分割

	/// <summary>1/64のスプライトのピクセル幅</summary>
	const float pixcelWidth = 1f;
	/// <summary>1/64のスプライトのピクセル高さ</summary>
	const float pixcelHeight = 1f;

	/// <summary>
	/// カメラオブジェクトから取得しておくBounds。
	/// ここから算段するので戻り値は画面の左下が0になる様に調整する。
	/// </summary>
	static Bounds bounds;

	/// <summary>boundsの左下。</summary>
	static Vector2 basePos;

	/// <summary>初期化。在る程度のタイミングでしてください。</summary>
	public static void Initialize ()
	{
		var collider = SingletonBehaviour<FarmRoot>.Instance.MoveArea;
		bounds = collider.bounds;
		var center = bounds.center;
		// basePos is the top-left corner (left x, top y), so y distance is measured downward from
		// the top edge.
		basePos = new Vector2 (center.x - bounds.extents.x, bounds.center.y + bounds.extents.y);

		// Bounds smaller than one unit only log an error; initialization still completes.
		if (bounds.size.x < pixcelWidth || bounds.size.y < pixcelHeight) {
			Debug.LogError ("Error: FarmRoot.Collider.bounds is invalid.");
		}
	}

	/// <summary>
	/// 指定座標から計算されるorderInLayerの値。
	/// x と y の配分を100対1000かなんかにして２次元を表現する。
	/// 右上を大きく左下を小さくする。
	/// android で 32000 飛ばした時に少数の端末で表示順が狂う事象を確認しているので32000以上には出来ない。
	/// 今後、同等の問題が起こる可能性を考慮すると>15000までで管理するのが良いと見ている。
	/// </summary>
	public static int CalculateOrderInLayer (Vector2 pos)
	{
		var vec = pos - basePos;
		// Distances are taken as absolute values, so points beyond the left or top edge mirror
		// back into range.
		var byX = (int)((xSplit) * (Mathf.Abs(vec.x) / bounds.size.x));
		var byY = (int)((ySplit) * (Mathf.Abs(vec.y) / bounds.size.y));
		// A y step is worth 244, which is at least the whole x range inside the bounds, so lower
		// rows sort in front. At basePos the result is -28000. At the centre, byX = 122 and byY =
		// 122 give 122 + 122 × 244 − 28000 = 1890. At the far corner, 244 + 245 × 244 − 28000 =
		// 32024 is clamped to 32000.
		return Mathf.Clamp (byX + byY * xSplit + minOrderNum, minOrderNum, maxOrderNum);
	}

	/// <summary>
	/// 対象GameObjectオブジェクト配下のスプライトを元に一番順番の高い値を返す
	/// </summary>
	public static int GetMaxOrderInLayer (GameObject gameObj)
	{
		// Because the search starts at 0, objects with no sprites, or with sprites that all sort
		// below zero, report 0. Inactive children are not searched.
		int maxOrder = 0;
		var spriteRenderers = gameObj.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < spriteRenderers.Length; i++) {
			var spriteRenderer = spriteRenderers [i];
			if (maxOrder < spriteRenderer.sortingOrder)
				maxOrder = spriteRenderer.sortingOrder;
		}
		return maxOrder;
	}
}
