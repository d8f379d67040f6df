/*
 * JSON-over-HTTP client for a single base address, taken from the TALSARIO_API_URL environment
 * variable when it is set and otherwise from the constructor argument. Each call creates and
 * disposes its own HttpClient with a 10-second timeout, a JSON Accept header and optional extra
 * headers. The GET methods catch exceptions thrown inside their try blocks and report failure as
 * status 0, default(T) or an empty array. POST, PUT and DELETE let exceptions propagate and signal
 * a non-success status with null, default or false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace FenriNix.WebApi.Http
{
    public class JsonResult
    {
        /// <summary>
        /// rawData defaults to an empty string. Get uses status 0 for a request that threw before
        /// any response arrived.
        /// </summary>
        public JsonResult(int statusCode, string rawData = "")
        {
            StatusCode = statusCode;
            RawData = rawData;
        }

        public int StatusCode { get; set; }
        public string RawData { get; set; }
    }

    public class JsonResult<TResultType> : JsonResult
    {
        /// <summary>
        /// Passes only the status to the base, so RawData stays empty and the payload lives in
        /// Result.
        /// </summary>
        public JsonResult(int statusCode, TResultType result) : base(statusCode)
        {
            Result = result;
        }

        public TResultType Result { get; set; }
    }

    public class HttpApi : IHttpApi
    {
        private readonly string _endpointUri;

        public HttpApi(string endpointUri)
        {
            // The environment variable wins even when an argument is given. The address is only
            // parsed in CreateJsonClient, which every method calls outside its try block.
            _endpointUri = Environment.GetEnvironmentVariable("TALSARIO_API_URL") ?? endpointUri;
        }

        /// <summary>
        /// Written only by Get&lt;T&gt;: it is cleared at the start of each call and set from the
        /// response's ETag header on success. It therefore reflects the latest Get&lt;T&gt; on this
        /// instance, and overlapping calls overwrite each other.
        /// </summary>
        public string ETag { get; set; }

        public async Task<JsonResult> Get(string path, IDictionary<string, string> additionalHeaders = null)
        {
            using (var http = CreateJsonClient(additionalHeaders))
            {
                try
                {
                    // ResponseHeadersRead returns as soon as the headers arrive; the body is then
                    // read in full as a string, whatever the status.
                    var result = await http.GetAsync(path, HttpCompletionOption.ResponseHeadersRead);
                    var raw = await result.Content.ReadAsStringAsync();
                    
                    // Non-success statuses are returned as well. For example, a 404 yields
                    // JsonResult(404, body), whereas Get<T> would give default(T).
                    return new JsonResult((int)result.StatusCode, raw);
                }
                catch (Exception)
                {
                    // avoid any error spamming from this, since it's frequently called from background services
                    return new JsonResult(0);
                }
            }
        }

        public async Task<T> Get<T>(string path, IDictionary<string, string> additionalHeaders = null)
        {
            ETag = string.Empty;
            using (var http = CreateJsonClient(additionalHeaders))
            {
                try
                {
                    var result = await http.GetAsync(path, HttpCompletionOption.ResponseHeadersRead);
                    if (result.IsSuccessStatusCode)
                    {
                        ETag = result.Headers.ETag?.Tag ?? string.Empty;
                        var data = await result.Content.ReadAsStringAsync();
                        // A deserialization error also lands in the catch below, so malformed JSON
                        // yields default(T) just as a failed request does.
                        return JsonConvert.DeserializeObject<T>(data);
                    }
                }
                catch (Exception)
                {
                    // avoid any error spamming from this, since it's frequently called from background services
                }
                return default(T);
            }
        }

        public async Task<byte[]> GetRaw(string path)
        {
            using (var http = CreateJsonClient())
            {
                try
                {
                    var result = await http.GetAsync(path, HttpCompletionOption.ResponseHeadersRead);
                    // A non-success status, or an exception caught below, yields an empty array,
                    // which callers cannot tell apart from an empty body.
                    if (result.IsSuccessStatusCode) return await result.Content.ReadAsByteArrayAsync();
                }
                catch (Exception)
                {
                    // avoid any error spamming from this, since it's frequently called from background services
                }
                return new byte[] { };
            }
        }

        public async Task<JsonResult<T>> Post<T, TParam>(string path, TParam data, bool emptyResponse = false)
        {
            using (var http = CreateJsonClient())
            {
                string serializedData = null;
                // Equals works for any TParam, including value types. A null argument is sent as
                // an empty body, not as the JSON literal null.
                if (!Equals(data, null)) serializedData = JsonConvert.SerializeObject(data);
                using (var content = new StringContent(serializedData ?? "", Encoding.UTF8, "application/json"))
                {
                    var result = await http.PostAsync(path, content);
                    // A non-success status gives null rather than a JsonResult, so callers must
                    // null-check. Network errors and timeouts are not caught here.
                    if (!result.IsSuccessStatusCode) return null;
                    // emptyResponse skips reading and deserializing the body, returning the status
                    // with default(T), for example for a 204 reply.
                    if (emptyResponse) return new JsonResult<T>((int)result.StatusCode, default(T));

                    var resultBody = await result.Content.ReadAsStringAsync();

                    var jsonObj = JsonConvert.DeserializeObject<T>(resultBody);
                    return new JsonResult<T>((int)result.StatusCode, jsonObj);
                }
            }
        }

        public async Task<JsonResult> Post<T>(string path, T data)
        {
            using (var http = CreateJsonClient())
            {
                string serializedData = null;
                if (!Equals(data, null)) serializedData = JsonConvert.SerializeObject(data);
                using (var content = new StringContent(serializedData ?? "", Encoding.UTF8, "application/json"))
                {
                    var result = await http.PostAsync(path, content);
                    if (!result.IsSuccessStatusCode) return null;
                    // The body is never read, so RawData stays empty.
                    return new JsonResult((int)result.StatusCode);
                }
            }
        }

        public async Task<T> Put<T, TParam>(string path, TParam data)
        {
            using (var http = CreateJsonClient())
            {
                // Unlike Post, there is no null check here: a null argument is serialized as the
                // JSON text null.
                using (var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8,
                    "application/json"))
                {
                    var result = await http.PutAsync(path, content);
                    if (!result.IsSuccessStatusCode) return default(T);

                    var resultBody = await result.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<T>(resultBody);
                }
            }
        }

        public async Task<bool> Delete(string path)
        {
            using (var http = CreateJsonClient())
            {
                var result = await http.DeleteAsync(path);
                // Any 2xx status gives true; exceptions propagate to the caller.
                if (!result.IsSuccessStatusCode) return false;
                return true;
            }
        }

        private HttpClient CreateJsonClient(IDictionary<string, string> additionalHeaders = null)
        {
            // The base address is parsed on every call, and the relative paths passed to the
            // methods resolve against it.
            var http = new HttpClient
            {
                BaseAddress = new Uri(_endpointUri),
                Timeout = TimeSpan.FromSeconds(10) // enough for Internet 2G
            };
            http.DefaultRequestHeaders.Accept.Clear();
            // Accept is cleared and then set to JSON only.
            http.DefaultRequestHeaders.Accept.TryParseAdd("application/json");

            if (additionalHeaders != null && additionalHeaders.Count > 0)
            {
                foreach (var header in additionalHeaders)
                    http.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
            }

            return http;
        }
    }
}
