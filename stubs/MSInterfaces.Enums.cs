// Stand-in for the host framework's Dralaren.GarmeNex.MSInterfaces assembly (enums).
namespace Dralaren.GarmeNex.MSInterfaces
{
    public enum ProcessingDisplayDisplayMode
    {
        pdSplit,
        pdOverlaid,
        OverlayOperand = pdOverlaid
    }
}
