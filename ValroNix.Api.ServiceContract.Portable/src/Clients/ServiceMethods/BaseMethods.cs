/*
 * Holds the MobileServiceClient that each method group sends its requests through.
 */
namespace ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods
{
	public class BaseMethods
	{
		public MobileServiceClient Client;

		public BaseMethods(MobileServiceClient client)
		{
			this.Client = client;
		}
	}
}
