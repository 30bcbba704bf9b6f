/*
 * Exposes only a read-only spatial element id string.
 */
namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface ISpatialElementAdjacentsBoundaryInfo
    {
        string SpatialElementId { get; }
    }
}
