// Stand-in for the uScript plug-in (Detox Studios): the scripts only name its namespace.
// A namespace reaches another assembly only with a type in it, hence the internal marker class.
namespace uScript
{
    internal static class NamespaceMarker
    {
    }
}
