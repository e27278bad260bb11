/*
 * An HTTPResponse for a failed or missing reply. TimedOut is derived from the ConnectionTimeout
 * status, and ScheduleRetry resends the same request on the main thread after the given wait.
 */
using System;
using UniRx;

namespace ZaldeTia
{
    public class HTTPErrorResponse : HTTPResponse
    {
        public HTTPErrorResponse(HTTPRequest req, BestHTTP.HTTPResponse bhr) : base(req, bhr) {}
        public HTTPErrorResponse(HTTPErrorResponse res) : base(res.Request, res.bhResponse) {}

        public bool TimedOut
        {
            get { return StatusCode == HTTPStatusCodes.ConnectionTimeout; }
        }

        public void ScheduleRetry(TimeSpan wait, Action<HTTPResponse> onComplete = null)
        {
            Scheduler.MainThread.Schedule(wait, () => this.Request.Retry(onComplete));
        }
    }
}
