using System;
using System.Threading.Tasks;
using ZENMETRA.Common.Utils.Serialization;
using ZENMETRA.Platform.Services.Client.Rest.Request;
using ZENMETRA.Platform.Services.Client.Rest.Response;

namespace ZENMETRA.Platform.Services.Client.Rest
{
    class RestServiceClient
    {
        /// <summary>
        /// Succeeds when the status is one of the parameter's success codes. The body is the
        /// result (read as JSON unless T is string); on failure it is the error's message, or the
        /// reason for the failure when there is no body.
        /// </summary>
        public async Task<RestServiceCallResponse> CallRestServiceAsync<T>(RestRequestParameter restRequestParameter)
        {
            var responseMessage = await new RestRequest().SendRequestAsync(restRequestParameter);
            var failedRequest = responseMessage as RestResponseMessage;
            if (failedRequest != null)
            {
                return new RestServiceCallResponse(null, false, failedRequest.Exception, responseMessage.StatusCode, responseMessage.Headers);
            }

            var body = responseMessage.Content != null ? await responseMessage.Content.ReadAsStringAsync() : null;
            if (restRequestParameter.SuccessStatusCodes.Contains(responseMessage.StatusCode))
            {
                object resultObject = typeof(T) == typeof(string) || string.IsNullOrEmpty(body) ? body : (object)NSerializer.JSONSimple.Deserialize<T>(body);
                return new RestServiceCallResponse(resultObject, true, null, responseMessage.StatusCode, responseMessage.Headers);
            }

            var error = new Exception(string.IsNullOrEmpty(body) ? responseMessage.ReasonPhrase : body);
            return new RestServiceCallResponse(null, false, error, responseMessage.StatusCode, responseMessage.Headers);
        }
    }
}
