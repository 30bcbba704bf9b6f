/*
 * What bounds one spatial element: the ids of its adjacent walls, floors, ceilings, roofs, windows,
 * columns and curtain walls, the boundary faces it shares with each wall, roof, ceiling and floor,
 * and its side, top and bottom faces that no element bounds. SpatialElementUtils.GetAdjacentBoundaries
 * fills it from the room geometry calculator.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace LiveLinkForRevitUtils
{
    public class SpatialElementAdjacentsBoundaryInfo : ISpatialElementAdjacentsBoundaryInfo
    {
        public SpatialElementAdjacentsBoundaryInfo(SpatialElement spatialElement)
        {
            SpatialElement = spatialElement;
            AdjacentWalls = new List<ElementId>();
            AdjacentFloors = new List<ElementId>();
            AdjacentCeilings = new List<ElementId>();
            AdjacentRoofs = new List<ElementId>();
            AdjacentWindows = new List<ElementId>();
            AdjacentColumns = new List<ElementId>();
            AdjacentCurtainWalls = new List<ElementId>();
            AdjacentWallFaces = new Dictionary<ElementId, List<BoundaryFaceInfo>>();
            AdjacentRoofFaces = new Dictionary<ElementId, List<BoundaryFaceInfo>>();
            AdjacentCeilingFaces = new Dictionary<ElementId, List<BoundaryFaceInfo>>();
            AdjacentFloorFaces = new Dictionary<ElementId, List<BoundaryFaceInfo>>();
            AdjacentUknownSideFaces = new List<BoundaryFaceInfo>();
            AdjacentUknownTopFaces = new List<BoundaryFaceInfo>();
            AdjacentUknownBottomFaces = new List<BoundaryFaceInfo>();
        }

        public SpatialElement SpatialElement { get; private set; }

        /// <summary>
        /// The spatial element's UniqueId, the key of SpatialElementsBoundaryAdjacency.SpatialElementAdjacentsBoundaryInfoMap.
        /// </summary>
        public string SpatialElementId
        {
            get { return SpatialElement.UniqueId; }
        }

        public List<ElementId> AdjacentWalls { get; private set; }

        public List<ElementId> AdjacentFloors { get; private set; }

        public List<ElementId> AdjacentCeilings { get; private set; }

        public List<ElementId> AdjacentRoofs { get; private set; }

        public List<ElementId> AdjacentWindows { get; private set; }

        public List<ElementId> AdjacentColumns { get; private set; }

        public List<ElementId> AdjacentCurtainWalls { get; private set; }

        public Dictionary<ElementId, List<BoundaryFaceInfo>> AdjacentWallFaces { get; private set; }

        public Dictionary<ElementId, List<BoundaryFaceInfo>> AdjacentRoofFaces { get; private set; }

        public Dictionary<ElementId, List<BoundaryFaceInfo>> AdjacentCeilingFaces { get; private set; }

        public Dictionary<ElementId, List<BoundaryFaceInfo>> AdjacentFloorFaces { get; private set; }

        public List<BoundaryFaceInfo> AdjacentUknownSideFaces { get; private set; }

        public List<BoundaryFaceInfo> AdjacentUknownTopFaces { get; private set; }

        public List<BoundaryFaceInfo> AdjacentUknownBottomFaces { get; private set; }
    }
}
