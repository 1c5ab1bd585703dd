using Dralaren.GarmeNex.MSInterfaces ;

namespace Dralaren.GarmeNex.MSSearchProcess
{
	/// <summary>
	/// This class holds the library and the reference (alias, description and
	/// ID) of one search hit.
	/// </summary>
	public class EuclidianSearchInfo
	{
    /// <summary>
    /// All fields are stored exactly as passed, with no checks for null or empty values.
    /// </summary>
    internal string referenceDescription ;
    internal IMSLibrary library;
    internal string referenceID;
    internal string referenceAlias;

    public EuclidianSearchInfo(
      IMSLibrary library, string refAlias, string refDescription, 
      string referenceID)
		{
			this.library = library;
      referenceDescription = refDescription ;
      this.referenceID = referenceID ;
      referenceAlias = refAlias ;
		}
	}
}
