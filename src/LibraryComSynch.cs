/*
 * Holds a library, an inclusive index range, and parallel arrays of raw COM pointers, reference
 * IDs, descriptions and aliases, each sized to that range. Each non-zero pointer in dsUnk is
 * released once, by Dispose or, if Dispose is never called, by the finalizer. The array is then
 * set to null, so a second pass finds nothing to release.
 */
using System;
using Dralaren.GarmeNex.MSInterfaces ;
using System.Runtime.InteropServices;

namespace Dralaren.GarmeNex.MSSearchProcess
{
	/// <summary>
	/// LibraryComSynch is a class that holds a library and a range
	/// of data for the loaded spectra.  This enables the main thread
	/// to do COM transactions with the library and then releases the
	/// pointers during the search.
	/// </summary>
  public class LibraryComSynch : IDisposable
  {
    public IntPtr[] dsUnk;
    public string libraryID;
    public string[] referenceID;
    public string[] description ;
    public string[] alias;

    public LibraryComSynch( IMSLibrary library, int firstIndex, int lastIndex,
    bool canLoad )
    {
      this.library = library ;
      startIndex = firstIndex;
      endIndex = lastIndex;
      this.canLoad = canLoad;
      // The range is inclusive, so firstIndex 10 and lastIndex 14 give five slots per array; a
      // lastIndex below firstIndex - 1 gives a negative length and the array creation throws.
      int length = lastIndex - firstIndex + 1 ;
      dsUnk = new IntPtr[length];
      description = new string[length];
      alias = new string[length];
      referenceID = new string[length];
    }

    public IMSLibrary Library
    { 
      get { return library ; } 
      set { library = value ; } 
    }

  	private IMSLibrary library ;

    public int StartIndex
    {
      get { return startIndex ; } 
      set { startIndex = value; }
    }
    private int startIndex ;

    public int EndIndex
    { 
      get { return endIndex ; } 
      set { endIndex = value; }
    }
    private int endIndex ;

    public bool CanLoad
    { 
      get { return canLoad ; } 
      set { canLoad = value ; } 
    }
    private bool canLoad ;

    public void Dispose()
    {
      if ( null != dsUnk )
      {
        for ( int i = 0; i < dsUnk.Length; i++ )
        {
          if ( IntPtr.Zero != dsUnk[i] )
          {
            System.Runtime.InteropServices.Marshal.Release( dsUnk[i] ) ;
          }
          // Each slot is zeroed after release, so a pointer is never released twice.
          dsUnk[i] = IntPtr.Zero ;
        }
        dsUnk = null ;
      }
      // The pointers are already released, so the finalizer is not needed and is suppressed.
      GC.SuppressFinalize( this );
    }
    /// <summary>
    /// Repeats the release loop for instances that were never disposed, and leaves the same null
    /// array behind.
    /// </summary>
    ~LibraryComSynch()
    {
      if ( null != dsUnk )
      {
        for ( int i = 0; i < dsUnk.Length; i++ )
        {
          if ( IntPtr.Zero != dsUnk[i] )
          {
            System.Runtime.InteropServices.Marshal.Release( dsUnk[i] ) ;
          }
          dsUnk[i] = IntPtr.Zero ;
        }
        dsUnk = null ;
      }
    }

 }
}
