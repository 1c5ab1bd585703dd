// Stand-in for the host framework's Dralaren.GarmeNex.MSInterfaces assembly (library interface).
// The host's real assembly is not available; only the members that the plug-in calls are here.
namespace Dralaren.GarmeNex.MSInterfaces
{
    public interface IMSLibrary
    {
    }
}
