/*
 * Downloads raw bytes with a five-minute timeout and caching turned off. Progress is reported by
 * watching a value, and timeouts are retried with growing delays.
 */
using System;

using UniRx;


using ZaldeTia;

public class AssetHTTPRequest : HTTPRequest
{
  private static int maxRetries = 10;
  private static double retryInterval = 1f;
  private static TimeSpan timeoutInterval = TimeSpan.FromMinutes(5);

  private IDisposable progress = Disposable.Empty;

  public AssetHTTPRequest(Uri url,
                          Action < byte[] > onSuccess = null,
                          Action < HTTPErrorResponse > onError = null,
                          Action < float > onProgress = null) : base(url)
  {
    this.SetTimeout(timeoutInterval);
    this.DisableCache();

    if (onProgress != null) {
      // Watches Progress and forwards each new value. The subscription is disposed on completion
      // or in Dispose; Disposable.Empty means that call needs no null check.
      progress = this.ObserveEveryValueChanged(n => n.Progress).Subscribe(p => onProgress(p));
    }

    this.onSuccess = res => { if (onSuccess != null) onSuccess(res.Data); };

    this.onComplete = res => 
    {
      progress.Dispose();
    };

    this.onError = res => 
    {
      // Timeouts are retried while TimeoutCount is at most 10, waiting 1 second times the count;
      // the third timeout, for example, waits 3 seconds. Other errors, and timeouts past the
      // limit, go to onError.
      if (res.TimedOut && this.TimeoutCount <= maxRetries) {
        TimeSpan scheduleInterval = TimeSpan.FromSeconds(retryInterval * TimeoutCount);
        res.ScheduleRetry(scheduleInterval);
      } else if (onError != null) {
        onError(res);
      }
    };
  }

  public override void Dispose()
  {
    progress.Dispose();
    base.Dispose();
  }
}
