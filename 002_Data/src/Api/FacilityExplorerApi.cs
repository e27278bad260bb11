/*
 * Wraps the server endpoints that send a facility's avatars out as explorers and then recall,
 * finish or collect from them. Each method builds a path under the facility's explorers route and
 * returns the server call's promise. Create parses the reply into explorers; the other methods
 * reduce it to Unit.
 */
using System.Collections.Generic;
using UniPromise;
using UnityEngine;
using JsonData = Data;
using Unit = UniRx.Unit;

namespace Api
{
    public class FacilityExplorerApi : ServerApi
    {
        /// <summary>
        /// Format string whose {0} is the facility id, e.g. id 5 gives /api/facilities/5/explorers.
        /// </summary>
        private static readonly string basePath = "/api/facilities/{0}/explorers";

        public static Promise<List<FacilityModel.Explorer>> Create(FacilityModel facility, List<FacilityModel.Explorer> explorers, bool useCrystal)
        {
            var path = string.Format(basePath, facility.id.Value);
            var param = new WWWForm();
            if (useCrystal)
            {
                param.AddField("use_crystal", "true");
            }
            foreach (var explorer in explorers)
            {
                // Each explorer adds a repeated explorers[][avatar_id] field. A use_tool field
                // follows only for explorers with useTool set and is left out otherwise.
                param.AddField("explorers[][avatar_id]", explorer.avatarId);
                if (explorer.useTool)
                {
                    param.AddField("explorers[][use_tool]", "true");
                }
            }
            return ServerApi.Post<List<FacilityModel.Explorer>>(path, param);
        }

        public static Promise<Unit> ForceReturn(FacilityModel facility)
        {
            return ServerApi.Patch(string.Format(basePath, facility.id.Value) + "/force_return").AsUnit();
        }

        public static Promise<Unit> Complete(FacilityModel facility)
        {
            return ServerApi.Patch(string.Format(basePath, facility.id.Value) + "/complete").AsUnit();
        }

        public static Promise<Unit> Collect(FacilityModel.Explorer explorer, string type)
        {
            // The explorer id fills {1}, so facility 3 and explorer 7 give
            // /api/facilities/3/explorers/7/collect.
            var path = string.Format(basePath + "/{1}/collect", explorer.facilityId, explorer.id);
            var param = new WWWForm();
            param.AddField("target", type);
            return ServerApi.Patch(path, param).AsUnit();
        }
    }
}
