/*
 * Turns a table with Include, Start and End columns into a flat array of start and end pairs,
 * sorted by descending Start. It then derives the gaps between neighbouring pairs as blank
 * regions. Until Initialize finds an included row, both arrays are null and the range properties
 * return 0. BlankRegion is a separate start and end pair with a two-decimal text summary.
 */
using System;
using System.Data;

using Dralaren.GarmeNex.Support ;

namespace Dralaren.GarmeNex.MSSearchProcess
{
  [Serializable()]
  internal class BlankRegion
  {
    private double start;  public double Start { get { return start; } set { start = value; } }
    private double end;    public double End   { get { return end;   } set { end = value;   } }

    public BlankRegion( double start, double end )
    {
      this.start = start;
      this.end = end;
    }

    public string ParameterSummary
    {
      get
      {
        string startStr = string.Format( "{0:F2}", start );
        string endStr = string.Format( "{0:F2}", end );
        // For start 1.5 and end 3 this yields "1.50 - 3.00".
        return string.Format( "{0} - {1}", startStr, endStr );
      }
    }

  }
  /// <summary>
  /// This contains region search information and the code to populate it from
  /// a data table
  /// </summary>
  public class RegionSearchParameters
  {
    private double[] blankRegions ;

    public double[] BlankRegions
    { 
      get { return blankRegions ; } 
    }
    /// <summary>
    /// Always false, whatever the table holds.
    /// </summary>
    public bool UseOverlap { get { return false ;} }

    private double[] searchRegions ;

    public RegionSearchParameters()
    {
    }
    
    public void Initialize(DataTable tbRegions)
    {
      // Any exception, such as a missing column or a value that does not parse, is swallowed, so
      // the fields keep whatever was set before the failure.
      try
      {
        if ((tbRegions != null) && (tbRegions.Rows.Count > 0))
        {
          int count = 0;
          for (int i = 0; i < tbRegions.Rows.Count; i++)
          {
            if ((bool)tbRegions.Rows[i]["Include"])
            {
              count++;
            }
          }
          if (count > 0)
          {
            // The regions are stored as start and end pairs, in descending Start order.
            DataRow[] rows = tbRegions.Select("", "Start DESC");
            searchRegions = new double[count*2];
            int iOut = 0;
            // The sort covers every row, so the Include check is repeated here to keep only the
            // rows counted above.
            for (int i = 0; i < rows.Length; i++)
            {
              if ((bool)rows[i]["Include"])
              {
                searchRegions[iOut] = double.Parse(rows[i]["Start"].ToString());
                iOut++;
                searchRegions[iOut] = double.Parse(rows[i]["End"].ToString());
                iOut++;
              }
            }
            // A single included region leaves no gap, so blankRegions stays null.
            blankRegions = null;
            if (count > 1)
            {
              blankRegions = new double[(count-1)*2];
              int iOut2 = 0;
              // Each gap runs from one region's End to the next region's Start: pairs (500,400)
              // and (300,200) give searchRegions [500,400,300,200] and blankRegions [400,300].
              for (int i = 1; i < (searchRegions.Length - 1); i++)
              {
                blankRegions[iOut2] = searchRegions[i];
                iOut2++;
                i++;
                blankRegions[iOut2] = searchRegions[i];
                iOut2++;
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    public double RangeStart
    {
      get
      {
        double val = 0;
        // Index 0 is the Start of the included row with the largest Start.
        if ((searchRegions != null) && (searchRegions.Length > 1))
        {
          val = searchRegions[0];
        }
        return val;
      }
    } // end RangeStart

    public double RangeEnd
    {
      get
      {
        double val = 0;
        // This returns the end of the last included region, or 0 when there are no regions.
        if ((searchRegions != null) && (searchRegions.Length > 1))
        {
          val = searchRegions[(searchRegions.Length-1)];
        }
        return val;
      }
    } // end RangeEnd

    public double[] SearchRegions
    {
      get
      {
        // Returns the internal array itself, so a caller's changes to it show up here.
        return searchRegions;
      }
    } // end Searchregion array
  }
}
