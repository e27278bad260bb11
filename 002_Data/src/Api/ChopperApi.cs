/*
 * Fetches the full chopper list with a GET that sends no form and parses the reply as a list of
 * Data.Chopper.
 */
using UniPromise;
using System.Collections.Generic;

namespace Api
{
    public class ChopperApi : ServerApi
    {
        static string path = "/api/choppers";

        // GET /api/choppers
        public static Promise<List<Data.Chopper>> Index() {
            return Get<List<Data.Chopper>>(path, null);
        }
    }
}
