/*
 * A boundary face of a spatial element kept as plain curves: its edge loops and its normal, so the
 * geometry handlers can rebuild the face in another document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace LiveLinkForRevitUtils
{
    public class BoundaryFaceInfo
    {
        public BoundaryFaceInfo(List<List<Curve>> faceEdges, XYZ normal)
        {
            FaceEdges = faceEdges;
            Normal = normal;
        }

        /// <summary>
        /// One list of curves per edge loop of the face.
        /// </summary>
        public List<List<Curve>> FaceEdges { get; private set; }

        public XYZ Normal { get; private set; }
    }
}
