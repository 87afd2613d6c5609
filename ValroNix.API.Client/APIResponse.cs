using System.Net;

namespace ValroNix.API.Client
{
    /// <summary>
    /// What the server answered to one call: the status, the raw body and, on an error answer,
    /// the error text the server sent.
    /// </summary>
    public class APIResponse
    {
        public bool Success { get; set; }

        public bool IsSuccess => Success;

        public HttpStatusCode Code { get; set; }

        /// <summary>
        /// The status text of the answer, e.g. "Conflict".
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The body of the answer as it came.
        /// </summary>
        public string Response { get; set; }

        public string Error { get; set; }

        public string StackTrace { get; set; }
    }

    public class APIResponse<T> : APIResponse
    {
        public T Result { get; set; }

        public bool HasResult()
        {
            return Result != null;
        }
    }
}
