/*
 * Searches spectral libraries for the best matches to a set of source datasets and writes the
 * results into two tables. A run method first resets the shared state. InitializeWithSource then
 * adds one best-hit row per source and maps the table-assigned SearchID to that source's data
 * pointer and to an empty hit list. Each library is read in batches through the display's
 * SynchContext and scored against all sources by one native search call per batch, and every
 * successful score is appended to its source's hit list. SetupCachedResults trims each list to
 * hitsToKeep, keeps detailsTable in step with the kept hits and copies the highest one into the
 * best-hit row. RunSearch reports progress, errors and selection to the display, while
 * RunSearchNoUI reports none of these and refreshes a live grid at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data; //for DataTable, DataColumn,DataRow
using System.Threading;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

using GSGRAPH32Lib;
using PEDATASERVERLib;
using static peftmathu.NativeMethods;
using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.UtilityUi;


namespace Dralaren.GarmeNex.MSSearchProcess
{
   public class PESearchTransform
   {
      /// <summary>
      /// Set at the start of each run from the argument; every other member reads search settings,
      /// libraries and sources from it, so none of them may run before RunSearch or RunSearchNoUI.
      /// </summary>
      private PESearchParameters parameters;
      private PESearchProcessDisplay processDisplay;
      /// <summary>
      /// bestHitsTable gets one row per source dataset, found by SearchID and GraphID; detailsTable
      /// gets one row per kept hit, found by RowID and GraphID, as the two-part Find keys below
      /// show.
      /// </summary>
      private DataTable bestHitsTable, detailsTable;
      /// <summary>
      /// Holds the hits of each source, keyed by SearchID. After UpdateRanksFast sorts a list it
      /// runs from lowest to highest correlation, so the last entry is the best hit. Entries whose
      /// hitID is negative have no details row yet.
      /// </summary>
      private Dictionary<int, List<CorrelationInfo>> resultsLists;
      private string graphID;
      /// <summary>
      /// Filled during the library loops with SearchErrorEntry objects; RunSearch posts the list to
      /// the display and uses its count to tell EndProgress whether errors occurred.
      /// </summary>
      private ArrayList searchErrorEntries;
      /// <summary>
      /// Both delegates point at display methods and are invoked only through the display's
      /// SynchContext; getLatestReferenceCallback is used with Send, so the batch loops wait until
      /// the references are filled in.
      /// </summary>
      private SendOrPostCallback doProgressCallback, getLatestReferenceCallback;

      /// <summary>
      /// Filled only when bSeparateThread is false, with one best correlation per source in
      /// resultsLists enumeration order.
      /// </summary>
      internal double[] correlationValues;

      /// <summary>
      /// Passed by ref to every EuclideanSearchAll call and set to null at the start of each run,
      /// so whatever the native call keeps in it carries over only between batches and libraries of
      /// the same run.
      /// </summary>
      private object processedSourceData;

      /// <summary>
      /// Set in touch execution mode on the first search error; the source, reference, batch and
      /// library loops then stop, and the final result setup is skipped.
      /// </summary>
      private bool hasTouchError;

      /// <summary>
      /// EqualCorrelation compares against this field because a Predicate takes only one argument;
      /// UpdateRanksFast sets it to the lowest entry before each FindAll and RemoveAll.
      /// </summary>
      private CorrelationInfo currentCorrelationInfo; //Used when sorting lists

      /// <summary>
      /// Library names joined with the culture's list separator, copied into the LibrariesSearched
      /// column.
      /// </summary>
      private string searchedLibraries = "";


      /// <summary>
      /// The two collections are created once and cleared at the start of each run, so one instance
      /// can run several searches in turn.
      /// </summary>
      public PESearchTransform()
      {
         searchErrorEntries = new ArrayList();
         resultsLists = new Dictionary<int, List<CorrelationInfo>>();
      }

      private string GetLString(ResIds resId)
      {
         // Needs processDisplay, so it only works after a run method has set it.
         return (processDisplay.ProcessPlugin as PESearchProcessPlugin).GetLString(resId);
      }

      /// <summary>
      /// Runs the whole search with no progress or error reporting to the display: it resets state,
      /// adds best-hit rows for the sources and searches all libraries, trimming hits after every
      /// batch. Errors are still gathered in searchErrorEntries but are not posted.
      /// </summary>
      public void RunSearchNoUI(object args)
      {
         try
         {
            this.parameters = args as PESearchParameters;
            processDisplay = parameters.display;
            bestHitsTable = parameters.results.Tables["SearchBestHits"];
            detailsTable = parameters.results.Tables["SearchDetails"];
            searchErrorEntries.Clear();
            resultsLists.Clear();
            searchedLibraries = "";
            // Cleared so the native search starts this run without a cached source object.
            this.processedSourceData = null;

            // Set here because the batch loop requests references through it; doProgressCallback
            // is not set, since this path sends no progress steps.
            getLatestReferenceCallback = new SendOrPostCallback(processDisplay.GetLatestReference);

            int UPDATE_SEARCH_INDEX = 0;
            int UPDATE_SEARCH_TOTAL = MaxSearchProgressSteps;
            int UPDATE_SEARCH_STEP = 1;
            int SEARCH_FLAGS = 0;
            if (parameters.bSeparateThread)
            {
               SEARCH_FLAGS = 1; // Standard (separate) threading
            }
            // The library and batch loops run only while IsProcessing is true and IsCancelled is
            // false; the finally block resets it even when the search throws.
            processDisplay.IsProcessing = true;

            graphID = processDisplay.ProcessPlugin.HostApplication.ActivePlugin.ID;
            string searchID2 = Guid.NewGuid().ToString();
            // Filled by InitializeWithSource with SearchID to source dataset pointer; the capacity
            // matches the number of sources.
            Dictionary<int, IntPtr> sourceData = new Dictionary<int, IntPtr>(parameters.sourceDSets.Count);
            if (InitializeWithSource(graphID, ref sourceData, searchID2))
            {
               // Runs only if at least one best-hit row was added, because hits can only be stored
               // under a SearchID.
               SearchLibrariesFastIntermediateDatasetNoUI(sourceData);
            }
         }
         finally
         {
            processDisplay.IsProcessing = false;
         }
      }

      /// <summary>
      /// Runs the search with display feedback. Every display call goes through SynchContext: Send
      /// for starting progress and fetching references, and Post for selection, errors and the end
      /// of progress.
      /// </summary>
      public void RunSearch(object args)
      {
         try
         {
            this.parameters = args as PESearchParameters;
            processDisplay = parameters.display;
            bestHitsTable = parameters.results.Tables["SearchBestHits"];
            detailsTable = parameters.results.Tables["SearchDetails"];
            searchErrorEntries.Clear();
            resultsLists.Clear();
            searchedLibraries = "";
            this.processedSourceData = null;

            SendOrPostCallback setProgressMode = new SendOrPostCallback(processDisplay.StartProgress);
            SendOrPostCallback addSearchErrorEntries = new SendOrPostCallback(processDisplay.AddError);
            SendOrPostCallback setResultSelection = new SendOrPostCallback(processDisplay.SetResultSelection); //Will highlight referenced element(id) of the first search
            doProgressCallback = new SendOrPostCallback(processDisplay.DoProgressStep);
            getLatestReferenceCallback = new SendOrPostCallback(processDisplay.GetLatestReference);

            int UPDATE_SEARCH_INDEX = 0;
            int UPDATE_SEARCH_TOTAL = MaxSearchProgressSteps;
            int UPDATE_SEARCH_STEP = 1;
            int SEARCH_FLAGS = 0;
            if (parameters.bSeparateThread)
            {
               SEARCH_FLAGS = 1; // Standard (separate) threading
            }

            // StartProgress receives index, total, step and flags in this order. The total is the
            // sum of all libraries' reference counts, and flags is 1 for a separate-thread search
            // and 0 otherwise.
            int[] searchParams = { UPDATE_SEARCH_INDEX, UPDATE_SEARCH_TOTAL, UPDATE_SEARCH_STEP, SEARCH_FLAGS };
            // Send waits for the display, so progress mode is set before any progress step
            // arrives.
            processDisplay.SynchContext.Send(setProgressMode, searchParams);
            graphID = processDisplay.ProcessPlugin.HostApplication.ActivePlugin.ID;
            string searchID2 = Guid.NewGuid().ToString();
            Dictionary<int, IntPtr> sourceData = new Dictionary<int, IntPtr>(parameters.sourceDSets.Count);

            if (InitializeWithSource(graphID, ref sourceData, searchID2))
            {
               // The first SearchID in dictionary enumeration order is posted so the display can
               // select that source's result.
               var enumerate = sourceData.GetEnumerator();
               if (enumerate.MoveNext())
               {
                  int key = enumerate.Current.Key;
                  processDisplay.SynchContext.Post(setResultSelection, key);
               }
               SearchLibrariesFast(sourceData);
            }
            if (searchErrorEntries.Count > 0)
            {
               processDisplay.SynchContext.Post(addSearchErrorEntries, searchErrorEntries);
            }
         }
         finally
         {
            // The finally block ends progress even after an exception; EndProgress receives
            // whether errors were collected and whether the search ran on a separate thread.
            bool searchErrorsExists = searchErrorEntries.Count > 0;
            SendOrPostCallback endProgress = new SendOrPostCallback(processDisplay.EndProgress);
            processDisplay.SynchContext.Post(endProgress, new bool[] { searchErrorsExists, parameters.bSeparateThread });
         }
      }


      /// <summary>
      /// Adds one best-hit row per source dataset and maps the SearchID the table assigns to that
      /// dataset's pointer, starting an empty hit list for it. Returns true once any row is added;
      /// an exception ends the loop quietly and keeps the rows and mappings made before it.
      /// </summary>
      private bool InitializeWithSource(string graphID, ref Dictionary<int, IntPtr> sourceData, string searchID2)
      {
         bool success = false;
         try
         {
            for (int i = 0; i < parameters.sourceDSets.Count; i++)
            {
               PESearchThreadDataset ds = parameters.sourceDSets[i];

               DataRow myDataRow;
               myDataRow = bestHitsTable.NewRow();
               myDataRow["Name(ID)"] = ds.displayName;
               myDataRow["Operand"] = ds.datasetID;
               myDataRow["GraphID"] = graphID;
               myDataRow["Description"] = ds.description;
               myDataRow["SearchID2"] = searchID2;
               myDataRow[SearchSourceIDs.ProcessChainID] = parameters.ProcessChainID;
               myDataRow[SearchSourceIDs.ProcessChainRunID] = parameters.ProcessChainRunID;
               myDataRow[SearchSourceIDs.ExecutionOrder] = parameters.ProcessChainStepIndex;
               myDataRow[SearchSourceIDs.ExecutionSummary] = parameters.ExecutionSummary;
               myDataRow["StepVisibilityFlag"] = parameters.StepVisibilityFlag;

               // Flags records how the range was chosen: 0 for overlap, 1 for one start–end range,
               // 2 for region search. The label here leaves out blank regions; UpdateBestHits
               // rewrites it with them once a hit exists.
               if (parameters.regionSearchParameters == null)
               {
                  if (parameters.useOverlap)
                  {
                     myDataRow["SearchRange"] = GetLString(ResIds.IDS_RANGE_OVERLAP);
                     myDataRow["RangeDoubleArray"] = DBNull.Value;
                     myDataRow["Flags"] = 0;
                  }
                  else
                  {
                     // For example, rangeStart 400 and rangeEnd 4000 store [400, 4000] and a
                     // single formatted pair as the label.
                     double[] startToEnd = new double[2] { parameters.rangeStart, parameters.rangeEnd };
                     myDataRow["RangeDoubleArray"] = startToEnd;
                     myDataRow["SearchRange"] = RangesLabel(startToEnd);
                     myDataRow["Flags"] = 1;
                  }
               }
               else
               {
                  int nRegions = parameters.regionSearchParameters.SearchRegions.Length;
                  // With no regions, RangeDoubleArray keeps the new row's default value.
                  if (nRegions > 0)
                  {
                     double[] regionRanges = new double[nRegions];
                     // Copying element by element stores an array separate from the one held in
                     // parameters.
                     for (int j = 0; j < nRegions; j++) regionRanges[j] = parameters.regionSearchParameters.SearchRegions[j];
                     myDataRow["RangeDoubleArray"] = regionRanges;
                  }
                  myDataRow["SearchRange"] = RangesLabel(parameters.regionSearchParameters.SearchRegions);
                  myDataRow["Flags"] = 2;
               }

               bestHitsTable.Rows.Add(myDataRow);

               // SearchID is read only after Rows.Add, so its value comes from the table; that
               // value then keys both sourceData and resultsLists.
               int searchID = (int)myDataRow["SearchID"];
               sourceData[searchID] = ds.dsUnk;
               resultsLists[searchID] = new List<CorrelationInfo>();
               success = true;
            }
         }
         catch (Exception)
         {
         }
         return success;
      }

      /// <summary>
      /// Returns the Comment of the first history record, or an empty string when there are no
      /// records or the first is null.
      /// </summary>
      internal static string GetSpectrumDescription(IDSet2C1I spectrum)
      {
         string description = string.Empty;
         object records = null;
         spectrum.GetHistoryRecords(ref records);
         IHistoryRecords historyRecords = records as IHistoryRecords;
         if (historyRecords != null && historyRecords.Count > 0)
         {
            IHistoryRecord infoRecord = historyRecords.Item(0);
            if (infoRecord != null)
            {
               description = infoRecord.Comment;
            }
         }
         return description;
      }

      /// <summary>
      /// Sum of ReferenceCount over all selected libraries, for example 300 + 700 = 1000; it is
      /// both the progress total and the basis of the batch size.
      /// </summary>
      private int MaxSearchProgressSteps { get { int steps = 0; foreach (MSInterfaces.IMSLibrary library in parameters.libraries) {steps += library.ReferenceCount; } return steps; } }

      /// <summary>
      /// Scores one source against one reference with the same range settings as
      /// GetSearchCorrelationFast. The result starts as DsInvalid, so an exception returns that
      /// code and leaves correlation unchanged.
      /// </summary>
      private int GetSearchCorrelation(IntPtr source, IntPtr reference, ref double correlation)
      {
         int error = SearchErrorCode.DsInvalid;
         try
         {
            bool useOverlap = parameters.useOverlap;
            double rangeStart = parameters.rangeStart;
            double rangeEnd = parameters.rangeEnd;
            double[] blankRegions = null;

            // Region search settings replace the plain range and overlap settings when present.
            if (parameters.regionSearchParameters != null)
            {
               useOverlap = parameters.regionSearchParameters.UseOverlap;
               rangeStart = parameters.regionSearchParameters.RangeStart;
               rangeEnd = parameters.regionSearchParameters.RangeEnd;
               blankRegions = parameters.regionSearchParameters.BlankRegions;
            }
            else
            {
               blankRegions = parameters.blankRegions;
            }

            // Only the low 16 bits of the native return value are kept as the error code.
            error = EuclideanSearch(source, reference, useOverlap, rangeStart, rangeEnd, blankRegions, ref correlation) & 0xffff; // TMR-535894
         }
         catch (Exception)
         {
         }
         return error;
      }

      /// <summary>
      /// Orders hits by ascending correlation, so after sorting the best hit is last. A difference
      /// within corrResolution counts as equal. A difference larger than corrResolution puts corr1
      /// after corr2, and any other difference puts it before.
      /// </summary>
      private int SearchCorrelation(CorrelationInfo corr1, CorrelationInfo corr2)
      {
         double diff = corr1.correlation - corr2.correlation;
         if (diff > CorrelationInfo.corrResolution)
         {
            return 1;
         }
         if (Math.Abs(diff) < CorrelationInfo.corrResolution)
         {
            return 0;
         }
         return -1;
      }

      /// <summary>
      /// Predicate used by UpdateRanksFast; it matches entries that CorrelationInfo's == operator
      /// finds equal to currentCorrelationInfo.
      /// </summary>
      private bool EqualCorrelation(CorrelationInfo corr)
      {
         return corr == currentCorrelationInfo;
      }

      /// <summary>
      /// Deletes the details rows of hits that trimming dropped, finding each one by its hitID and
      /// graphID. A missing row is skipped, and an exception on one hit is swallowed so the
      /// remaining hits are still processed.
      /// </summary>
      private void RemoveOldDetails(List<CorrelationInfo> ranksRemoved)
      {
         if (ranksRemoved != null)
         {
            // The key array is reused: index 1 holds graphID for every lookup, and index 0 is
            // overwritten for each hit.
            object[] keys = new object[2];
            keys[1] = graphID;
            foreach (CorrelationInfo rank in ranksRemoved)
            {
               try
               {
                  keys[0] = rank.hitID;
                  DataRow row = detailsTable.Rows.Find(keys);
                  if (row != null)
                  {
                     detailsTable.Rows.Remove(row);
                  }
               }
               catch (Exception)
               {
               }
            }
         }
      }

      /// <summary>
      /// Fills and adds a details row that the caller created with NewRow, so the caller can read
      /// its RowID first. The correlation is written as text with six significant digits, so
      /// 0.987654321 becomes "0.987654". Library fields come from the library's definition, and any
      /// failure is swallowed.
      /// </summary>
      private void AddDetails(int searchID, double correlation, string referenceAlias, string referenceDescription, string referenceID, MSInterfaces.IMSLibrary library, DataRow rowDetails)
      {
         try
         {
            rowDetails["SearchID"] = searchID;
            rowDetails["GraphID"] = graphID;
            rowDetails["HitCorrelation"] = correlation.ToString("G6");
            rowDetails["HitDescription"] = referenceDescription;
            rowDetails["HitSpectrumID"] = referenceAlias;
            rowDetails["LibraryDescription"] = library.LibraryDefinition["Description"];
            rowDetails["LibraryName"] = library.LibraryDefinition["Name"];
            rowDetails["LibraryPath"] = library.LibraryDefinition["Path"];
            rowDetails["LibraryType"] = library.LibraryDefinition["LibraryType"];
            rowDetails["ReferenceID"] = referenceID;
            rowDetails["LibraryID"] = library.LibraryDefinition["ID"];
            detailsTable.Rows.Add(rowDetails);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Copies the hit columns of the details row with RowID detailsBestHitID into the best-hit
      /// row of searchID, together with the current LibrariesSearched text. Nothing changes unless
      /// both rows are found.
      /// </summary>
      private void UpdateBestHits(int searchID, int detailsBestHitID)
      {
         try
         {
            object[] detailsKeys = new object[] { detailsBestHitID, graphID };
            DataRow detailsBestHitRow = detailsTable.Rows.Find(detailsKeys);
            object[] bestKeys = new object[] { searchID, graphID };
            DataRow bestHitsRow = bestHitsTable.Rows.Find(bestKeys);
            if (detailsBestHitRow != null && bestHitsRow != null)
            {
               bestHitsRow["RowID"] = detailsBestHitRow["RowID"];
               bestHitsRow["HitCorrelation"] = detailsBestHitRow["HitCorrelation"];
               bestHitsRow["HitDescription"] = detailsBestHitRow["HitDescription"];
               bestHitsRow["HitSpectrumID"] = detailsBestHitRow["HitSpectrumID"];
               bestHitsRow["LibrariesSearched"] = searchedLibraries;
               bestHitsRow["LibraryDescription"] = detailsBestHitRow["LibraryDescription"];
               bestHitsRow["LibraryName"] = detailsBestHitRow["LibraryName"];
               bestHitsRow["LibraryPath"] = detailsBestHitRow["LibraryPath"];
               bestHitsRow["LibraryType"] = detailsBestHitRow["LibraryType"];
               bestHitsRow["ReferenceID"] = detailsBestHitRow["ReferenceID"];
               bestHitsRow["LibraryID"] = detailsBestHitRow["LibraryID"];

               // Unlike InitializeWithSource, the overlap and single-range labels here include
               // blank regions through the BlankRegions helpers; region search keeps the plain
               // region label. Flags keep the same meaning.
               if (parameters.regionSearchParameters == null)
               {
                  if (parameters.useOverlap)
                  {
                     bestHitsRow["SearchRange"] = BlankRegionsOverlapLabel(parameters.blankRegions);
                     bestHitsRow["RangeDoubleArray"] = DBNull.Value;
                     bestHitsRow["Flags"] = 0;
                  }
                  else
                  {
                     double[] startToEnd = new double[2] { parameters.rangeStart, parameters.rangeEnd };
                     bestHitsRow["RangeDoubleArray"] = startToEnd;
                     bestHitsRow["SearchRange"] = BlankRegionsRangesLabel(startToEnd, parameters.blankRegions);
                     bestHitsRow["Flags"] = 1;
                  }
               }
               else
               {
                  int nRegions = parameters.regionSearchParameters.SearchRegions.Length;
                  if (nRegions > 0)
                  {
                     double[] regionRanges = new double[nRegions];
                     for (int j = 0; j < nRegions; j++) regionRanges[j] = parameters.regionSearchParameters.SearchRegions[j];
                     bestHitsRow["RangeDoubleArray"] = regionRanges;
                  }
                  bestHitsRow["SearchRange"] = RangesLabel(parameters.regionSearchParameters.SearchRegions);
                  bestHitsRow["Flags"] = 2;
               }
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Appends the library's name to searchedLibraries. It is called at the start of each
      /// library's search, so a library stopped part way through is still listed. With a comma as
      /// list separator, two libraries read "LibA, LibB".
      /// </summary>
      private void UpdateLibrariesSearched(MSInterfaces.IMSLibrary library)
      {
         try
         {
            string libraryName = library.LibraryDefinition["Name"].ToString();
            string listSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator + " ";
            if (searchedLibraries.Length == 0)
            {
               searchedLibraries = libraryName;
            }
            else
            {
               searchedLibraries += listSeparator;
               searchedLibraries += libraryName;
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Writes only the LibrariesSearched column of the best-hit row for searchID; a missing row
      /// is ignored.
      /// </summary>
      private void UpdateBestHitsLibrariesSearched(int searchID)
      {
         try
         {
            object[] keys = new object[] { searchID, graphID };
            DataRow bestHitsRow = bestHitsTable.Rows.Find(keys);
            if (bestHitsRow != null)
            {
               bestHitsRow["LibrariesSearched"] = searchedLibraries;
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Searches each library in turn while the run is live. It then trims the hits once more,
      /// fills correlationValues when not on a separate thread, and refreshes the live results grid
      /// directly rather than through SynchContext.
      /// </summary>
      private void SearchLibrariesFastIntermediateDatasetNoUI(Dictionary<int, IntPtr> sourceData)
      {
         try
         {
            int nSteps = MaxSearchProgressSteps;
            int progressCount = 0; // Only used to track number of reference spectra for progress display
            // progressUpdate is the batch size in references: 10% of the total, rounded, and at
            // least 1. Values from 100 to 1000 become 100, and larger ones become 1% of the total.
            // Totals of 3, 500, 5000 and 50000 give 1, 50, 100 and 500.
            int progressUpdate = (int)(nSteps * 0.10 + 0.5); // 10% points increaments
            if (progressUpdate <= 0) progressUpdate = 1;
            else if (progressUpdate >= 100)
            {
               if (progressUpdate <= 1000) progressUpdate = 100;
               else progressUpdate = (int)(nSteps * 0.01 + 0.5); // 1% increments for large libraries
            }

            for (int libraryIndex = 0; libraryIndex < parameters.libraries.Count; libraryIndex++)
            {
               // A cancel or the end of processing skips the remaining libraries but not the
               // result setup after the loop.
               if (processDisplay.IsProcessing && !processDisplay.IsCancelled)
               {
                  MSInterfaces.IMSLibrary library = parameters.libraries[libraryIndex];
                  RegionSearchParameters regionSearchParameters = this.parameters.regionSearchParameters;
                  SearchLibraryFastIntermediateDatasetNoUI(library, sourceData, regionSearchParameters, progressUpdate, ref progressCount);
               }
            }
            // Any selected library triggers the setup, even when the search was cancelled part
            // way.
            int searchesDone = parameters.libraries.Count;
            if (searchesDone > 0)
            {
               SetupCachedResults();
               if (!parameters.bSeparateThread)
               {
                  correlationValues = new double[resultsLists.Count];
                  int i = 0;
                  foreach (var resultsList in resultsLists)
                  {
                     var list = resultsList.Value;
                     // A spectrum with no hit keeps 0.
                     correlationValues[i++] = list.Count > 0 ? list[list.Count - 1].correlation : 0;
                  }
               }
               processDisplay.UpdateLiveDisplayResultsGrid(true);
            }
         }
         catch (Exception)
         {
         }
      }





      /// <summary>
      /// Scores one library against all sources in batches of up to progressUpdate references. Each
      /// successful score goes into resultsLists, and each failed pair or null reference is
      /// recorded as an error. The hit lists are trimmed after every batch.
      /// </summary>
      private void SearchLibraryFastIntermediateDatasetNoUI(MSInterfaces.IMSLibrary library, Dictionary<int, IntPtr> sourceData, RegionSearchParameters regionSearchParameters, int progressUpdate, ref int progressCount)
      {
         DateTime start = DateTime.Now;
         try
         {
            int searchError = 0;

            UpdateLibrariesSearched(library);
            int count = library.ReferenceCount;
            int sourceCount = sourceData.Keys.Count;
            // The array is filled in dictionary enumeration order, the same order the result loop
            // walks sourceData, so result positions line up with SearchIDs.
            IntPtr[] sourceDataArray = new IntPtr[sourceCount];
            int j = 0;
            int referencesInBatch = 0;
            foreach (var kvp in sourceData)
            {
               sourceDataArray[j++] = kvp.Value;
            }
            for (int i = 0; i < count && processDisplay.IsProcessing && !processDisplay.IsCancelled; )
            {
               int requestStartPosition = i;
               // The request range is inclusive: with 250 references and batches of 100, the
               // ranges are 0–99, 100–199 and 200–249.
               int requestEndPosition = Math.Min(i + progressUpdate, count) - 1;
               var synch = new LibraryComSynch(library, requestStartPosition, requestEndPosition, true);
               // Send waits until GetLatestReference has filled synch's dsUnk, alias, description
               // and referenceID arrays for the range.
               processDisplay.SynchContext.Send(getLatestReferenceCallback, synch);
               {
                  referencesInBatch = synch.dsUnk.GetLength(0);
                  int cReferences = 0;
                  for (j = 0; j < referencesInBatch; ++j)
                  {
                     if (synch.dsUnk[j] != IntPtr.Zero) ++cReferences;
                  }
                  IntPtr[] references;
                  // Null dataset pointers are left out of the array given to the native search, so
                  // its results cover only the non-null references.
                  if (cReferences < referencesInBatch)
                  {
                     references = new IntPtr[cReferences];
                     int k = 0;
                     for (j = 0; j < referencesInBatch; ++j)
                     {
                        if (synch.dsUnk[j] != IntPtr.Zero) references[k++] = synch.dsUnk[j];
                     }
                  }
                  else references = synch.dsUnk;

                  double[] correlation = null;
                  int[] errors = null;
                  GetSearchCorrelationFast(sourceDataArray, references, ref correlation, ref errors);
                  int corrIndex = 0;
                  // Results are read reference by reference, with one entry per source. With two
                  // sources and references r0, null, r2, the entries are r0/s0, r0/s1, r2/s0,
                  // r2/s1, and the null reference gets a single error entry for all spectra
                  // instead.
                  for (j = 0; j < referencesInBatch; ++j)
                  {
                     if (synch.dsUnk[j] != IntPtr.Zero)
                     {
                        foreach (var kvp in sourceData)
                        {
                           if (errors[corrIndex] == 0)
                           {
                              AddToRanksCache(library, kvp.Key, synch.alias[j], synch.description[j], synch.referenceID[j], correlation[corrIndex]);
                           }
                           else
                           {
                              object[] keys = new object[2];
                              keys[0] = kvp.Key;
                              keys[1] = graphID;
                              string source = bestHitsTable.Rows.Find(keys)["Name(ID)"].ToString();
                              // i is the batch start, so i + j is the reference's index in the
                              // whole library.
                              string reference = library.ReferenceName(i + j);
                              string libName = library.LibraryDefinition["Name"].ToString();
                              SearchErrorEntry entry = new SearchErrorEntry(source, reference, libName, errors[corrIndex]);
                              searchErrorEntries.Add(entry);
                           }
                           ++corrIndex;
                        }
                     }
                     else
                     {
                        string source = GetLString(ResIds.IDS_ALL_SPECTRA);
                        string reference = library.ReferenceName(i + j);
                        string libName = library.LibraryDefinition["Name"].ToString();
                        searchError = SearchErrorCode.InvalidReference;
                        SearchErrorEntry entry = new SearchErrorEntry(source, reference, libName, searchError);
                        searchErrorEntries.Add(entry);
                     }
                  }
                  progressCount = progressCount + referencesInBatch;
                  // i advances by the number of references actually returned, not by the number
                  // requested.
                  i += referencesInBatch;
                  // Trimming after every batch keeps each hit list near hitsToKeep entries while a
                  // large library is scanned.
                  SetupCachedResults();
                  // Disposed per batch, once its arrays have been read.
                  synch.Dispose();
               }
            }
            // referencesInBatch is still 0 if no batch ran or the last batch returned nothing. In
            // that case one InvalidReference error for all spectra is recorded against the
            // library's first reference name.
            if (referencesInBatch == 0)
            {
               string source = GetLString(ResIds.IDS_ALL_SPECTRA);
               string reference = library.ReferenceName(0);
               string libName = library.LibraryDefinition["Name"].ToString();
               searchError = SearchErrorCode.InvalidReference;
               SearchErrorEntry entry = new SearchErrorEntry(source, reference, libName, searchError);
               searchErrorEntries.Add(entry);
            }
         }
         catch (Exception)
         {
         }
         DateTime finished = DateTime.Now;
         // Debug.WriteLine is compiled only into debug builds; the timing covers the whole
         // library, including error handling.
         System.Diagnostics.Debug.WriteLine("Elapsed search time for library was " + (finished - start).TotalSeconds.ToString() +
            " for " + library.ReferenceCount.ToString() + " references");
      }

      /// <summary>
      /// Same library loop as the no-UI path, but in touch execution it stops after the first
      /// library that sets hasTouchError. It then skips the result setup and the final progress
      /// post.
      /// </summary>
      private void SearchLibrariesFast(Dictionary<int, IntPtr> sourceData)
      {
         try
         {
            int nSteps = MaxSearchProgressSteps;
            int progressCount = 0; // Only used to track number of reference spectra for progress display
            int progressUpdate = (int)(nSteps * 0.10 + 0.5); // 10% points increaments
            if (progressUpdate <= 0) progressUpdate = 1;
            else if (progressUpdate >= 100)
            {
               if (progressUpdate <= 1000) progressUpdate = 100;
               else progressUpdate = (int)(nSteps * 0.01 + 0.5); // 1% increments for large libraries
            }

            for (int libraryIndex = 0; libraryIndex < parameters.libraries.Count; libraryIndex++)
            {
               if (processDisplay.IsProcessing && !processDisplay.IsCancelled)
               {
                  MSInterfaces.IMSLibrary library = parameters.libraries[libraryIndex];
                  RegionSearchParameters regionSearchParameters = this.parameters.regionSearchParameters;
                  SearchLibraryFast(library, sourceData, regionSearchParameters, progressUpdate, ref progressCount);
                  if (PEExecutionEnvironment.TouchExecution && hasTouchError) break;
               }
            }
            if (!hasTouchError || !PEExecutionEnvironment.TouchExecution)
            {
               int searchesDone = parameters.libraries.Count;
               if (searchesDone > 0)
               {
                  SetupCachedResults();
                  if (!parameters.bSeparateThread)
                  {
                     correlationValues = new double[resultsLists.Count];
                     int i = 0;
                     foreach (var resultsList in resultsLists)
                     {
                        var list = resultsList.Value;
                        correlationValues[i++] = list.Count > 0 ? list[list.Count - 1].correlation : 0;
                     }
                  }
                  processDisplay.SynchContext.Post(doProgressCallback, progressUpdate); //last spectrum progesss (inthis case, window updates)
               }
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Same batch scoring as SearchLibraryFastIntermediateDatasetNoUI, with two differences. Each
      /// batch sends a progress step for the references it returned instead of trimming, so all
      /// hits stay in resultsLists until SearchLibrariesFast sets them up. In touch execution, the
      /// first error ends both the batch and the library.
      /// </summary>
      private void SearchLibraryFast(MSInterfaces.IMSLibrary library,Dictionary<int, IntPtr> sourceData, RegionSearchParameters regionSearchParameters, int progressUpdate, ref int progressCount)
      {
         DateTime start = DateTime.Now;
         try
         {
            int searchError = 0;

            UpdateLibrariesSearched(library);
            int count = library.ReferenceCount;
            int sourceCount = sourceData.Keys.Count;
            IntPtr[] sourceDataArray = new IntPtr[sourceCount];
            int j = 0;
            int referencesInBatch = 0;
            foreach(var kvp in sourceData)
            {
               sourceDataArray[j++] = kvp.Value;
            }
            for (int i = 0; i < count && processDisplay.IsProcessing && !processDisplay.IsCancelled; )
            {
               int requestStartPosition = i;
               int requestEndPosition = Math.Min(i + progressUpdate, count) - 1;
               var synch = new LibraryComSynch(library, requestStartPosition, requestEndPosition, true);
               processDisplay.SynchContext.Send(getLatestReferenceCallback, synch);
               {
                  referencesInBatch = synch.dsUnk.GetLength(0);
                  int cReferences = 0;
                  for (j = 0; j < referencesInBatch; ++j)
                  {
                     if (synch.dsUnk[j] != IntPtr.Zero) ++cReferences;
                  }
                  IntPtr[] references;
                  if (cReferences < referencesInBatch)
                  {
                     references = new IntPtr[cReferences];
                     int k = 0;
                     for (j = 0; j < referencesInBatch; ++j)
                     {
                        if (synch.dsUnk[j] != IntPtr.Zero) references[k++] = synch.dsUnk[j];
                     }
                  }
                  else references = synch.dsUnk;

                  double[] correlation = null;
                  int[] errors = null;
                  GetSearchCorrelationFast(sourceDataArray, references, ref correlation, ref errors);
                  int corrIndex = 0;
                  for (j = 0; j < referencesInBatch; ++j)
                  {
                     if (synch.dsUnk[j] != IntPtr.Zero)
                     {
                        foreach(var kvp in sourceData)
                        {
                           if (errors[corrIndex] == 0)
                           {
                              AddToRanksCache(library, kvp.Key, synch.alias[j], synch.description[j], synch.referenceID[j], correlation[corrIndex]);
                           }
                           else
                           {
                              object[] keys = new object[2];
                              keys[0] = kvp.Key;
                              keys[1] = graphID;
                              string source = bestHitsTable.Rows.Find(keys)["Name(ID)"].ToString();
                              string reference = library.ReferenceName(i + j);
                              string libName = library.LibraryDefinition["Name"].ToString();
                              SearchErrorEntry entry = new SearchErrorEntry(source, reference, libName, errors[corrIndex]);
                              searchErrorEntries.Add(entry);
                              if (PEExecutionEnvironment.TouchExecution)
                              {
                                 hasTouchError = true;
                                 // Leaving the source loop here skips the remaining sources of
                                 // this reference; the check after the else branch then leaves the
                                 // reference loop.
                                 break;
                              }
                           }
                           ++corrIndex;
                        }
                     }
                     else
                     {
                        string source = GetLString(ResIds.IDS_ALL_SPECTRA);
                        string reference = library.ReferenceName(i + j);
                        string libName = library.LibraryDefinition["Name"].ToString();
                        searchError = SearchErrorCode.InvalidReference;
                        SearchErrorEntry entry = new SearchErrorEntry(source, reference, libName, searchError);
                        searchErrorEntries.Add(entry);
                        if (PEExecutionEnvironment.TouchExecution)
                        {
                           hasTouchError = true;
                           break;
                        }
                     }
                     if (PEExecutionEnvironment.TouchExecution && hasTouchError) break;
                  }
                  // This check runs before the progress step, so the current batch's synch object is
                  // disposed here on this path.
                  if (PEExecutionEnvironment.TouchExecution && hasTouchError)
                  {
                     synch.Dispose();
                     break;
                  }
                  // Reached only when no touch error stopped the batch, so progress counts
                  // finished batches only.
                  progressCount = progressCount + referencesInBatch;
                  i += referencesInBatch;
                  // Send waits for the display to take the step before the next batch is
                  // requested.
                  processDisplay.SynchContext.Send(doProgressCallback, referencesInBatch);
                  synch.Dispose();
               }
            }
            if (referencesInBatch == 0)
            {
               string source = GetLString(ResIds.IDS_ALL_SPECTRA);
               string reference = library.ReferenceName(0);
               string libName = library.LibraryDefinition["Name"].ToString();
               searchError = SearchErrorCode.InvalidReference;
               SearchErrorEntry entry = new SearchErrorEntry(source, reference, libName, searchError);
               searchErrorEntries.Add(entry);
               if (PEExecutionEnvironment.TouchExecution)
               {
                  hasTouchError = true;
               }
            }
         }
         catch (Exception)
         {
         }
         DateTime finished = DateTime.Now;
         System.Diagnostics.Debug.WriteLine("Elapsed search time for library was " + (finished - start).TotalSeconds.ToString() +
            " for " + library.ReferenceCount.ToString() + " references");
      }

      /// <summary>
      /// Appends an unwritten hit to the list of searchID. Its row key is negative (-1 for an empty
      /// list, -2 when one entry exists), which SetupCachedResults reads as having no details row
      /// yet. A missing searchID throws, and the hit is dropped quietly.
      /// </summary>
      private void AddToRanksCache(MSInterfaces.IMSLibrary library, int searchID, string referenceAlias, string referenceDescription, string referenceID, double correlation)
      {
         try
         {
            List<CorrelationInfo> detailsList = resultsLists[searchID];
            int rowKey = (detailsList.Count + 1) * -1;
            EuclidianSearchInfo searchInfo = new EuclidianSearchInfo(library, referenceAlias, referenceDescription, referenceID);
            CorrelationInfo corrinfo = new CorrelationInfo(correlation, rowKey, searchInfo);
            detailsList.Add(corrinfo);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Sorts ranks in ascending order and drops the lowest entries while more than hitsToKeep
      /// remain. Each drop removes every entry equal under == to the current lowest, and only if at
      /// least hitsToKeep would be left, so trimming never takes the list below hitsToKeep. Dropped
      /// entries go to removedRanks.
      /// </summary>
      private void UpdateRanksFast(List<CorrelationInfo> ranks, List<CorrelationInfo> removedRanks)
      {
         ranks.Sort(new Comparison<CorrelationInfo>(SearchCorrelation));
         bool doTrim = (ranks.Count > parameters.hitsToKeep);
         // The lowest hit is removed, one at a time, until hitsToKeep hits are left.
         while (doTrim)
         {
            CorrelationInfo lowestCorrelation = ranks[0];
            currentCorrelationInfo = lowestCorrelation;
            List<CorrelationInfo> equalToLowest = ranks.FindAll(new Predicate<CorrelationInfo>(EqualCorrelation));
            // With hitsToKeep 3 and untied correlations 0.5, 0.6, 0.7, 0.8, 0.9, first 0.5 and
            // then 0.6 are removed; removing 0.7 would leave only two, so the loop stops with
            // three.
            if ((ranks.Count - equalToLowest.Count) >= parameters.hitsToKeep)
            {
               ranks.RemoveAll(new Predicate<CorrelationInfo>(EqualCorrelation));
               removedRanks.AddRange(equalToLowest);
            }
            else
            {
               doTrim = false;
            }
         }
      }

      /// <summary>
      /// For every source, trims its hits and deletes the details rows of trimmed hits. It then
      /// writes a details row for each hit still marked with a negative hitID and points the
      /// best-hit row at the last, highest entry. Hits already written keep their rows, so calling
      /// this after every batch adds only the new ones.
      /// </summary>
      private void SetupCachedResults()
      {
         try
         {
            var enumerator = resultsLists.GetEnumerator();
            while (enumerator.MoveNext())
            {
               var kvp = enumerator.Current;
               int searchID = kvp.Key;
               List<CorrelationInfo> ranks = enumerator.Current.Value;
               List<CorrelationInfo> removedRowKeys = new List<CorrelationInfo>();
               UpdateRanksFast(ranks, removedRowKeys);
               RemoveOldDetails(removedRowKeys);
               for (int i = 0; i < ranks.Count; i++)
               {
                  if (ranks[i].hitID < 0)
                  {
                     DataRow rowDetails = detailsTable.NewRow();
                     // RowID is read from the new row before AddDetails adds it, so the hit stores
                     // the key its details row will have.
                     int hitID = (int)rowDetails["RowID"];
                     EuclidianSearchInfo searchInfo = ranks[i].data as EuclidianSearchInfo;
                     AddDetails(searchID, ranks[i].correlation, searchInfo.referenceAlias, searchInfo.referenceDescription, searchInfo.referenceID, searchInfo.library, rowDetails);
                     // The entry is copied, changed and put back at the same index, so the new
                     // hitID is stored in the list even if CorrelationInfo is a value type.
                     CorrelationInfo corrinfo = ranks[i];
                     corrinfo.hitID = hitID;
                     ranks.RemoveAt(i);
                     ranks.Insert(i, corrinfo);
                  }
               }
               // An empty list leaves the best-hit row as InitializeWithSource made it.
               if (ranks.Count > 0)
               {
                  UpdateBestHits(searchID, ranks[ranks.Count - 1].hitID);
               }
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Formats a flat array of start/end pairs with the resource range format, joining pairs with
      /// the culture's list separator and a space, so [400, 1000, 1500, 2000] gives two formatted
      /// pairs. A null or odd-length array throws inside the try, and the method returns an empty
      /// string.
      /// </summary>
      private string RangesLabel(double[] ranges)
      {
         string label = "";
         try
         {
            System.Text.StringBuilder rangesBuilder = new System.Text.StringBuilder();
            string listSeparator = Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator + " ";
            string rangeFormat = GetLString(ResIds.IDS_RANGE_FORMAT);
            for (int j = 0; j < ranges.Length; j += 2)
            {
               // j > 1 is true from the second pair on, so separators go only between pairs.
               if (j > 1)
               {
                  rangesBuilder.Append(listSeparator);
               }
               double rangeStart = ranges[j];
               double rangeEnd = ranges[j + 1];
               string doubleRange = string.Format(rangeFormat, rangeStart, rangeEnd);
               rangesBuilder.Append(doubleRange);
            }
            label = rangesBuilder.ToString();
         }
         catch (Exception)
         {
         }
         return label;
      }

      /// <summary>
      /// Adds the blank-region prefix and label only when blankRegions holds at least one pair. A
      /// null blankRegions throws after the range label is built, and the method then returns an
      /// empty string.
      /// </summary>
      private string BlankRegionsRangesLabel(double[] startToEnd, double[] blankRegions)
      {
         string label = "";
         try
         {
            System.Text.StringBuilder blankRegionsBuilder = new System.Text.StringBuilder();
            blankRegionsBuilder.Append(RangesLabel(startToEnd));
            if (blankRegions.Length > 1)
            {
               blankRegionsBuilder.Append(" ");
               blankRegionsBuilder.Append(GetLString(ResIds.IDS_BLANK_REGIONS_RANGE_PREFIX));
               blankRegionsBuilder.Append(RangesLabel(blankRegions));
            }
            label = blankRegionsBuilder.ToString();
         }
         catch (Exception)
         {
         }
         return label;
      }

      /// <summary>
      /// Works like BlankRegionsRangesLabel, with the overlap text in place of the range label.
      /// </summary>
      private string BlankRegionsOverlapLabel(double[] blankRegions)
      {
         string label = "";
         try
         {
            System.Text.StringBuilder blankRegionsBuilder = new System.Text.StringBuilder();
            blankRegionsBuilder.Append(GetLString(ResIds.IDS_RANGE_OVERLAP));
            if (blankRegions.Length > 1)
            {
               blankRegionsBuilder.Append(" ");
               blankRegionsBuilder.Append(GetLString(ResIds.IDS_BLANK_REGIONS_RANGE_PREFIX));
               blankRegionsBuilder.Append(RangesLabel(blankRegions));
            }
            label = blankRegionsBuilder.ToString();
         }
         catch (Exception)
         {
         }
         return label;
      }

      /// <summary>
      /// Scores all sources against all references in one native call, using the region search
      /// settings when present. The callers read correlation only where the error is 0, so the
      /// catch branch, which leaves correlation as passed in, never supplies scores.
      /// </summary>
      private void GetSearchCorrelationFast(IntPtr[] source, IntPtr[] reference, ref double[] correlation, ref int[] searchError)
      {
         bool useOverlap = parameters.useOverlap;
         double rangeStart = parameters.rangeStart;
         double rangeEnd = parameters.rangeEnd;
         double[] blankRegions = null;

         if (parameters.regionSearchParameters != null)
         {
            useOverlap = parameters.regionSearchParameters.UseOverlap;
            rangeStart = parameters.regionSearchParameters.RangeStart;
            rangeEnd = parameters.regionSearchParameters.RangeEnd;
            blankRegions = parameters.regionSearchParameters.BlankRegions;
         }
         else
         {
            blankRegions = parameters.blankRegions;
         }

         try
         {
            object vtSourceCorr = null;
            object vtSearchError = null;
            // processedSourceData goes in by ref and can be replaced by the native call, so it
            // persists into the next batch.
            EuclideanSearchAll(source, reference, useOverlap, rangeStart, rangeEnd,
               blankRegions, ref vtSourceCorr, ref vtSearchError, ref processedSourceData);
            // If the error result is not an int array, searchError becomes null, the loop below
            // throws, and the catch marks every pair as failed.
            correlation = vtSourceCorr as double[];
            searchError = vtSearchError as int[];
            for (int j = 0; j < searchError.GetLength(0); j++) searchError[j] &= 0xffff; //Tmr 535894: Searching limits, adding datasets during searching
         }
         catch (Exception)
         {
            // If the native call or the result casts fail, every pair gets the error -2.
            searchError = new int[source.Length * reference.Length];
            for (int j = 0; j < searchError.Length; j++) searchError[j] = SearchErrorCode.Unspecified;
         }
      }
   }
}
