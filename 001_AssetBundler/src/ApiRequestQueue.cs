/*
 * Sends requests one at a time. The head of the list is the request in flight, and Enqueue starts
 * a request only when it is the only entry. The caller must call DequeueAndSendNext when the head
 * finishes, which drops it and sends the next one.
 */
using System.Collections.Generic;

using UnityEngine;


using ZaldeTia;

public class ApiRequestQueue
{
  private List< HTTPRequest > queue;

  internal ApiRequestQueue()
  {
    this.queue = new List< HTTPRequest >();
  }

  internal void Enqueue(ApiRequest req)
  {
    this.queue.Add(req);

    if (this.queue.Count == 1) {
      this.SendNextInQueue();
    }
  }

  internal void DequeueAndSendNext()
  {
    if (this.queue.Count > 0) {
      this.queue.RemoveAt(0);
    }

    this.SendNextInQueue();
  }

  private void SendNextInQueue()
  {
    if (this.queue.Count > 0) {
      this.queue[0].Send();
    }
  }

  internal bool Exists(HTTPRequest req)
  {
    return this.queue.Exists(r => req == r);
  }

  internal void Clear()
  {
    this.queue.Clear();
  }
}
