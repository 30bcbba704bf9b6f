/*
 * Reads zipped model archives, turns their XML into small info objects and judges from those
 * whether a model's geometry can be opened. There are two readers, and each returns null on any
 * failure. ReadMphModelInfo parses model.xml into MphModelInfo, GeomsNode and FeatureNode.
 * ReadMphModelInfo2 parses modelinfo.xml into MphModelInfo2 and GeomsNode2. The library survey and
 * CheckMphCompatibility use the first shape and CheckMphCompatibility2 uses the second, while the
 * file-based live-link checks try the second reader first and fall back to the first when it
 * returns null. CsUnits maps length unit names to their symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using LLutil;

namespace Rennetor.FendaTix.AddIn
{
    public class CsMphModels
    {

        /// <summary>
        /// Hides the concrete MphFile behind IMphFile, passing both arguments through unchanged.
        /// </summary>
        public static IMphFile CreateMphFileReader(string fileName, string saveDataFolder)
        {
            return new MphFile(fileName, saveDataFolder);
        }

        public string VersionName { get; set; }

        /// <summary>
        /// Writes a plain-text survey of every .mph file under the folder: one line per model,
        /// marked Possible Candidate or Non compatible with tab-separated notes, then the total
        /// count and the list of candidates. Unlike CheckMphCompatibility, which stops at the first
        /// failing rule, every rule runs here, so all reasons collect in the notes.
        /// </summary>
        public static void ParseAllModelsInModelLibraryAndWriteInfo(DirectoryInfo modelsFolderDirectoryInfo, FileInfo outPutFile, bool overWriteIfExist)
        {

            if (outPutFile.Exists)
            {
                if (overWriteIfExist)
                {
                    outPutFile.Delete();
                }
                else
                {
                    return;
                }
            }

            // The writer is disposed, and so flushed, even if an exception escapes the loop.
            using (TextWriter reportWriter = outPutFile.CreateText())
            {
                int i;
                DirectoryInfo modelsFolder = modelsFolderDirectoryInfo;
                // Reported paths start at the last occurrence of "models" in the folder path; for
                // folder C:\lib\models and file C:\lib\models\heat\a.mph, i is 7 and the report
                // shows models\heat\a.mph.
                i = modelsFolder.FullName.LastIndexOf("models");
                int numberOfModels = 0;
                List<string> possibleCandidateList = new List<string>();
                // Searches all subfolders; with a three-character extension pattern, .NET also
                // returns extensions that merely begin with .mph (such as .mphx), and the
                // extension check below filters those out.
                FileInfo[] rgFiles = modelsFolder.GetFiles("*.mph", SearchOption.AllDirectories);
                foreach (FileInfo fi in rgFiles)
                {
                    try
                    {
                        if (fi.Extension.ToLower().CompareTo(".mph") != 0)
                        {
                            continue;
                        }

                        // Counted before parsing, so files that later throw still count toward the
                        // total.
                        numberOfModels++;

                        // A null result from an unreadable archive makes the next property access
                        // throw, which sends the file to the exception branch.
                        MphModelInfo mphModelInfo = ReadMphModelInfo(fi);

                        // Starts as a candidate; each fatal rule clears the flag, and every rule
                        // appends its note whether or not it is fatal.
                        bool candidate = true;

                        StringBuilder sbNonCompatible = new StringBuilder();

                        // An empty list fails here and also fails the next rule, since Find on an
                        // empty list returns null, so such a file gets two notes.
                        if (mphModelInfo.GeomsNodes.Count == 0)
                        {
                            sbNonCompatible.Append("\tContains no geom node.");
                            candidate = false;
                        }

                        // Find returns the first geoms node with any feature whose operation is
                        // not Finalize; null means every node holds only Finalize features or no
                        // features at all.
                        if (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureOtherThanFinalize) == null)
                        {
                            sbNonCompatible.Append("\tContains no other geometry feature other than Finalize.");
                            candidate = false;
                        }

                        // IsNotSpaceDimThree exempts nodes whose key starts with pgeom_, so such
                        // nodes never fail this rule, whatever their dimension.
                        if (mphModelInfo.GeomsNodes.Find(MphModelInfo.IsNotSpaceDimThree) != null)
                        {
                            sbNonCompatible.Append("\tContains geometry which isn't 3 Dimensional.");
                            candidate = false;
                        }

                        // Exactly one geoms node passes; zero was already flagged above.
                        if (mphModelInfo.GeomsNodes.Count > 1)
                        {
                            candidate = false;
                            sbNonCompatible.Append("\tContains more than one geom node.");
                        }

                        // Only a note: the candidate flag stays as it is here and is cleared only
                        // when such a feature coexists with a LiveLinkCAD feature in the next
                        // rule.
                        if (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureOtherThanFinalizeOrLiveLinkFeature) != null)
                        {
                            sbNonCompatible.Append("\tContains geometry feature other than LiveLinkCAD and Finalize.");		//Nonfatal
                        }

                        // The two searches run over all geoms nodes independently, so the two
                        // features may sit in different nodes and still fail this rule.
                        if ((mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureOtherThanFinalizeOrLiveLinkFeature) != null) &&
                            (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD) != null))
                        {
                            sbNonCompatible.Append("\tContains LiveLinkCAD geometry feature and geometry feature other than LiveLinkCAD and Finalize.");
                            candidate = false;
                        }

                        // Reports the connection of the first feature with a non-empty
                        // CadConnection inside the first node that has a LiveLinkCAD feature;
                        // other nodes are not examined, and no note is written when that node has
                        // no such feature.
                        if (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD) != null)
                        {
                            GeomsNode liveLinkCadGeomsNode = mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD);
                            FeatureNode liveLinkCadFeatureNode = liveLinkCadGeomsNode.FeatureNodes.Find(MphModelInfo.FeatureHasCadConnection);
                            if (liveLinkCadFeatureNode != null)
                            {
                                sbNonCompatible.Append("\tContains LiveLinkCAD geometry feature has cadconnection = " + liveLinkCadFeatureNode.CadConnection + ".");
                            }
                        }

                        // Zero model nodes fails as well as several; ModelNodesCount stays 0 when
                        // the XML has no modelNode element.
                        if (mphModelInfo.ModelNodesCount != 1)
                        {
                            sbNonCompatible.Append("\tContains " + mphModelInfo.ModelNodesCount.ToString() + " model nodes.");
                            candidate = false;
                        }

                        if (candidate)
                        {
                            // The candidate summary and the per-file line use the same trimmed
                            // path.
                            possibleCandidateList.Add(fi.FullName.Remove(0, i));
                            reportWriter.WriteLine("Possible Candidate : " + fi.FullName.Remove(0, i) + " Notes: " + sbNonCompatible.ToString());
                        }
                        else
                        {
                            reportWriter.WriteLine("Non compatible     : " + fi.FullName.Remove(0, i) + " Notes: " + sbNonCompatible.ToString());
                        }

                    }
                    catch (Exception)
                    {
                        // The blank lines set the exception message apart; any notes already
                        // collected for this file are dropped.
                        reportWriter.WriteLine();
                        reportWriter.WriteLine("Exception while parsing model " + fi.FullName.Remove(0, i));
                        reportWriter.WriteLine();
                    }

                }

                // The summary follows the per-file lines; numberOfModels counts every .mph file
                // tried, including those that threw.
                reportWriter.WriteLine();
                reportWriter.WriteLine("Number of mph files in model library root = " + numberOfModels);
                reportWriter.WriteLine("");
                reportWriter.WriteLine("Summary of Possible Candidates (#" + possibleCandidateList.Count + "):");
                foreach (string s in possibleCandidateList)
                {
                    reportWriter.WriteLine(s);
                }
            }

        }

        /// <summary>
        /// Result of the compatibility checks; each check returns the first rule a model breaks, so
        /// only one reason is reported even when several apply.
        /// </summary>
        public enum ModelCompatibility
        {
            Compatible,
            LaterVersion,
            NoGeometryNodes,
            TooManyGeometryNodes,
            TooManyModelNodes,
            NotSpaceDimThree,
            UnsupportedGeometryNodeFeatures,
            UnknownCompatibilityIssues
        }

        /// <summary>
        /// Checks the modelinfo.xml summary in a fixed order and returns at the first failing rule;
        /// callingOW is the live-link key the caller owns, the one link value allowed on
        /// geometries. Example: two standard 3D geometries give TooManyGeometryNodes and never
        /// reach the dimension test.
        /// </summary>
        public static ModelCompatibility CheckMphCompatibility2(MphModelInfo2 mphModelInfo, string callingOW)
        {
            // Since the MphFile object fails to initialize we could not determine
            // what the issue is. Likely wrong file format.
            if (mphModelInfo == null)
            {
                return ModelCompatibility.UnknownCompatibilityIssues;
            }

            // First we have to verify that the model is saved in a supported format
            // version.
            Version assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Version csFendaTixVersion = new Version(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);
            Version mphModelversion = new Version(mphModelInfo.RennetorVersion.Major, mphModelInfo.RennetorVersion.Minor, mphModelInfo.RennetorVersion.Build);

            // If the model is saved in a newer version, there is no way we can open it.
            if (mphModelversion > csFendaTixVersion)
            {
                return ModelCompatibility.LaterVersion;
            }

            // Runnable models are reported as UnknownCompatibilityIssues and not examined further.
            if (mphModelInfo.isRunnable)
            {
                return ModelCompatibility.UnknownCompatibilityIssues;
            }

            // The counts include only geometries whose type is standard; a geom without a type
            // attribute gets standard from the GeomsNode2 constructor.
            if (mphModelInfo.numberOfStandardGeometries() == 0)
            {
                return ModelCompatibility.NoGeometryNodes;
            }
            if (mphModelInfo.numberOfStandardGeometries() > 1)
            {
                return ModelCompatibility.TooManyGeometryNodes;
            }
            // At this point exactly one standard geometry exists, so a count other than 1 means
            // that one is not 3D.
            if (mphModelInfo.numberOfStandard3dGeometries() != 1)
            {
                return ModelCompatibility.NotSpaceDimThree;
            }

            //// Meshing cannot be open
            if (mphModelInfo.hasMeshControlElements())
            {
                return ModelCompatibility.UnsupportedGeometryNodeFeatures;
            }

            //// Check none of the other geometry features are Live Links, exception would be LLCAD.
            if (mphModelInfo.hasOtherLiveLinks(callingOW))
            {
                return ModelCompatibility.UnsupportedGeometryNodeFeatures;
            }

            // Any geometry whose type, lower-cased at read time, is neither standard nor hidden
            // rejects the model.
            if (!mphModelInfo.hasOnlyStandardAndHiddenGeometries())
            {
                return ModelCompatibility.UnsupportedGeometryNodeFeatures;
            }

            return ModelCompatibility.Compatible;
        }

        ////CheckMphCompatibility Version before change in Compatibility.
        public static ModelCompatibility CheckMphCompatibility(MphModelInfo mphModelInfo)
        {
            //Default Zero (Compatible)
            ModelCompatibility retval = ModelCompatibility.Compatible;

            // The version test runs only when the info and its version string exist; a model whose
            // version attribute was too short to read skips it and goes straight to the geometry
            // rules.
            if (mphModelInfo != null)
            {
                if (mphModelInfo.RennetorVersion != null)
                {
                    string mphModelVersion = mphModelInfo.RennetorVersion.Trim();
                    // Puts the add-in version name in the same shape as the model string: "v43"
                    // loses its leading v and gains a dot after the first character, giving "4.3".
                    string thisAddinVersion = Addin.VersionName.TrimStart(new Char[] { 'v' }).Insert(1, ".");

                    // Culture-invariant string comparison, character by character, so "4.4" counts
                    // as later than "4.3".
                    if (string.Compare(mphModelVersion, thisAddinVersion, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CompareOptions.None) > 0)
                    {
                        retval = ModelCompatibility.LaterVersion;
                    }
                }
            }

            if (retval == ModelCompatibility.LaterVersion)
            {
                return retval;
            }

            if (mphModelInfo == null)
            {
                return ModelCompatibility.UnknownCompatibilityIssues;
            }

            // From here the order decides the reported reason: node count, then feature content,
            // dimension, mixed live-link content and finally the model node count.
            if (mphModelInfo.GeomsNodes.Count == 0)
            {
                retval = ModelCompatibility.NoGeometryNodes;
                return retval;
            }

            if (mphModelInfo.GeomsNodes.Count > 1)
            {
                retval = ModelCompatibility.TooManyGeometryNodes;
                return retval;
            }

            //We don't support Finalize and / or LiveLinkCAD
            //Theoretically all models created with LLCAD will have atleast two features, LLCAD and Finalize, hence the test below will fail for them.
            if (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureOtherThanFinalize) == null)
            {
                // Reached when no node has any feature besides Finalize, which includes a single
                // node with no features.
                retval = ModelCompatibility.UnsupportedGeometryNodeFeatures;
                return retval;
            }

            // Nodes keyed pgeom_ are exempt from the dimension rule.
            if (mphModelInfo.GeomsNodes.Find(MphModelInfo.IsNotSpaceDimThree) != null)
            {
                retval= ModelCompatibility.NotSpaceDimThree;
                return retval;
            }

            // Rejects only the mix: a LiveLinkCAD feature together with some feature, ahead of
            // Finalize, that is not Finalize, LiveLinkCAD, GeomError or GeomWarning. With a single
            // node, both sit in that node.
            if ((mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureOtherThanFinalizeOrLiveLinkFeature) != null) && (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD) != null))
            {
                retval = ModelCompatibility.UnsupportedGeometryNodeFeatures;
                return retval;
            }

            // Zero model nodes also reports TooManyModelNodes, since only a count of exactly one
            // passes.
            if (mphModelInfo.ModelNodesCount != 1)
            {
                retval= ModelCompatibility.TooManyModelNodes;
                return retval;
            }

            return retval;
        }

        /// <summary>
        /// Parses model.xml from the archive into MphModelInfo and handles two XML layouts of geoms
        /// elements. Any exception, such as an unreadable archive or malformed XML, yields null. An
        /// archive with no model.xml entry yields an empty info with no geoms nodes and zero model
        /// nodes.
        /// </summary>
        public static MphModelInfo ReadMphModelInfo(FileInfo mphFile)
        {
            try
            {
                MphModelInfo mphModelInfo = new MphModelInfo();

                // Lists the archive entries; only an entry named exactly model.xml is loaded, from
                // an in-memory copy of its bytes.
                List<ZipFile.CompressedFileEntry> rgFiles = ZipFile.ReadZipCompressedFile(mphFile);
                foreach (ZipFile.CompressedFileEntry fileEntry in rgFiles)
                {
                    if (fileEntry.FileName.CompareTo("model.xml") == 0)
                    {
                        using (MemoryStream ms = new MemoryStream(ZipFile.GetZipFileEntry(fileEntry)))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(ms);

                            // With no root element, the info is returned empty.
                            XmlNode element = xmlDoc.DocumentElement;

                            if (element != null)
                            {
                                //read rennetorVersion
                                if ((element.Attributes != null) && (element.Attributes.GetNamedItem("rennetorVersion") != null))
                                {
                                    // Only values of at least 11 characters are cut, so
                                    // Substring(7, 4) stays in range; a length of 11 gives indexes
                                    // 7 to 10. Shorter values leave RennetorVersion null.
                                    if (element.Attributes.GetNamedItem("rennetorVersion").InnerText.Length >= 11)
                                    {
                                        mphModelInfo.RennetorVersion = element.Attributes.GetNamedItem("rennetorVersion").InnerText.Substring(7, 4);
                                    }
                                }

                                // Only direct children are searched: geom under the root, then
                                // geoms under geom.
                                XmlNode geomNode = element.SelectSingleNode("./geom");

                                //Read data from geom nodes
                                if (geomNode != null)
                                {

                                    //Read new style geoms info if present
                                    XmlNodeList geomsNodes = geomNode.SelectNodes("./geoms");
                                    if (geomsNodes != null)
                                    {
                                        foreach (XmlNode node in geomsNodes)
                                        {

                                            //Read new style geoms info if present
                                            GeomsNode geomsNode = new GeomsNode();
                                            // A geoms element without a value child carries a tag
                                            // attribute and its features directly; one with a
                                            // value child carries a key attribute and wraps its
                                            // data in nested value elements.
                                            if (node.SelectSingleNode("./value") == null)
                                            {
                                                //Matching this Block with the Up to Rennetor 4.2 Models
                                                if ((node.Attributes != null) && (node.Attributes.GetNamedItem("tag") != null))
                                                {
                                                    geomsNode.Key = node.Attributes.GetNamedItem("tag").Value;
                                                }

                                                // .//features finds features at any depth under the
                                                // geoms element, so nested features are all added in
                                                // document order.
                                                XmlNodeList features = node.SelectNodes(".//features");
                                                if (features != null)
                                                {
                                                    foreach (XmlNode feature in features)
                                                    {
                                                        // A feature with no operationID is still added, with
                                                        // GeometryOperationId and CadConnection left null.
                                                        FeatureNode featureNode = new FeatureNode();
                                                        if (feature.Attributes != null)
                                                        {
                                                            if (feature.Attributes.GetNamedItem("operationID") != null)
                                                            {
                                                                featureNode.GeometryOperationId = feature.Attributes.GetNamedItem("operationID").Value;

                                                                // CadConnection is set only for LiveLinkCAD features
                                                                // that carry a cadconnection properties child; its
                                                                // value attribute is read directly.
                                                                if ((featureNode.GeometryOperationId.CompareTo("LiveLinkCAD") == 0) &&
                                                                     ((feature.SelectSingleNode("./properties[@tag=\"cadconnection\"]") != null)))
                                                                {
                                                                    featureNode.CadConnection = feature.SelectSingleNode("./properties[@tag=\"cadconnection\"]").Attributes.GetNamedItem("value").Value;
                                                                }

                                                            }
                                                        }

                                                        geomsNode.FeatureNodes.Add(featureNode);
                                                    }
                                                }

                                                // In this layout geomnative is a direct child of the
                                                // geoms element, whereas the other layout reads it
                                                // under the inner value element.
                                                XmlNode geomNativeNode = node.SelectSingleNode("./geomnative");
                                                if (geomNativeNode != null)
                                                {
                                                    int spaceDimV1 = 0;
                                                    if (geomNativeNode.Attributes != null)
                                                    {
                                                        // A non-numeric spaceDim leaves 0 through TryParse,
                                                        // which fails the 3D rule unless the key starts with
                                                        // pgeom_; a missing spaceDim attribute throws, and
                                                        // the whole read returns null.
                                                        int.TryParse(geomNativeNode.Attributes.GetNamedItem("spaceDim").Value, out spaceDimV1);
                                                    }
                                                    geomsNode.SpaceDim = spaceDimV1;
                                                }

                                            }
                                            else if (node.SelectSingleNode("./value") != null)
                                            {
                                                //Match for Rennetor 4.3b

                                                if ((node.Attributes != null) && (node.Attributes.GetNamedItem("key") != null))
                                                {
                                                    geomsNode.Key = node.Attributes.GetNamedItem("key").Value;
                                                }

                                                // The key doubles as the tag of the inner value
                                                // element; with no key attribute, Key stays null and
                                                // the XPath becomes value[@tag=""].
                                                if (node.SelectSingleNode("./value[@tag=\"" + geomsNode.Key + "\"]") != null)
                                                {
                                                    XmlNode taggedValueNode = node.SelectSingleNode("./value[@tag=\"" + geomsNode.Key + "\"]");
                                                    XmlNodeList features = taggedValueNode.SelectNodes(".//features");
                                                    if (features != null)
                                                    {
                                                        foreach (XmlNode feature in features)
                                                        {
                                                            FeatureNode featureNode = new FeatureNode();
                                                            // In this layout each feature's data sits on its own
                                                            // value child.
                                                            XmlNode featureValueNode = feature.SelectSingleNode("./value");
                                                            if (featureValueNode.Attributes != null)
                                                            {
                                                                if (featureValueNode.Attributes.GetNamedItem("operationID") != null)
                                                                {
                                                                    featureNode.GeometryOperationId = featureValueNode.Attributes.GetNamedItem("operationID").Value;

                                                                    if ((featureNode.GeometryOperationId.CompareTo("LiveLinkCAD") == 0) &&
                                                                        ((featureValueNode.SelectSingleNode("./properties[@key=\"cadconnection\"]") != null)))
                                                                    {
                                                                        // The connection text is the value attribute of the
                                                                        // value child of the cadconnection properties
                                                                        // element; each step is checked, so a partial entry
                                                                        // leaves CadConnection null.
                                                                        XmlNode cadConnectionValueNode = featureValueNode.SelectSingleNode("./properties[@key=\"cadconnection\"]").SelectSingleNode("./value");
                                                                        if ((cadConnectionValueNode != null) && (cadConnectionValueNode.Attributes != null) && (cadConnectionValueNode.Attributes.GetNamedItem("value") != null))
                                                                        {
                                                                            featureNode.CadConnection = cadConnectionValueNode.Attributes.GetNamedItem("value").Value;
                                                                        }
                                                                    }

                                                                }
                                                            }

                                                            geomsNode.FeatureNodes.Add(featureNode);
                                                        }
                                                    }

                                                    XmlNode geomNativeNode = taggedValueNode.SelectSingleNode("./geomnative");
                                                    if (geomNativeNode != null)
                                                    {
                                                        int spaceDimV2 = 0;
                                                        if (geomNativeNode.Attributes != null)
                                                        {
                                                            int.TryParse(geomNativeNode.Attributes.GetNamedItem("spaceDim").Value, out spaceDimV2);
                                                        }
                                                        geomsNode.SpaceDim = spaceDimV2;
                                                    }

                                                }

                                            }

                                            // Every geoms element adds one GeomsNode, even when
                                            // neither layout yielded a key, features or a
                                            // dimension, so GeomsNodes.Count equals the number of
                                            // geoms elements.
                                            mphModelInfo.GeomsNodes.Add(geomsNode);
                                        }
                                    }
                                }

                                // Counts the direct modelNodes children of the first modelNode
                                // element only.
                                XmlNode modelNode = element.SelectSingleNode("./modelNode");
                                if (modelNode != null)
                                {
                                    XmlNodeList modelNodes = modelNode.SelectNodes("./modelNodes");
                                    if (modelNodes != null)
                                    {
                                        mphModelInfo.ModelNodesCount = modelNodes.Count;
                                    }
                                }
                            }
                        }
                    }
                }

                return mphModelInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks only at the first geoms node with a LiveLinkCAD feature and, within it, at the
        /// first feature with a non-empty CadConnection; returns true when that connection equals
        /// either of two spellings that differ only in capitalization.
        /// </summary>
        public static bool HasModelLiveLinkForSolidWorksFeature(MphModelInfo mphModelInfo)
        {
            if (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD) != null)
            {
                GeomsNode geomsNode = mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD);
                FeatureNode featureNode = geomsNode.FeatureNodes.Find(MphModelInfo.FeatureHasCadConnection);
                if (featureNode != null)
                {
                    if ((featureNode.CadConnection.CompareTo("LiveLinkSolidWorks") == 0) || (featureNode.CadConnection.CompareTo("LiveLinkSOLIDWORKS") == 0))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Prefers the modelinfo.xml reader and its link key; model.xml is parsed only when that
        /// reader returns null, which happens for older unprotected models or on a read error. A
        /// file whose extension is not .mph, in any letter case, returns false without being
        /// opened.
        /// </summary>
        public static bool HasModelLiveLinkForSolidWorksFeature(FileInfo mphFile)
        {
            if (mphFile.Extension.ToLower().CompareTo(".mph") != 0)
            {
                return false;
            }

            MphModelInfo2 modelinfo = ReadMphModelInfo2(mphFile);
            if (modelinfo != null)
            {
                return modelinfo.hasLiveLink("llsw");
            }

            MphModelInfo mphModelInfo = ReadMphModelInfo(mphFile);
            return (mphModelInfo != null) && HasModelLiveLinkForSolidWorksFeature(mphModelInfo);
        }

        /// <summary>
        /// The same search as the other CAD check, but here only one exact spelling matches.
        /// </summary>
        public static bool HasModelLiveLinkForInventorFeature(MphModelInfo mphModelInfo)
        {
            if (mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD) != null)
            {
                GeomsNode geomsNode = mphModelInfo.GeomsNodes.Find(MphModelInfo.FeatureIsLiveLinkCAD);
                FeatureNode featureNode = geomsNode.FeatureNodes.Find(MphModelInfo.FeatureHasCadConnection);
                if ((featureNode != null) && (featureNode.CadConnection.CompareTo("LiveLinkInventor") == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The same fallback order as the other file-based check, with its own link key.
        /// </summary>
        public static bool HasModelLiveLinkForInventorFeature(FileInfo mphFile)
        {
            if (mphFile.Extension.ToLower().CompareTo(".mph") != 0)
            {
                return false;
            }

            MphModelInfo2 modelinfo = ReadMphModelInfo2(mphFile);
            if (modelinfo != null)
            {
                return modelinfo.hasLiveLink("llinventor");
            }

            MphModelInfo mphModelInfo = ReadMphModelInfo(mphFile);
            return (mphModelInfo != null) && HasModelLiveLinkForInventorFeature(mphModelInfo);
        }

        /// <summary>
        /// Parses modelinfo.xml into MphModelInfo2. Returns null on any exception, including a
        /// missing required root attribute (rennetorVersion, isRunnable, passwordProtection,
        /// modelType) or a geom without tag or dimension. Also returns null for unprotected models
        /// saved before the version gate below, so the callers fall back to ReadMphModelInfo.
        /// </summary>
        public static MphModelInfo2 ReadMphModelInfo2(FileInfo mphFile)
        {

            try
            {
                MphModelInfo2 mphModelInfo = new MphModelInfo2();

                List<ZipFile.CompressedFileEntry> rgFiles = ZipFile.ReadZipCompressedFile(mphFile);
                foreach (ZipFile.CompressedFileEntry fileEntry in rgFiles)
                {
                    if (fileEntry.FileName.CompareTo("modelinfo.xml") == 0)
                    {
                        using (MemoryStream ms = new MemoryStream(ZipFile.GetZipFileEntry(fileEntry)))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(ms);

                            XmlNode element = xmlDoc.DocumentElement;

                            if (element != null)
                            {
                                //read rennetorVersion
                                if (element.Attributes != null)
                                {

                                    // Version parsing needs at least major.minor; "true" and "on"
                                    // are matched exactly, letter case included.
                                    mphModelInfo.RennetorVersion = new Version(element.Attributes.GetNamedItem("rennetorVersion").InnerText);
                                    mphModelInfo.isRunnable = (element.Attributes.GetNamedItem("isRunnable").InnerText == "true");
                                    mphModelInfo.isPasswordProtected = (element.Attributes.GetNamedItem("passwordProtection").InnerText == "on");
                                    mphModelInfo.modelType = (element.Attributes.GetNamedItem("modelType").InnerText);
                                    //version on which saving the hasLiveLink attribute started.
                                    if (!(mphModelInfo.isPasswordProtected))
                                    {
                                        Version fsVersion = new Version("5.1.0.105");
                                        if (fsVersion.CompareTo(mphModelInfo.RennetorVersion) > 0)
                                        {
                                            return null;//Use the old xml file searially in this case
                                        }
                                    }
                                }

                                // A missing geometryInfo leaves GeomsNodes empty, which
                                // CheckMphCompatibility2 reports as NoGeometryNodes unless an
                                // earlier rule applies.
                                XmlNode geomInfoNode = element.SelectSingleNode("./geometryInfo");

                                //Read data from geom nodes
                                if (geomInfoNode != null)
                                {

                                    //read new style geoms info if present
                                    XmlNodeList geomsNodes = geomInfoNode.SelectNodes("./geom");
                                    // Each geom element becomes a GeomsNode2; tag and dimension
                                    // are required, and missing optional attributes keep the
                                    // constructor defaults.
                                    foreach (XmlNode node in geomsNodes)
                                    {
                                        //Read new style geoms info if present
                                        GeomsNode2 geomsNode = new GeomsNode2();
                                        geomsNode.tag = node.Attributes.GetNamedItem("tag").InnerText;
                                        geomsNode.dimension = int.Parse(node.Attributes.GetNamedItem("dimension").InnerText);
                                        if (node.Attributes.GetNamedItem("type") != null)
                                        {
                                            // Lower-cased so that the type tests in MphModelInfo2
                                            // can compare against lower-case literals.
                                            geomsNode.type = node.Attributes.GetNamedItem("type").InnerText.ToLower();
                                        }
                                        if (node.Attributes.GetNamedItem("hasLiveLink") != null)
                                        {
                                            // Stored as given, not lower-cased, so the caller's
                                            // link key must match its case exactly.
                                            geomsNode.hasLiveLink = node.Attributes.GetNamedItem("hasLiveLink").InnerText;
                                        }
                                        if (node.Attributes.GetNamedItem("hasProgramming") != null)
                                        {
                                            geomsNode.hasProgramming = ((node.Attributes.GetNamedItem("hasProgramming").InnerText == "true"));
                                        }
                                        if (node.Attributes.GetNamedItem("hasVirtual") != null)
                                        {
                                            geomsNode.hasVirtual = (node.Attributes.GetNamedItem("hasVirtual").InnerText == "true");
                                        }
                                        if (node.Attributes.GetNamedItem("hasMeshControl") != null)
                                        {
                                            geomsNode.hasMeshControl = (node.Attributes.GetNamedItem("hasMeshControl").InnerText == "true");
                                        }
                                        mphModelInfo.GeomsNodes.Add(geomsNode);
                                    }
                                }

                            }
                        }
                    }
                }

                return mphModelInfo;
            }
            catch (Exception)
            {
                return null;
            }

        }

    }

    /// <summary>
    /// Summary read from modelinfo.xml; its query methods feed CheckMphCompatibility2 and the
    /// file-based live-link checks.
    /// </summary>
    public class MphModelInfo2
    {
        public Version RennetorVersion { get; set; }

        public bool isRunnable { get; set; }

        public bool isPasswordProtected { get; set; }

        public string modelType { get; set; }

        /// <summary>
        /// True when every geometry is standard or hidden, including when there are no geometries.
        /// </summary>
        internal bool hasOnlyStandardAndHiddenGeometries()
        {
            return !this.GeomsNodes.Any(g => (g.type != "standard" && g.type != "hidden"));
        }

        internal int numberOfStandardGeometries()
        {
            // Hidden geometries and all other types are left out of the count.
            return this.GeomsNodes.Count(g => (g.type == "standard"));
        }

        internal int numberOfStandard3dGeometries()
        {
            return this.GeomsNodes.Count(g => (g.type == "standard") && (g.dimension == 3));
        }

        /// <summary>
        /// A geometry with an empty link value never counts, so only links other than the caller's
        /// own reject the model; with caller key A, the values "" and A pass, while B fails.
        /// </summary>
        internal bool hasOtherLiveLinks(string callingOW)
        {
            return this.GeomsNodes.Any(g => (g.hasLiveLink != callingOW) && (g.hasLiveLink != String.Empty));
        }

        /// <summary>
        /// Exact, case-sensitive match against each geometry's link value.
        /// </summary>
        internal bool hasLiveLink(string callingOW)
        {
            return this.GeomsNodes.Any(g => (g.hasLiveLink == callingOW));
        }

        internal bool hasMeshControlElements()
        {
            return this.GeomsNodes.Any(g => (g.hasMeshControl));
        }

        public List<GeomsNode2> GeomsNodes { get; set; }

        public MphModelInfo2()
        {
            // Starting with an empty list lets the query methods run when the file has no
            // geometryInfo.
            this.GeomsNodes = new List<GeomsNode2>();
        }

    }

    /// <summary>
    /// The defaults describe a geom whose optional attributes are absent: standard type, no live
    /// link, and no programming, virtual or mesh-control flags.
    /// </summary>
    public class GeomsNode2
    {
        public GeomsNode2()
        {
            type = "standard";
            hasLiveLink = "";
            hasProgramming = false;
            hasVirtual = false;
            hasMeshControl = false;
        }

        public string tag { get; set; }
        public int dimension { get; set; }
        public string type { get; set; }
        public string hasLiveLink { get; set; }
        public bool hasProgramming { get; set; }
        public bool hasVirtual { get; set; }
        public bool hasMeshControl { get; set; }

    }

    /// <summary>
    /// Info read from model.xml; its static predicates are passed to List.Find by the library
    /// survey and by CheckMphCompatibility.
    /// </summary>
    public class MphModelInfo
    {
        /// <summary>
        /// Four characters cut from the file's version attribute, or null when that attribute was
        /// absent or shorter than 11 characters; it is compared as a string, not as a Version.
        /// </summary>
        public string RennetorVersion { get; set; }

        /// <summary>
        /// True for nodes that are not 3D, except that keys starting with pgeom_ always pass.
        /// </summary>
        public static bool IsNotSpaceDimThree(GeomsNode geomsNode)
        {
			//If the production geometry is imported use this logic...
            if ((geomsNode.SpaceDim != 3) && (!(geomsNode.Key.StartsWith("pgeom_"))))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans the features in order and stops at the first Finalize; returns true only if some
        /// feature before it is not LiveLinkCAD, GeomError or GeomWarning. A node keyed pgeom_
        /// always gives false, and features after Finalize are never considered. Example:
        /// LiveLinkCAD, Block, Finalize gives true; LiveLinkCAD, Finalize, Block gives false.
        /// </summary>
        public static Boolean FeatureOtherThanFinalizeOrLiveLinkFeature(GeomsNode geomsNode)
        {
            foreach (FeatureNode f in geomsNode.FeatureNodes)
            {
				//Stop at Finalize; skip LiveLinkCAD, GeomError and GeomWarning...
				if (f.GeometryOperationId.Equals("Finalize"))
                {
                    return false;
                }

				if( !( f.GeometryOperationId.Equals("LiveLinkCAD"))
					&& !(geomsNode.Key.StartsWith("pgeom_"))
					&& !( f.GeometryOperationId.Equals("GeomError"))
					&& !( f.GeometryOperationId.Equals("GeomWarning"))
				  )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any feature, wherever it is placed, is not Finalize; a node with no
        /// features gives false.
        /// </summary>
        public static Boolean FeatureOtherThanFinalize(GeomsNode geomsNode)
        {
            foreach (FeatureNode f in geomsNode.FeatureNodes)
            {
                if (f.GeometryOperationId.CompareTo("Finalize") != 0)
                {
                    return true;
                }

            }

            return false;
        }

        public static Boolean FeatureIsLiveLinkCAD(GeomsNode geomsNode)
        {
            foreach (FeatureNode f in geomsNode.FeatureNodes)
            {
                if (f.GeometryOperationId.CompareTo("LiveLinkCAD") == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null and an empty connection string both count as having no connection.
        /// </summary>
        public static Boolean FeatureHasCadConnection(FeatureNode featureNode)
        {
            if ((featureNode.CadConnection != null) && (featureNode.CadConnection.Length != 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Count of modelNodes children, left at 0 when model.xml has no modelNode element.
        /// </summary>
        public int ModelNodesCount { get; set; }

        public List<GeomsNode> GeomsNodes { get; set; }

        public MphModelInfo()
        {
            this.GeomsNodes = new List<GeomsNode>();
        }
    }

    /// <summary>
    /// One geoms element from model.xml; SpaceDim stays 0 when no geomnative element was found, and
    /// Key stays null when no tag or key attribute was present.
    /// </summary>
    public class GeomsNode
    {
        public int SpaceDim { get; set; }

        public List<FeatureNode> FeatureNodes { get; set; }

        public string Key { get; set; }

        public GeomsNode()
        {
            this.FeatureNodes = new List<FeatureNode>();
        }
    }

    /// <summary>
    /// One features element; both strings stay null unless the XML supplies them, and CadConnection
    /// is filled only for LiveLinkCAD features.
    /// </summary>
    public class FeatureNode
    {
        public string GeometryOperationId { get; set; }

        public string CadConnection { get; set; }

    }

    public class CsUnits
    {
        public static String[] GetCsUnits()
        {
            return CsCommands.GetCsUnits();
        }

        /// <summary>
        /// Keys are full unit names, matched case-sensitively by the default comparer; values are
        /// the printed symbols.
        /// </summary>
        private static Dictionary<String, String> CsLengthUnits = new Dictionary<string, string>()
        {
            {"yottameter","Ym"},
            {"zettameter","Zm"},
            {"exameter","Em"},
            {"petameter","Pm"},
            {"terameter","Tm"},
            {"gigameter","Gm"},
            {"megameter","Mm"},
            {"kilometer","km"},
            {"hectometer","hm"},
            {"decameter","dam"},
            {"meter","m"},
            {"decimeter","dm"},
            {"centimeter","cm"},
            {"millimeter","mm"},
            {"micrometer","µm"},
            {"nanometer","nm"},
            {"picometer","pm"},
            {"femtometer","fm"},
            {"attometer","am"},
            {"zeptometer","zm"},
            {"yoctometer","ym"},
            {"inch","in"},
            {"milliinch","mil"},
            {"microinch","µin"},
            {"foot","ft"},
            {"mile","mi"},
            {"nautimile","nmi"},
            {"yard","yd"},
            {"angstrom","Å"}
        };

        /// <summary>
        /// Looks up the argument's ToString text, so the unit name must equal a key exactly;
        /// millimeter gives mm, and any other name returns an empty string instead of throwing.
        /// </summary>
        public static String GetCsLengthSymbol(CsLengthUnit csLengthUnit)
        {
            if (CsLengthUnits.ContainsKey(csLengthUnit.ToString()))
            {
                return CsLengthUnits[csLengthUnit.ToString()];
            }
            return "";
        }
    }
}
