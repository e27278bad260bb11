/*
 * Builds a generic stage facility from the DecoFacilityProperty on the same object. Awake copies
 * its sprite and object lists, walkable tiles, put type and flip parts into the facility's lists,
 * adds AreaEntrance, PathWithDirection and SwingTree components when the property calls for them,
 * and then runs base.Awake. The put type also drives raycast ordering, where a caster is lifted
 * above the receivers hit with it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 基本的に地形システムに関わらないオブジェクトに使う
/// 引き算できる
/// swingtree持ったり、跨げたりする
/// ステージに置かれる汎用オブジェクト
/// </summary>
public class DecorationFacility : FacilityBase
{
	protected enum PutType
	{
		/// <summary>
		/// 支えるだけ
		/// </summary>
		Caster,

		/// <summary>
		/// 支えられるだけ
		/// </summary>
		Receiver,

		/// <summary>
		/// どちらでもない
		/// </summary>
		None,
	}

	protected PutType putType;

	public override bool IsCaster { get { return putType == PutType.Caster; } }
	public override bool IsReceiver { get { return putType == PutType.Receiver; } }

	public override void Awake()
	{
		DecoFacilityProperty prop = GetComponent<DecoFacilityProperty>();

		bgSprites.AddRange(prop.bgSprites);
		shallowObjects.AddRange(prop.shallowObjects);
		deepObjects.AddRange(prop.deepObjects);
		middleObjects.AddRange(prop.middleObjects);

		foreach (DecoFacilityProperty.UV it in prop.warkableUV) {
			walkableLocalTile.Add(new GridUV(it.u,it.v));	
		}

		// Only Caster and Receiver carry over; any other property value becomes None.
		switch (prop.putType) {
		case DecoFacilityProperty.PutType.Caster:
			putType = PutType.Caster;
			break;
		case DecoFacilityProperty.PutType.Receiver:
			putType = PutType.Receiver;
			break;
		default:
			putType = PutType.None;
			break;
		}

		foreach (DecoFacilityProperty.FlipPart part in prop.flipParts) {
			flipParts.Add(new FieldObject.FlipPart(part));
		}

		// AreaEntranceコンポーネントを生成して、LocalTileの値を渡す
		if (prop.localTile.Length > 0) {
			AreaEntrance areaEntrance = gameObject.AddComponent<AreaEntrance>();
			GridUV[] localTiles = new GridUV[prop.localTile.Length];
			for (int i = 0; i < localTiles.Length; ++i) {
				DecoFacilityProperty.UV uv = prop.localTile [i];
				localTiles [i] = new GridUV (uv.u, uv.v);
			}

			areaEntrance.LocalTiles = localTiles;
		}


		// 頂点のプロパティがあるならPathWithDirectionをAddしてプロパティを渡す
		if (prop.vertexProperty.Length > 0) {
			PathWithDirection property = gameObject.AddComponent<PathWithDirection>();
			property.Vertexes = prop.vertexProperty;
		}

		{
			SwingTreeProperty property = GetComponent<SwingTreeProperty>();
			SetSwingTree(property);

			// Runs after every list and component above has been set.
			base.Awake();
		}
	}

	public override int RaycastPriority(List<GameObject> hitObjs)
	{
		// A caster scans every tile of the territory group holding it, gathers distinct receivers
		// that were also hit, and returns one above the highest of their priorities, e.g. hit
		// receivers at 3 and 5 give 6. With no grid attribute or no such receiver, the base
		// priority is used.
		if (IsCaster) {
			var territoryAttribute = GridAttribute;

			if (territoryAttribute != null) {
				var recs = new List<DecorationFacility>();
				foreach (var t in territoryAttribute.FindGroupByObject(this).Attributes) {
					foreach (var deco in t.CollectObject<DecorationFacility>()) {
						if (deco == this)
							continue;
						// 重複回避
						if (recs.Contains(deco))
							continue;
						// IsReceiverでなければ除外
						if (!deco.IsReceiver)
							continue;
						// 対象がヒットしていないなら除外
						if (!hitObjs.Exists(h => h == deco.gameObject))
							continue;

						recs.Add(deco);
					}
				}
				int maxPriority;
				if (recs.Count > 0) {
					// Sorted high to low so recs[0] is the maximum; a receiver is not a caster, so
					// in this method it falls through to the base priority.
					recs.Sort((l, r) => {
						return r.RaycastPriority(hitObjs) - l.RaycastPriority(hitObjs);
					});
					maxPriority = recs[0].RaycastPriority(hitObjs);

					return maxPriority + 1;
				}
			}
		}
		return base.RaycastPriority(hitObjs);
	}

	/// <summary>
	/// プロパティを参照して引数のPrefabにSwingTreeコンポーネントを付ける
	/// </summary>
	private void SetSwingTree(SwingTreeProperty property)
	{
		// No SwingTree is added when the property is missing, disabled or of type None.
		if (property == null) {
			return;
		}

		// 揺れ無しタイプならSwing無し
		if (property.enabled == false) {
			return;
		}
		if (property.Type == SwingTreeProperty.SwingType.None) {
			return;
		}

		// SwingTreeを生成して設定を渡す
		var swingTree = gameObject.AddComponent<SwingTree>();

		swingTree.SetProperty(property);
	}
}
