/*
 * Supplies the data behind the search-step results view: two graph outputs and two filtered result
 * tables. The constructor reads the first best-hit row and fetches that hit's reference spectrum
 * from its library plugin on the GUI thread, through the host's synchronization context. It
 * appends the spectrum to Spectra and records this in referenceAdded, which UserGraphOutput relies
 * on. SearchBestHits and SearchDetails both find the process result through the parent graph and
 * filter its SearchBestHits table by run ID and step index; each catches any exception and returns
 * whatever table it had built, possibly null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Serialization;

using PEDATASERVERLib;

using Infragistics.Win.UltraWinToolbars;

using Dralaren;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSProcess;

namespace Dralaren.GarmeNex.MSSearchProcess {
  /// <summary>
  /// Data Source for the search chain results
  /// </summary>
  class PEOutputDataSourceSearch : PEOutputDataSourceResultsBase {

    // True when the constructor added the reference spectrum at the end of Spectra.
    private bool referenceAdded;

    /// <summary>
    /// PEOutputDataSourceSearch Constructor
    /// </summary>
    public PEOutputDataSourceSearch () : base () { }

    /// <summary>
    /// PEOutputDataSourceSearch Constructor
    /// </summary>
    public PEOutputDataSourceSearch (IMSHost host, IMSTransformUI processTransformUI, IMSTransformUI chainTransformUI, IMSGraph parent, List<NamedIDSet2C1I> spectra) :
      base(host, parent, spectra, processTransformUI, chainTransformUI, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty) {

      // Any exception while loading the reference is caught and ignored, so construction does not
      // fail when the reference cannot be found.
      try {
        // Add the search result spectrum to spectra
        if (chainTransformUI != null) {
          DataTable searchBestHits = SearchBestHits;
          if (searchBestHits != null) {
            // Only the first filtered best-hit row is used; an empty table throws here and lands
            // in the catch, leaving Spectra unchanged.
            DataRow row = searchBestHits.Rows[0];
            SendOrPostCallback referenceDelegate = new SendOrPostCallback(PrepareReference);
            ReferenceComSynch callbackData = new ReferenceComSynch(row);
            // Send blocks until PrepareReference has finished on the GUI context, so callbackData
            // is complete when the next line reads it.
            this.Host.GuiContext.Send(referenceDelegate, callbackData);
            NamedIDSet2C1I referenceSpectrum = callbackData.GetNamedIDSet();
            // Only a spectrum with a dataset is appended; from then on, the last entry of Spectra
            // is this reference.
            if (referenceSpectrum.Dataset != null) {
              this.Spectra.Add(referenceSpectrum);
              referenceAdded = true;
            }
          }
        }
      }
      catch (Exception) {
      }
    }



    /// <summary>
    /// The search source for the graph loaded by user.
    /// </summary>
    public override GraphOutput UserGraphOutput {
      get {
        // Used when no reference was added; it is put back below only if its Dataset is set.
        NamedIDSet2C1I reference = new NamedIDSet2C1I();
        // When the constructor added the reference, the last spectrum (that reference) is taken
        // out so the user graph is built from the measured spectra only.
        if (referenceAdded) {
          reference = Spectra[Spectra.Count - 1];
          Spectra.RemoveAt(Spectra.Count - 1);
        }
        // GraphOutput is read while the reference is out of Spectra, and the reference is then
        // restored so later readers, such as SearchGraphOutput, still see it.
        GraphOutput go = GraphOutput;
        if (reference.Dataset != null)
          Spectra.Add(reference);
        return go;
      }
    }


    /// <summary>
    /// The search source for the graph in Search Control Panel
    /// </summary>
    public override GraphOutput SearchGraphOutput {
      get {
        // Unlike UserGraphOutput, this builds from Spectra as it is, including any appended
        // reference.
        return GraphOutput;
      }
    }

    /// <summary>
    /// Runs on the GUI context through Send from the constructor. It takes ReferenceID and
    /// LibraryID from the best-hit row, finds the plugin with that library ID, and stores the
    /// reference's ID set in the callback data; an unknown plugin or an exception leaves the
    /// callback data untouched.
    /// </summary>
    private void PrepareReference (object state) {
      try {
        ReferenceComSynch callbackData = (ReferenceComSynch)state;
        string referenceId = callbackData.row["ReferenceID"].ToString();
        string libraryId = callbackData.row["LibraryID"].ToString();
        IMSLibrary library = this.Host.FindPlugin(libraryId) as IMSLibrary;
        if (library != null) {
          IDSet2C1I ids = library.ReferenceIDSet2C1I(referenceId, false);
          callbackData.SetSpectrum(ids);
        }
      }
      catch (Exception) {
      }
    }

    /// <summary>
    /// Best-hit rows of the current run and step, ordered by execution order, with caption bases
    /// and the column postfix stored in ExtendedProperties. Null when the parent is not a
    /// process-results graph, when the result is missing, or when an exception is thrown before
    /// filtering.
    /// </summary>
    public virtual DataTable SearchBestHits {
      get {
        DataTable searchResults = null;
        try {
          IMSGraphProcessResults graphProcessResults = parent as IMSGraphProcessResults;
          if (graphProcessResults != null) {
            string processResultId = processTransformUI.ProcessResultID;
            IMSProcessResult processResult = graphProcessResults.ProcessResult(processResultId);
            if (processResult != null) {
              DataTable searchBestHitsTable = processResult.Result.Tables["SearchBestHits"];
              // In DataTable expression syntax the run ID is quoted as text and the step index is
              // compared as a number; with run R1 and step 2, rows need run 'R1' and order 2.
              string filter = string.Format("{0} = '{1}' AND {2} = {3}",
                SearchSourceIDs.ProcessChainRunID, RunID, SearchSourceIDs.ExecutionOrder, StepIndex);
              searchResults = FilteredTable(searchBestHitsTable, filter, SearchSourceIDs.ExecutionOrder);
              // Only caption bases whose column is still in the filtered table are copied.
              Dictionary<string, string> captionBases = new Dictionary<string, string>();
              for (int columnIndex = 0; columnIndex < searchResults.Columns.Count; columnIndex++) {
                string columnName = searchResults.Columns[columnIndex].ToString();
                if (processResult.SummaryReportColumnCaptionBases.ContainsKey(columnName)) {
                  captionBases[columnName] = processResult.SummaryReportColumnCaptionBases[columnName];
                }
              }
              searchResults.ExtendedProperties.Add(TableExtendedProperties.ColumnBaseCaptions, captionBases);
              // Add column postfix
              int chainTableRowCount = searchBestHitsTable.Rows.Count;
              filter = string.Format("{0} = '{1}' AND {2} > {3}",
                SearchSourceIDs.ProcessChainRunID, RunID, SearchSourceIDs.ExecutionOrder, StepIndex);
              DataRow[] rowsAfterDisplayedStep = searchBestHitsTable.Select(filter);
              int rowAfterDisplayedStepCount = rowsAfterDisplayedStep.Length;
              // All rows of the best-hit table, minus this run's rows after the shown step, minus
              // one. For example, 5 rows with 2 later steps of this run give 5 - 2 - 1 = 2.
              int postfix = chainTableRowCount - rowAfterDisplayedStepCount - 1;
              searchResults.ExtendedProperties.Add(TableExtendedProperties.ColumnPostfix, postfix);
              // In touch execution, a row with no hit spectrum but with an error text keeps
              // SearchError and takes the hit columns out of the table, once. Without such a row
              // SearchError is dropped once the last row is checked.
              if (PEExecutionEnvironment.TouchExecution) {
                // Keep only SearchError if there is no successful search result, otherwise remove it
                if (searchResults.Columns.Contains(SearchBestHitIDs.SearchError)) {
                  for (int rowIndex = 0; rowIndex < searchResults.Rows.Count; rowIndex++) {
                    // ToString turns a DBNull cell into an empty string, so a null hit ID counts
                    // as empty and a null error text counts as no error.
                    if (string.IsNullOrEmpty(searchResults.Rows[rowIndex]["HitSpectrumID"].ToString()) &&
                        !string.IsNullOrEmpty(searchResults.Rows[rowIndex][SearchBestHitIDs.SearchError].ToString())) {
                      searchResults.Columns.Remove("HitSpectrumID");
                      searchResults.Columns.Remove("HitDescription");
                      searchResults.Columns.Remove("LibraryName");
                      searchResults.Columns.Remove("LibraryDescription");
                      searchResults.Columns.Remove("HitCorrelation");
                      // Leaving the loop here keeps the last-row check below from also dropping
                      // SearchError.
                      break;
                    }
                    else if (rowIndex == searchResults.Rows.Count - 1)
                      searchResults.Columns.Remove(SearchBestHitIDs.SearchError);
                  }
                }
              }
              else if (searchResults.Columns.Contains(SearchBestHitIDs.SearchError)) {
                // Outside touch execution the error column is never shown.
                searchResults.Columns.Remove(SearchBestHitIDs.SearchError);
              }
            }
          }
        }
        catch (Exception) {
        }
        return searchResults;
      }
    }

    /// <summary>
    /// Detail rows, sorted by descending HitCorrelation, for a spectrum that has exactly one
    /// best-hit row in this run and step. The loop visits every spectrum and each match replaces
    /// filteredTable, so the last matching spectrum decides the result; null when none match.
    /// </summary>
    public virtual DataTable SearchDetails {
      get {
        DataTable filteredTable = null;
        try {
          IMSGraphProcessResults graphProcessResults = parent as IMSGraphProcessResults;
          if (graphProcessResults != null) {
            string processResultId = processTransformUI.ProcessResultID;
            IMSProcessResult processResult = graphProcessResults.ProcessResult(processResultId);
            if (processResult != null) {
              // Spectra with no entry in this map, or an empty one, are skipped.
              Dictionary<string, string> spectrumRunIDs = SpectrumIDs;
              for (int sampleIndex = 0; sampleIndex < spectra.Count; sampleIndex++) {
                string filter = string.Empty;
                // The looked-up value only decides whether this spectrum is processed. The filter
                // is then rebuilt below from the run, the step and the spectrum (its Operand).
                spectrumRunIDs.TryGetValue(spectra[sampleIndex].dataSetId, out filter);
                if (!string.IsNullOrEmpty(filter)) {
                  DataTable searchBestHitsTable = processResult.Result.Tables["SearchBestHits"];
                  filter = string.Format("{0} = '{1}' AND {2} = {3} AND {4} = '{5}'",
                    SearchBestHitIDs.ProcessChainRunID, RunID, SearchBestHitIDs.ExecutionOrder, StepIndex, "Operand", spectra[sampleIndex].dataSetId);
                  DataRow[] rows = searchBestHitsTable.Select(filter);
                  // Details are built only when exactly one best-hit row matches this run, step
                  // and spectrum.
                  if (rows.Length == 1) {
                    // SearchID links the best hit to its rows in the SearchDetails table.
                    string searchId = rows[0]["SearchID"].ToString();
                    // Filter the search details table
                    DataTable searchDetailsTable = processResult.Result.Tables["SearchDetails"];
                    filter = string.Format("{0} = '{1}'", "SearchID", searchId);
                    filteredTable = FilteredTable(searchDetailsTable, filter, "HitCorrelation DESC");
                    Dictionary<string, string> captionBases = new Dictionary<string, string>();
                    for (int columnIndex = 0; columnIndex < filteredTable.Columns.Count; columnIndex++) {
                      string columnName = filteredTable.Columns[columnIndex].ToString();
                      if (processResult.SummaryReportColumnCaptionBases.ContainsKey(columnName)) {
                        captionBases[columnName] = processResult.SummaryReportColumnCaptionBases[columnName];
                      }
                    }
                    filteredTable.ExtendedProperties.Add(TableExtendedProperties.ColumnBaseCaptions, captionBases);
                    // Add column postfix
                    int chainTableRowCount = searchBestHitsTable.Rows.Count;
                    filter = string.Format("{0} = '{1}' AND {2} > {3}",
                      SearchBestHitIDs.ProcessChainRunID, RunID, SearchBestHitIDs.ExecutionOrder, StepIndex);
                    DataRow[] rowsAfterDisplayedStep = searchBestHitsTable.Select(filter);
                    int rowAfterDisplayedStepCount = rowsAfterDisplayedStep.Length;
                    // Same postfix formula as in SearchBestHits, counted over the whole best-hit
                    // table.
                    int postfix = chainTableRowCount - rowAfterDisplayedStepCount - 1;
                    filteredTable.ExtendedProperties.Add(TableExtendedProperties.ColumnPostfix, postfix);
                  }
                }
              }
            }
          }
        }
        catch (Exception) {
        }
        // If an exception is thrown partway through, the table from the last spectrum that
        // completed is returned.
        return filteredTable;
      }
    }
  }
}
