/*
 * Gives the blank-regions table name and its Start and End column names as constants.
 */
namespace Dralaren.GarmeNex.MSSearchProcess
{
    public struct SearchBlankRegionTableIDs
    {
        // Table Name
        public const string TableName = "BlankRegions";

        // Col Names
        public const string Start = "Start";      
        public const string End = "End";       
    }
}
