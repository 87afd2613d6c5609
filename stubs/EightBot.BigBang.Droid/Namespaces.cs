// Stand-in for the namespaces of EightBot.BigBang.Droid that the screens import and take nothing from:
// each holds only a marker, so the screens' using lines resolve.
namespace EightBot.BigBang.Droid.Attributes { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Binders { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.BoundLists { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Common { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Consts { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Controls { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Fragments.Loading { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Fragments.Silent { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Platforms.Animations { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Themes { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.Utilities { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Droid.ViewModels { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Analytics.AnalyticEvents { internal static class NamespaceMarker { } }

namespace EightBot.BigBang.Analytics.Droid.GoogleAnalyticsAnalytics { internal static class NamespaceMarker { } }
