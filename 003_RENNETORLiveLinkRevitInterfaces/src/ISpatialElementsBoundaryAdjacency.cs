/*
 * Exposes a read-only list of boundary adjacency entries, each of which carries a spatial element
 * id.
 */
using System.Collections.Generic;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface ISpatialElementsBoundaryAdjacency
    {
        List<ISpatialElementAdjacentsBoundaryInfo> SpatialElementAdjacentsBoundaryInfos { get; }
    }
}
