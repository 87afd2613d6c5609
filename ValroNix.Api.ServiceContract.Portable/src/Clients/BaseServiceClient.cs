/*
 * Wraps an HttpClient to call a JSON web service at a base URL, adding a method path to that URL
 * for each call. The typed Post and Get methods start from a fresh response object, fill
 * HttpStatusCode and Error from the HTTP result, and record exceptions from the call in Error with
 * code 400 and the exception text. The untyped variants return a status string, a JToken or a bool
 * instead. Every request sets ServicePointManager.SecurityProtocol to TLS 1.2 process-wide before
 * sending. Dispose releases the HttpClient, whether it was passed in or built by
 * GetDefaultHttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValroNix.Api.ServiceContract.Portable.Common.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Clients
{
    public class BaseServiceClient : IDisposable
    {
        /// <summary>
        /// Makes Dispose idempotent: a second call returns before touching HttpClient.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// A trailing slash is added so method names join as path segments, e.g. "api" plus "users"
        /// gives "api/users". serviceUrl must not be null, since EndsWith is called on it. When
        /// httpClient is null a default one is built; either way this instance disposes it.
        /// </summary>
        public BaseServiceClient(string serviceUrl, HttpClient httpClient = null)
        {
            ServiceUrl = serviceUrl;
            if (!ServiceUrl.EndsWith("/"))
            {
                ServiceUrl += "/";
            }
            HttpClient = httpClient ?? GetDefaultHttpClient();
        }

        public string ServiceUrl { get; protected set; }

        protected HttpClient HttpClient { get; }

        /// <summary>
        /// Reads and writes the underlying HttpClient's Timeout, so it applies to every later call
        /// from this instance.
        /// </summary>
        public TimeSpan Timeout
        {
            get => HttpClient.Timeout;
            set => HttpClient.Timeout = value;
        }

        /// <summary>
        /// Decompression and the matching Accept-Encoding headers are added only when the handler
        /// supports them, so the server is not asked for encodings that could not be decoded. JSON
        /// is always requested through the Accept header.
        /// </summary>
        private static HttpClient GetDefaultHttpClient()
        {
            var handler = new HttpClientHandler();
            var httpClient = new HttpClient(handler);
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            }
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        /// <summary>
        /// Serializes request with its ToJson extension into a UTF-8 application/json body and
        /// hands it to the StringContent overload, which sends it and maps the response.
        /// </summary>
        public async Task<TResponse> PostRequestAsync<TResponse, TRequest>(string webServiceMethod, TRequest request)
            where TResponse : BaseResponse, new()
            where TRequest : BaseRequest
        {
            var requestJson = request.ToJson();
            var c = new StringContent(requestJson, Encoding.UTF8, "application/json");
            return await PostRequestAsync<TResponse>(webServiceMethod, c);
        }

        /// <summary>
        /// Starts from a new TResponse so an object exists even when the call fails. On success the
        /// body replaces it wholesale through FromJson, so HttpStatusCode is set again afterward. A
        /// missing Error then becomes code 0 with an empty message, letting callers test
        /// Error.Code.
        /// </summary>
        public async Task<TResponse> PostRequestAsync<TResponse>(string webServiceMethod, StringContent content)
            where TResponse : BaseResponse, new()
        {
            var response = new TResponse();
            var url = ServiceUrl + webServiceMethod;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                using (var webResponse = await HttpClient.PostAsync(url, content))
                {
                    var webResponseJson = await webResponse.Content.ReadAsStringAsync();
                    response.HttpStatusCode = webResponse.StatusCode;
                    if (webResponse.IsSuccessStatusCode)
                    {
                        response = webResponseJson.FromJson<TResponse>();
                        response.HttpStatusCode = webResponse.StatusCode;
                        if (response.Error == null)
                        {
                            response.Error = new ErrorInformation { Code = 0, Message = string.Empty };
                        }
                    }
                    else
                    {
                        // On a failure status the raw body is kept. If it parses as a flat string
                        // dictionary, its error and error_description entries become DetailCode
                        // and DetailMessage. For example, error "x" and error_description "y" give
                        // a message ending ", Details: Error: x - y". A body that is not such an
                        // object throws here and falls into the catch. Code is 400 whatever the
                        // actual status.
                        if (response.Error == null)
                        {
                            response.Error = new ErrorInformation();
                        }
                        response.Error.RawErrorResponse = webResponseJson;
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(webResponseJson);
                        var err = "";
                        if (dict != null)
                        {
                            dict.TryGetValue("error", out var detailCode);
                            dict.TryGetValue("error_description", out var detailMessage);
                            if (!string.IsNullOrWhiteSpace(detailCode) || !string.IsNullOrWhiteSpace(detailMessage))
                            {
                                err = $", Details: Error: {detailCode} - {detailMessage}";
                                response.Error.DetailCode = detailCode;
                                response.Error.DetailMessage = detailMessage;
                            }
                        }
                        response.Error.Code = 400;
                        response.Error.Message = $"Error calling Web Service. HTTP Status Code: {webResponse.StatusCode}{err}";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from sending, reading or parsing ends here. The message is
                // replaced by the full exception text, including its stack trace.
                response.Error.Code = 400;
                response.Error.Message = ex.ToString();
            }
            return response;
        }

        /// <summary>
        /// Like the typed POST, but takes a cancellation token. If the token is signalled once
        /// GetAsync has returned, the status is reported as PartialContent and a cancellation error
        /// is recorded. Cancellation during GetAsync itself throws and lands in the catch as code
        /// 400.
        /// </summary>
        public async Task<TResponse> GetRequestAsync<TResponse>(string webServiceMethod, CancellationToken ct = default)
            where TResponse : BaseResponse, new()
        {
            var response = new TResponse();
            var url = ServiceUrl + webServiceMethod;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                using (var webResponse = await HttpClient.GetAsync(url, ct))
                {
                    if (ct.IsCancellationRequested)
                    {
                        response.Error.Code = 1982;
                        response.Error.Message = "Cancelled By User";
                        response.HttpStatusCode = HttpStatusCode.PartialContent;
                    }
                    else
                    {
                        response.HttpStatusCode = webResponse.StatusCode;
                    }
                    if (webResponse.IsSuccessStatusCode)
                    {
                        var json = await webResponse.Content.ReadAsStringAsync();
                        var received = json.FromJson<TResponse>();
                        // The deserialized object takes the status chosen above, and on
                        // cancellation also the cancellation error, so both survive the
                        // replacement.
                        received.HttpStatusCode = response.HttpStatusCode;
                        if (ct.IsCancellationRequested)
                        {
                            received.Error = response.Error;
                        }
                        response = received;
                    }
                    else
                    {
                        // The message uses response.HttpStatusCode, which holds PartialContent if
                        // cancellation was also seen.
                        response.Error.Code = 400;
                        response.Error.Message = $"Error calling Web Service. HTTP Status Code: {response.HttpStatusCode}";
                    }
                }
            }
            catch (Exception ex)
            {
                response.Error.Code = 400;
                response.Error.Message = ex.ToString();
            }
            return response;
        }

        /// <summary>
        /// Returns "OK" on a success status and otherwise an error text built from the body.
        /// Because the catch is empty, an exception returns whatever text was gathered so far. The
        /// request is serialized directly with JsonConvert, so TRequest is unconstrained.
        /// </summary>
        public async Task<string> PostRequestAsync<TRequest>(string webServiceMethod, TRequest request)
        {
            var result = string.Empty;
            var errorCode = string.Empty;

            var url = ServiceUrl + webServiceMethod;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var requestJson = JsonConvert.SerializeObject(request);
            var c = new StringContent(requestJson, Encoding.UTF8, "application/json");

            try
            {
                using (var webResponse = await HttpClient.PostAsync(url, c))
                {
                    if (!webResponse.IsSuccessStatusCode)
                    {
                        result = webResponse.Content.ReadAsStringAsync().Result;
                        // The template matches a body with Message and ModelState, where
                        // ModelState maps field names to message arrays. Each field's messages are
                        // joined with ". " and the first two fields are concatenated; e.g. a with
                        // ["x","y"] and b with ["z"] gives "x. yz". With fewer than two fields,
                        // ElementAt throws into the empty catch.
                        var definition = new
                        {
                            Message = "",
                            ModelState = new Dictionary<string, string[]>()
                        };
                        var errObj = JsonConvert.DeserializeAnonymousType(result, definition);
                        if (errObj.ModelState != null)
                        {
                            var errFields = errObj.ModelState.Select(kvp => string.Join(". ", kvp.Value));
                            for (int i = 0; i < 2; i++)
                            {
                                errorCode += errFields.ElementAt<string>(i);
                            }
                        }
                        else
                        {
                            // Without ModelState, the body is read as a flat string dictionary and
                            // all its values are concatenated in enumeration order.
                            Dictionary<string, string> values = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                            foreach (KeyValuePair<string, string> errorPair in values)
                            {
                                errorCode += errorPair.Value;
                            }
                        }
                    }
                    else
                    {
                        errorCode = "OK";
                    }
                }
            }
            catch
            {
            }
            return errorCode;
        }

        /// <summary>
        /// Returns the parsed JSON object on success. On a failure status or an exception it
        /// returns a JObject whose single Message property describes the failure, e.g. "HTTP Status
        /// Code: 404 [Not Found]", so callers must inspect Message. A JSON array body makes
        /// JObject.Parse throw and is reported the same way.
        /// </summary>
        public async Task<JToken> GetRequestAsync(string webServiceMethod)
        {
            var url = ServiceUrl + webServiceMethod;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                using (var webResponse = await HttpClient.GetAsync(url))
                {
                    if (webResponse.IsSuccessStatusCode)
                    {
                        var json = await webResponse.Content.ReadAsStringAsync();
                        return JObject.Parse(json);
                    }
                    return new JObject(new JProperty("Message", $"Error calling Web Service. HTTP Status Code: {Convert.ToInt32(webResponse.StatusCode)} [{webResponse.ReasonPhrase}]"));
                }
            }
            catch (Exception ex)
            {
                return new JObject(new JProperty("Message", $"Error calling Web Service. {ex.GetType()}: {ex.Message}"));
            }
        }

        /// <summary>
        /// Parses the body as a bool without checking the status code. bool.Parse accepts "true" or
        /// "false" in any case; any other body, or any failure, yields false.
        /// </summary>
        public async Task<bool> GetBoolRequestAsync(string webServiceMethod)
        {
            var url = ServiceUrl + webServiceMethod;

            var result = false;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                using (var webResponse = await HttpClient.GetAsync(url))
                {
                    var content = await webResponse.Content.ReadAsStringAsync();
                    result = bool.Parse(content);
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// SuppressFinalize skips finalization for this object. Subclasses override Dispose(bool)
        /// to release their own resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true only when called from Dispose(), and only then is HttpClient disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                HttpClient?.Dispose();
            }
            _disposed = true;
        }
    }
}
