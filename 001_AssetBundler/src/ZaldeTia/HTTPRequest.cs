/*
 * Wraps a BestHTTP request with callbacks, progress, timing and retry. The constructor sets
 * headers and form fields. Send registers the request in HTTPConnectionPool, starts a stopwatch
 * and sends it. The reply is handled on the main thread by Received, which unregisters the request
 * and builds a success or error response. It then calls the error or success callback, then the
 * one-shot retry callback, then the completion callback.
 */
using System;
using UnityEngine;
using System.Text;
using UniRx;
using System.Diagnostics;

namespace ZaldeTia
{
    public class HTTPRequest : IDisposable
    {
        public readonly HTTPMethods     Method;
        public readonly MimeTypes       MimeType;
        public readonly Uri             Url;
        public readonly WWWForm         Form;

        internal BestHTTP.HTTPRequest   bhRequest;

        protected Action<HTTPResponse>  onSuccess;
        protected Action<HTTPErrorResponse> onError;
        protected Action<HTTPResponse>  onComplete;
        protected Action<HTTPResponse>  onRetryComplete;

        private Stopwatch               stopWatch;

        public HTTPRequest(
            Uri                         url, 
            HTTPMethods                 method          = HTTPMethods.Get, 
            WWWForm                     form            = null,
            Action<HTTPResponse>        onSuccess       = null,
            Action<HTTPErrorResponse>   onError         = null,
            Action<HTTPRequest>         onBeforeSend    = null,
            Action<HTTPResponse>        onComplete      = null)
        {
            this.Method         = method;
            this.MimeType       = HTTPHelper.MimeTypeFromUri(url);
            this.Url            = url;
            this.Form           = form;
            this.Progress       = 0.0f;
            this.TimeoutCount   = 0;

            this.stopWatch      = new Stopwatch();

            this.onSuccess      = onSuccess;
            this.onError        = onError;
            this.onComplete     = onComplete;

            // An enum cast converts by underlying value, so this relies on both enums numbering
            // their methods the same way.
            this.bhRequest      = new BestHTTP.HTTPRequest(url, (BestHTTP.HTTPMethods)method);
            // The reply is passed through Scheduler.MainThread, so Received and every user
            // callback run on Unity's main thread.
            this.bhRequest.Callback = (_, res) =>
                Scheduler.MainThread.Schedule(() => this.Received(res));
            // Progress is downloaded over total bytes; for example, 512 of 2048 gives 0.25.
            this.bhRequest.OnProgress = (_req, downloaded, total) =>
                this.Progress = (float)downloaded/(float)total;

            // BestHTTP's own retry is turned off for Post, Put, Patch and Delete, so only the
            // other methods may be resent automatically.
            this.bhRequest.DisableRetry = this.Method == HTTPMethods.Post
                    || this.Method == HTTPMethods.Put
                    || this.Method == HTTPMethods.Patch
                    || this.Method == HTTPMethods.Delete;

            // Content-Type follows the URL's extension; a URL with an unknown extension sends no
            // Content-Type header.
            if (this.MimeType != MimeTypes.Undefined)
            {
                SetHeader ("Content-Type", HTTPHelper.MimeToContentType(this.MimeType));
            }

            // A request without a form declares a zero-length body; with a form, the form's fields
            // are handed to BestHTTP instead.
            if (form == null)
            {
                SetHeader ("Content-Length", "0");
            }

            if (form != null)
            {
                bhRequest.SetFields(form);
            }

            // onBeforeSend runs after the headers above are set, so it can add or overwrite them
            // before Send is called.
            if (onBeforeSend != null)
            {
                onBeforeSend(this);
            }
        }

        public float        Progress        {get; private set;}

        public int          TimeoutCount    {get; private set;}

        internal Exception  InternalException
        {
            get { return this.bhRequest.Exception; }
        }

        public string FullUrl()
        {
            string url = Url.ToString();
            if (Form != null)
            {
                // Appends the form's raw body, decoded as UTF-8 and unescaped, so "a=1&b=x%20y"
                // becomes "?a=1&b=x y". The result is used in log and warning messages.
                url += "?" + Uri.UnescapeDataString(System.Text.Encoding.UTF8.GetString(Form.data));
            }

            return url;
        }

        public void SetHeader(string key, string value)
        {
            bhRequest.SetHeader(key, value);
        }

        public void SetTimeout(TimeSpan ts)
        {
            bhRequest.Timeout = ts;
        }

        public void DisableCache()
        {
            bhRequest.DisableCache = true;
        }

        public void EnableCache()
        {
            bhRequest.DisableCache = false;
        }

        public HTTPRequest Send()
        {
            HTTPConnectionPool.Add(this);

            HTTPLogger.LogRequest(this);

            // The elapsed time is measured from here until Received stops the watch, just before
            // it logs the response.
            this.stopWatch.Start();
            this.bhRequest.Send();

            return this;
        }

        internal bool WasAborted
        {
            get { return this.bhRequest.State == BestHTTP.HTTPRequestStates.Aborted; }
        }

        /// <summary>
        /// Resends the same BestHTTP request without repeating the constructor's setup. The given
        /// onComplete is kept for one response only, because Received clears it after calling it.
        /// </summary>
        internal virtual void Retry(Action<HTTPResponse> onComplete = null)
        {
            HTTPConnectionPool.Add(this);
            HTTPLogger.Log("Retrying: " + this.FullUrl());

            this.onRetryComplete    = onComplete;

            bhRequest.Send();
        }

        private void Abort()
        {
            // Only a request that is still initial, queued or processing is aborted; a finished
            // request is left alone.
            if (bhRequest.State == BestHTTP.HTTPRequestStates.Initial
                    || bhRequest.State == BestHTTP.HTTPRequestStates.Processing
                    || bhRequest.State == BestHTTP.HTTPRequestStates.Queued)
            {
                bhRequest.Abort();
            }
        }

        private void Received(BestHTTP.HTTPResponse bhr)
        {
            this.stopWatch.Stop();

            // The request is unregistered before any callback runs, so a callback may Retry it
            // without causing a duplicate-entry warning.
            HTTPConnectionPool.Remove(this);

            HTTPResponse response = HTTPResponse.Generate(this, bhr);

            HTTPLogger.LogResponse(response, this.stopWatch.Elapsed);

            if (response is HTTPErrorResponse)
            {
                HTTPErrorResponse err = (HTTPErrorResponse)response;

                // TimeoutCount is never reset, so it counts timeouts across the first send and
                // every retry.
                if (err.TimedOut)
                {
                    TimeoutCount += 1;
                }

                if (onError != null) onError(err); 
            }
            else if (onSuccess != null)
            {
                onSuccess(response);
            }

            // The retry callback runs before the constructor's onComplete and is cleared after one
            // use, so later replies do not call it again.
            if (this.onRetryComplete != null)
            {
                this.onRetryComplete(response);
                this.onRetryComplete = null;
            }

            if (this.onComplete != null)
            {
                this.onComplete(response);
            }
        }

        /// <summary>
        /// Callbacks are cleared before aborting, so a reply that still arrives invokes none of
        /// them.
        /// </summary>
        public virtual void Dispose()
        {
            onSuccess           = null;
            onError             = null;
            onComplete          = null;
            onRetryComplete     = null;

            Abort();
            bhRequest.Dispose();
        }
    }
}
