/*
 * Lists NPC avatars offered for inheritance and inherits to a chosen one by posting its hashCode
 * as id, resolving with the resulting AvatarModel. The class sits in the global namespace, not in
 * Api.
 */
using UniRx;
using UnityEngine;
using UniPromise;

public class AvatarInheritableApi : ServerApi {
	static readonly string path = "/api/avatars/inheritables";
	/// <summary>
	/// 遺産相続候補一覧（NPCを取得）
	/// </summary>
	public static Promise<NpcAvatarModel[]> Candidates() {
		return Get<NpcAvatarModel[]>(path + "/candidates");
	}
	/// <summary>
	/// 遺産相続候補一覧からアバター相続
	/// </summary>
	public static Promise<AvatarModel> InheritTo(NpcAvatarModel candidate) {
		var param = new WWWForm ();
		param.AddField("id", candidate.hashCode);
		return Post<AvatarModel> (path, param);
	}

}
