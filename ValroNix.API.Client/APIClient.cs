using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValroNix.API.Client.Exceptions;

namespace ValroNix.API.Client
{
    /// <summary>
    /// The estimates app's client for its server, JSON over HTTP.
    /// Routes: each method calls "api/{MethodName}" under the base URL (an overload that takes
    /// other arguments has the name plus a word for them, e.g. api/UpdateEstimateSettings).
    /// Scalar arguments go in the query string under their parameter names; a model, request
    /// object, list or byte array goes as the JSON body (several of them: one object with a
    /// property per parameter name). Verbs: GET for reads that send no body, DELETE for
    /// Delete*, PUT for changes to what exists, POST for the rest (adding, actions, and reads
    /// that send a request object).
    /// Every call carries the credentials given to InitializeClientAsync as a Basic
    /// Authorization header (none after InitializeClientAsync(), for AddAccount, ResetPassword
    /// and the partner logins). A 401 answer, wrong or missing credentials, raises
    /// AuthenticationException; any other answer comes back as an APIResponse, except that the
    /// calls named *Async (but EstimateExistsAsync), whose callers catch it, throw
    /// ApiResponseException on an error answer.
    /// </summary>
    public partial class APIClient : IDisposable
    {
        readonly HttpClient httpClient;
        string userName;
        string password;

        public APIClient(string baseUrl)
        {
            httpClient = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/") };
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Prepares the client for calls that need no sign-in.
        /// </summary>
        public Task InitializeClientAsync()
        {
            return InitializeClientAsync(null, null);
        }

        public Task InitializeClientAsync(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
            IsInitialized = true;
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        Task<APIResponse<T>> Get<T>(string name, object query, CancellationToken cancellationToken)
        {
            return SendAsync<T>(HttpMethod.Get, name, query, null, cancellationToken);
        }

        Task<APIResponse<T>> Delete<T>(string name, object query, CancellationToken cancellationToken)
        {
            return SendAsync<T>(HttpMethod.Delete, name, query, null, cancellationToken);
        }

        Task<APIResponse<T>> Post<T>(string name, object query, object body, CancellationToken cancellationToken)
        {
            return SendAsync<T>(HttpMethod.Post, name, query, body, cancellationToken);
        }

        Task<APIResponse<T>> Put<T>(string name, object query, object body, CancellationToken cancellationToken)
        {
            return SendAsync<T>(HttpMethod.Put, name, query, body, cancellationToken);
        }

        async Task<APIResponse<T>> SendAsync<T>(HttpMethod method, string name, object query, object body, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, "api/" + name + BuildQuery(query)))
            {
                if (userName != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
                }
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }

                using (var answer = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var text = await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (answer.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new AuthenticationException(string.IsNullOrEmpty(text) ? answer.ReasonPhrase : text);
                    }

                    var response = new APIResponse<T>
                    {
                        Success = answer.IsSuccessStatusCode,
                        Code = answer.StatusCode,
                        Message = answer.ReasonPhrase,
                        Response = text
                    };
                    if (response.Success && !string.IsNullOrEmpty(text))
                    {
                        response.Result = JsonConvert.DeserializeObject<T>(text);
                    }
                    else if (!response.Success)
                    {
                        var error = TryParseObject(text);
                        response.Error = (string)error?["Message"] ?? text;
                        response.StackTrace = (string)error?["StackTrace"];
                    }
                    return response;
                }
            }
        }

        /// <summary>
        /// For the calls whose callers catch ApiResponseException instead of reading Success.
        /// </summary>
        static async Task<APIResponse<T>> EnsureSuccess<T>(Task<APIResponse<T>> call)
        {
            var response = await call.ConfigureAwait(false);
            if (!response.Success)
            {
                throw new ApiResponseException(response);
            }
            return response;
        }

        static JObject TryParseObject(string text)
        {
            try
            {
                return JToken.Parse(text) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static string BuildQuery(object query)
        {
            var parts = new List<string>();
            foreach (var property in query?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0])
            {
                var value = property.GetValue(query);
                if (value != null)
                {
                    parts.Add(property.Name + "=" + Uri.EscapeDataString(FormatValue(value)));
                }
            }
            return parts.Count == 0 ? string.Empty : "?" + string.Join("&", parts);
        }

        static string FormatValue(object value)
        {
            if (value is DateTimeOffset dateTimeOffset)
            {
                return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
