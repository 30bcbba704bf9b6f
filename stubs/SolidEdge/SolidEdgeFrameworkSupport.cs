/*
 * Stand-in for the Solid Edge framework support type library (SolidEdgeFrameworkSupport): the
 * dimension a document's variables hold beside its plain variables, with its kind, value in
 * database units and formula, kept in memory.
 */
namespace SolidEdgeFrameworkSupport
{
    public enum DimTypeConstants
    {
        igDimTypeLinear = 1, igDimTypeRadial = 2, igDimTypeRadialDiameter = 3, igDimTypeArcLength = 4,
        igDimTypeCircularDiameter = 5, igDimTypeAngular = 6, igDimTypeArcAngle = 7
    }

    public class Dimension : SolidEdgeFramework.IVariableItem
    {
        public Dimension(string displayName, double value, DimTypeConstants dimensionType)
        {
            DisplayName = displayName;
            Value = value;
            DimensionType = dimensionType;
            Formula = "";
        }

        public string DisplayName { get; set; }
        public double Value { get; set; }
        public string Formula { get; set; }
        public DimTypeConstants DimensionType { get; private set; }
    }
}
