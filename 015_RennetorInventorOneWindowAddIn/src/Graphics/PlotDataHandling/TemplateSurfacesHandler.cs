/*
 * Builds and loads the meshes for five template shapes: arrow, reversed arrow, cone, reversed cone
 * and sphere. CreateTemplateSurface models each shape as a solid in a new Inventor part document.
 * When given a folder, it also writes a .sat export and a .dat text file of the facets, through
 * WriteSurfaceBodyToRawData and WriteDataToFile. GetTemplateSurface goes the other way: it finds a
 * manifest resource whose name ends in the matching .dat name, copies it to a temp file, parses
 * its key/value lines and caches the result in a static dictionary shared by every handler
 * instance. The .dat line format must match between WriteDataToFile and
 * LoadTemplateSurface(string).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rennetor.InventorOneWindowAddIn.Common;
using Inventor;
using System.Reflection;
using Application = Inventor.Application;
using Point = Inventor.Point;

namespace Rennetor.InventorOneWindowAddIn.Graphics.PlotDataHandling
{
    public class TemplateSurfacesHandler
    {
        /// <summary>
        /// Static and never cleared, so a type is loaded on its first request and served from here
        /// afterwards. A null from a failed load is stored as well and is returned on later calls.
        /// </summary>
        private static Dictionary<TemplateSurfaceType, TemplateSurface> m_loadedTemplates = new Dictionary<TemplateSurfaceType, TemplateSurface>();
    
        private Application m_inventorApplication;

        /// <summary>
        /// A fixed en-US culture means numbers are written with '.' decimals and read back the same
        /// way whatever the machine's regional settings are. The writer and the reader must both
        /// use it.
        /// </summary>
        private System.Globalization.CultureInfo m_cultureInformation = new System.Globalization.CultureInfo("en-US");

        public TemplateSurfacesHandler(Application inventorApplication)
        {
            m_inventorApplication = inventorApplication;
        }

        /// <summary>
        /// Returns the cached surface for the type, or loads it from the manifest resources on its
        /// first request and caches it.
        /// </summary>
        public TemplateSurface GetTemplateSurface(TemplateSurfaceType templateSurfaceType)
        {
            if( m_loadedTemplates.ContainsKey(templateSurfaceType))
            {
                return m_loadedTemplates[templateSurfaceType];
            }

            var template = LoadTemplateSurface(templateSurfaceType);
            m_loadedTemplates.Add(templateSurfaceType, template);
            return template;
        }

        /// <summary>
        /// Maps the type to its .dat name, then takes the first manifest resource whose name ends
        /// with that name. Matching by suffix allows for the namespace and folder prefix that .NET
        /// puts in front of manifest resource names.
        /// </summary>
        private TemplateSurface LoadTemplateSurface(TemplateSurfaceType templateSurfaceType)
        {
            var templateResourceFileName = string.Empty;
            switch (templateSurfaceType)
            {
                case TemplateSurfaceType.Arrow:
                    templateResourceFileName = "arrow.dat";
                    break;
                case TemplateSurfaceType.ArrowNegative:
                    templateResourceFileName = "arrownegative.dat";
                    break;
                case TemplateSurfaceType.Cone:
                    templateResourceFileName = "cone.dat";
                    break;
                case TemplateSurfaceType.ConeNegative:
                    templateResourceFileName = "conenegative.dat";
                    break;
                case TemplateSurfaceType.Sphere:
                    templateResourceFileName = "sphere.dat";
                    break;
                default:
                    // Any other value throws here. GetTemplateSurface does not catch it, so
                    // nothing is cached for that value.
                    throw new ArgumentOutOfRangeException("templateSurfaceType");
            }

            var templateResource = Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(templateResourceFileName));
            // When no resource matches, the failure is logged and null is returned, and
            // GetTemplateSurface caches that null.
            if( string.IsNullOrEmpty(templateResource))
            {
                LogHandler.Log("Could not load " + templateSurfaceType);
                return null;
            }
            return LoadTemplateSurface(templateResource);
        }

        /// <summary>
        /// Copies a manifest resource byte by byte into fileName, creating or overwriting the file.
        /// If the resource is not found, no file is created. An empty resource still leaves an
        /// empty file, because the file is created before the length check.
        /// </summary>
        public void WriteResourceToFile(string resourceName, string fileName)
        {
            using (var resource =
                  Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (resource != null)
                {
                    using (var file = System.IO.File.Create(fileName))
                    {

                        // Length is only tested for zero. The loop itself reads until ReadByte
                        // returns -1 at the end of the stream.
                        var length = resource.Length;
                        if (length > 0)
                        {
                            var readByteValue = resource.ReadByte();
                            while (readByteValue != -1)
                            {
                                file.WriteByte(Convert.ToByte(readByteValue));
                                readByteValue = resource.ReadByte();
                            }
                            file.Close();
                        }
                    }
                    resource.Close();
                }
            }
        }

        /// <summary>
        /// Writes the six key lines that LoadTemplateSurface(string) parses. Aggregate starts from
        /// an empty string and puts a space before every value, so coordinates {1.5, 0, 2} become
        /// the line 'coordinates: 1.5 0 2'. Base point and direction give three values after their
        /// key, and length gives one. The ref parameters are only read.
        /// </summary>
        private void WriteDataToFile(string fileName, ref double[] vertexCoordinates, ref double[] normalVectors,
            ref int[] vertexIndices, ref Point basePoint, ref Vector defaultDirection, ref double length)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("coordinates:" +
                          vertexCoordinates.Aggregate("", (values, next) => values + " " + Convert.ToString(next, m_cultureInformation)));
            sb.AppendLine("indexes:" +
                          vertexIndices.Aggregate("", (values, next) => values + " " + Convert.ToString(next, m_cultureInformation)));
            sb.AppendLine("normals:" +
                          normalVectors.Aggregate("", (values, next) => values + " " + Convert.ToString(next, m_cultureInformation)));
            sb.AppendLine("basepoint:" + Convert.ToString(basePoint.X, m_cultureInformation) + " " + Convert.ToString(basePoint.Y, m_cultureInformation) + " " + Convert.ToString(basePoint.Z, m_cultureInformation));
            sb.AppendLine("direction:" + Convert.ToString(defaultDirection.X, m_cultureInformation) + " " + Convert.ToString(defaultDirection.Y, m_cultureInformation) + " " + Convert.ToString(defaultDirection.Z, m_cultureInformation));
            sb.AppendLine("length:" + Convert.ToString(length, m_cultureInformation));
            System.IO.File.WriteAllText(fileName, sb.ToString());
        }

        /// <summary>
        /// Extracts the resource to a temp file and parses it line by line. Each line is split on
        /// ':' and ' ' with empty entries dropped, so 'basepoint: 0 -10 0' yields [basepoint, 0,
        /// -10, 0]. The first token selects the field and the rest are its values. Unknown keys are
        /// ignored. A key missing from the file leaves its default: an empty array, a null point or
        /// vector, or zero length.
        /// </summary>
        private TemplateSurface LoadTemplateSurface(string resourceName, string rawDataDestinationFile = null)
        {
            double[] coordinates = new double[0];
            double[] normals = new double[0];
            int[] vertexIndices = new int[0];
            Inventor.Point basePoint = null;
            Inventor.Vector defaultDirection = null;
            double length = 0;
            try
            {
                // GetTempFileName creates an empty file to reserve a name. That file is deleted
                // and the resource's extension is appended, so the data goes into a new file
                // beside that name.
                var baseTempFileName = System.IO.Path.GetTempFileName();
                System.IO.File.Delete(baseTempFileName);
                var tempFileName = baseTempFileName + System.IO.Path.GetExtension(resourceName);
                WriteResourceToFile(resourceName, tempFileName);
                // WriteResourceToFile creates no file when the resource stream is null, so this
                // check skips parsing and an empty surface is returned.
                if (System.IO.File.Exists(tempFileName))
                {
                    try
                    {
                        var fileContent = System.IO.File.ReadAllLines(tempFileName);
                        var splitChars = new[] { ':', ' ' };
                        foreach (string line in fileContent)
                        {
                            var keyValues = line.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);

                            switch (keyValues[0])
                            {
                                case "coordinates":
                                    // All tokens after the key are passed on. The array goes by
                                    // ref, so the method may replace the empty starting array.
                                    Utils.FillValueArray(ref coordinates, keyValues.Skip(1));
                                    break;
                                case "indexes":
                                    Utils.FillValueArray(ref vertexIndices, keyValues.Skip(1));
                                    break;
                                case "normals":
                                    Utils.FillValueArray(ref normals, keyValues.Skip(1));
                                    break;
                                case "basepoint":
                                    // basepoint and direction need three numbers after the key.
                                    // Fewer make keyValues[3] throw, and the outer catch then logs
                                    // it.
                                    basePoint = m_inventorApplication.TransientGeometry.CreatePoint(
                                        Convert.ToDouble(keyValues[1], m_cultureInformation),
                                        Convert.ToDouble(keyValues[2], m_cultureInformation),
                                        Convert.ToDouble(keyValues[3], m_cultureInformation));
                                    break;
                                case "direction":
                                    defaultDirection = m_inventorApplication.TransientGeometry.CreateVector(
                                        Convert.ToDouble(keyValues[1], m_cultureInformation),
                                        Convert.ToDouble(keyValues[2], m_cultureInformation),
                                        Convert.ToDouble(keyValues[3], m_cultureInformation));
                                    break;
                                case "length":
                                    length = Convert.ToDouble(keyValues[1], m_cultureInformation);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    finally
                    {
                        // The temp file is removed even when parsing throws. The exception still
                        // reaches the outer catch afterwards.
                        System.IO.File.Delete(tempFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. The surface is still built from the
                // fields parsed before the failure, so callers receive a possibly partial object
                // rather than null.
                LogHandler.LogException(ex);
            }
            return new TemplateSurface(coordinates, vertexIndices, normals, length, basePoint, defaultDirection);
        }

        /// <summary>
        /// Derives placement data from the body's axis-aligned range box and writes it together
        /// with the facet mesh. The base point is the box centre in X and Z but its minimum in Y,
        /// the length is the Y extent, and the direction is +Y. For the arrow (shaft radius 2.5,
        /// head radius 5, Y from 0 to 50) the box runs from -5 to 5 in X and Z, giving base point
        /// (0, 0, 0) and length 50.
        /// </summary>
        private void WriteSurfaceBodyToRawData(Inventor.SurfaceBody surfaceBody, string rawDataDestinationFile, double tolerance = 0.5)
        {
            try
            {
                double[] normalVectors = new double[0];
                double[] vertexCoordinates = new double[0];
                int[] vertexIndices = new int[0];
                Inventor.Point basePoint = null;
                Inventor.Vector defaultDirection = null;
                double length = 0;

                int vertexCount;
                int facetCount;
                Inventor.Point minPoint = surfaceBody.RangeBox.MinPoint;
                Inventor.Point maxPoint = surfaceBody.RangeBox.MaxPoint;

                basePoint = m_inventorApplication.TransientGeometry.CreatePoint(minPoint.X + ((maxPoint.X - minPoint.X)/2), minPoint.Y, minPoint.Z + ((maxPoint.Z - minPoint.Z)/2));
                length = surfaceBody.RangeBox.MaxPoint.Y -  surfaceBody.RangeBox.MinPoint.Y;
                defaultDirection = m_inventorApplication.TransientGeometry.CreateVector(0, 1, 0);

                LogHandler.Log("Creating facets for TemplateSurface");
                // A tolerance of 0.5 bounds how far a facet may deviate from the true surface; a
                // smaller value gives a finer, larger mesh. The call fills the flat coordinate and
                // normal arrays and the vertex indices that are written next.
                surfaceBody.CalculateFacets(tolerance, out vertexCount, out facetCount,
                    out vertexCoordinates, out normalVectors, out vertexIndices);

                WriteDataToFile(rawDataDestinationFile, ref vertexCoordinates, ref normalVectors, ref vertexIndices, ref basePoint, ref defaultDirection, ref length);

            }
            catch (Exception ex)
            {
                // Failures are only logged, so a body that cannot be faceted leaves its .dat file
                // unwritten without stopping the remaining bodies.
                LogHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Builds each requested shape as a solid in its own new part document and collects the
        /// resulting body under the name '&lt;type in lower case&gt;.dat'. These are the same names
        /// LoadTemplateSurface(TemplateSurfaceType) searches for. With a folder, each body is also
        /// exported as '&lt;type&gt;.sat' and, in a second pass, faceted into its .dat file;
        /// without a folder the bodies stay only in the new documents. An error inside one shape is
        /// logged and the loop moves on.
        /// </summary>
        public void CreateTemplateSurface(TemplateSurfaceType[] templateSurfaceTypes, string rawDataDestinationFilesFolder = null)
        {
            var geometry = m_inventorApplication.TransientGeometry;
            var surfaceDefiner = m_inventorApplication.TransientBRep;
            var objectProvider = m_inventorApplication.TransientObjects;
            Dictionary<string, List<SurfaceBody>> surfaceBodyObjects = new Dictionary<string, List<SurfaceBody>>();

            foreach (var templateSurfaceType in templateSurfaceTypes)
            {
                switch (templateSurfaceType)
                {
                    case TemplateSurfaceType.Arrow:
                        {
                            // The part document is opened visibly, before the try, so it stays
                            // open even if building the geometry below fails.
                            var documentObject = m_inventorApplication.Documents.Add(DocumentTypeEnum.kPartDocumentObject, "", true);

                            var startPoint = geometry.CreatePoint(0, 0, 0);
                            // The shaft runs from Y=0 to Y=37.5 (50 minus 25% of 50) with radius
                            // 2.5. The head fills the remaining 12.5 units.
                            var length = 50.0;
                            var arrowLengthRatio = 0.25;
                            var stretchPoint = geometry.CreatePoint(0, length - length * arrowLengthRatio, 0);
                            double radius = 2.5;
                            try
                            {

                                // Equal major, minor and top radii make a plain cylinder.
                                SurfaceBody surfaceBodyObject = surfaceDefiner.CreateSolidCylinderCone(startPoint, stretchPoint, radius, radius, radius, null);
                                // heightPoint is at Y = 50 × (1 - 0.25) = 37.5, the same place as
                                // stretchPoint, and cylinderPoint is at the full length, Y=50.
                                var heightPoint = m_inventorApplication.TransientGeometry.CreatePoint(startPoint.X, startPoint.Y + length * (1 - arrowLengthRatio), startPoint.Z);
                                var cylinderPoint = m_inventorApplication.TransientGeometry.CreatePoint(startPoint.X, startPoint.Y + length, startPoint.Z);

                                var ratio = 2.0;
                                // The head is a cone with base radius 5 (2.5 × 2) at Y=37.5 and
                                // top radius 0, so its tip is at Y=50.
                                var arrowPoint = surfaceDefiner.CreateSolidCylinderCone(heightPoint, cylinderPoint, radius * ratio, radius * ratio, 0, null);

                                // DoBoolean merges the head into surfaceBodyObject itself, which
                                // is why only that body is added as the feature below.
                                m_inventorApplication.TransientBRep.DoBoolean(surfaceBodyObject, arrowPoint, BooleanTypeEnum.kBooleanTypeUnion);
                                (documentObject as PartDocument).ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBodyObject, System.Reflection.Missing.Value);
                                // Inventor collections are 1-based, and the new document holds
                                // just this one base feature, so item 1 is its body.
                                var surface = (documentObject as PartDocument).ComponentDefinition.SurfaceBodies[1];
                                var geometriesCollection = objectProvider.CreateObjectCollection(System.Reflection.Missing.Value);
                                geometriesCollection.Add(surface);

                                if( rawDataDestinationFilesFolder != null)
                                    surfaceDefiner.WriteToFile(geometriesCollection, System.IO.Path.Combine(rawDataDestinationFilesFolder, templateSurfaceType.ToString().ToLower() + ".sat"), "");
                                // Adding the same type twice makes this Add throw inside the try,
                                // so the repeat is only logged, though its extra document has
                                // already been created.
                                surfaceBodyObjects.Add(templateSurfaceType.ToString().ToLower() + ".dat", new List<SurfaceBody>(new[] { surface }));
                            }
                            catch (Exception ex)
                            {
                                LogHandler.LogException(ex);
                            }

                        }
                        break;
                    case TemplateSurfaceType.ArrowNegative:
                        {
                            var documentObject = m_inventorApplication.Documents.Add(DocumentTypeEnum.kPartDocumentObject, "", true);

                            var startPoint = geometry.CreatePoint(0, 0, 0);
                            var length = 50.0;
                            var arrowLengthRatio = 0.25;
                            var stretchPoint = geometry.CreatePoint(0, length - length * arrowLengthRatio, 0);
                            double radius = 2.5;
                            try
                            {

                                SurfaceBody surfaceBodyObject = surfaceDefiner.CreateSolidCylinderCone(startPoint, stretchPoint, radius, radius, radius, null);
                                var heightPoint = m_inventorApplication.TransientGeometry.CreatePoint(startPoint.X, startPoint.Y + length * (1 - arrowLengthRatio), startPoint.Z);
                                var cylinderPoint = m_inventorApplication.TransientGeometry.CreatePoint(startPoint.X, startPoint.Y + length, startPoint.Z);

                                var ratio = 2.0;
                                // The same as Arrow except that the head's points are swapped: the
                                // radius-5 base sits at Y=50 and the tip at Y=37.5, pointing back
                                // along the shaft. The range box, and with it the base point and
                                // length, stays the same as for Arrow.
                                var arrowPoint = surfaceDefiner.CreateSolidCylinderCone(cylinderPoint, heightPoint, radius * ratio, radius * ratio, 0, null);

                                m_inventorApplication.TransientBRep.DoBoolean(surfaceBodyObject, arrowPoint, BooleanTypeEnum.kBooleanTypeUnion);
                                (documentObject as PartDocument).ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBodyObject, System.Reflection.Missing.Value);
                                var surface = (documentObject as PartDocument).ComponentDefinition.SurfaceBodies[1];
                                var geometriesCollection = objectProvider.CreateObjectCollection(System.Reflection.Missing.Value);
                                geometriesCollection.Add(surface);

                                if (rawDataDestinationFilesFolder != null)
                                    surfaceDefiner.WriteToFile(geometriesCollection, System.IO.Path.Combine(rawDataDestinationFilesFolder, templateSurfaceType.ToString().ToLower() + ".sat"), "");
                                surfaceBodyObjects.Add(templateSurfaceType.ToString().ToLower() + ".dat", new List<SurfaceBody>(new[] { surface }));
                            }
                            catch (Exception ex)
                            {
                                LogHandler.LogException(ex);
                            }

                        }

                        break;
                    case TemplateSurfaceType.Cone:
                        {
                            var documentObject = m_inventorApplication.Documents.Add(DocumentTypeEnum.kPartDocumentObject, "", true);
                            var startPoint = geometry.CreatePoint(0, 0, 0);
                            var length = 50.0;
                            var stretchPoint = geometry.CreatePoint(0, length , 0);
                            double radius = 2.5;
                            // cone 
                            try
                            {
                                // A single cone needs no union: radius 2.5 at Y=0 narrowing to a
                                // tip at Y=50.
                                SurfaceBody surfaceBodyObject = surfaceDefiner.CreateSolidCylinderCone(startPoint, stretchPoint, radius, radius, 0, null);
                                (documentObject as PartDocument).ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBodyObject, System.Reflection.Missing.Value);
                                var surface = (documentObject as PartDocument).ComponentDefinition.SurfaceBodies[1];
                                var geometriesCollection = objectProvider.CreateObjectCollection(System.Reflection.Missing.Value);
                                geometriesCollection.Add(surface);
                                if (rawDataDestinationFilesFolder != null)
                                    surfaceDefiner.WriteToFile(geometriesCollection, System.IO.Path.Combine(rawDataDestinationFilesFolder, templateSurfaceType.ToString().ToLower() + ".sat"), "");
                                surfaceBodyObjects.Add(templateSurfaceType.ToString().ToLower() + ".dat", new List<SurfaceBody>(new[] { surface }));

                            }
                            catch (Exception ex)
                            {
                                LogHandler.LogException(ex);
                            }
                        }
                        break;
                    case TemplateSurfaceType.ConeNegative:
                        {
                            var documentObject = m_inventorApplication.Documents.Add(DocumentTypeEnum.kPartDocumentObject, "", true);
                            var startPoint = geometry.CreatePoint(0, 0, 0);
                            var length = 50.0;
                            var stretchPoint = geometry.CreatePoint(0, length , 0);
                            double radius = 2.5;
                            // cone 
                            try
                            {
                                // The end points are swapped, putting radius 2.5 at Y=50 and the
                                // tip at the origin. The range box is unchanged from Cone.
                                SurfaceBody surfaceBodyObject = surfaceDefiner.CreateSolidCylinderCone(stretchPoint, startPoint, radius, radius, 0, null);
                                (documentObject as PartDocument).ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBodyObject, System.Reflection.Missing.Value);
                                var surface = (documentObject as PartDocument).ComponentDefinition.SurfaceBodies[1];
                                var geometriesCollection = objectProvider.CreateObjectCollection(System.Reflection.Missing.Value);
                                geometriesCollection.Add(surface);
                                if (rawDataDestinationFilesFolder != null)
                                    surfaceDefiner.WriteToFile(geometriesCollection, System.IO.Path.Combine(rawDataDestinationFilesFolder, templateSurfaceType.ToString().ToLower() + ".sat"), "");

                                surfaceBodyObjects.Add(templateSurfaceType.ToString().ToLower() + ".dat", new List<SurfaceBody>(new[] { surface }));
                            }
                            catch (Exception ex)
                            {
                                LogHandler.LogException(ex);
                            }
                        }

                        break;
                    case TemplateSurfaceType.Sphere:
                        {
                            var documentObject = m_inventorApplication.Documents.Add(DocumentTypeEnum.kPartDocumentObject, "", true);
                            var startPoint = geometry.CreatePoint(0, 0, 0);

                            try
                            {
                                // A radius-10 sphere centred on the origin. Because its box starts
                                // at Y=-10, the stored base point becomes (0, -10, 0) with length
                                // 20.
                                SurfaceBody surfaceBodyObject = surfaceDefiner.CreateSolidSphere(startPoint, 10);
                                (documentObject as PartDocument).ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBodyObject, System.Reflection.Missing.Value);
                                var surface = (documentObject as PartDocument).ComponentDefinition.SurfaceBodies[1];
                                var geometriesCollection = objectProvider.CreateObjectCollection(System.Reflection.Missing.Value);
                                geometriesCollection.Add(surface);
                                if (rawDataDestinationFilesFolder != null)
                                    surfaceDefiner.WriteToFile(geometriesCollection, System.IO.Path.Combine(rawDataDestinationFilesFolder, templateSurfaceType.ToString().ToLower() + ".sat"), "");

                                surfaceBodyObjects.Add(templateSurfaceType.ToString().ToLower() + ".dat", new List<SurfaceBody>(new[] { surface }));
                            }
                            catch (Exception ex)
                            {
                                LogHandler.LogException(ex);
                            }
                        }

                        break;
                    default:
                        // This throw is outside the per-shape try blocks, so it aborts the whole
                        // call. Documents for earlier types stay open, and no .dat files are
                        // written because the second pass has not run.
                        throw new ArgumentOutOfRangeException("templateSurfaceTypes");
                }
            }

            // Second pass: each collected body is faceted and written only after all the shapes
            // have been built. Without a folder, nothing is written here.
            foreach (var surfaceBodyObject in surfaceBodyObjects)
            {
                if( rawDataDestinationFilesFolder != null && surfaceBodyObject.Key != null)
                {
                    var fileName = surfaceBodyObject.Key;
                    var outputFile = System.IO.Path.Combine(rawDataDestinationFilesFolder, fileName);
                    var surfaceBodyList = surfaceBodyObject.Value;
                    // Each list holds a single body, and only the first one is written.
                    if(surfaceBodyList.Count>=1)
                        WriteSurfaceBodyToRawData(surfaceBodyList[0], outputFile);
                }
            }
        }
    }
}
