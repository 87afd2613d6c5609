// The resource ids of the files under Resources/, kept by hand (aapt would generate them). Each value
// follows on from the range the older designer files in src/ use for its kind.
[assembly: Android.Runtime.ResourceDesigner("ValroNix.Droid.Resource", IsApplication = true)]

namespace ValroNix.Droid
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int bluetext = 0x7f080455;
        }

        public partial class Drawable
        {
            public const int action_compare = 0x7f020290;
            public const int action_home = 0x7f020291;
            public const int action_interactions = 0x7f020292;
            public const int action_notifications = 0x7f020293;
            public const int action_pill_id = 0x7f020294;
        }

        public partial class Id
        {
            public const int badgeIcon = 0x7f0d0510;
            public const int tabText = 0x7f0d0511;
        }

        public partial class Layout
        {
            public const int ActionbarTabLayout = 0x7f030104;
        }
    }
}
