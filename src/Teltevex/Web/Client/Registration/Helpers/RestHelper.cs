/*
 * Sends REST calls through RestServiceClient and packs the outcome into a RestCallResult holding
 * an error flag, a JSON error message, the HTTP status and a typed result. RestServiceCall
 * serializes the body, treats 200 and 201 as success, reads the reply as a string and converts it
 * to T. GetHeaderDefaultParameters builds the Authorization header that LicenseHelper sends with
 * each license flag read.
 */
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Platform.Services.Client.Rest;
using ZENMETRA.Platform.Services.Client.Rest.Request;
using ZENMETRA.Platform.Services.Client.Rest.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Teltevex.Web.Client.Registration.Helpers
{
    public class RestHelper : NSingleton<RestHelper>
    {
        /// <summary>
        /// Only these status codes count as success for the call.
        /// </summary>
        private List<HttpStatusCode> _restSuccessCodes = new List<HttpStatusCode>()
        {
            HttpStatusCode.OK, HttpStatusCode.Created
        };

        public async Task<RestCallResult<T>> RestServiceCall<T>(
            string url,
            HttpMethod requestHttpMethod,
            Dictionary<string, List<string>> headerParameters = null,
            object bodyObjectParameter = null)
        {
            RestCallResult<T> result = new RestCallResult<T>();

            try
            {
                StringContent contentObject = null;
                // A string body is sent unchanged, so it must already be JSON. Any other object is
                // serialized with Json.NET, and a null body sends no content.
                if (bodyObjectParameter.Assigned())
                {
                    string jsonString = string.Empty;
                    if (bodyObjectParameter.GetType() == typeof(string))
                    {
                        jsonString = bodyObjectParameter.ToString();
                    }
                    else
                    {
                        jsonString = JsonConvert.SerializeObject(bodyObjectParameter);
                    }

                    contentObject = new StringContent(jsonString, Encoding.UTF8, "application/json");
                }

                var parameters = new RestRequestParameter(url, requestHttpMethod, null, contentObject,
                  "message", headerParameters, false, _restSuccessCodes)
                {
                    IgnoreCertificateErrors = false
                };

                RestServiceClient client = new RestServiceClient();
                RestServiceCallResponse response = await client.CallRestServiceAsync<string>(parameters);

                // On failure the error is recorded, but the code carries on, so a reply body is
                // still converted into Result when one is present.
                if (!response.HasSucceeded)
                {
                    result.HasError = true;
                    result.ErrorMessage = ConvertErrorStringToModelStateError(response.Error);
                    result.Result = default(T);
                }

                result.StatusCode = response.ResponseHttpStatus.ToString();

                T resultObject = default(T);

                if (response.Assigned() && response.ResultObject.Assigned())
                {
                    // For T = string the raw reply is returned. For other types it is parsed as
                    // JSON, and a parse failure ends in the catch with HasError set.
                    if (typeof(T) == typeof(string))
                    {
                        resultObject = (T)response.ResultObject;
                    }
                    else
                    {
                        resultObject = JsonConvert.DeserializeObject<T>(response.ResultObject.ToString());
                    }
                }

                result.Result = resultObject;
            }
            catch (Exception ex)
            {
                // Any exception, including one from deserialization, yields HasError, the
                // exception message and a default Result.
                result.HasError = true;
                result.ErrorMessage = ex.Message;
                result.Result = default(T);
            }

            return result;
        }

        /// <summary>
        /// Always returns a JSON object string. A message already shaped like {...} is passed
        /// through, and text such as "timeout" becomes {"Message":"timeout"}. A missing exception
        /// or message becomes {"Message":"Unknown Error"}.
        /// </summary>
        private string ConvertErrorStringToModelStateError(Exception errorException)
        {
            try
            {
                if (errorException.Assigned() && errorException.Message.Assigned())
                {
                    var message = errorException.Message.Trim();

                    if (message.StartsWith("{") && message.EndsWith("}"))
                    {
                        return message;
                    }
                    else
                    {
                        var resultObj = new JObject();
                        resultObj.Add("Message", message);
                        return JsonConvert.SerializeObject(resultObj);
                    }
                }
                else
                {
                    var resultObj = new JObject();
                    resultObj.Add("Message", "Unknown Error");
                    return JsonConvert.SerializeObject(resultObj);
                }

            }
            catch (Exception)
            {
                var resultObj = new JObject();
                resultObj.Add("Message", "Unknown Error");
                return JsonConvert.SerializeObject(resultObj);
            }
        }


        public static Dictionary<string, List<string>> GetHeaderDefaultParameters()
        {
            // Authorization Parameter
            string restAuthorizationPassword = "YOUR_REST_AUTH_PASSWORD";
            string restAuthorizationIV = "YOUR_REST_AUTH_IV";

            // The Authorization value is "Basic " followed by the key built from these two
            // strings.
            string encKey = EncryptionHelper.EncryptKeyWithParameter(restAuthorizationPassword, restAuthorizationIV);
            Dictionary<string, List<string>> headerParams = new Dictionary<string, List<string>>();
            List<string> headerAuthParams = new List<string> { String.Format("Basic {0}", encKey) };
            headerParams.Add("Authorization", headerAuthParams);

            return headerParams;
        }
    }
}
