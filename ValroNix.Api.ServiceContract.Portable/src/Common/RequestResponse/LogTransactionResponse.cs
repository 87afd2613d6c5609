/*
 * Response to a transaction-logging request, adding a numeric TrackingId to the base error and
 * status.
 */
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
    /// <summary>
    /// Defines the transaction logging response, if needed
    /// </summary>
    [DataContract(Namespace = "")]
    public class LogTransactionResponse : BaseResponse
    {
        /// <summary>
        /// Order 90 places TrackingId after any lower-ordered members of this class.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 90)]
        public long TrackingId { get; set; }

        public LogTransactionResponse()
        {
            // TrackingId reads 0 until a value is set.
            TrackingId = 0;
        }
    }
}
