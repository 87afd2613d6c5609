// Stand-in for Splat's Android colour helper: System.Drawing colours as Android.Graphics colours.
namespace Splat
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToNative(this System.Drawing.Color color) =>
            new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);
    }
}

namespace Splat.Color
{
    /// <summary>A screen aliases this namespace (using Color = Splat.Color) and takes nothing from it.</summary>
    internal static class NamespaceMarker
    {
    }
}
