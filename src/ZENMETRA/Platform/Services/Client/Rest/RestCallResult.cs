/*
 * Result handed to callers of RestHelper.RestServiceCall. It starts with no error and an empty
 * message, while Result and StatusCode stay at their defaults until filled.
 */
namespace ZENMETRA.Platform.Services.Client.Rest
{
    public class RestCallResult<T>
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public T Result { get; set; }
        public string StatusCode { get; set; }

        public RestCallResult()
        {
            this.HasError = false;
            this.ErrorMessage = string.Empty;
        }
    }
}
