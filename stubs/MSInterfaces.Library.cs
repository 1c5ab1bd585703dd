// Stand-in for the host framework's Dralaren.GarmeNex.MSInterfaces assembly (library interfaces).
// The host's real assembly is not available; only the members that the plug-in calls are here.
using System.Data;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.MSInterfaces
{
    public interface IMSLibrary
    {
        int ReferenceCount { get; }
        string ReferenceName(int index);
        // The library's row of the storage's Libraries table.
        DataRow LibraryDefinition { get; }
        IDSet2C1I ReferenceIDSet2C1I(int index, bool canLoad, ref string referenceID, ref string libraryID);
        IDSet2C1I ReferenceIDSet2C1I(string referenceID, bool canLoad);
    }
}
