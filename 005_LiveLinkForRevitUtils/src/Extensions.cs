/*
 * Extension methods the geometry code shares: merging id sequences, a face's boundary info, an
 * element's first solid and boxes as solids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace LiveLinkForRevitUtils
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items of both sequences, each once.
        /// </summary>
        public static IEnumerable<T> MergeEnumerables<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return first.Union(second);
        }

        /// <summary>
        /// The items of all sequences, each once.
        /// </summary>
        public static IEnumerable<T> MergeEnumerables<T>(this IEnumerable<IEnumerable<T>> enumerables)
        {
            return enumerables.SelectMany(e => e).Distinct();
        }
    }

    public static class GeometryExtensions
    {
        /// <summary>
        /// The face's edge loops as curves and its normal at the middle of the face.
        /// </summary>
        public static BoundaryFaceInfo GetBoundaryFaceInfo(this Face face)
        {
            var faceEdges = face.GetEdgesAsCurveLoops().Select(curveLoop => curveLoop.ToList()).ToList();
            var box = face.GetBoundingBox();
            var normal = face.ComputeNormal(new UV((box.Min.U + box.Max.U) / 2.0, (box.Min.V + box.Max.V) / 2.0));
            return new BoundaryFaceInfo(faceEdges, normal);
        }

        /// <summary>
        /// The first solid with faces in the element's geometry, looking into instance geometry; null if there is none.
        /// </summary>
        public static Solid GetFirstSolid(this Element element, Options options)
        {
            var geometryElement = element.get_Geometry(options);
            if (geometryElement == null)
            {
                return null;
            }

            return GetFirstSolid(geometryElement);
        }

        private static Solid GetFirstSolid(GeometryElement geometryElement)
        {
            foreach (var geometryObject in geometryElement)
            {
                var solid = geometryObject as Solid;
                if (solid != null && solid.Faces.Size > 0)
                {
                    return solid;
                }

                var geometryInstance = geometryObject as GeometryInstance;
                if (geometryInstance != null)
                {
                    solid = GetFirstSolid(geometryInstance.GetInstanceGeometry());
                    if (solid != null)
                    {
                        return solid;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The box as a solid: its bottom rectangle extruded up to its top.
        /// </summary>
        public static Solid ToSolid(this BoundingBoxXYZ boundingBox)
        {
            var min = boundingBox.Min;
            var max = boundingBox.Max;
            var z = min.Z;
            var curveLoop = new CurveLoop();
            curveLoop.Append(Line.CreateBound(new XYZ(min.X, min.Y, z), new XYZ(max.X, min.Y, z)));
            curveLoop.Append(Line.CreateBound(new XYZ(max.X, min.Y, z), new XYZ(max.X, max.Y, z)));
            curveLoop.Append(Line.CreateBound(new XYZ(max.X, max.Y, z), new XYZ(min.X, max.Y, z)));
            curveLoop.Append(Line.CreateBound(new XYZ(min.X, max.Y, z), new XYZ(min.X, min.Y, z)));
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, XYZ.BasisZ, max.Z - z);
        }

        /// <summary>
        /// The element's bounding box as a solid.
        /// </summary>
        public static Solid ToSolid(this Element element)
        {
            return element.get_BoundingBox(null).ToSolid();
        }

        /// <summary>
        /// The room's bounding box in the view as a solid.
        /// </summary>
        public static Solid BBoxToSolid(this Room room, View view)
        {
            return room.get_BoundingBox(view).ToSolid();
        }
    }
}
