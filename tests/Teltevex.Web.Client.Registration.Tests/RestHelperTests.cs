/*
 * Checks RestHelper against a one-shot HttpListener on a loopback port. A 200 body comes back
 * parsed, and a failure status gives an error with the raw body and the status name. A closed port
 * gives an error, and the toolkit helper accepts the success codes given to Initialize. Each test
 * waits on the served task after its call, so the server has finished.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Teltevex.Web.Client.Registration.Helpers;
using Xunit;

namespace Teltevex.Web.Client.Registration.Tests
{
    public class RestHelperTests
    {
        private static int FreePort()
        {
            // Binding port 0 lets the system pick an unused loopback port, which is read and then
            // released for the caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request on loopback with the given status and body.
        /// </summary>
        private static string Serve(int status, string body, out Task served)
        {
            var prefix = "http://127.0.0.1:" + FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            served = Task.Run(() =>
            {
                // Blocks until the single request arrives. The listener stops after answering, so
                // nothing listens afterwards.
                var context = listener.GetContext();
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                // A fixed length and a closed connection let the client read exactly the body.
                context.Response.KeepAlive = false;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Stop();
            });
            return prefix;
        }

        [Fact]
        public void Success_body_comes_back_parsed()
        {
            var url = Serve(200, "{\"value\":\"42\"}", out var served);
            var result = RestHelper.Instance().RestServiceCall<JObject>(url + "flags/text/1", HttpMethod.Get).Result;
            served.Wait();

            Assert.False(result.HasError, result.ErrorMessage);
            // StatusCode is the HttpStatusCode name, so 200 gives "OK" and 404 gives "NotFound".
            Assert.Equal("OK", result.StatusCode);
            Assert.Equal("42", result.Result["value"].ToString());
        }

        [Fact]
        public void Failure_status_gives_error_with_body()
        {
            var url = Serve(404, "{\"Message\":\"no such flag\"}", out var served);
            var result = RestHelper.Instance().RestServiceCall<JObject>(url + "flags/text/1", HttpMethod.Get).Result;
            served.Wait();

            Assert.True(result.HasError);
            Assert.Equal("NotFound", result.StatusCode);
            Assert.Equal("{\"Message\":\"no such flag\"}", result.ErrorMessage);
        }

        [Fact]
        public void Closed_port_gives_error()
        {
            var result = RestHelper.Instance().RestServiceCall<string>("http://127.0.0.1:" + FreePort() + "/ping", HttpMethod.Get).Result;

            Assert.True(result.HasError);
            // Even with no response, the error text is expected to carry a Message part.
            Assert.Contains("Message", result.ErrorMessage);
        }

        [Fact]
        public void Toolkit_helper_takes_the_success_codes_it_is_given()
        {
            var helper = ZENMETRA.Platform.Services.Client.Rest.RestHelper.Instance();
            // The list sets the accepted codes. With 202 among them, the 202 answer counts as
            // success and its plain body comes back as the string result.
            helper.Initialize(null, new List<HttpStatusCode> { HttpStatusCode.Accepted });
            var url = Serve(202, "queued", out var served);
            var result = helper.RestServiceCall<string>(url + "jobs", HttpMethod.Post, "{}").Result;
            served.Wait();

            Assert.False(result.HasError, result.ErrorMessage);
            Assert.Equal("queued", result.Result);
        }
    }
}
