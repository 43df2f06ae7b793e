/*
 * Puts REST calls behind one shared helper. Callers pass a URL, method, optional body and headers,
 * and get back a RestCallResult<T> instead of an exception. Initialize stores default headers and
 * the list of status codes counted as success, and RestServiceCall reads both at call time. It
 * serializes the body to JSON, sends it through RestServiceClient and converts the string result
 * into T. Error text is normalized to a JSON object by ConvertErrorStringToModelStateError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Common.Utils.Serialization;
using System.Net.Http;
using System.Threading.Tasks;
using ZENMETRA.Platform.Services.Client.Rest.Response;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZENMETRA.Platform.Services.Client.Rest.Request;

namespace ZENMETRA.Platform.Services.Client.Rest
{
    class RestHelper : NSingleton<RestHelper>
    {
        #region Private Vars

        /// <summary>
        /// Status codes passed to the service client as success; the default is 200 and 201, and
        /// Initialize replaces the whole list.
        /// </summary>
        private List<HttpStatusCode> _restCallSuccessCodes = new List<HttpStatusCode>() { HttpStatusCode.OK, HttpStatusCode.Created };
        private Dictionary<string, List<string>> _headerParameters;

        private List<HttpStatusCode> _restSuccessCodes = new List<HttpStatusCode>() { HttpStatusCode.OK, HttpStatusCode.Created };
        #endregion

        #region Public Methods

        public void Initialize(Dictionary<string, List<string>> headerParameters = null, List<HttpStatusCode> successStatusCodes = null)
        {
            // Stored without a check, so calling Initialize without headers clears earlier
            // defaults, while a null success list leaves the current one in place.
            _headerParameters = headerParameters;
            if (successStatusCodes.Assigned())
                _restCallSuccessCodes = successStatusCodes;
        }

        public async Task<RestCallResult<T>> RestServiceCall<T>(string url, HttpMethod requestHttpMethod, object postContent = null, Dictionary<string, List<string>> headerParameters = null)
        {
            RestCallResult<T> result = new RestCallResult<T>();
            try
            {
                // Per-call headers replace the stored defaults entirely rather than being merged
                // with them.
                var requestHeaderParameters = headerParameters.Assigned() ? headerParameters : _headerParameters;

                StringContent requestContent = null;
                if (postContent.Assigned())
                {
                    string serializeObject = string.Empty;
                    // A string body is sent as is, so text that is already JSON is not quoted a
                    // second time, and anything else goes through Json.NET; both are labelled
                    // application/json in UTF-8.
                    if (postContent.GetType() == typeof(string))
                    {
                        serializeObject = postContent.ToString();
                    }
                    else
                    {
                        serializeObject = JsonConvert.SerializeObject(postContent);
                    }

                    requestContent = new StringContent(serializeObject, Encoding.UTF8, "application/json");
                }


                RestServiceClient restClient = new RestServiceClient();
                var restResult = await restClient.CallRestServiceAsync<string>(new RestRequestParameter(url, requestHttpMethod, null, requestContent, "message", requestHeaderParameters, false, _restCallSuccessCodes) { IgnoreCertificateErrors = false });

                // Failure does not end the call: the status code and any result body are still
                // read below, so Result can be filled alongside HasError.
                if (!restResult.HasSucceeded)
                {
                    result.HasError = true;
                    result.ErrorMessage = ConvertErrorStringToModelStateError(restResult.Error);
                    result.Result = default(T);
                }

                // The enum name is stored, so a 404 gives NotFound rather than 404.
                result.StatusCode = restResult.ResponseHttpStatus.ToString();
                T resultObject = default(T);
                if (restResult.Assigned() && restResult.ResultObject.Assigned())
                {
                    // For string the raw body is cast and returned, and other types are
                    // deserialized from its text; a parse failure reaches the catch with the
                    // status code already recorded.
                    if (typeof(T) == typeof(string))
                    {
                        resultObject = (T)restResult.ResultObject;
                    }
                    else
                    {
                        resultObject = NSerializer.JSONSimple.Deserialize<T>(restResult.ResultObject.ToString());
                    }
                }

                result.Result = resultObject;
            }
            catch (Exception ex)
            {
                // Exceptions surface only as their message, with Result reset to the default of T.
                result.HasError = true;
                result.ErrorMessage = ex.Message;
                result.Result = default(T);
            }


            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Always yields JSON object text. A message shaped like braces passes through and any
        /// other message is wrapped, so Timeout becomes an object whose Message is Timeout. A
        /// missing exception or a failure here gives Message "Unknown Error".
        /// </summary>
        private string ConvertErrorStringToModelStateError(Exception errorException)
        {
            try
            {
                if (errorException.Assigned() && errorException.Message.Assigned())
                {
                    var errorString = errorException.Message.Trim();
                    // Only the first and last characters are checked, so text like {abc} passes
                    // through without being parsed.
                    if (errorString.StartsWith("{") && errorString.EndsWith("}"))
                    {
                        return errorString;
                    }

                    var defaultErrorObject = new JObject();
                    defaultErrorObject.Add("Message", errorString);

                    return NSerializer.JSONSimple.Serialize(defaultErrorObject);
                }

                var unknownErrorObject = new JObject();
                unknownErrorObject.Add("Message", "Unknown Error");

                return NSerializer.JSONSimple.Serialize(unknownErrorObject);

            }
            catch (Exception)
            {
                var defaultErrorObject = new JObject();
                defaultErrorObject.Add("Message", "Unknown Error");

                return NSerializer.JSONSimple.Serialize(defaultErrorObject);
            }
        }

        #endregion
    }
}
