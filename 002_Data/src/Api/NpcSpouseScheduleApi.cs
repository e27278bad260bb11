/*
 * Drives NPC spouse schedules under /api/npc_spouse_schedules, addressing each schedule by its Id
 * in the URL. Index lists schedules as models; VisibleAndGetNext marks one visible and returns the
 * next; Candidates lists NPC avatars for a schedule, which are then proposed to by hash_code
 * through one of three endpoints or turned away with Ingore.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using ZaldeTia;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class NpcSpouseScheduleApi : ServerApi
    {
        readonly static string path = "/api/npc_spouse_schedules";

        public NpcSpouseScheduleApi()
        {
        }

        public static Promise<List<NpcSpouseScheduleModel>> Index()
        {
            return Get<List<NpcSpouseSchedule>>(path).Select(l => l.Select(a => new NpcSpouseScheduleModel(a)).ToList());
        }

        public static Promise<NpcSpouseScheduleModel> VisibleAndGetNext(NpcSpouseScheduleModel schedule)
        {
            return Post<List<NpcSpouseSchedule>>($"{path}/{schedule.Id}/visible").Select(list =>
            {
                // Only the first entry of the returned list is kept; an empty list resolves to
                // null, so callers must handle having no next schedule.
                return list.IsEmpty() ? null : new NpcSpouseScheduleModel(list[0]);
            });
        }

        public static Promise<List<NpcAvatarModel>> Candidates(NpcSpouseScheduleModel schedule)
        {
            return Get<List<NpcAvatarModel>>($"{path}/{schedule.Id}/candidates");
        }

        public static Promise<AvatarModel> Propose(NpcSpouseScheduleModel schedule, NpcAvatarModel npcAvatar)
        {
            var param = new WWWForm();
            param.AddField("hash_code", npcAvatar.hashCode);
            return Post<AvatarModel>($"{path}/{schedule.Id}/propose", param);
        }

        /// <summary>
        /// Same request as Propose, differing only in the propose_with_crystal endpoint;
        /// ProposeWithRing follows the same pattern with its own endpoint.
        /// </summary>
        public static Promise<AvatarModel> ProposeWithCrystal(NpcSpouseScheduleModel schedule, NpcAvatarModel npcAvatar)
        {
            var param = new WWWForm();
            param.AddField("hash_code", npcAvatar.hashCode);
            return Post<AvatarModel>($"{path}/{schedule.Id}/propose_with_crystal", param);
        }

        public static Promise<AvatarModel> ProposeWithRing(NpcSpouseScheduleModel schedule, NpcAvatarModel npcAvatar)
        {
            var param = new WWWForm();
            param.AddField("hash_code", npcAvatar.hashCode);
            return Post<AvatarModel>($"{path}/{schedule.Id}/propose_with_ring", param);
        }

        public static Promise<UniRx.Unit> Ingore(NpcSpouseScheduleModel schedule)
        {
            // Posts without a form to reject_candidates and discards the response.
            return Post($"{path}/{schedule.Id}/reject_candidates").AsUnit();
        }
    }
}
