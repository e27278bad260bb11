/*
 * Keeps one static set, shared by every caller, of requests that are waiting for a response, so
 * that ClearConnections can shut all of them down. Send and Retry add a request and Received
 * removes it. A duplicate add or a missing remove only logs a warning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZaldeTia
{
    public class HTTPConnectionPool
    {
        private static HashSet<HTTPRequest> requests = new HashSet<HTTPRequest>();

        public static void Add(HTTPRequest request)
        {
            bool added = requests.Add(request);
            if (!added)
            {
                Debug.LogWarning("Tried to add Request: " + request.FullUrl() + " but already existed.");
            }
        }

        public static void Remove(HTTPRequest request)
        {
            bool removed = requests.Remove(request);
            if (!removed)
            {
                Debug.LogWarning("Tried to remove Request: " + request.FullUrl() + " but was not found.");
            }
        }

        /// <summary>
        /// Disposes each tracked request, which drops its callbacks and aborts it if still pending,
        /// then empties the set.
        /// </summary>
        public static void ClearConnections()
        {
            foreach (HTTPRequest request in requests)
            {
                request.Dispose();
            }

            requests.Clear();
        }
    }
}
