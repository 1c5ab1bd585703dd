namespace Dralaren.GarmeNex.MSSearchProcess
{
   /// <summary>
   /// One ranked hit of a search: its correlation, the details row it was written to (hitID) and
   /// the reference it came from (data).
   /// </summary>
   internal class CorrelationInfo
   {
      // Correlations closer than this rank as equal.
      internal const double corrResolution = 1e-6;

      internal double correlation;
      internal int hitID;
      internal object data;

      internal CorrelationInfo(double correlation, int hitID, object data)
      {
         this.correlation = correlation;
         this.hitID = hitID;
         this.data = data;
      }
   }
}
