using System;

namespace ValroNix.API.Client
{
    /// <summary>
    /// An error answer from the server, for the calls that throw instead of returning it.
    /// </summary>
    public class ApiResponseException : Exception
    {
        public ApiResponseException(APIResponse response) : base(response.Message)
        {
            Response = response;
        }

        public APIResponse Response { get; }
    }
}
