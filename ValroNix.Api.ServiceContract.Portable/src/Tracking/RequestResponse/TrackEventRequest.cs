/*
 * Builds on BaseRequest with the fields of one tracked event, written in the fixed order 1 to 10.
 */
using System.Runtime.Serialization;
using ValroNix.Api.ServiceContract.Portable.Tracking.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Tracking.RequestResponse
{
	/// <summary>
	/// An app event for the tracking service; like LogTransactionRequest, with the properties as a list.
	/// </summary>
	[DataContract(Namespace = "")]
	public class TrackEventRequest : BaseRequest
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string App { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string Event { get; set; }

		/// <summary>
		/// UserId, DrugSummaryId and DrugSummaryVersionId are ints, so leaving any of them at 0
		/// omits it from the message; a reader then gets 0 back.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 3)]
		public int UserId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public int DrugSummaryId { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public int DrugSummaryVersionId { get; set; }

		/// <summary>
		/// Device, OperatingSystem and AppVersion describe where the event came from, and each is
		/// omitted when null.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 6)]
		public string Device { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		public string OperatingSystem { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 8)]
		public string AppVersion { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 9)]
		public string UpdatedBy { get; set; }

		/// <summary>
		/// EventProperties holds the extra key and value pairs of the event, and is omitted when
		/// left null.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 10)]
		public EventPropertyList EventProperties { get; set; }
	}
}
