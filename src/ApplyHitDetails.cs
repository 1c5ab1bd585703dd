/*
 * Pairs a target graph identifier with the DataRow holding that hit's details, as one small value
 * struct.
 */
using System.Data;

using Dralaren.GarmeNex.Support;
using Dralaren.GarmeNex.MSInterfaces;

namespace Dralaren.GarmeNex.MSSearchProcess
{
  public struct ApplyHitDetails
  {
    public string graphID;
    public DataRow details ;

    public ApplyHitDetails( string target, DataRow details )
    {
      graphID = target ;
      this.details = details ;
    }
  }
}
