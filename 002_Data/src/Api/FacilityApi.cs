/*
 * Sends every change to facilities on the player's territory to the server: creating, placing,
 * moving, unsetting, expanding, buying animals, and listing what is stored and placed. Positions
 * are sent as u and v grid values with the direction enum cast to an int. Single actions on an
 * existing facility put its id in the path. The bulk calls instead encode a list of positions as
 * indexed form keys under one master facility id. Create and BulkBuyAndSet share the
 * crystal-or-money payment field and an optional edit-mode flag.
 */
using System.Collections.Generic;
using UniRx;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class FacilityApi : ServerApi
    {
        static readonly string path = "/api/facilities";

        /// <summary>建築物を作成する</summary>
        public static Promise<FacilityModel> Create(Model.MstFacility mst, int u, int v, FacilityModel.Direction direction, bool payWithCrystal, bool editMode = false)
        {

            WWWForm payload = new WWWForm();
            payload.AddField("mst_facility_id", mst.Id);
            payload.AddField("u", u);
            payload.AddField("v", v);
            payload.AddField("direction", (int)direction);
            // The payment choice is sent as text. It is "crystal" when payWithCrystal is true, and
            // "money" otherwise.
            payload.AddField("pay_with", payWithCrystal ? "crystal" : "money");
            // edit_mode is a presence flag. It is added with an empty value only when editMode is
            // true, and otherwise it is left out entirely.
            if (editMode) {
                payload.AddField("edit_mode", string.Empty);
            }

            return Post<FacilityModel>(path, payload);
        }

        public static Promise<Unit> Activate(FacilityModel facility)
        {
            // facility.id is unwrapped with Value before being formatted into
            // "/api/facilities/{id}/activate".
            return Patch(string.Format("{0}/{1}/activate", path, facility.id.Value)).AsUnit();
        }

        public static Promise<Unit> Move(FacilityModel facility, int u, int v, FacilityModel.Direction direction)
        {
            string apiPath = string.Format("{0}/{1}/move", path, facility.id.Value);
            WWWForm payload = new WWWForm();
            payload.AddField("u", u);
            payload.AddField("v", v);
            payload.AddField("direction", (int)direction);

            return Patch(apiPath, payload).AsUnit();
        }

        // PATCH /api/facilities/set
        public static Promise<FacilityModel> Set(int mstFacilityId, int u, int v, FacilityModel.Direction direction)
        {
            // Set names no existing facility in its path. The master facility id and position in
            // the form describe what is placed, and the reply comes back as a FacilityModel.
            string apiPath = path + "/set";
            WWWForm payload = new WWWForm();
            payload.AddField("mst_facility_id", mstFacilityId);
            payload.AddField("u", u);
            payload.AddField("v", v);
            payload.AddField("direction", (int)direction);
            return Patch<FacilityModel>(apiPath, payload);
        }

        // PATCH /api/facilities/bulk_set
        public static Promise<List<FacilityModel>> BulkSet(int mstFacilityId, List<FacilityModel> setFacilities)
        {
            string apiPath = path + "/bulk_set";
            WWWForm payload = new WWWForm();
            payload.AddField("mst_facility_id", mstFacilityId);

            // Each facility's position becomes a group of indexed keys, such as u_v_array[0][u],
            // u_v_array[0][v] and u_v_array[0][direction] for the first entry, so the server can
            // rebuild an array of position records. An empty list sends only mst_facility_id.
            for (int i = 0; i < setFacilities.Count; i++)
            {
                var facility = setFacilities[i];
                payload.AddField($"u_v_array[{i}][u]", facility.u.Value);
                payload.AddField($"u_v_array[{i}][v]", facility.v.Value);
                // The direction enum is sent as its integer value, just as in the single-facility
                // calls.
                payload.AddField($"u_v_array[{i}][direction]", (int)facility.direction);
            }

            return Patch<List<FacilityModel>>(apiPath, payload);
        }

        // POST /api/facilities/bulk_buy_and_set
        public static Promise<List<FacilityModel>> BulkBuyAndSet(int mstFacilityId, List<FacilityModel> positions, bool payWithCrystal, bool editMode = false)
        {
            string apiPath = path + "/bulk_buy_and_set";
            WWWForm payload = new WWWForm();
            payload.AddField("mst_facility_id", mstFacilityId);
            payload.AddField("pay_with", payWithCrystal ? "crystal" : "money");
            if (editMode) {
                payload.AddField("edit_mode", string.Empty);
            }

            // Only u, v and direction are read from each entry, so the positions list acts as a
            // list of coordinates and not as existing facilities.
            for (int i = 0; i < positions.Count; i++)
            {
                var facility = positions[i];
                payload.AddField($"u_v_array[{i}][u]", facility.u.Value);
                payload.AddField($"u_v_array[{i}][v]", facility.v.Value);
                payload.AddField($"u_v_array[{i}][direction]", (int)facility.direction);
            }

            // This is a POST, unlike BulkSet's PATCH. The reply is parsed as a list of
            // FacilityModel.
            return Post<List<FacilityModel>>(apiPath, payload);
        }

        // PATCH /api/facilities/:id/unset
        public static Promise<Unit> Unset(FacilityModel facility)
        {
            // Unset sends no form. The facility id in the path is the only input.
            return Patch(string.Format("{0}/{1}/unset", path, facility.id.Value)).AsUnit();
        }

        public static Promise<Unit> Expand(FacilityModel facility)
        {
            // These four actions build their path by interpolating facility.id directly, send no
            // form, and discard the reply.
            return Patch($"{path}/{facility.id}/expand").AsUnit();
        }

        public static Promise<Unit> AlchemizeExpand(FacilityModel facility)
        {
            return Patch($"{path}/{facility.id}/alchemize_expand").AsUnit();
        }

        public static Promise<Unit> PurchaseAnimal(FacilityModel facility)
        {
            return Patch($"{path}/{facility.id}/purchase_animal").AsUnit();
        }

        public static Promise<Unit> PurchaseAnimalWithCrystal(FacilityModel facility)
        {
            return Patch($"{path}/{facility.id}/purchase_animal_with_crystal").AsUnit();
        }

        // GET /api/facilities/stored_and_on_territory
        public static Promise<FacilitiesAndStoredFacilities> StoredAndOnTerritory()
        {
            // One GET returns both the placed and the stored facilities, parsed together into
            // FacilitiesAndStoredFacilities.
            return Get<FacilitiesAndStoredFacilities>(path + "/stored_and_on_territory");
        }
    }
}
