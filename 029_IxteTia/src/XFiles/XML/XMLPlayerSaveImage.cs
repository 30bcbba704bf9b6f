/*
 * Saves a documentation image of the desktop, the dialog, the model graphics or the settings,
 * chosen by the type attribute, under the required filename. For graphics it also reads size,
 * graphicsonly, zoomextents and modelthumbnail. Once a thumbnail is requested, it records this in
 * the model's XInfo so that later statements skip the modelthumbnail attribute.
 */
using System;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    class XMLPlayerSaveImage : XMLPlayerStatement
    {
        /* "desktop"  image of Desktop
           "dialog"   image of dialog box
           "graphics" image of model graphics
           "settings" image of settings
        */
        private enum Type { DESKTOP, DIALOG, GRAPHICS, SETTINGS }

        private static Type DEFAULT_TYPE = Type.GRAPHICS;

        public enum DocImageSize { SMALL, MEDIUM, LARGE };

        public override void run(XElement element, XMLPlayerContext context)
        {
            // Without a type attribute the image is of the graphics; values match
            // case-insensitively.
            Type type = DEFAULT_TYPE;
            XAttribute ta = element.Attribute(GetXMLXName("type"));
            if (ta != null)
            {
                try
                {
                    type = (Type)(Enum.Parse(typeof(Type), ta.Value, true));
                }
                catch(ArgumentException)
                {
                    throw new ArgumentException("Invalid 'SaveImage' instruction: " +
                        "Invalid value of 'type' attribute in XML X-file: '" + ta +
                        "'; default value: " + DEFAULT_TYPE.ToString().ToLowerInvariant() + ").");
                }
            }

            XAttribute ft = element.Attribute(GetXMLXName("filename"));
            if (ft == null || ft.Value.Length == 0)
            {
                throw new ArgumentException("Invalid 'SaveImage' instruction: " +
                    "Required 'filename' attribute missing.");
            }
            string filename = ft.Value;

            bool isModelThumbnailSaved = false;
            bool isModelOnly = false;
            // modelthumbnail is read only for graphics and only until XInfo records a thumbnail.
            // "only" sets both flags, "true" sets just the thumbnail flag, and any other value
            // sets neither.
            if (type == Type.GRAPHICS && !x.XInfo.IsModelThumbnailSaved)
            {
                XAttribute au = element.Attribute(GetXMLXName("modelthumbnail"));
                if (au != null)
                {
                    String t = au.Value.ToLowerInvariant();
                    isModelOnly = t.Equals("only");
                    isModelThumbnailSaved = isModelOnly || t.Equals("true");
                }
            }

            switch (type)
            {
                case Type.DESKTOP:
                    x.docImage(ft.Value);
                    break;

                case Type.DIALOG:
                    // A dialog image needs a dialog in the context; without one the statement
                    // throws.
                    if (context.XDlg == null)
                    {
                        throw new ArgumentException("Invalid 'SaveImage' instruction of type 'dialog': " +
                            "No dialog context.");
                    }
                    context.XDlg.docImage(ft.Value);
                    break;

                case Type.GRAPHICS:
                    XAttribute su = element.Attribute(GetXMLXName("size"));
                    DocImageSize docSize;
                    // size has no default. A missing attribute makes su.Value throw, and the
                    // catch, which takes any exception, reports it as an invalid size.
                    try
                    {
                        docSize = (DocImageSize)(Enum.Parse(typeof(DocImageSize), su.Value, true));
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("Invalid 'SaveImage' instruction: " +
                            "Invalid value of 'size' attribute in XML X-file: '" +
                            su + "'.");
                    }

                    XAttribute ga = element.Attribute(GetXMLXName("graphicsonly"));
                    // graphicsonly is true only for the value "true".
                    bool isGraphicsOnly = (ga != null) && ga.Value.ToLowerInvariant().Equals("true");

                    XAttribute za = element.Attribute(GetXMLXName("zoomextents"));
                    // Without zoomextents, zooming follows the thumbnail flag, so
                    // modelthumbnail="true" alone also zooms to extents.
                    bool isZoomExtents = (za == null) ? isModelThumbnailSaved :
                        za.Value.ToLowerInvariant().Equals("true");

                    x.docMainAxisImage(filename, docSize.ToString().ToLowerInvariant(),
                        isGraphicsOnly, isModelThumbnailSaved, isZoomExtents, isModelOnly);
                    // Set only after docMainAxisImage returns, so a call that throws leaves the
                    // thumbnail unrecorded.
                    if (isModelThumbnailSaved)
                    {
                        x.getXInfo().IsModelThumbnailSaved = true;
                    }
                    break;

                case Type.SETTINGS:
                    x.docFeatureViewImage(filename);
                    break;

                default:
                    throw new Exception("No 'SaveImage' support implemented for image type '" + ta + "'.");
            }
            return;
        }
    }
}
