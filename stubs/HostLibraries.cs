// Stand-in for the host application's library manager plug-in and its spectral libraries: one library per
// row of the storage's Libraries table (found under the row's ID), reading its reference spectra from a
// folder (one spectrum per file) or a library file (several spectra) in the spectrum text format that
// the data-server stand-in (PEDataServer.cs) reads.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;
using PEDATASERVERLib;

namespace HostStandIn
{
    public class HostLibraries : IMSPlugin, IMSLibraries
    {
        private readonly Host host;
        private Dictionary<string, HostLibrary> libraries = new Dictionary<string, HostLibrary>(StringComparer.OrdinalIgnoreCase);

        public HostLibraries(Host host)
        {
            this.host = host;
        }

        // The libraries of the table's rows as they are now: rows added, removed or edited through the
        // setup panel's synch events are followed by reading the table itself.
        private List<HostLibrary> Current()
        {
            Dictionary<string, HostLibrary> now = new Dictionary<string, HostLibrary>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in host.Storage.GetDataTable("Libraries").Rows)
            {
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                    continue;
                HostLibrary library;
                string id = row["ID"].ToString();
                if (!libraries.TryGetValue(id, out library) || library.LibraryDefinition != row)
                    library = new HostLibrary(host, row);
                now[id] = library;
            }
            libraries = now;
            return new List<HostLibrary>(now.Values);
        }

        public HostLibrary Find(string id)
        {
            return Current().Find(library => string.Equals(library.ID, id, StringComparison.OrdinalIgnoreCase));
        }

        public List<IMSLibrary> IncludedLibraries
        {
            get { return Current().FindAll(library => true.Equals(library.LibraryDefinition["Include"])).ConvertAll(library => (IMSLibrary)library); }
        }

        #region IMSPlugin
        public string ID { get { return Host.LibrariesID; } }
        public string DisplayName { get { return "Libraries"; } }
        public string ParentID { get { return string.Empty; } }
        public IMSHost HostApplication { get { return host; } }
        #endregion
    }

    public class HostLibrary : IMSPlugin, IMSLibrary
    {
        private readonly Host host;
        private readonly DataRow row;
        private string readPath;
        private List<DSet2C1IClass> references;
        private List<string> referenceIDs;

        public HostLibrary(Host host, DataRow row)
        {
            this.host = host;
            this.row = row;
        }

        // The spectra of the row's path (relative paths lie under the global libraries folder), read again
        // when the path changes. A reference ID is the file name and the spectrum's place in that file; a file
        // that cannot be read is listed as a reference that does not load.
        private List<DSet2C1IClass> References
        {
            get
            {
                lock (this)
                {
                    string path = SearchLibraryUtils.GetLibRootedPath(row["Path"].ToString());
                    if (path != readPath)
                    {
                        references = new List<DSet2C1IClass>();
                        referenceIDs = new List<string>();
                        bool folder = Directory.Exists(path);
                        string[] files = folder ? Directory.GetFiles(path) : File.Exists(path) ? new[] { path } : new string[0];
                        Array.Sort(files, StringComparer.Ordinal);
                        foreach (string file in files)
                        {
                            try
                            {
                                List<DSet2C1IClass> read = DSet2C1IClass.ReadFile(file);
                                for (int i = 0; i < read.Count && (i == 0 || !folder); i++)
                                {
                                    references.Add(read[i]);
                                    referenceIDs.Add(Path.GetFileName(file) + "#" + i);
                                }
                            }
                            catch (Exception)
                            {
                                references.Add(null);
                                referenceIDs.Add(Path.GetFileName(file) + "#0");
                            }
                        }
                        readPath = path;
                    }
                    return references;
                }
            }
        }

        #region IMSPlugin
        public string ID { get { return row["ID"].ToString(); } }
        public string DisplayName { get { return row["Name"].ToString(); } }
        public string ParentID { get { return Host.LibrariesID; } }
        public IMSHost HostApplication { get { return host; } }
        #endregion

        #region IMSLibrary
        public int ReferenceCount { get { return References.Count; } }

        public string ReferenceName(int index)
        {
            return References[index]?.Alias ?? referenceIDs[index];
        }

        public DataRow LibraryDefinition { get { return row; } }

        public IDSet2C1I ReferenceIDSet2C1I(int index, bool canLoad, ref string referenceID, ref string libraryID)
        {
            List<DSet2C1IClass> read = References;
            if (index < 0 || index >= read.Count)
                return null;
            referenceID = referenceIDs[index];
            libraryID = ID;
            return read[index];
        }

        public IDSet2C1I ReferenceIDSet2C1I(string referenceID, bool canLoad)
        {
            List<DSet2C1IClass> read = References;
            int index = referenceIDs.IndexOf(referenceID);
            return index < 0 ? null : read[index];
        }
        #endregion
    }
}
