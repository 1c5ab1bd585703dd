using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;


namespace Dralaren.GarmeNex.MSSearchProcess
{
  /// <summary>
  /// The ds unk is held here to minimize the interface works.
  /// </summary>
  public struct PESearchThreadDataset
  {
    public string datasetID ;
    public string displayName ;
    public IntPtr dsUnk ;
    public string description ;

    public PESearchThreadDataset( NamedIDSet2C1I dset )
    {
      // The ID, display name and description are copied out here so that later steps do not need
      // to go back to the dataset object for them.
      datasetID = dset.dataSetId ;
      displayName = dset.DisplayName ;
      description = PESearchTransform.GetSpectrumDescription( dset.Dataset ) ;
      // GetIUnknownForObject adds a COM reference. The Release right after it takes that reference
      // back, so this struct keeps the raw pointer value without owning a reference count.
      dsUnk = System.Runtime.InteropServices.Marshal.GetIUnknownForObject( 
        dset.Dataset ) ;
      System.Runtime.InteropServices.Marshal.Release( dsUnk ) ;
    }

  }

/// <summary>
/// This contains all the parameters for PE Search
/// </summary>
  public class PESearchParameters
  {
    //===================================================
    // Instance Variables
    protected string processChainID = string.Empty ;
    /// <summary>
    /// -1 means the parameters have not been placed in a process chain yet.
    /// </summary>
    protected int processChainStepIndex = -1  ;
    protected string executionSummary = GlobalStrings.LString(
      GlobalStringId.PE_Search_default_summary );
    protected string processChainRunID = string.Empty ;

    //=================================================
    // Public method interfaces 
    public short StepVisibilityFlag
    { get { return stepVisibilityFlags ; } }
		// The identifier for process chain association
		public string ProcessChainID
		{
			get { return processChainID ; }
			set { processChainID = value ; }
		}

    // This is the index of the parameters within the process chain
    public int ProcessChainStepIndex
    {
      get { return processChainStepIndex ; }
      set { processChainStepIndex = value ; }
    }

    // A per-transform/per-run sumamry of what the transform did.
    // This is set after the transform has been run.
    public string ExecutionSummary
    {
      get { return executionSummary ; }
      set { executionSummary = value ; }
    }

    // This is the mechanism that ties the paramters to the 
    // corresponding results created by the transform when this
    // parameters were used.
    public string ProcessChainRunID
    {
      get { return processChainRunID ; }
      set { processChainRunID = value ; }
    }

    private PESearchParameters()
    {}

    public PESearchParameters( List<NamedIDSet2C1I> source, TransformParameters transformParameters,
      List<IMSLibrary> libraries,  PESearchProcessDisplay display, 
      RegionSearchParameters regionSearchParameters, 
      System.Data.DataSet results, bool bSeparateThread, 
      string processChainID,  string processChainRunID, int processChainStepIndex, 
      string executionSummary , short stepVisibilityFlags )
    {
      // Each source dataset becomes one PESearchThreadDataset, kept in the same order as the
      // source list.
      sourceDSets = new List<PESearchThreadDataset>( source.Count );
      foreach ( NamedIDSet2C1I dset in source )
      {
        sourceDSets.Add( new PESearchThreadDataset( dset ) );
      }
      
      // These casts are the Parameter's explicit conversions. A missing hit count, flag or range throws here.
      hitsToKeep = (int)transformParameters["DisplayHits"] ;

      useOverlap = (bool)transformParameters["UseOverlap"];
      rangeStart = (double)transformParameters["RangeStart"];
      rangeEnd = (double)transformParameters["RangeEnd"];
      // A null list leaves blankRegions null rather than an empty array.
      ArrayList blankRegionList = (ArrayList)transformParameters[ "BlankRegions" ] ;
      if ( null != blankRegionList )
      {
        // The regions are flattened into pairs, start then end. For example, two regions
        // (3000,2800) and (1800,1700) become {3000, 2800, 1800, 1700}.
        blankRegions = new double[blankRegionList.Count * 2];
        int idx = 0;
        for ( int i = 0; i < blankRegionList.Count; i++ )
        {
          BlankRegion br = (BlankRegion)blankRegionList[i];
          blankRegions[idx++] = br.Start;
          blankRegions[idx++] = br.End;
        }
      }

      this.processChainID = processChainID ;
      this.processChainRunID = processChainRunID ;
      this.processChainStepIndex = processChainStepIndex ;
      this.executionSummary = executionSummary ;

      // The libraries, display, region parameters and results are stored as references, not
      // copied, so the caller shares them with this object.
      this.libraries = libraries ;
      this.display = display; 
      this.regionSearchParameters = regionSearchParameters ;
      this.results = results ;
      this.bSeparateThread = bSeparateThread;

      this.stepVisibilityFlags = stepVisibilityFlags;
    }

    //=================================================
    // Internal Structures and Methods

    private short stepVisibilityFlags ;
    internal List<PESearchThreadDataset> sourceDSets;
    internal List<IMSLibrary> libraries;
    internal PESearchProcessDisplay display;

    internal RegionSearchParameters regionSearchParameters;

    internal System.Data.DataSet results;

    internal bool bSeparateThread;

    internal int hitsToKeep ;

    internal bool useOverlap ;
    internal double rangeStart ;
    internal double rangeEnd ;
    internal double[] blankRegions ;
  }
}
