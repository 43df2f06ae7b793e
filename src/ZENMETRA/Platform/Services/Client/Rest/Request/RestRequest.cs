/*
 * Sends one HTTP request described by a RestRequestParameter and returns the response. Each call
 * builds a fresh HttpClient whose handler carries the timeout, client certificates and
 * JSON/octet-stream Accept headers. It sends the message with any extra headers, then disposes the
 * client. Failures while building or sending do not throw; they come back as a RestResponseMessage
 * with status 400 and the captured exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using ZENMETRA.Platform.Services.Client.Rest.Response;
using System.Security.Principal;
using System.Net.Security;

namespace ZENMETRA.Platform.Services.Client.Rest.Request
{
    class RestRequest
    {
        public async Task<HttpResponseMessage> SendRequestAsync(RestRequestParameter restRequestParameter)
        {
            // URI building and client creation sit outside the try, so errors from them propagate
            // to the caller instead of becoming a 400 response.
            var requestUri = restRequestParameter.GetRequestUri();

            using (var httpClient = this.CreateHttpClient(restRequestParameter.RequestTimeOut, restRequestParameter.ClientCertificates, restRequestParameter.IgnoreCertificateErrors))
            {
                // Declared before the try so the catch can attach it to the error response; it is
                // still null there if the message constructor failed.
                HttpRequestMessage httpRequestMessage = null;
                try
                {
                    httpRequestMessage = new HttpRequestMessage(restRequestParameter.HttpMethod, requestUri);
                    httpRequestMessage.Content = restRequestParameter.RequestContent;

                    if (restRequestParameter.HeaderParameters != null)
                    {
                        foreach (var headerParameter in restRequestParameter.HeaderParameters.Keys)
                        {
                            // Headers.Add throws for content headers such as Content-Type on a
                            // request message, and that lands in the catch below as a 400
                            // response.
                            httpRequestMessage.Headers.Add(headerParameter, restRequestParameter.HeaderParameters[headerParameter]);
                        }
                    }

                    // The default completion option buffers the whole body, so the response
                    // content can still be read after the using block disposes the client.
                    var responseMessage = await httpClient.SendAsync(httpRequestMessage);
                    return responseMessage;

                }
                catch (Exception ex)
                {
                    var exception = ex;
                    // Only one level of InnerException is unwrapped; for example, a wrapping
                    // HttpRequestException gives way to the WebException inside it.
                    if (ex.InnerException != null)
                    {
                        exception = ex.InnerException;
                    }

                    var responseMessage = new RestResponseMessage(HttpStatusCode.BadRequest, exception) { RequestMessage = httpRequestMessage };
                    return responseMessage;
                }
            }

        }


        #region private methods

        private HttpClient CreateHttpClient(TimeSpan requestTimeOut, List<X509Certificate> clientCertificates = null, bool ignoreCertificateErrors = false)
        {
            var requestHandler = new WebRequestHandler();

            if (ignoreCertificateErrors)
            {
                requestHandler.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => { return true; };
            }

            if (clientCertificates != null && clientCertificates.Any())
            {
                foreach (var cert in clientCertificates)
                {
                    requestHandler.ClientCertificates.Add(cert);
                }
            }

            var httpClient = new HttpClient(requestHandler);

            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/octet-stream"));

            // HttpClient rejects zero or negative timeouts other than Timeout.InfiniteTimeSpan
            // with ArgumentOutOfRangeException, and that escapes the caller's using statement
            // unhandled.
            httpClient.Timeout = requestTimeOut;

            return httpClient;
        }

        public RestRequest()
        {
        }


        #endregion
    }
}
