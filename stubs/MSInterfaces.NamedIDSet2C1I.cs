// Stand-in for the host framework's Dralaren.GarmeNex.MSInterfaces assembly (NamedIDSet2C1I: a spectrum of
// a graph with its ID, display name, curve colour and selection state).
using System.Drawing;
using PEDATASERVERLib;

namespace Dralaren.GarmeNex.MSInterfaces
{
    public class NamedIDSet2C1I
    {
        public string dataSetId;

        public NamedIDSet2C1I() { }

        public NamedIDSet2C1I(string dataSetId, string displayName, IDSet2C1I dataset)
        {
            this.dataSetId = dataSetId;
            DisplayName = displayName;
            Dataset = dataset;
        }

        public NamedIDSet2C1I(string dataSetId, string displayName, IDSet2C1I dataset, Color color, CurveSelected selected)
            : this(dataSetId, displayName, dataset)
        {
            Color = color;
            Selected = selected;
        }

        public string DisplayName { get; set; }
        public IDSet2C1I Dataset { get; set; }
        public Color Color { get; set; }
        public CurveSelected Selected { get; set; }

        // A new entry for the same spectrum ID holding a copy of the spectrum.
        public static NamedIDSet2C1I DatasetCopy(NamedIDSet2C1I source)
        {
            object copy = null;
            if (source.Dataset != null)
                source.Dataset.Copy(ref copy);
            return new NamedIDSet2C1I(source.dataSetId, source.DisplayName, copy as IDSet2C1I, source.Color, source.Selected);
        }
    }
}
