// Stand-in for the host framework's Dralaren.GarmeNex.MSProcess assembly (PEOutputDataSourceResultsBase, the
// base of a process-chain step's output data source, and GraphOutput, the spectra a step puts on a graph).
using System.Collections.Generic;
using System.Data;
using Dralaren.GarmeNex.MSInterfaces;

namespace Dralaren.GarmeNex.MSProcess
{
    public class GraphOutput
    {
        public GraphOutput(List<NamedIDSet2C1I> spectra)
        {
            Spectra = spectra;
        }

        public List<NamedIDSet2C1I> Spectra { get; private set; }
    }

    public abstract class PEOutputDataSourceResultsBase : IMSOutputSupport
    {
        protected IMSGraph parent;
        protected List<NamedIDSet2C1I> spectra;
        protected IMSTransformUI processTransformUI;

        protected PEOutputDataSourceResultsBase()
        {
            spectra = new List<NamedIDSet2C1I>();
        }

        // The run and step come from the step's transform UI (its ProcessChainRunID and ExecutionOrder)
        // unless runID is given.
        protected PEOutputDataSourceResultsBase(IMSHost host, IMSGraph parent, List<NamedIDSet2C1I> spectra,
                                                IMSTransformUI processTransformUI, IMSTransformUI chainTransformUI,
                                                string runID, string processChainID, string instanceID, string summary, string caption)
        {
            Host = host;
            this.parent = parent;
            this.spectra = new List<NamedIDSet2C1I>(spectra);
            this.processTransformUI = processTransformUI;
            RunID = string.IsNullOrEmpty(runID) ? processTransformUI.ProcessChainRunID : runID;
            StepIndex = processTransformUI.ExecutionOrder;
        }

        public IMSHost Host { get; private set; }
        public List<NamedIDSet2C1I> Spectra { get { return spectra; } }
        public string RunID { get; private set; }
        public int StepIndex { get; private set; }

        // Spectrum ID -> run ID, for the spectra of this output.
        public Dictionary<string, string> SpectrumIDs
        {
            get
            {
                Dictionary<string, string> ids = new Dictionary<string, string>();
                foreach (NamedIDSet2C1I spectrum in spectra)
                {
                    if (spectrum.dataSetId != null)
                        ids[spectrum.dataSetId] = RunID;
                }
                return ids;
            }
        }

        public GraphOutput GraphOutput { get { return new GraphOutput(new List<NamedIDSet2C1I>(spectra)); } }
        public virtual GraphOutput UserGraphOutput { get { return GraphOutput; } }
        public virtual GraphOutput SearchGraphOutput { get { return GraphOutput; } }

        // A new table holding the rows of table that pass filter, in sort order.
        protected DataTable FilteredTable(DataTable table, string filter, string sort)
        {
            return new DataView(table, filter, sort, DataViewRowState.CurrentRows).ToTable();
        }
    }
}
