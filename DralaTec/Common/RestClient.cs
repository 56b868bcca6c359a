/*
 * Wraps an HttpClient with blocking GET and POST calls that join a route to a base URL and
 * exchange JSON through Newtonsoft.Json. Each call waits on the async HttpClient task through
 * Result, so the calling thread is held until the response arrives. The typed overloads share one
 * outcome rule. A 401 response calls PageManager.ExpireSession and returns the default value, a
 * success status deserializes the body, and any other status throws. The untyped overloads return
 * the raw HttpResponseMessage instead; Post still expires the session on 401, but Get does not.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace DralaTec.Common
{
    public class RestClient
    {
        /// <summary>
        /// The base address is prefixed to every route by plain string concatenation with no
        /// separator added, so base and route together must form a valid URI.
        /// </summary>
        private string url;

        private HttpClient Client;

        public HttpResponseMessage Get(string route)
        {
            var requestUri = this.url + route;
            // Returns the response as is, with no status check and no session expiry.
            return Client.GetAsync(requestUri).Result;
        }

        public R Get<R>(string route)
        {
            // Stays default(R), which is null for reference types, when the server answers 401.
            R result = default(R);
            var requestUri = this.url + route;
            var response = Client.GetAsync(requestUri).Result;

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // No exception is thrown here; callers of the typed overloads get the default
                // value back and must handle it.
                PageManager.ExpireSession();
            }
            else if (response.IsSuccessStatusCode)
            {
                result = this.DeserializeResponseContent<R>(response.Content);
            }
            else
            {
                Exception ex = new Exception("Unable to download data. Status Code: " + response.StatusCode);
                Dictionary<string, string> errorProperties = new Dictionary<string, string>();
                errorProperties.Add(response.StatusCode.ToString(), response.Content.ReadAsStringAsync().Result);
                errorProperties.Add("url", requestUri);
                // The message names only the status code, for example "Unable to download data.
                // Status Code: NotFound".
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Follows the same outcome rule as Get&lt;R&gt;, but the target type is chosen at run time
        /// and the result comes back as object, null on 401.
        /// </summary>
        public object Get(Type type, string route)
        {
            object result = null;
            var requestUri = this.url + route;
            var response = Client.GetAsync(requestUri).Result;

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                PageManager.ExpireSession();
            }
            else if (response.IsSuccessStatusCode)
            {
                result = DeserializeResponseContent(type, response.Content);
            }
            else
            {
                Exception ex = new Exception("Unable to download data. Status Code: " + response.StatusCode);
                Dictionary<string, string> errorProperties = new Dictionary<string, string>();
                errorProperties.Add(response.StatusCode.ToString(), response.Content.ReadAsStringAsync().Result);
                errorProperties.Add("url", requestUri);
                throw ex;
            }

            return result;
        }

        public HttpResponseMessage Post(string route, object body)
        {
            // Serializes the body to JSON and sends it as UTF-8 with an application/json content
            // type.
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var requestUri = this.url + route;
            var response = Client.PostAsync(requestUri, content).Result;

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                PageManager.ExpireSession();
            }

            // Unlike the typed Post overloads, a non-success status does not throw here; the
            // caller inspects the returned response.
            return response;
        }

        /// <summary>
        /// Combines this POST request with the same 401, success and throw handling as
        /// Get&lt;R&gt;.
        /// </summary>
        public R Post<R>(string route, object body)
        {
            R result = default(R);
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var requestUri = this.url + route;
            var response = Client.PostAsync(requestUri, content).Result;

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                PageManager.ExpireSession();
            }
            else if (response.IsSuccessStatusCode)
            {
                result = this.DeserializeResponseContent<R>(response.Content);
            }
            else
            {
                Exception ex = new Exception("Unable to download data. Status Code: " + response.StatusCode);
                Dictionary<string, string> errorProperties = new Dictionary<string, string>();
                errorProperties.Add(response.StatusCode.ToString(), response.Content.ReadAsStringAsync().Result);
                errorProperties.Add("url", requestUri);
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Run-time-typed counterpart of Post&lt;R&gt;, returning null on 401.
        /// </summary>
        public object Post(Type type, string route, object body)
        {
            object result = null;
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var requestUri = this.url + route;
            var response = Client.PostAsync(requestUri, content).Result;

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                PageManager.ExpireSession();
            }
            else if (response.IsSuccessStatusCode)
            {
                result = DeserializeResponseContent(type, response.Content);
            }
            else
            {
                Exception ex = new Exception("Unable to download data. Status Code: " + response.StatusCode);
                Dictionary<string, string> errorProperties = new Dictionary<string, string>();
                errorProperties.Add(response.StatusCode.ToString(), response.Content.ReadAsStringAsync().Result);
                errorProperties.Add("url", requestUri);
                throw ex;
            }

            return result;
        }

        private R DeserializeResponseContent<R>(HttpContent content)
        {
            // Reads the whole body as a string, blocking, and then parses it into R.
            return JsonConvert.DeserializeObject<R>(content.ReadAsStringAsync().Result);
        }

        private object DeserializeResponseContent(Type type, HttpContent content)
        {
            return JsonConvert.DeserializeObject(content.ReadAsStringAsync().Result, type);
        }
    }
}
