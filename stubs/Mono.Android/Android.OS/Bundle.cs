// Stand-in for Android.OS.Bundle and Build: the saved-state bag and the platform version.
namespace Android.OS
{
    /// <summary>Saved instance state; this device never saves any, so activities get null.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        N = 24,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device plays an Android 9 phone.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
