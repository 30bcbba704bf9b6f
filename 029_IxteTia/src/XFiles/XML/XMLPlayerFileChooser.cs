/*
 * Turns a FileChooser statement into a file chooser response. It reads the action, the user-action
 * flag and either a literal path or a filename relative to a library folder, and checks how they
 * are combined. It then passes the resolved path to one of the x.setFileChooserResponse overloads.
 * Relative filenames are resolved against the model's XInfo and the applications root.
 */
using System;
using System.Text;
using System.Xml.Linq;

namespace IxteTia.XFiles.XML
{
    internal class XMLPlayerFileChooser : XMLPlayerStatement
    {
        private enum ActionType { OPEN, SAVE }

        private static ActionType DEFAULT_ACTION_TYPE = ActionType.OPEN;

        private enum ApplicationDirectory { APPLICATION, MODEL, PRODUCT, ROOT, UNASSIGNED }

        public override void run(XElement element, XMLPlayerContext context)
        {
            XAttribute aa = element.Attribute(GetXMLXName("action"));
            XAttribute fpa = element.Attribute(GetXMLXName("filepath"));
            XAttribute fna = element.Attribute(GetXMLXName("filename"));
            XAttribute da = element.Attribute(GetXMLXName("directory"));
            XAttribute ua = element.Attribute(GetXMLXName("useraction"));

            // action type:
            ActionType atype;
            // No action attribute means OPEN. The value matches case-insensitively and reaches
            // setFileChooserResponse in lower case, "open" or "save".
            if (aa == null)
            {
                atype = DEFAULT_ACTION_TYPE;
            }
            else
            {
                try
                {
                    atype = (ActionType)(Enum.Parse(typeof(ActionType), aa.Value, true));
                }
                catch (System.ArgumentException)
                {
                    throw new ArgumentException("Invalid 'FileChooser' instruction: " +
                                "Undefined action type in XML X-file: '" + aa + "'.");
                }
            }

            // Percept user actions:
            bool isUserAction = true;
            // Any useraction value other than "false", in any case and including an empty one,
            // keeps the flag true.
            if (ua != null)
            {
                isUserAction = !ua.Value.ToLowerInvariant().Equals("false");
            }

            // application directory:
            ApplicationDirectory dtype = ApplicationDirectory.UNASSIGNED;
            // Enum.Parse also accepts numeric strings, so "2" selects PRODUCT, while an undefined
            // number such as "9" parses here and ends in the switch's default case. The value
            // "unassigned" counts as no directory.
            if (da != null)
            {
                try
                {
                    dtype = (ApplicationDirectory)(Enum.Parse(typeof(ApplicationDirectory), da.Value, true));
                }
                catch (Exception)
                {
                    throw new ArgumentException("Invalid 'FileChooser' instruction: " +
                                "Illegal value of 'directory' attribute.");
                }
            }
            // With a directory, filename holds the relative path. Without one, filepath or
            // filename must be non-empty.
            if (dtype != ApplicationDirectory.UNASSIGNED)
            {
                if (fna == null || fna.Value.Length == 0)
                {
                    throw new ArgumentException("Invalid 'FileChooser' instruction: " +
                        "'directory' attribute requires 'filename' attribute.");
                }
            }
            else if (fna == null || fna.Value.Length == 0)
            {
                if (fpa == null || fpa.Value.Length == 0)
                {
                    throw new ArgumentException("Invalid 'FileChooser' instruction: " +
                        "'filename' or 'filepath' attribute must be specified.");
                }
            }

            if (dtype != ApplicationDirectory.UNASSIGNED)
            {
                StringBuilder filepath = new StringBuilder();
                // application: tag, namespace; product : tag
                string categoryFolderName = "";
                string productFolderName = "";
                string dirsep = fna.Value;
                // Segments are split on '/' on every platform and later rejoined with the native
                // separator.
                string[] dirs = dirsep.Split('/');
                switch (dtype)
                {
                    // APPLICATION and MODEL both resolve against this model's library folder, with
                    // no rule on the segment count.
                    case ApplicationDirectory.APPLICATION:
                    case ApplicationDirectory.MODEL:
                        filepath.Append(x.getXInfo().getApplicationLibraryDirectory());
                        break;
                    // PRODUCT expects "category/file". Example: "electrical/m.mph" gives
                    // <root>/<ProductDirectory>/electrical/m.mph, with the product folder from
                    // XInfo and the category from the first segment.
                    case ApplicationDirectory.PRODUCT:
                        if (dirs.Length != 2)
                        {
                            throw new ArgumentException("Invalid 'FileChooser' instruction: " +
                                "When directory=\"product\", filename attribute must be a local " +
                                "path of length 2.");
                        }
                        // Model input can be in relative path:
                        productFolderName = x.getXInfo().ProductDirectory;
                        categoryFolderName = dirs[0];
                        filepath.Append(XInfo.getApplicationsRoot()).Append(System.IO.Path.DirectorySeparatorChar)
                            .Append(x.getXInfo().ProductDirectory);
                        break;
                    // ROOT expects "product/category/file" appended straight to the applications
                    // root; the first two segments become the folder names sent with the response.
                    case ApplicationDirectory.ROOT:
                        if (dirs.Length != 3)
                        {
                            throw new ArgumentException("Invalid 'FileChooser' instruction: " +
                                "When directory=\"root\", filename attribute must be a local " +
                                "path of length 3.");
                        }
                        // Model input can be in relative path:
                        productFolderName = dirs[0];
                        categoryFolderName = dirs[1];
                        filepath.Append(XInfo.getApplicationsRoot());
                        break;
                    default:
                        throw new NotImplementedException("No support implemented for " +
                            "'FileChooser' command 'directory' attribute value '" + da + "'.");
                }
                filepath.Append(System.IO.Path.DirectorySeparatorChar)
                    .Append(dirsep.Replace('/', System.IO.Path.DirectorySeparatorChar));

                // Only PRODUCT and ROOT send product and category folder names; for the library
                // folder the path alone is sent.
                if (dtype == ApplicationDirectory.APPLICATION || dtype == ApplicationDirectory.MODEL)
                {
                    x.setFileChooserResponse(atype.ToString().ToLowerInvariant(), filepath.ToString(),
                        isUserAction);
                }
                else
                {
                    x.setFileChooserResponse(atype.ToString().ToLowerInvariant(), filepath.ToString(),
                        productFolderName, categoryFolderName, isUserAction);
                }
            }
            else if (fpa != null && fpa.Value.Length > 0)
            {
                // Without a directory, a non-empty filepath wins over filename, and either is
                // passed verbatim without resolving.
                x.setFileChooserResponse(atype.ToString().ToLowerInvariant(), fpa.Value,
                    isUserAction);
            }
            else
            {
                x.setFileChooserResponse(atype.ToString().ToLowerInvariant(), fna.Value,
                    isUserAction);
            }
        }
    }
}
