using System;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Common.RequestResponse
{
    /// <summary>
    /// Defines a transaction to be logged.
    /// </summary>
    [DataContract(Namespace = "")]
    public class LogTransactionRequest : BaseRequest
    {
        /// <summary>
        /// The app name requesting a log.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 1)]
        public string App { get; set; }

        /// <summary>
        /// The event being logged.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 2)]
        public string Event { get; set; }

        /// <summary>
        /// The user id, if known.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 3)]
        public int UserId { get; set; }

        /// <summary>
        /// The drug summary id, if known.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 4)]
        public int DrugSummaryId { get; set; }

        /// <summary>
        /// The drug summary version id, if known.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 5)]
        public int DrugSummaryVersionId { get; set; }

        /// <summary>
        /// The device uuid as known by the device.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 6)]
        public string Device { get; set; }

        /// <summary>
        /// The device operating system.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 7)]
        public string OperatingSystem { get; set; }

        /// <summary>
        /// The app version.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 8)]
        public string AppVersion { get; set; }

        /// <summary>
        /// The xml for the event properties.
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 9)]
        public string XmlEventProperties { get; set; }

        /// <summary>
        /// The username of the user performing the transaction
        /// </summary>
        [DataMember(EmitDefaultValue = true, Order = 10)]
        public string UpdatedBy { get; set; }
    }
}
