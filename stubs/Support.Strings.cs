// Stand-in for the host framework's Dralaren.GarmeNex.Support assembly (string resources): ModuleLocalString
// reads a module's string table ("...Strings.resources", keyed by the id's name); GlobalStrings gives the
// host's own few strings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Dralaren.GarmeNex.Support
{
    public class ModuleLocalString
    {
        private readonly ResourceManager resources;
        private readonly CultureInfo culture;

        public ModuleLocalString(Module module, string culture) : this(module)
        {
            if (!string.IsNullOrEmpty(culture))
                this.culture = CultureInfo.GetCultureInfo(culture);
        }

        public ModuleLocalString(Module module)
        {
            string name = module.Assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("Strings.resources"));
            if (name != null)
                resources = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), module.Assembly);
        }

        public string LString(ValueType id)
        {
            return resources == null ? null : resources.GetString(id.ToString(), culture);
        }

        public string LString(ValueType id, string defaultString)
        {
            return LString(id) ?? defaultString;
        }
    }

    public enum GlobalStringId
    {
        IDS_COLUMN_RESULTNAME,
        IDS_COLUMN_DESCRIPTION,
        IDS_PROCESSING_MESSAGE,
        PE_Search_default_summary,
        tagSPECTRUM,
        IDS_TAG_DESCRIPTION,
        sMSP_SearchError_MessageTitle
    }

    public static class GlobalStrings
    {
        private static readonly Dictionary<GlobalStringId, string> strings = new Dictionary<GlobalStringId, string>
        {
            { GlobalStringId.IDS_COLUMN_RESULTNAME, "Name" },
            { GlobalStringId.IDS_COLUMN_DESCRIPTION, "Description" },
            { GlobalStringId.IDS_PROCESSING_MESSAGE, "Run from the graph" },
            { GlobalStringId.PE_Search_default_summary, "Search step" },
            { GlobalStringId.tagSPECTRUM, "Spectrum" },
            { GlobalStringId.IDS_TAG_DESCRIPTION, "Spectrum Description" },
            { GlobalStringId.sMSP_SearchError_MessageTitle, "Search Errors" }
        };

        public static string LString(GlobalStringId id)
        {
            return strings[id];
        }
    }
}
