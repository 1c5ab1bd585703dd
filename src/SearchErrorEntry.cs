/*
 * Records one search failure as the names of its source, reference and library together with an
 * integer error code; the constructor sets all four fields.
 */
using Dralaren.GarmeNex.MSSupport;
using Dralaren.GarmeNex.MSInterfaces;
using Dralaren.GarmeNex.MSProcessBase;
using Dralaren.GarmeNex.Support;

namespace Dralaren.GarmeNex.MSSearchProcess
{
  internal struct SearchErrorEntry
  {
    public string source;
    public string reference;
    public string library;
    public int errorCode ;
    public SearchErrorEntry( string source, string reference, string library, int errorCode ) 
    { 
      this.source = source;
      this.reference = reference;
      this.library = library;
      this.errorCode = errorCode ;
    }
  }
}
