// Stand-in for the host application's data storage plug-in: one DataSet of named tables, written to and read
// back from the user data folder, the spectra known by ID, and the folder and spectrum-file dialogs.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;
using PEDATASERVERLib;

namespace HostStandIn
{
    public class HostStorage : IMSPlugin, IMSDataStorage, IMSESDataStorage
    {
        // Shows a dialog; a test can answer it instead (set SelectedPath or FileName and return OK).
        public static Func<CommonDialog, DialogResult> ShowDialog = dialog => dialog.ShowDialog();

        private readonly Host host;
        private readonly DataSet data = new DataSet("HostData");
        internal readonly Dictionary<Guid, IDSet2C1I> Datasets = new Dictionary<Guid, IDSet2C1I>();

        public HostStorage(Host host, string currentDirectory)
        {
            this.host = host;
            CurrentDirectory = currentDirectory;
            DataTable peakLabels = AddDataTable("PeakLableSetup");
            peakLabels.Columns.Add("OtherUnits", typeof(double));
            peakLabels.Columns.Add("ThresholdPercentT", typeof(double));
            peakLabels.Columns.Add("ThresholdAbs", typeof(double));
            peakLabels.Columns.Add("Algorithm", typeof(int));
        }

        public string DataFile { get { return Path.Combine(host.UserDataFolder, "HostData.xml"); } }

        // Reads what Save wrote into the tables the plug-ins have configured before (their column types,
        // keys and relations stay; a table made later starts empty), as stored rows rather than added ones;
        // the peak-label settings get their default row when none was stored.
        public void Load()
        {
            if (File.Exists(DataFile))
            {
                data.ReadXml(DataFile, XmlReadMode.IgnoreSchema);
                data.AcceptChanges();
            }
            DataTable peakLabels = GetDataTable("PeakLableSetup");
            if (peakLabels.Rows.Count == 0)
                peakLabels.Rows.Add(0.05, 0.05, 0.05, 0);
        }

        public void Save()
        {
            data.WriteXml(DataFile, XmlWriteMode.WriteSchema);
        }

        // The spectra of the files, each with an ID made from its file and place, so it is the same in every run.
        public static List<NamedIDSet2C1I> ReadSpectra(IEnumerable<string> files)
        {
            List<NamedIDSet2C1I> spectra = new List<NamedIDSet2C1I>();
            foreach (string file in files)
            {
                List<DSet2C1IClass> read = DSet2C1IClass.ReadFile(file);
                for (int i = 0; i < read.Count; i++)
                {
                    byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(file) + "#" + i));
                    spectra.Add(new NamedIDSet2C1I(new Guid(hash).ToString(), read[i].Alias, read[i],
                                                   System.Drawing.Color.Empty, CurveSelected.CS_SELECTED));
                }
            }
            return spectra;
        }

        #region IMSPlugin
        public string ID { get { return Host.StorageID; } }
        public string DisplayName { get { return "Data storage"; } }
        public string ParentID { get { return string.Empty; } }
        public IMSHost HostApplication { get { return host; } }
        #endregion

        #region IMSDataStorage
        public DataTable AddDataTable(string tableName)
        {
            return data.Tables[tableName] ?? data.Tables.Add(tableName);
        }

        public void AddDataColumn(string tableName, string columnName, Type type)
        {
            DataTable table = data.Tables[tableName];
            if (!table.Columns.Contains(columnName))
                table.Columns.Add(columnName, type);
        }

        public DataTable GetDataTable(string tableName)
        {
            return data.Tables[tableName];
        }

        public DataRelationCollection DataRelations { get { return data.Relations; } }
        public bool ShouldSaveToStorage { get { return true; } }
        public string CurrentDirectory { get; set; }

        public DialogResult BrowseForDirectory(string initialDirectory, string description, bool showNewFolderButton, ref string path)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = initialDirectory, Description = description, ShowNewFolderButton = showNewFolderButton })
            {
                DialogResult result = ShowDialog(dialog);
                if (result == DialogResult.OK)
                    path = dialog.SelectedPath;
                return result;
            }
        }

        public DialogResult OpenSPFiles(string directory, string caption, bool multiGraph, bool readOnly, List<NamedIDSet2C1I> spectra)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { InitialDirectory = directory, Title = caption, Multiselect = true })
            {
                DialogResult result = ShowDialog(dialog);
                if (result == DialogResult.OK)
                {
                    foreach (NamedIDSet2C1I spectrum in ReadSpectra(dialog.FileNames))
                    {
                        Datasets[new Guid(spectrum.dataSetId)] = spectrum.Dataset;
                        spectra.Add(spectrum);
                    }
                    CurrentDirectory = Path.GetDirectoryName(dialog.FileName);
                }
                return result;
            }
        }

        public IDSet2C1I GetIDSet2C1I(Guid id)
        {
            IDSet2C1I dataset;
            return Datasets.TryGetValue(id, out dataset) ? dataset : null;
        }

        public void AddIDSet2C1I(bool notify, object parent, string name, IDSet2C1I dataset, IDSet2C1IModificationState state)
        {
            Datasets[new Guid(IDSet2C1Iex.GUID(dataset))] = dataset;
        }

        public void SetLockFlag(Guid id, bool locked)
        {
        }
        #endregion

        #region IMSESDataStorage
        // This host keeps no layouts of its own: the plug-in then reads its layout file.
        public DataSet GetDsLayouts()
        {
            return null;
        }
        #endregion
    }
}
