/*
 * Stand-in for the Solid Edge constants type library (SolidEdgeConstants): the distance precision
 * the add-in passes to UnitsOfMeasure.FormatUnit. General formatting, or a cast count of decimals.
 */
namespace SolidEdgeConstants
{
    public enum DistancePrecisionConstants { igDistanceGeneral = 0 }
}
