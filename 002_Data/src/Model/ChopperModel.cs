/*
 * Read-only view of a chopper record that exposes its facility id and nickname; All fetches the
 * list from ChopperApi.Index and wraps each returned record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniPromise;
using Data;

namespace Model
{
    public class ChopperModel
    {

        Data.Chopper data;

        public ChopperModel(Data.Chopper data)
        {
            this.data = data;
        }

        public int FacilityId { get { return data.facilityId; } }

        public string ChopperNickname { get { return data.chopperNickname; } }

        public static Promise<List<ChopperModel>> All()
        {
            return Api
                .ChopperApi.Index()
                .Select(l => l.Select(d => new ChopperModel(d)).ToList());
        }
    }
}
