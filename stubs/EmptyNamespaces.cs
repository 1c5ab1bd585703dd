// Stand-in for the outside namespaces DrawingLib and BCLog, which the plug-in names only in `using` lines.
namespace DrawingLib { internal static class NamespaceMarker { } }
namespace BCLog { internal static class NamespaceMarker { } }
