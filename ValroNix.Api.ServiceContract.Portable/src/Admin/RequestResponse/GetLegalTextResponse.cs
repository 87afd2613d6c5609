/*
 * Closes the generic BaseInfoListResponse over LegalTextLookUp to give a named response type.
 */
using ValroNix.Api.ServiceContract.Portable.Admin.Info;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;

namespace ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse
{
	public class GetLegalTextResponse: BaseInfoListResponse<LegalTextLookUp>
	{
		
	}
}
