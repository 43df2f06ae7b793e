/*
 * Holds everything one REST call needs and builds the request Uri from the url and the query
 * parameters. The values taken by the constructor stay fixed after it runs. The certificate flag,
 * the timeout and the client certificates can still be set afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace ZENMETRA.Platform.Services.Client.Rest.Request
{
    class RestRequestParameter
    {
        public string Url { get; private set; }
        public HttpMethod HttpMethod { get; private set; }
        public Dictionary<string, string> QueryParameters { get; private set; }
        public HttpContent RequestContent { get; private set; }
        public string Description { get; private set; }
        public Dictionary<string, List<string>> HeaderParameters { get; private set; }
        public bool IgnoreCertificateErrors { get; set; }
        public List<HttpStatusCode> SuccessStatusCodes { get; private set; }
        public TimeSpan RequestTimeOut { get; set; }
        public List<X509Certificate> ClientCertificates { get; set; }

        public RestRequestParameter(string url, HttpMethod httpMethod, Dictionary<string, string> queryParameters, HttpContent requestContent,
            string description, Dictionary<string, List<string>> headerParameters, bool ignoreCertificateErrors, List<HttpStatusCode> successStatusCodes)
        {
            this.Url = url;
            this.HttpMethod = httpMethod;
            this.QueryParameters = queryParameters;
            this.RequestContent = requestContent;
            this.Description = description;
            this.HeaderParameters = headerParameters;
            this.IgnoreCertificateErrors = ignoreCertificateErrors;
            this.SuccessStatusCodes = successStatusCodes;
            // The constructor takes no timeout, so every request starts at 100 seconds until
            // RequestTimeOut is set.
            this.RequestTimeOut = TimeSpan.FromSeconds(100);
        }

        /// <summary>
        /// The url with the query parameters, escaped, appended.
        /// </summary>
        public Uri GetRequestUri()
        {
            if (this.QueryParameters == null || this.QueryParameters.Count == 0)
            {
                return new Uri(this.Url);
            }

            // Each key and value is percent-escaped, and a null value becomes empty. For example,
            // a = null and b = "x y" give "a=&b=x%20y".
            var query = string.Join("&", this.QueryParameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            return new Uri(this.Url + (this.Url.Contains("?") ? "&" : "?") + query);
        }
    }
}
