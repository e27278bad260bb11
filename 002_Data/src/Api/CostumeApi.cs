/*
 * Lists the player's costume items and changes an avatar's costume. A change sends the avatar id
 * with the chosen master costume and colour ids as a PATCH to one fixed path.
 */
using UnityEngine;
using UniPromise;
using UniRx;
using System.Collections.Generic;

namespace Api
{
    public class CostumeApi : ServerApi
    {
        static readonly string path = "/api/costumes";

        static public Promise<List<Data.CostumeItem>> Index() {
            return Get<List<Data.CostumeItem>>(path);
        }

        /// <summary>服装の着替え</summary>
        /// <param name='mstCostume'>着替える服装の種類</param>
        /// <param name='mstCostumeColor'>着替える服装のカラー</param>
        static public Promise<Unit> ChangeCostume(AvatarModel avatar, Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor) {
            WWWForm payload = new WWWForm();
            // The avatar id is unwrapped with Value and sent as a number. The costume api
            // elsewhere sends avatar ids as strings.
            payload.AddField("avatar_id", avatar.id.Value);
            payload.AddField("mst_costume_id", mstCostume.Id);
            payload.AddField("mst_costume_color_id", mstCostumeColor.Id);

            // The path has no id segment, so the server knows which avatar to change only from the
            // avatar_id field.
            return Patch(path + "/change", payload).AsUnit();
        }
    }
}
