using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Common.Info
{
    /// <summary>
    /// Errors
    /// </summary>
    [DataContract(Namespace = "")]
    public class ErrorInformation
    {
        /// <summary>
        /// Codes are compared as plain ints across clients; keep values stable.
        /// </summary>
        public static class ErrorCodes
        {
            // common error codes used by all clients
            public const int NoError = 0;
            /// <summary>
            /// Kept apart from the 100-step server codes so a cancelled request is told apart from
            /// server errors.
            /// </summary>
            public const int CancelRequest = 1982;
            public const int RowNotFound = 1;
            public const int MultipleRowsFound = 100;
            public const int ContentNotAvailable = 200;
            public const int RequiredParametersMissing = 300;
            public const int CalledWebServiceError = 400;
            public const int MinimumCharsError = 500;

            // xamarin specific error codes
            public const int Unspecified = -9999;
        }

        /// <summary>
        /// Strings start empty, not null, so callers can read them without null checks.
        /// </summary>
        public ErrorInformation()
        {
            Code = 0;
            Message = string.Empty;
            RawErrorResponse = string.Empty;
            DetailCode = string.Empty;
            DetailMessage = string.Empty;
        }

        /// <summary>
        /// Error code
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        public int Code { get; set; }

        /// <summary>
        /// Error message for front end users
        /// </summary>
        [DataMember(EmitDefaultValue = true)]
        public string Message { get; set; }

        /// <summary>
        /// Raw error response from server
        /// </summary>
        public string RawErrorResponse { get; set; }

        /// <summary>
        /// Error code from web service or other upstream source
        /// </summary>
        public string DetailCode { get; set; }

        /// <summary>
        /// Error message from web service or other upstream source
        /// </summary>
        public string DetailMessage { get; set; }
    }

    /// <summary>
    /// Suggestion list or collection
    /// https://xamarinhelp.com/casting-a-collection-datacontract-to-a-list-c/
    /// </summary>
    [CollectionDataContract(Namespace = "", ItemName = "Suggestion")]
    public class SuggestionList : List<string>
    {
    }
}
