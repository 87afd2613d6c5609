using ValroNix.API.Client;

namespace ValroNix.MobileCore
{
    public static class APIResponseExtensions
    {
        /// <summary>
        /// An extension, so that a response that never came (null) reads as not successful.
        /// </summary>
        public static bool SuccessfulWithResult<T>(this APIResponse<T> response)
        {
            return response != null && response.Success && response.HasResult();
        }
    }
}
