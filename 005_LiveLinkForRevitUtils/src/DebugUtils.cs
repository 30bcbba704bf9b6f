/*
 * Appends a text dump of an element's solids to a StringBuilder supplied by the caller.
 * PrintSolids takes the element's geometry with the given options and passes each item to
 * PrintSolid. PrintSolid frames the solid between dashed lines and writes one line for the solid
 * and one for each of its faces and edges. PrintGeometryObject builds each of those lines: the
 * object's text, its graphics style id, that style element's UniqueId and, for faces and edges,
 * the stable reference string.
 */
using System;
using System.Text;

using Autodesk.Revit.DB;

using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;

using LiveLinkForRevitUtils.ExtensibleStorageHandling;
using LiveLinkForRevitUtils.AssocHandling;

namespace LiveLinkForRevitUtils
{
    public class DebugUtils
    {
        #region Debug Utils

        public static void PrintSolid(Document document, Solid solid, StringBuilder stringBuilder, ILogger logger)
        {
            try
            {
                stringBuilder.AppendLine("----------------------------------------------------------------------------");

                // The solid's own line always has an empty stable reference, because
                // PrintGeometryObject reads one only from faces and edges.
                PrintGeometryObject(document, solid, solid.ToString(), stringBuilder);

                foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                {
                    stringBuilder.AppendLine("");
                    PrintGeometryObject(document, face, face.ToString(), stringBuilder);
                    stringBuilder.AppendLine("");
                }

                foreach (Autodesk.Revit.DB.Edge edge in solid.Edges)
                {
                    stringBuilder.AppendLine("");
                    PrintGeometryObject(document, edge, edge.ToString(), stringBuilder);
                    stringBuilder.AppendLine("");
                }

                stringBuilder.AppendLine("----------------------------------------------------------------------------");

            }
            catch (Exception ex)
            {
                // An exception thrown part-way through is only logged. The lines already appended
                // stay in the builder and the closing dashed line is skipped, so a cut-off block
                // shows where the dump stopped.
                logger.LogException(ex);
            }

        }

        public static void PrintSolids(Document document, Options geomOptions, Element element, StringBuilder stringBuilder, ILogger logger)
        {

            stringBuilder.AppendLine(string.Format("Solids in element {0}", element.Name));
            GeometryElement geoElem = element.get_Geometry(geomOptions);
            // get_Geometry can return null for an element that has no geometry under these
            // options; in that case only the header line is written.
            if (geoElem != null)
            {
                // loop over solids
                foreach (GeometryObject geomObj in geoElem)
                {
                    Solid solid = geomObj as Solid;
                    if (solid != null)
                    {
                        PrintSolid(document, solid, stringBuilder, logger);
                    }
                }
            }
        }

        private static void PrintGeometryObject(Document document, GeometryObject geometryObject, string geometryType, StringBuilder stringBuilder)
        {
            string stableReference = string.Empty;

            if (geometryObject is Autodesk.Revit.DB.Face)
            {
                var face = geometryObject as Autodesk.Revit.DB.Face;
                if (face != null && face.Reference != null)
                {
                    stableReference = face.Reference.ConvertToStableRepresentation(document);
                } 
            }

            if (geometryObject is Edge)
            {
                var edge = geometryObject as Edge;
                if (edge != null && edge.Reference != null)
                {
                    stableReference = edge.Reference.ConvertToStableRepresentation(document);
                } 
            }

            string uniqueId = string.Empty;
            // An invalid GraphicsStyleId leaves the UniqueId empty, and no element lookup is made.
            if (geometryObject.GraphicsStyleId != ElementId.InvalidElementId)
            {
                uniqueId = document.GetElement(geometryObject.GraphicsStyleId).UniqueId;
            }
            // E.g. a face with no reference and an invalid style id prints its ToString text, then
            // its GraphicsStyleId, an empty UniqueId and an empty Stable Reference.
            stringBuilder.AppendLine(string.Format("{0}. GraphicsStyleId = {1}, Graphic Style Element UniqueId = {2}, Stable Reference = {3} ", geometryType, geometryObject.GraphicsStyleId, uniqueId, stableReference));
        }

        #endregion
    }
}
