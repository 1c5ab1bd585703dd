namespace Dralaren.GarmeNex.MSSearchProcess
{
    /// <summary>
    /// The rows of the results panel's tableLayoutPanel2 that are shown and hidden.
    /// </summary>
    internal enum tableLayoutRows
    {
        inProgress = 1,
        errorLink = 2
    }

    /// <summary>
    /// The Flags value of a results row searched over regions.
    /// </summary>
    internal enum FlagsRows
    {
        Range = 2
    }

    /// <summary>
    /// The results panel's context-menu tools are keyed by their IDs.
    /// </summary>
    internal static class ToolID
    {
        internal static string ID(string key)
        {
            return key;
        }
    }
}
