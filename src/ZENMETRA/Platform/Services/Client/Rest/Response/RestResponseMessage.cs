/*
 * An HttpResponseMessage that also carries the exception behind a failed call, so error paths can
 * return the usual response type.
 */
using System;
using System.Net;
using System.Net.Http;

namespace ZENMETRA.Platform.Services.Client.Rest.Response
{
    class RestResponseMessage : HttpResponseMessage
    {
        public Exception Exception { get; set; }

        /// <summary>
        /// Leaves the base default status of 200 OK, so the status alone does not reveal the
        /// failure.
        /// </summary>
        public RestResponseMessage(Exception exception)
        {
            this.Exception = exception;
        }

        public RestResponseMessage(HttpStatusCode statusCode, Exception exception)
            : base(statusCode)
        {
            this.Exception = exception;
        }
    }
}
