/*
 * Wraps a BestHTTP response with status, headers, MIME type and body. The request side builds it
 * only through Generate, which chooses the success type or HTTPErrorResponse. A null underlying
 * response is reported as ConnectionTimeout with empty headers, and Data and DataAsText then
 * return null.
 */
using System;
using System.Collections.Generic;

namespace ZaldeTia
{
    public class HTTPResponse
    {
        public readonly HTTPRequest                 Request;
        public readonly MimeTypes                   MimeType;
        public readonly HTTPStatusCodes             StatusCode;
        public readonly string                      StatusDescription;
        public readonly Dictionary<string, List<string>>    Headers;

        protected readonly BestHTTP.HTTPResponse    bhResponse;

        protected HTTPResponse (HTTPRequest request, BestHTTP.HTTPResponse bhResponse)
        {
            this.Request            = request;
            this.bhResponse         = bhResponse;

            // MimeType comes from the request URL's extension, not from the response's
            // Content-Type header.
            this.MimeType           = request.MimeType;

            //Force a stack trace so we can figure out where/why this happened
            if (request.bhRequest.Exception is Org.BouncyCastle.Crypto.Tls.TlsFatalAlert)
            {
                // Throwing here ends Received before the response is logged and before any
                // callback runs.
                throw(request.bhRequest.Exception);
            }

            if (bhResponse == null)
            {
                this.Headers               = new Dictionary<string, List <string>>();
                // A missing response is treated as a timeout; HTTPErrorResponse.TimedOut and
                // HTTPRequest.TimeoutCount depend on this status.
                this.StatusCode            = HTTPStatusCodes.ConnectionTimeout;
                this.StatusDescription     = "Connection Timeout";
            }
            else
            {
                this.Headers               = bhResponse.Headers;
                // A code absent from HTTPStatusCodes keeps its raw number through the cast; for
                // example, 418 stays 418.
                this.StatusCode            = (HTTPStatusCodes)bhResponse.StatusCode;
                this.StatusDescription     = bhResponse.Message;
            }
        }

        /// <summary>
        /// The headers dictionary and the underlying response are shared by reference with the
        /// source, not duplicated.
        /// </summary>
        protected HTTPResponse(HTTPResponse response)
        {
            this.Request            = response.Request;
            this.bhResponse         = response.bhResponse;
            this.Headers            = response.Headers;
            this.MimeType           = response.MimeType;
            this.StatusCode         = response.StatusCode;
            this.StatusDescription  = response.StatusDescription;
        }

        internal static HTTPResponse Generate(HTTPRequest request, BestHTTP.HTTPResponse bhResponse)
        {
            // Success needs a non-null response whose IsSuccess is true; everything else,
            // including null, becomes an HTTPErrorResponse.
            if (bhResponse != null && bhResponse.IsSuccess)
            {
                return new HTTPResponse(request, bhResponse);
            }
            else
            {
                return new HTTPErrorResponse(request, bhResponse);
            }
        }

        public Exception Exception
        {
            get { return Request.InternalException; }
        }

        public byte[] Data
        {
            get { return bhResponse == null ? null : bhResponse.Data; }
        }

        public string DataAsText
        {
            get { return bhResponse == null ? null : bhResponse.DataAsText; }
        }
    }
}
