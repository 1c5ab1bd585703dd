// Stand-in for PEDATASERVERLib (the COM spectrum data server): spectra read from text files; a spectrum is
// its `#` header lines (name, description, `Name: value` custom fields), then `x y` lines evenly spaced in x.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace PEDATASERVERLib
{
    public enum UnitType
    {
        INTENSITY = 0,
        uAbsorption = 1, ABSORBBANCE = uAbsorption,
        uTransmission = 2, TRANSMITTANCE = uTransmission,
        PERCENT_TRANSMISSION = 3,
        uAbsorptionUnknown = 4,
        uTransmissionDouble = 5
    }

    public enum SavePermit { dspGiven, dspCopyOnly, dspDenied }

    public enum tagCustomFieldTypes { CUSTOMFIELDSTRING, CUSTOMFIELDBINARY, CUSTOMFIELDAUTO }

    public interface IDSet2C1I
    {
        string Alias { get; set; }
        double X0 { get; }
        double Delta { get; }
        int UsedPts { get; }
        UnitType YAxisUnitType { get; }
        string XAxisLabel { get; }
        string YAxisLabel { get; }
        int DSID { get; }
        SavePermit SavePermission { get; set; }
        void GetHistoryRecords(ref object records);
        void GetCustomFields(ref object fields);
        void Copy(ref object destination);
    }

    public interface DSet2C1I : IDSet2C1I { }

    public interface IHistoryRecord { string Comment { get; } }

    public interface IHistoryRecords
    {
        int Count { get; }
        IHistoryRecord Item(int index);
    }

    public interface ICustomField
    {
        string Name { get; }
        object Value { get; }
        tagCustomFieldTypes Type { get; }
    }

    public interface ICustomFields : IEnumerable { }

    public interface IInstanceID { void GetInstanceID(ref Guid id); }

    public interface ISpectrum16Support
    {
        void SaveForSpectrum16(ref string fileName);
        void LoadFromSpectrum16Memory(uint length, int ptrToPtr);
        void SaveForSpectrum16Completed();
    }

    public class DSet2C1IClass : DSet2C1I, IInstanceID, ISpectrum16Support, ComTypes.IPersistFile
    {
        static int lastDSID;
        Guid instanceID = Guid.NewGuid();
        string description = "", file;
        List<ICustomField> customFields = new List<ICustomField>();

        public DSet2C1IClass() { DSID = System.Threading.Interlocked.Increment(ref lastDSID); }

        /// <summary>The y values; point i lies at X0 + i*Delta.</summary>
        public double[] YValues { get; set; } = new double[0];
        public string Alias { get; set; } = "";
        public double X0 { get; private set; }
        public double Delta { get; private set; }
        public int UsedPts { get { return YValues.Length; } }
        public UnitType YAxisUnitType { get; private set; } = UnitType.uAbsorption;
        public string XAxisLabel { get { return "cm-1"; } }
        public string YAxisLabel { get { return "A"; } }
        public int DSID { get; }
        public SavePermit SavePermission { get; set; }

        public void GetHistoryRecords(ref object records) { records = new Records { new Field("", description) }; }

        public void GetCustomFields(ref object fields) { fields = new Fields(customFields); }

        public void Copy(ref object destination)
        {
            DSet2C1IClass copy = new DSet2C1IClass();
            copy.CopyFrom(this);
            destination = copy;
        }

        public void GetInstanceID(ref Guid id) { id = instanceID; }

        void CopyFrom(DSet2C1IClass s)
        {
            YValues = (double[])s.YValues.Clone();
            Alias = s.Alias; X0 = s.X0; Delta = s.Delta; YAxisUnitType = s.YAxisUnitType;
            SavePermission = s.SavePermission; description = s.description;
            customFields = new List<ICustomField>(s.customFields);
        }

        /// <summary>Every spectrum in a text file: `# name`, `# description`, further `# field: value` lines, then `x y` lines.</summary>
        public static List<DSet2C1IClass> ReadFile(string path)
        {
            List<DSet2C1IClass> result = new List<DSet2C1IClass>();
            DSet2C1IClass cur = null;
            int headers = 0;
            List<double> xs = new List<double>(), ys = new List<double>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("#"))
                {
                    string text = line.Substring(1).Trim();
                    if (cur == null || xs.Count > 0)
                    {
                        cur = Start(result, path, xs, ys, cur);
                        cur.Alias = text;
                        headers = 1;
                    }
                    else if (headers++ == 1)
                        cur.description = text;
                    else
                    {
                        int colon = text.IndexOf(':');
                        if (colon > 0)
                            cur.customFields.Add(new Field(text.Substring(0, colon).Trim(), text.Substring(colon + 1).Trim()));
                    }
                    continue;
                }
                if (cur == null)
                {
                    cur = Start(result, path, xs, ys, null);
                    cur.Alias = Path.GetFileNameWithoutExtension(path);
                }
                string[] parts = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                xs.Add(double.Parse(parts[0], CultureInfo.InvariantCulture));
                ys.Add(double.Parse(parts[1], CultureInfo.InvariantCulture));
            }
            Finish(cur, xs, ys);
            return result;
        }

        static DSet2C1IClass Start(List<DSet2C1IClass> result, string path, List<double> xs, List<double> ys, DSet2C1IClass previous)
        {
            Finish(previous, xs, ys);
            DSet2C1IClass s = new DSet2C1IClass();
            // The instance GUID follows the file and position, so a spectrum read again keeps its ID.
            using (MD5 md5 = MD5.Create())
                s.instanceID = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(path) + "|" + result.Count)));
            result.Add(s);
            return s;
        }

        static void Finish(DSet2C1IClass s, List<double> xs, List<double> ys)
        {
            if (s == null)
                return;
            s.YValues = ys.ToArray();
            s.X0 = xs.Count > 0 ? xs[0] : 0;
            s.Delta = xs.Count > 1 ? (xs[xs.Count - 1] - xs[0]) / (xs.Count - 1) : 0;
            xs.Clear();
            ys.Clear();
        }

        // ISpectrum16Support: the Windows shared-memory transfer (a 32-bit pointer) cannot run here.
        public void SaveForSpectrum16(ref string fileName) { }
        public void LoadFromSpectrum16Memory(uint length, int ptrToPtr) { throw new NotSupportedException(); }
        public void SaveForSpectrum16Completed() { }

        // IPersistFile: Load reads the first spectrum of a text file.
        public void Load(string pszFileName, int dwMode)
        {
            List<DSet2C1IClass> all = ReadFile(pszFileName);
            if (all.Count == 0)
                throw new InvalidDataException(pszFileName);
            CopyFrom(all[0]);
            instanceID = all[0].instanceID;
            file = pszFileName;
        }
        public void GetClassID(out Guid pClassID) { pClassID = GetType().GUID; }
        public int IsDirty() { return 1; }
        public void Save(string pszFileName, bool fRemember) { throw new NotSupportedException(); }
        public void SaveCompleted(string pszFileName) { }
        public void GetCurFile(out string ppszFileName) { ppszFileName = file; }

        class Field : ICustomField, IHistoryRecord
        {
            public Field(string name, string value) { Name = name; Value = value; }
            public string Name { get; }
            public object Value { get; }
            public string Comment { get { return (string)Value; } }
            public tagCustomFieldTypes Type { get { return tagCustomFieldTypes.CUSTOMFIELDSTRING; } }
        }

        class Records : List<IHistoryRecord>, IHistoryRecords
        {
            public IHistoryRecord Item(int index) { return this[index]; }
        }

        class Fields : List<ICustomField>, ICustomFields
        {
            public Fields(IEnumerable<ICustomField> items) : base(items) { }
        }
    }
}
