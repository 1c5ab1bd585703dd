// Stand-in for namespaces of the host framework's assemblies that the plug-in names only in `using`
// lines (MSSupport, MSPluginBase, UtilityUi).
namespace Dralaren.GarmeNex.MSSupport { internal static class NamespaceMarker { } }
namespace Dralaren.GarmeNex.MSPluginBase { internal static class NamespaceMarker { } }
namespace Dralaren.GarmeNex.UtilityUi { internal static class NamespaceMarker { } }
