// Stand-in for namespaces of outside assemblies that the plug-in names only in `using` lines
// (the host framework's Support, MSSupport and MSProcessBase, DrawingLib, BCLog).
namespace Dralaren.GarmeNex.Support { internal static class NamespaceMarker { } }
namespace Dralaren.GarmeNex.MSSupport { internal static class NamespaceMarker { } }
namespace Dralaren.GarmeNex.MSProcessBase { internal static class NamespaceMarker { } }
