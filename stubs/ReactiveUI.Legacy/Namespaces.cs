// Stand-in for the ReactiveUI 6 namespace ReactiveUI.Legacy: a screen imports it and takes nothing from
// it, so it holds only a marker.
namespace ReactiveUI.Legacy
{
    internal static class NamespaceMarker
    {
    }
}
