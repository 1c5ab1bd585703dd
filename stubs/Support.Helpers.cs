// Stand-in for the host framework's Dralaren.GarmeNex.Support assembly (helpers: permissions, audit,
// folders and paths, icons, colours, spectrum helpers, help).
// App.config (appSettings) key read here: "GlobalLibrariesFolder" (a path, relative to the program folder
// or rooted).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dralaren.GarmeNex.MSInterfaces;
using Infragistics.Win.UltraWinTabControl;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.Support
{
    // The host's permission system: this stand-in grants every permission.
    public static class PECommandEnabler
    {
        public static event EventHandler PermissionsChanged;
        public static event EventHandler EnableControlsByActionChanged;

        public static bool IsEnhancedSecurity { get { return false; } }

        public static bool CanRunWithPermission(Permissions permission)
        {
            return true;
        }
    }

    public enum AuditType
    {
        UpdateSearchParameterMaximumComparisonDisplayedField,
        UpdateSearchParameterRangeField,
        UpdateSearchParameterBlankRegionsField,
        COPY_SEARCH_RESULT,
        COPY_SEARCH_RESULT_DETAILS
    }

    public enum AuditPoint
    {
        DoSearch
    }

    // The host's audit trail: this stand-in records nothing.
    public static class PEAudit
    {
        public const string NameSeperator = "; ";
        public const string KeyValuePairFormat = "{0}: {1}; ";

        public static string trim(string text, string separator)
        {
            return text.EndsWith(separator) ? text.Substring(0, text.Length - separator.Length) : text;
        }

        public static void AuditAddLibrary(string library) { }
        public static void AuditClearLibraries(string libraries) { }
        public static void AuditRemoveLibraries(string libraries) { }
        public static void AuditUpdateLibrary(string oldValue, string newValue) { }
        public static void AuditSearchParameters(AuditType type, object oldValue, object newValue) { }
        public static void AuditSearchResult(AuditType type, string oldValue, string newValue) { }
        public static void AuditProcessMenu(AuditPoint point, string oldValue, string newValue, List<NamedIDSet2C1I> spectra, object data) { }
    }

    // Calls the callback once, on the UI thread, a short time after the last Start.
    public class DelayAuditWork
    {
        private readonly Timer timer = new Timer { Interval = 1000 };

        public DelayAuditWork(EventHandler callback)
        {
            timer.Tick += callback;
        }

        public void Start()
        {
            timer.Stop();
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }
    }

    public static class PEExecutionEnvironment
    {
        public static bool TouchExecution { get { return false; } }
    }

    public enum HelpIDs
    {
        SpectralLibrariesSetupView,
        SearchSetupView,
        SearchProcessView,
        SearchForComponent,
        PESearchPeaksSetupDisplay,
        IDR_PEAKS_FROM_CORRELATION_SEARCH
    }

    // The host's help viewer: it shows which topic was asked for.
    public static class AppHelp
    {
        public static void ShowTopic(ValueType topic)
        {
            MessageBox.Show("Help topic: " + topic, "Help");
        }
    }

    public static class Locations
    {
        public static string ImagesFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images") + Path.DirectorySeparatorChar; }
        }

        public static string TemplatePath(string templateName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", templateName);
        }
    }

    public static class SearchLibraryUtils
    {
        public static string GlobalLibrariesFolder
        {
            get
            {
                string folder = ConfigurationManager.AppSettings["GlobalLibrariesFolder"];
                if (string.IsNullOrEmpty(folder))
                    return string.Empty;
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder))
                           .TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        // A relative library path lies under the global libraries folder.
        public static string GetLibRootedPath(string path)
        {
            return Path.IsPathRooted(path) ? path : Path.Combine(GlobalLibrariesFolder, path);
        }
    }

    public static class SupportMethods
    {
        public const string LibraryIndexerName = "library.index";

        // The global libraries folder and what lies under it.
        public static bool IsGlobalLibrary(string path)
        {
            string global = SearchLibraryUtils.GlobalLibrariesFolder;
            return global.Length > 0 && !string.IsNullOrEmpty(path)
                   && (SearchLibraryUtils.GetLibRootedPath(path) + Path.DirectorySeparatorChar).StartsWith(global + Path.DirectorySeparatorChar);
        }

        public static void EnableTabControls(UltraTab tab, bool enable)
        {
            foreach (Control control in tab.TabPage.Controls)
                control.Enabled = enable;
        }
    }

    public static class FileMgr
    {
        public static bool IsNetworkPath(string path)
        {
            return path.StartsWith(@"\\") || path.StartsWith("//");
        }

        public static bool IsFolderNameValid(string path)
        {
            return !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        public static bool IsFilePathValid(string path)
        {
            return IsFolderNameValid(path) && Path.GetFileName(path).Length > 0
                   && Path.GetFileName(path).IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }

    public static class Load
    {
        // A small and a large image from an icon file (a name is looked up in Locations.ImagesFolder);
        // blank images where the file is missing or unreadable.
        public static Image[] ImagesFromIconFile(string iconFile)
        {
            string path = Path.IsPathRooted(iconFile) ? iconFile : Locations.ImagesFolder + iconFile;
            return new Image[] { FromIcon(path, 16), FromIcon(path, 32) };
        }

        private static Image FromIcon(string path, int size)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (Icon icon = new Icon(path, size, size))
                        return icon.ToBitmap();
                }
            }
            catch (Exception) { }
            return new Bitmap(size, size);
        }
    }

    public static class OLECOLOR
    {
        public static uint FromColor(Color color)
        {
            return (uint)ColorTranslator.ToOle(color);
        }

        public static Color ToColor(uint color)
        {
            return ColorTranslator.FromOle((int)color);
        }
    }

    public static class IDSet2C1Iex
    {
        public static string GUID(IDSet2C1I dataset)
        {
            Guid id = Guid.Empty;
            ((IInstanceID)dataset).GetInstanceID(ref id);
            return id.ToString();
        }

        public static string dsAlias(IDSet2C1I dataset)
        {
            return dataset.Alias;
        }

        // The description of a spectrum is the comment of its first history record.
        public static string GetDescription(this IDSet2C1I dataset)
        {
            object records = null;
            dataset.GetHistoryRecords(ref records);
            IHistoryRecords history = records as IHistoryRecords;
            return history != null && history.Count > 0 ? history.Item(0).Comment : string.Empty;
        }
    }

    public enum ColumnVisibility
    {
        VisibleFilterable
    }

    // A cell value that the custom-fields grid shows through its Object.
    public class PEXmlSerializableObject
    {
        public object Object { get; set; }

        public override string ToString()
        {
            return Object == null ? string.Empty : Object.ToString();
        }
    }

    public class PEThumbnail
    {
        public PEThumbnail(Image image, bool scale) { }
    }
}
