/*
 * Plain carrier for the outcome of a REST service call: success flag, error, result body, HTTP
 * status and response headers, all set through the single constructor. RestHelper turns it into a
 * RestCallResult by reading the flag, error, status and result object.
 */
using System;
using System.Net;
using System.Net.Http.Headers;

namespace ZENMETRA.Platform.Services.Client.Rest.Response
{
    class RestServiceCallResponse
    {
        #region Properties

        public bool HasSucceeded { get; set; }
        public Exception Error { get; set; }
        public object ResultObject { get; set; }
        public HttpStatusCode ResponseHttpStatus { get; set; }
        public HttpResponseHeaders ResponseHeaders { get; set; }

        #endregion


        #region Constructors

        public RestServiceCallResponse(object resultObject, bool hasSucceeded, Exception error, HttpStatusCode responseStatusCode, HttpResponseHeaders responseHeaders)
        {
            this.ResultObject = resultObject;
            this.Error = error;
            this.HasSucceeded = hasSucceeded;
            this.ResponseHttpStatus = responseStatusCode;
            this.ResponseHeaders = responseHeaders;
        }

        #endregion
    }
}
