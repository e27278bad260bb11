/*
 * Sends facility slot actions to the server under /api/slots: putting slots to use, completing
 * them, collecting them, alchemizing one slot and chopping its time. The batch calls encode a
 * whole list into one form. The single-slot calls put the slot id in the path. Every method
 * reduces the response to a Unit promise.
 */
using System.Collections.Generic;
using UniPromise;
using Unit = UniRx.Unit;

namespace Api
{
    public class FacilitySlotApi : ServerApi
    {
        private static readonly string path = "/api/slots";


        public static Promise<Unit> Utilize(List<FacilitySlotModel> slots)
        {
            var param = new UnityEngine.WWWForm();
            // Explicit indices keep the fields of one slot under one key, e.g. the second slot
            // sends slots[1][id], slots[1][avatar_id] and so on.
            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                param.AddField(string.Format("slots[{0}][id]", i), slot.id.ToString());
                param.AddField(string.Format("slots[{0}][avatar_id]", i), slot.avatarId.Value);
                param.AddField(string.Format("slots[{0}][mst_item_recipe_id]", i), slot.mstItemRecipeId);
                // The start time is written with the "u" format string. The costume color id below
                // is sent only when the slot has one.
                param.AddField(string.Format("slots[{0}][start_at]", i), slot.startAt.ToString("u"));
                if (slot.MstCostumeColorId != null) param.AddField(string.Format("slots[{0}][mst_costume_color_id]", i), slot.MstCostumeColorId.Value);
            }
            return ServerApi.Post(path + "/utilize", param).AsUnit();
        }


        public static Promise<Unit> Complete(List<FacilitySlotModel> slots)
        {
            var param = new UnityEngine.WWWForm();
            foreach (var slot in slots)
            {
                // Complete and Collect send only the ids, as repeated slot_ids[] fields, so an
                // empty list sends no ids.
                param.AddField("slot_ids[]", slot.id.ToString());
            }
            return ServerApi.Patch(path + "/complete", param).AsUnit();
        }


        public static Promise<Unit> Collect(List<FacilitySlotModel> slots)
        {
            var param = new UnityEngine.WWWForm();
            foreach (var slot in slots)
            {
                param.AddField("slot_ids[]", slot.id.ToString());
            }
            // Collect goes out as a DELETE that carries the form, where Complete uses a PATCH.
            return ServerApi.Delete(path + "/collect", param).AsUnit();
        }


        public static Promise<Unit> Alchemize(FacilitySlotModel slot)
        {
            var param = new UnityEngine.WWWForm();
            param.AddField("avatar_id", slot.avatarId.Value);
            param.AddField("mst_item_recipe_id", slot.mstItemRecipeId);
            if (slot.MstCostumeColorId != null) param.AddField("mst_costume_color_id", slot.MstCostumeColorId.Value);
            // Alchemize puts the slot id in the path and sends the avatar, recipe and optional
            // costume color without slot indices.
            return ServerApi.Patch(path + "/" + slot.id + "/alchemize", param).AsUnit();
        }


        public static Promise<Unit> ChopTime(FacilitySlotModel slot)
        {
            return ServerApi.Patch(path + "/" + slot.id + "/chop_time").AsUnit();
        }
    }
}
