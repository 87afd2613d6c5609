/*
 * A product found by the pill identifier, with links to its full image and its thumbnail.
 */
using System;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
	[DataContract(Namespace = "")]
	public class DrugIdentifier
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string ProductName { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string CompanyName { get; set; }

		/// <summary>
		/// OffMarket is a string, not a bool, and like each member here is omitted when null.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string OffMarket { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public Uri ProductImageName { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public Uri ProductImageThumbNailName { get; set; }
	}
}
