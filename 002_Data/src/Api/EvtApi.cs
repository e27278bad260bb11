/*
 * Loads the event data with a GET that sends no form and parses the reply as Model.Evt.
 */
using UniRx;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class EvtApi : ServerApi
    {
        static readonly string path = "/api/event_data";

        public static Promise<Model.Evt> Load()
        {
            return Get<Model.Evt>(path, null);
        }
    }
}
