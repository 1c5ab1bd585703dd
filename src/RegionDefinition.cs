namespace Dralaren.GarmeNex.MSSearchProcess
{
  /// <summary>
  /// An x-region of the component graph, from Start to End.
  /// </summary>
  internal struct RegionDefinition
  {
    public double Start;
    public double End;
    public RegionDefinition(double start, double end)
    {
      Start = start;
      End = end;
    }
  }
}
