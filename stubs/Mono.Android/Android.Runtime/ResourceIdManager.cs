// Stand-in for Android.Runtime.ResourceIdManager, which the app's generated Resource class calls from its
// static constructors. On a device it copies the app's ids into the Resource classes of the libraries it
// links; here no library brings a Resource class of its own, so there is nothing to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
