/*
 * Builds and maintains a Windows Forms tree of simulation model files (.mph) found under a library
 * root folder and under folders the user adds, and shows a preview image, description and PDF for
 * the selected model. The constructor reads the library root, the user libraries and the
 * documentation folder from a prefs file of key=value lines. The tree is filled only when the host
 * calls AddModelsContent, which either walks every folder or keeps only the folders and models
 * named in a per-product XML filter, and then reorders some top-level nodes. Tree node keys are
 * full file-system paths, and _modelLibraryModelsDict uses the same paths as keys for library
 * model records, so selection, PDF and refresh logic all find models by node key. Toolbar handlers
 * rewrite the prefs file and rebuild the tree through RefreshModelLibrary, and the open button
 * raises OpenModelCalled with the selected file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using LLutil;

namespace Rennetor.FendaTix.AddIn.UserControls
{
    public partial class ModelLibraryControl : UserControl
    {
        /// <summary>
        /// Prefixes of lines in the prefs file; the rest of each line is the value, with colons and
        /// backslashes escaped as in C\:\\dir. The two applicationsroot lines hold parallel comma
        /// lists: the n-th key is an install root and the n-th value is the library root chosen for
        /// that install.
        /// </summary>
        private const string UserLibraryPrefsString = "general.custom.userapplicationlibraries=";
        private const string ModelLibRootPrefsValuesString = "general.custom.applicationsroot.values=";
        private const string ModelLibRootPrefsKeyString = "general.custom.applicationsroot.keys=";
        private const string ModelsDocRootPrefsString = "help.source.docroot=";

        /// <summary>
        /// Native tree-view message for setting extended styles, and the two style flags the
        /// constructor sends with it.
        /// </summary>
        private const uint TvmSetExtendedStyle = 0x112C;
        private const int TvsExDoubleBuffer = 0x0004;
        private const int TvsExFadeInOutExpandos = 0x0040;

        /// <summary>
        /// The handler receives the FileInfo built from the selected node's key, which for model
        /// leaves is the full .mph path.
        /// </summary>
        public delegate void OpenModelHandler(FileInfo mphModelFileInfo);
        public event OpenModelHandler OpenModelCalled;

        /// <summary>
        /// Library root. It starts at the models folder under the install root and is replaced by
        /// ResolveModelsLibraryRoot or by the set-root button; every library model record is
        /// created with the value current at that time.
        /// </summary>
        private DirectoryInfo _modelsDirectoryInfo = new DirectoryInfo(Path.Combine(CsPaths.CsRoot, "models"));
        /// <summary>
        /// Documentation root passed to each ModelLibraryModel; ResolveDocRoot replaces it only
        /// with a prefs path that exists.
        /// </summary>
        private DirectoryInfo _modelsDocRootDirectoryInfo = new DirectoryInfo(Path.Combine(CsPaths.CsRoot, "doc"));
        /// <summary>
        /// Model records keyed by full .mph path, the same string used as the tree node key. Only
        /// library models are stored, never user-library ones, so AfterSelect and the PDF button
        /// offer a description and PDF only for library models; the key check also keeps one file
        /// from being listed twice.
        /// </summary>
        private Dictionary<string, ModelLibraryModel> _modelLibraryModelsDict = new Dictionary<string, ModelLibraryModel>();
        /// <summary>
        /// User library folders in the order they were added; this list, not the tree, is what gets
        /// written to the prefs file and rebuilt on refresh.
        /// </summary>
        private List<DirectoryInfo> _userDefinedLibrariesDirectoryInfo = new List<DirectoryInfo>();
        /// <summary>
        /// Top-level folder name mapped to icon key, loaded from the embedded XML; used only by the
        /// unfiltered build.
        /// </summary>
        private Dictionary<string, string> _defaultModelFolderIconsDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Filter mode of the last AddModelsContent call, reused by RefreshModelLibrary so a
        /// refresh keeps the same view.
        /// </summary>
        private ModelFilterContent _modelFilterContent;
        private XmlDocument _xmlModelFilter;
        /// <summary>
        /// Top-level nodes picked out by display text while building, so they can be moved once all
        /// folders are added; reset at the start of every AddModelsContent call.
        /// </summary>
        private TreeNode _rennetorMultiphysicsTreeNode;
        private TreeNode _livelinkForMatlabTreeNode;
        private Dictionary<string, TreeNode> _livelinksForCadProductsTreeNodes = new Dictionary<string, TreeNode>();

        public ModelLibraryControl()
        {
            InitializeComponent();
            // Gives the tree the Explorer visual style. Both this call and the style messages need
            // the native handle, and reading Handle creates it.
            Win32.SetWindowTheme(modelTreeView.Handle, "explorer", null);
            // The message takes a mask and a style value. Passing the same flag for both turns on
            // just that flag, so the two calls add fading expand glyphs and then double buffering
            // without clearing each other.
            Win32.SendMessage(
                modelTreeView.Handle,
                TvmSetExtendedStyle,
                TvsExFadeInOutExpandos,
                TvsExFadeInOutExpandos);
            Win32.SendMessage(
                modelTreeView.Handle,
                TvmSetExtendedStyle,
                TvsExDoubleBuffer,
                TvsExDoubleBuffer);
            // Loaded before any tree is built because AddAllModelsContent reads this mapping to
            // choose top-level icons.
            PopulateDefaultModelFolderIconsDictionary();

            modelDescriptionLabel.Text = "";
            modelPdfButton.Text = LocalizeAndCapitalize("Open_PDF");
            openButton.Text = LocalizeAndCapitalize("Open_application");

            // One image list serves both the toolbar and the tree, so every node image key used
            // later (folder, leaf, compact-model and empty-preview images) is looked up in this
            // icon folder.
            modelLibraryToolStrip.ImageList = CsResources.GetAllIconsImageList(
                CsResources.GetIconsFolder(Addin.ProductName), false);
            modelTreeView.ImageList = modelLibraryToolStrip.ImageList;
            refreshToolStripButton.ImageKey = "refresh.png";
            refreshToolStripButton.Text = Localize("Refresh");
            refreshToolStripButton.ToolTipText = refreshToolStripButton.Text;
            modelLibPathToolStripButton.ImageKey = "defineroot.png";
            modelLibPathToolStripButton.Text = Localize("Set_library_root");
            modelLibPathToolStripButton.ToolTipText = modelLibPathToolStripButton.Text;
            userModelLibraryToolStripButton.ImageKey = "new_user_library.png";
            userModelLibraryToolStripButton.Enabled = true;
            userModelLibraryToolStripButton.Text = Localize("Add_user_library");
            userModelLibraryToolStripButton.ToolTipText = userModelLibraryToolStripButton.Text;
            removeSelectedToolStripButton.ImageKey = "delete_selected.png";
            // Remove stays disabled until AfterSelect finds a top-level user library selected.
            removeSelectedToolStripButton.Enabled = false;
            removeSelectedToolStripButton.Text = Localize("Remove_selected");
            removeSelectedToolStripButton.ToolTipText = removeSelectedToolStripButton.Text;
            modelLibraryUpdateToolStripButton.ImageKey = "model_library_update.png";
            modelLibraryUpdateToolStripButton.Enabled = false;
            modelLibraryUpdateToolStripButton.Text = Localize("Application_Library_update");
            modelLibraryUpdateToolStripButton.ToolTipText = modelLibraryUpdateToolStripButton.Text;
            toolStripButtonDynamicHelp.ImageKey = "dynamic_help.png";
            toolStripButtonDynamicHelp.Text = Localize("Help");
            toolStripButtonDynamicHelp.ToolTipText = toolStripButtonDynamicHelp.Text;
            toolStripButtonDynamicHelp.Enabled = false;

            // Order matters: the library root must be resolved before SetModelFilterContent or
            // AddModelsContent runs, since filter files and model records are built from it. The
            // tree itself stays empty until the host calls AddModelsContent.
            ResolveModelsLibraryRoot();
            ResolveUserDefinedModelLibraries();
            ResolveDocRoot();
            // Hooked here rather than in the designer. The handler marks model leaves that have no
            // stored solutions only when their parent is expanded, so zip files are opened lazily.
            modelTreeView.AfterExpand += new TreeViewEventHandler(modelTreeView_AfterExpand);
        }

        /// <summary>
        /// Unlike Localize below, exceptions from the helper are not caught here.
        /// </summary>
        private static string LocalizeAndCapitalize(string resourceId)
        {
            return LLutil.LocalizationHelper.LocalizeAndCapitalize(resourceId, false);
        }

        /// <summary>
        /// Finds the embedded resource whose name ends with the XML file name, because manifest
        /// resource names carry a namespace prefix. It then maps each folder element's name to the
        /// icon key modlib_&lt;producttag&gt;.png; for example, name Heat_Transfer with producttag
        /// ht gives modlib_ht.png. A missing attribute or a repeated name throws, which stops
        /// loading, and entries added before that stay.
        /// </summary>
        private void PopulateDefaultModelFolderIconsDictionary()
        {
            try
            {
                string pathToXmlToBeTransformed = "";
                foreach (string resName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                {
                    if (resName.EndsWith("XmlDefaultModelFolderIcons.xml"))
                    {
                        pathToXmlToBeTransformed = resName;
                        break;
                    }
                }
                if (pathToXmlToBeTransformed.Length > 0)
                {
                    using (Stream xmlFromRes = Assembly.GetExecutingAssembly().GetManifestResourceStream(pathToXmlToBeTransformed))
                    {
                        if (xmlFromRes != null)
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(xmlFromRes);
                            XmlNodeList xmlNodeFolderList = xmlDoc.SelectNodes("//folder");
                            foreach (XmlNode folderNode in xmlNodeFolderList)
                            {
                                string name = folderNode.Attributes.GetNamedItem("name").Value;
                                string producttag = folderNode.Attributes.GetNamedItem("producttag").Value;

                                _defaultModelFolderIconsDictionary.Add(name, "modlib_" + producttag + ".png");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the skeleton of the XML that PopulateDefaultModelFolderIconsDictionary reads: a
        /// modellibrary root with one folder element per top-level directory of the current library
        /// root, each with its name and an empty producttag to be filled in. Errors are caught and
        /// end the method.
        /// </summary>
        private void CreateDefaultModelFolderIconsXml(string outputFile)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode modelLibraryNode = xmlDoc.CreateElement("modellibrary");
                xmlDoc.AppendChild(modelLibraryNode);

                foreach (DirectoryInfo folderInfo in _modelsDirectoryInfo.GetDirectories())
                {
                    XmlNode folderNode = xmlDoc.CreateElement("folder");

                    XmlAttribute nameAttribute = xmlDoc.CreateAttribute("name");
                    nameAttribute.Value = folderInfo.Name;

                    XmlAttribute productAttribute = xmlDoc.CreateAttribute("producttag");

                    folderNode.Attributes.Append(nameAttribute);
                    folderNode.Attributes.Append(productAttribute);
                    modelLibraryNode.AppendChild(folderNode);
                }

                xmlDoc.Save(outputFile);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only loads the filter document. It neither stores the mode nor rebuilds the tree, and
        /// AddModelsContent reloads the filter itself for the filtered modes.
        /// </summary>
        public void SetModelFilterContent(ModelFilterContent modelFilterContent)
        {
            _xmlModelFilter = ReadXmlModelFilterFile(modelFilterContent);            
        }

        /// <summary>
        /// Maps each filtered mode to an XML file inside the matching product folder of the current
        /// library root. Returns null for any other mode or when the file does not exist, which
        /// makes AddModelsContent show all models instead; a file that is not well-formed makes
        /// Load throw to the caller.
        /// </summary>
        private XmlDocument ReadXmlModelFilterFile(ModelFilterContent modelFilterContent)
        {
            FileInfo xmlFileInfo;
            switch (modelFilterContent)
            {
                case ModelFilterContent.LiveLinkForSolidWorksOneWindow:
                    xmlFileInfo = new FileInfo(Path.Combine(_modelsDirectoryInfo.FullName, @"LiveLink_for_SolidWorks\.onewindowmodels.xml"));
                    if (!xmlFileInfo.Exists)
                    {
                        return null;
                    }
                    else
                    {
                        XmlDocument xmlModelFilter = new XmlDocument();
                        xmlModelFilter.Load(xmlFileInfo.FullName);
                        return xmlModelFilter;
                    }
                case ModelFilterContent.LiveLinkForInventorOneWindow:
                    xmlFileInfo = new FileInfo(Path.Combine(_modelsDirectoryInfo.FullName, @"LiveLink_for_Inventor\.onewindowmodels.xml"));
                    if (!xmlFileInfo.Exists)
                    {
                        return null;
                    }
                    else
                    {
                        XmlDocument xmlModelFilter = new XmlDocument();
                        xmlModelFilter.Load(xmlFileInfo.FullName);
                        return xmlModelFilter;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the resource key itself when the lookup throws, so labels fall back to the raw
        /// key text.
        /// </summary>
        private string Localize(string input)
        {
            try
            {
                return LLutil.LocalizationHelper.Localize(input);
            }
            catch (Exception)
            {
                return input;
            }
        }

        /// <summary>
        /// Looks up the library root chosen for this installation. The prefs file keeps two lines
        /// of parallel comma lists, keys (install roots) and values (library roots), and the loop
        /// stops as soon as both lines have been seen. If the values line is missing or the lists
        /// differ in length, the default root stays; any exception resets the root to the default
        /// models folder.
        /// </summary>
        private void ResolveModelsLibraryRoot()
        {
            try
            {
                FileInfo prefs = new FileInfo(Path.Combine(CsPaths.CsSettingsFolder, "rennetor.prefs"));
                if (prefs.Exists)
                {
                    string librootValues = "";
                    string librootKeys = "";
                    string[] fileLines = File.ReadAllLines(prefs.FullName);

                    int libraryRootValuesLineNumber = -1;
                    int libraryRootKeysLineNumber = -1;
                    for (int i = 0; i < fileLines.Length; i++)
                    {
                        if (fileLines[i].StartsWith(ModelLibRootPrefsValuesString))
                        {
                            librootValues = fileLines[i].Replace(ModelLibRootPrefsValuesString, "");
                            libraryRootValuesLineNumber = i;
                            if (libraryRootKeysLineNumber != -1) break;
                        }
                        if (fileLines[i].StartsWith(ModelLibRootPrefsKeyString))
                        {
                            librootKeys = fileLines[i].Replace(ModelLibRootPrefsKeyString, "");
                            libraryRootKeysLineNumber = i;
                            if (libraryRootValuesLineNumber != -1) break;
                        }
                    }
                    if (libraryRootValuesLineNumber == -1) return;

                    string[] roots = librootValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    string[] keys = librootKeys.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Example: keys C\:\\prog and values D\:\\lib with install root C:/prog
                    // convert to C:\prog on both sides, so the root becomes D:\lib. The comparison
                    // is case-sensitive, and if several keys match, the last one wins.
                    if (keys.Length > 0 && keys.Length == roots.Length)
                    {
                        for (int i = 0; i < keys.Length; i++)
                        {
                            string keyPath = keys[i];
                            if (string.Compare(
                                    ConvertPropertyPathToInternal(keyPath),
                                    CsPaths.CsRoot.Replace("/", @"\")) == 0)
                            {
                                string value = roots[i];
                                value = ConvertPropertyPathToInternal(value);
                                if (value.Length > 0)
                                {
                                    _modelsDirectoryInfo = new DirectoryInfo(value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                _modelsDirectoryInfo = new DirectoryInfo(Path.Combine(CsPaths.CsRoot, "models"));
            }
        }

        /// <summary>
        /// Reads the first user-library line and unescapes each comma-separated entry, so
        /// C\:\\my\\libs becomes C:\my\libs, then keeps the Uri's local path. An entry that cannot
        /// be parsed throws, which ends the method; entries read before it stay in the list.
        /// </summary>
        private void ResolveUserDefinedModelLibraries()
        {
            try
            {
                FileInfo prefs = new FileInfo(Path.Combine(CsPaths.CsSettingsFolder, "rennetor.prefs"));
                if (prefs.Exists)
                {
                    string[] stringArray = File.ReadAllLines(prefs.FullName);
                    foreach (string s in stringArray)
                    {
                        if (s.StartsWith(UserLibraryPrefsString))
                        {
                            string[] library = s.Replace(UserLibraryPrefsString, "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string lib in library)
                            {
                                Uri newUri = new Uri(lib.Replace("\\:", ":").Replace("\\\\", @"\"));
                                _userDefinedLibrariesDirectoryInfo.Add(new DirectoryInfo(newUri.LocalPath));
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes the documentation root from the first matching line after unescaping. A path that
        /// does not exist leaves the default doc folder in place, and any exception also restores
        /// the default.
        /// </summary>
        private void ResolveDocRoot()
        {
            try
            {
                FileInfo prefs = new FileInfo(Path.Combine(CsPaths.CsSettingsFolder, "rennetor.prefs"));
                if (prefs.Exists)
                {
                    string[] stringArray = File.ReadAllLines(prefs.FullName);
                    foreach (string s in stringArray)
                    {
                        if (s.StartsWith(ModelsDocRootPrefsString))
                        {
                            string docRoot = s.Replace(ModelsDocRootPrefsString, "").Replace("\\:", ":").Replace("\\\\", @"\");
                            if (!Directory.Exists(docRoot))
                            {
                                break;
                            }
                            _modelsDocRootDirectoryInfo = new DirectoryInfo(docRoot);
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                _modelsDocRootDirectoryInfo = new DirectoryInfo(Path.Combine(CsPaths.CsRoot, "doc"));
            }
        }

        /// <summary>
        /// Builds the tree for the given mode on top of whatever nodes are already present; key
        /// checks avoid duplicates, and RefreshModelLibrary clears the tree first when a full
        /// rebuild is wanted. BeginUpdate, with EndUpdate in finally, stops redrawing during the
        /// many inserts and always resumes it, even when building throws.
        /// </summary>
        public void AddModelsContent(ModelFilterContent modelFilterContent)
        {
            modelTreeView.BeginUpdate();
            try
            {
                // The special-node caches refer to nodes from the previous build and must be reset
                // before the builders fill them again.
                _rennetorMultiphysicsTreeNode = null;
                _livelinkForMatlabTreeNode = null;
                _livelinksForCadProductsTreeNodes.Clear();
                _modelFilterContent = modelFilterContent;
                switch (_modelFilterContent)
                {
                    case ModelFilterContent.AllModelsContent:
                        AddAllModelsContent();
                        break;
                    // A filtered mode falls back to the full library when its filter file is
                    // absent.
                    case ModelFilterContent.LiveLinkForSolidWorksOneWindow:
                        _xmlModelFilter = ReadXmlModelFilterFile(modelFilterContent);
                        if (_xmlModelFilter != null)
                        {
                            AddFilteredModelsContent();
                        }
                        else
                        {
                            AddAllModelsContent();
                        }
                        break;
                    case ModelFilterContent.LiveLinkForInventorOneWindow:
                        _xmlModelFilter = ReadXmlModelFilterFile(modelFilterContent);
                        if (_xmlModelFilter != null)
                        {
                            AddFilteredModelsContent();
                        }
                        else
                        {
                            AddAllModelsContent();
                        }
                        break;
                    default:
                        AddAllModelsContent();
                        break;
                }
                // Moves the multiphysics product node to the top. A clone, children included, is
                // inserted at 0 and the original removed; the insert shifts the original one place
                // down, hence originalIndex + 1. Example: the original is at index 3, the clone
                // goes in at 0, the original is now at 4, and RemoveAt(4) removes it.
                if (_rennetorMultiphysicsTreeNode != null && _rennetorMultiphysicsTreeNode.Index != 0)
                {
                    TreeNode newNode = _rennetorMultiphysicsTreeNode.Clone() as TreeNode;
                    if (newNode != null)
                    {
                        int originalIndex = _rennetorMultiphysicsTreeNode.Index;
                        modelTreeView.Nodes.Insert(0, newNode);
                        modelTreeView.Nodes.RemoveAt(originalIndex + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                modelTreeView.EndUpdate();
            }
        }

        // Check if there is any models in the library, returns false if no models found.
        private bool CheckIfAnyModelsExist(DirectoryInfo directoryInfo)
        {
            bool modelFound = false;

            try
            {
                // Depth-first search: subfolders are checked before the folder's own files, and
                // the first .mph found anywhere returns true at once, with the extension compared
                // case-insensitively. An exception while listing, such as from a denied folder,
                // makes this folder count as having no models.
                foreach (DirectoryInfo tmpDirInfo in directoryInfo.GetDirectories())
                {
                    if (CheckIfAnyModelsExist(tmpDirInfo))
                    {
                        return true;
                    }
                }

                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    if (fileInfo.Extension.ToLower().CompareTo(".mph") == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return modelFound;
        }

        // Check if there is any filtered models in the library directory according to
        // the specified xml node, returns false if no models found.
        private bool CheckIfAnyFilteredModelsExist(XmlNode xmlFolderNode, DirectoryInfo directoryInfo)
        {
            bool modelFound = false;

            try
            {
                // A folder counts only if the filter names it. Folder elements are matched to
                // subfolders by exact, case-sensitive name and searched recursively. A model
                // element matches a file whose name equals its name attribute plus .mph, so <model
                // name="busbar"/> matches busbar.mph but not Busbar.mph. An element without a name
                // attribute throws, which is caught and makes the result false.
                XmlNodeList xmlFolderList = xmlFolderNode.SelectNodes("./folder");
                XmlNodeList xmlModelList = xmlFolderNode.SelectNodes("./model");
                if (xmlFolderList != null)
                {
                    foreach (XmlNode xmlNode in xmlFolderList)
                    {
                        foreach (DirectoryInfo tmpDirInfo in directoryInfo.GetDirectories())
                        {
                            if (xmlNode.Attributes != null &&
                                xmlNode.Attributes.GetNamedItem("name").Value.CompareTo(tmpDirInfo.Name) == 0)
                            {
                                if (CheckIfAnyFilteredModelsExist(xmlNode, tmpDirInfo))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                if (xmlModelList != null)
                {
                    foreach (XmlNode xmlNode in xmlModelList)
                    {
                        foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                        {
                            if (xmlNode.Attributes != null &&
                                (xmlNode.Attributes.GetNamedItem("name").Value + ".mph").CompareTo(fileInfo.Name) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return modelFound;
        }

        /// <summary>
        /// Adds the top-level folders that appear among the filter's root folder elements and
        /// contain a filtered model, then reorders the special nodes and appends the user
        /// libraries.
        /// </summary>
        private void AddFilteredModelsContent()
        {
            if (_xmlModelFilter != null)
            {
                if (_xmlModelFilter.DocumentElement != null)
                {
                    XmlNodeList xmlFolderList = _xmlModelFilter.DocumentElement.SelectNodes("./folder");
                    DirectoryInfo[] directoryInfoArray;
                    try
                    {
                        directoryInfoArray = _modelsDirectoryInfo.GetDirectories();
                    }
                    catch
                    {
                        return;
                    }
                    foreach (DirectoryInfo directoryInfo in directoryInfoArray)
                    {
                        // Keys are full paths without a trailing backslash, the same form used
                        // when the node is added below.
                        if (!modelTreeView.Nodes.ContainsKey(directoryInfo.FullName.TrimEnd(new char[] { '\\' })))
                        {
                            foreach (XmlNode xmlNode in xmlFolderList)
                            {
                                if (xmlNode.Attributes.GetNamedItem("name").Value.CompareTo(directoryInfo.Name) == 0 &&
                                    CheckIfAnyFilteredModelsExist(xmlNode, directoryInfo))
                                {
                                    // The node can already exist here when the filter has two root
                                    // folder elements with the same name: the first creates the
                                    // node and the next merges its models into it.
                                    if (modelTreeView.Nodes.ContainsKey(directoryInfo.FullName.TrimEnd(new char[] { '\\' })))
                                    {
                                        AddFilteredModelFolder(
                                            directoryInfo,
                                            modelTreeView.Nodes[directoryInfo.FullName.TrimEnd(new char[] { '\\' })],
                                            xmlNode);
                                    }
                                    else
                                    {
                                        // The icon comes from the filter's producttag when the
                                        // image list has modlib_<producttag>.png; otherwise the
                                        // generic library folder icon is used.
                                        string imageKey = "modlibfolder.png";
                                        string producttag = xmlNode.Attributes.GetNamedItem("producttag").Value;
                                        if (modelTreeView.ImageList.Images.ContainsKey("modlib_" + producttag + ".png"))
                                        {
                                            imageKey = "modlib_" + producttag + ".png";
                                        }
                                        TreeNode node = modelTreeView.Nodes.Add(
                                                directoryInfo.FullName.TrimEnd(new char[] { '\\' }),
                                                directoryInfo.Name.Replace("_", " "),
                                                imageKey,
                                                imageKey);

                                        // These text tests run on the display text, where
                                        // underscores are already spaces. They pick the node to
                                        // move to the top, one node to place just above the bottom
                                        // group, and the prefix-matched nodes that form that
                                        // bottom group.
                                        if (node.Text.CompareTo("RENNETOR Multiphysics") == 0) _rennetorMultiphysicsTreeNode = node;
                                        else if (node.Text.CompareTo("LiveLink for MATLAB") == 0) _livelinkForMatlabTreeNode = node;
                                        else if (node.Text.StartsWith("LiveLink for")) _livelinksForCadProductsTreeNodes.Add(node.Text, node);

                                        AddFilteredModelFolder(directoryInfo, node, xmlNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Moves each prefix-matched node to the end by clone, remove and add. A node that is
            // already last is left in place; the others end up at the bottom in the order the
            // dictionary enumerates them.
            if (_livelinksForCadProductsTreeNodes.Count != 0)
            {
                foreach (TreeNode indexedNode in _livelinksForCadProductsTreeNodes.Values)
                {
                    if (indexedNode.Index != modelTreeView.Nodes.Count - 1)
                    {
                        // We have to clone and remove/add the node due to Windows Forms limitations.
                        TreeNode newNode = indexedNode.Clone() as TreeNode;
                        if (newNode != null)
                        {
                            modelTreeView.Nodes.Remove(indexedNode);
                            modelTreeView.Nodes.Add(newNode);
                        }
                    }
                }
            }
            // Puts the single matched node just before the prefix-matched block. Example: 6 nodes
            // with the block at 4 and 5 and this node at 1; after removal there are 5 nodes, and
            // Insert at 5 - 2 = 3 places it directly above the block, which is now at 3 and 4.
            if (_livelinkForMatlabTreeNode != null && _livelinkForMatlabTreeNode.Index != modelTreeView.Nodes.Count - 1)
            {
                // We have to clone and remove/add the node due to Windows Forms limitations.
                TreeNode newNode = _livelinkForMatlabTreeNode.Clone() as TreeNode;
                if (newNode != null)
                {
                    modelTreeView.Nodes.Remove(_livelinkForMatlabTreeNode);
                    modelTreeView.Nodes.Insert(modelTreeView.Nodes.Count - _livelinksForCadProductsTreeNodes.Count, newNode);
                }
            }
            // User libraries are always appended after the library folders, so they stay below the
            // reordered nodes.
            AddUserDefinedModels();
            modelTreeView.Refresh();
        }

        /// <summary>
        /// Same build as AddFilteredModelsContent, but every top-level folder holding an .mph
        /// anywhere below it is shown. A root that cannot be listed returns early, which also
        /// leaves the user libraries out of the tree.
        /// </summary>
        private void AddAllModelsContent()
        {
            DirectoryInfo[] directoryInfoArray;
            try
            {
                directoryInfoArray = _modelsDirectoryInfo.GetDirectories();
            }
            catch
            {
                return;
            }
            foreach (DirectoryInfo directoryInfo in directoryInfoArray)
            {
                if (!modelTreeView.Nodes.ContainsKey(directoryInfo.FullName.TrimEnd(new char[] { '\\' })))
                {
                    if (CheckIfAnyModelsExist(directoryInfo))
                    {
                        string imageKey = "modlibfolder.png";
                        // The mapping may name icons that are absent from the icon folder, so a
                        // mapped key is used only if the image list contains it.
                        if (_defaultModelFolderIconsDictionary.ContainsKey(directoryInfo.Name) &&
                            modelTreeView.ImageList.Images.ContainsKey(_defaultModelFolderIconsDictionary[directoryInfo.Name]))
                        {
                            imageKey = _defaultModelFolderIconsDictionary[directoryInfo.Name];
                        }
                        TreeNode node = modelTreeView.Nodes.Add(
                                directoryInfo.FullName.TrimEnd(new char[] { '\\' }),
                                directoryInfo.Name.Replace("_", " "),
                                imageKey, imageKey);

                        if (node.Text.CompareTo("RENNETOR Multiphysics") == 0) _rennetorMultiphysicsTreeNode = node;
                        else if (node.Text.CompareTo("LiveLink for MATLAB") == 0) _livelinkForMatlabTreeNode = node;
                        else if (node.Text.StartsWith("LiveLink for")) _livelinksForCadProductsTreeNodes.Add(node.Text, node);

                        AddModelFolder(directoryInfo, node, false);
                    }
                }
            }
            if (_livelinksForCadProductsTreeNodes.Count != 0)
            {
                foreach (TreeNode indexedNode in _livelinksForCadProductsTreeNodes.Values)
                {
                    if (indexedNode.Index != modelTreeView.Nodes.Count - 1)
                    {
                        // We have to clone and remove/add the node due to Windows Forms limitations.
                        TreeNode newNode = indexedNode.Clone() as TreeNode;
                        if (newNode != null)
                        {
                            modelTreeView.Nodes.Remove(indexedNode);
                            modelTreeView.Nodes.Add(newNode);
                        }
                    }
                }
            }
            if (_livelinkForMatlabTreeNode != null && _livelinkForMatlabTreeNode.Index != modelTreeView.Nodes.Count - 1)
            {
                // We have to clone and remove/add the node due to Windows Forms limitations.
                TreeNode newNode = _livelinkForMatlabTreeNode.Clone() as TreeNode;
                if (newNode != null)
                {
                    modelTreeView.Nodes.Remove(_livelinkForMatlabTreeNode);
                    modelTreeView.Nodes.Insert(modelTreeView.Nodes.Count - _livelinksForCadProductsTreeNodes.Count, newNode);
                }
            }
            AddUserDefinedModels();
            modelTreeView.Refresh();
        }

        /// <summary>
        /// Adds one top-level node per user library, using the plain folder name as text with
        /// underscores kept, and fills it in user mode, so its models get leaves but no entries in
        /// _modelLibraryModelsDict.
        /// </summary>
        private void AddUserDefinedModels()
        {
            foreach (DirectoryInfo directoryInfo in _userDefinedLibrariesDirectoryInfo)
            {
                if (!modelTreeView.Nodes.ContainsKey(directoryInfo.FullName))
                {
                    string folderIcon = "modlibfolder.png";
                    TreeNode node = modelTreeView.Nodes.Add(
                            directoryInfo.FullName.TrimEnd(new char[] { '\\' }),
                            directoryInfo.Name,
                            folderIcon, folderIcon);
                    AddModelFolder(directoryInfo, node, true);
                }
            }
        }

        /// <summary>
        /// Recursively fills node with the subfolders and models that the XML folder element lists
        /// for directoryInfo. A subfolder is considered only if it has any subfolder or a direct
        /// .mph file. A new child is added for the first same-named folder element that has a
        /// filtered model, while an existing child is merged with the first same-named element.
        /// </summary>
        private void AddFilteredModelFolder(DirectoryInfo directoryInfo, TreeNode node, XmlNode xmlFolderNode)
        {
            XmlNodeList xmlFolderList = xmlFolderNode.SelectNodes("./folder");
            XmlNodeList xmlModelList = xmlFolderNode.SelectNodes("./model");
            if (xmlFolderList != null)
            {
                foreach (DirectoryInfo tmpDirInfo in directoryInfo.GetDirectories())
                {
                    if (HasDirectContent(tmpDirInfo))
                    {
                        if (!node.Nodes.ContainsKey(tmpDirInfo.FullName))
                        {
                            // Currently not existent in TreeView. Search in model list and add if applicable.
                            foreach (XmlNode xmlNode in xmlFolderList)
                            {
                                if (xmlNode.Attributes.GetNamedItem("name").Value.CompareTo(tmpDirInfo.Name) == 0)
                                {
                                    if (CheckIfAnyFilteredModelsExist(xmlNode, tmpDirInfo))
                                    {
                                        TreeNode folderNode = node.Nodes.Add(
                                            tmpDirInfo.FullName.TrimEnd(new char[] { '\\' }),
                                            tmpDirInfo.Name.Replace("_", " "), "modlibfolder.png", "modlibfolder.png");
                                        AddFilteredModelFolder(tmpDirInfo, folderNode, xmlNode);
                                        break;
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Already added to TreeView. Update.
                            foreach (XmlNode xmlNode in xmlFolderList)
                            {
                                if (xmlNode.Attributes.GetNamedItem("name").Value.CompareTo(tmpDirInfo.Name) == 0)
                                {
                                    TreeNode folderNode = node.Nodes[tmpDirInfo.FullName];
                                    AddFilteredModelFolder(tmpDirInfo, folderNode, xmlNode);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Model leaves: each .mph file is matched against the element's model children by its
            // name with .mph removed, and the first match supplies the record, including product
            // tag and description key.
            List<ModelLibraryModel> modelllibraryModelList = new List<ModelLibraryModel>();
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                if (fileInfo.Name.ToLower().EndsWith(".mph"))
                {
                    foreach (XmlNode xmlNode in xmlModelList)
                    {
                        if (xmlNode.Attributes != null &&
                            xmlNode.Attributes.GetNamedItem("name").Value.CompareTo(fileInfo.Name.Replace(".mph", "")) == 0)
                        {
                            modelllibraryModelList.Add(ResolveModelLibraryMph(fileInfo, xmlNode));
                            break;
                        }
                    }
                }
            }

            // A file already recorded keeps its first leaf; the dictionary stops the same path
            // being listed twice across the tree.
            foreach (ModelLibraryModel mph in modelllibraryModelList)
            {
                if (!_modelLibraryModelsDict.ContainsKey(mph.MphFileInfo.FullName))
                {
                    node.Nodes.Add(mph.MphFileInfo.FullName, mph.ModelName, "general_leaf.png", "general_leaf.png");
                    _modelLibraryModelsDict.Add(mph.MphFileInfo.FullName, mph);
                }
            }
        }

        /// <summary>
        /// Runs after a node opens and checks only its direct children. Model leaves, recognised by
        /// a key ending in .mph, get the compact icon and tooltip when their file holds no stored
        /// solution. Leaves already marked are skipped, while leaves with solutions are checked
        /// again on every expand.
        /// </summary>
        private void modelTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    if (node != null && node.Name.ToLower().EndsWith(".mph") && !node.ImageKey.Equals("model_compact.png"))
                    {
                        FileInfo info = new FileInfo(node.Name);
                        if (info.Exists && CheckIfCompact(info))
                        {
                            node.ImageKey = "model_compact.png";
                            node.SelectedImageKey = "model_compact.png";
                            node.ToolTipText = Localize("No_solutions_stored");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the .mph file as a zip archive and reports it compact unless it has an entry named
        /// exactly solution1.mphbin, so an archive with no entries counts as compact. An entry
        /// whose name comparison throws counts as not compact, and errors from reading the archive
        /// itself reach the caller.
        /// </summary>
        public bool CheckIfCompact(FileInfo mphFile)
        {
            bool isCompact = true;

            List<LLutil.ZipFile.CompressedFileEntry> zipFile = LLutil.ZipFile.ReadZipCompressedFile(mphFile);
            foreach (LLutil.ZipFile.CompressedFileEntry entry in zipFile)
            {
                try
                {
                    if (entry.FileName.CompareTo("solution1.mphbin") == 0)
                    {
                        isCompact = false;
                        break;
                    }
                }
                catch (Exception)
                {
                    isCompact = false;
                }

            }
            return isCompact;
        }

        /// <summary>
        /// True when the folder has any subfolder or a direct .mph file; a folder that cannot be
        /// listed, such as one the user may not read, counts as empty.
        /// </summary>
        private static bool HasDirectContent(DirectoryInfo directoryInfo)
        {
            try
            {
                return directoryInfo.GetDirectories().Length != 0 || directoryInfo.GetFiles("*.mph").Length != 0;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Recursively adds the subfolders that hold an .mph at any depth, then the folder's own
        /// .mph files as leaves. Library folders (userDefinedLibrary false) record each model in
        /// _modelLibraryModelsDict and skip files already recorded. User folders always add a leaf
        /// and record nothing, so selecting one of their models shows only the image read from the
        /// file.
        /// </summary>
        private void AddModelFolder(DirectoryInfo directoryInfo, TreeNode node, bool userDefinedLibrary)
        {
            foreach (DirectoryInfo subdirectoryInfo in directoryInfo.GetDirectories())
            {
                // A quick test on the direct contents before the full recursive search; a folder
                // holding only empty subfolders passes here and is rejected by
                // CheckIfAnyModelsExist.
                if (HasDirectContent(subdirectoryInfo))
                {
                    if (!node.Nodes.ContainsKey(subdirectoryInfo.FullName))
                    {
                        if (CheckIfAnyModelsExist(subdirectoryInfo))
                        {
                            TreeNode modelFolderNode = node.Nodes.Add(
                                subdirectoryInfo.FullName.TrimEnd(new char[] { '\\' }),
                                subdirectoryInfo.Name.Replace("_", " "), "modlibfolder.png", "modlibfolder.png");
                            AddModelFolder(subdirectoryInfo, modelFolderNode, userDefinedLibrary);
                        }
                    }
                }
            }

            List<ModelLibraryModel> modelllibraryModelList = new List<ModelLibraryModel>();
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                if (fileInfo.Name.ToLower().EndsWith(".mph"))
                {
                    modelllibraryModelList.Add(ResolveModelLibraryMph(fileInfo));
                }
            }

            foreach (ModelLibraryModel mph in modelllibraryModelList)
            {
                if (!userDefinedLibrary)
                {
                    if (!_modelLibraryModelsDict.ContainsKey(mph.MphFileInfo.FullName))
                    {
                        node.Nodes.Add(mph.MphFileInfo.FullName, mph.ModelName, "general_leaf.png", "general_leaf.png");
                        _modelLibraryModelsDict.Add(mph.MphFileInfo.FullName, mph);
                    }
                }
                else
                {
                    node.Nodes.Add(mph.MphFileInfo.FullName, mph.ModelName, "general_leaf.png", "general_leaf.png");
                }
            }
        }

        /// <summary>
        /// The model name is the file name with .mph removed; the record also gets the current
        /// library and doc roots.
        /// </summary>
        private ModelLibraryModel ResolveModelLibraryMph(FileInfo mphModelFile)
        {
            return new ModelLibraryModel(_modelsDirectoryInfo, _modelsDocRootDirectoryInfo)
                       {
                           MphFileInfo = mphModelFile,
                           ModelName = mphModelFile.Name.Replace(".mph", "")
                       };
        }

        /// <summary>
        /// Filtered variant: it also sets the product tag from the nearest ancestor element and
        /// turns the descriptiontag into a localization key. Example: descriptiontag models/heat
        /// for fin.mph becomes modeldescr_heat/fin, and applications/heat becomes
        /// applicationdescr_heat/fin; any other value is used as it is.
        /// </summary>
        private ModelLibraryModel ResolveModelLibraryMph(FileInfo mphModelFile, XmlNode xmlModelNode)
        {
            ModelLibraryModel modelLibraryModel = new ModelLibraryModel(_modelsDirectoryInfo, _modelsDocRootDirectoryInfo);
            modelLibraryModel.MphFileInfo = mphModelFile;
            modelLibraryModel.ModelName = mphModelFile.Name.Replace(".mph", "");
            string producttag = findParentProductTag(xmlModelNode);
            if (producttag != null)
            {
                modelLibraryModel.ModelsParentProductName = producttag;
            }
            if (xmlModelNode.Attributes != null && xmlModelNode.Attributes.GetNamedItem("descriptiontag") != null)
            {
                string rawModelDescription = xmlModelNode.Attributes.GetNamedItem("descriptiontag").InnerText;
                if (rawModelDescription.StartsWith("models/"))
                {
                    // 7 and 13 are the lengths of the models/ and applications/ prefixes being
                    // removed.
                    rawModelDescription = rawModelDescription.Substring(7);
                    modelLibraryModel.ModelDescription = string.Format(
                        "modeldescr_{0}/{1}", rawModelDescription, modelLibraryModel.ModelName);
                }                
                else if (rawModelDescription.StartsWith("applications/"))
                {
                    rawModelDescription = rawModelDescription.Substring(13);
                    modelLibraryModel.ModelDescription = string.Format(
                        "applicationdescr_{0}/{1}", rawModelDescription, modelLibraryModel.ModelName);
                }
                else
                {
                    modelLibraryModel.ModelDescription = rawModelDescription;
                }                
            }
            return modelLibraryModel;
        }

        /// <summary>
        /// Walks up from the element to the first ancestor that carries a producttag and returns
        /// its value; the element's own producttag is not consulted. Returns null once it reaches a
        /// node without attributes, such as the document node, or a node without a parent.
        /// </summary>
        private string findParentProductTag(XmlNode xmlNode)
        {
            if (xmlNode.ParentNode != null)
            {
                if (xmlNode.ParentNode.Attributes != null)
                {
                    if (xmlNode.ParentNode.Attributes.GetNamedItem("producttag") != null)
                    {
                        return xmlNode.ParentNode.Attributes.GetNamedItem("producttag").Value;
                    }
                    else
                    {
                        return findParentProductTag(xmlNode.ParentNode);
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A model leaf's key is its full file path, so the key itself becomes the FileInfo.
        /// Returns null when nothing is selected or the selected node is not a model.
        /// </summary>
        public FileInfo GetSelectedModelLibraryModelMph()
        {
            if (modelTreeView.SelectedNode != null && modelTreeView.SelectedNode.Name.ToLower().EndsWith(".mph"))
            {
                return new FileInfo(modelTreeView.SelectedNode.Name);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Finds a treenode with the key (full path of the mph-file) and sets the Text property.
        /// </summary>
        public void SetNodeText(string nodeKey, string nodeText)
        {
            // Find with true searches every level and matches whole keys. Every node with that key
            // is updated, and no match changes nothing.
            TreeNode[] nodes = modelTreeView.Nodes.Find(nodeKey, true);
            foreach (TreeNode node in nodes)
            {
                node.Text = nodeText;
            }
        }

        /// <summary>
        /// Resets the buttons, description and preview, then decides from the selected node. A
        /// top-level node only enables Remove, and only when it is a user library. A model leaf
        /// enables Open, and library models also show their stored image, localized description and
        /// the PDF button; user-library models are not in the dictionary, so their preview is read
        /// from the modelimage.png entry inside the .mph archive.
        /// </summary>
        private void modelTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            removeSelectedToolStripButton.Enabled = false;
            openButton.Enabled = false;
            modelPdfButton.Enabled = false;
            modelDescriptionLabel.Text = "";
            modelPictureBox.Image = modelTreeView.ImageList.Images["modlib_empty.png"];
            if (e.Node != null)
            {
                if (e.Node.Level == 0)
                {
                    // Only delete user model libraries
                    foreach (DirectoryInfo dirInfo in _userDefinedLibrariesDirectoryInfo)
                    {
                        // User library paths are compared without a trailing backslash because
                        // node keys are stored trimmed.
                        if (dirInfo.FullName.TrimEnd(new char[] { '\\' }).CompareTo(e.Node.Name) == 0)
                        {
                            removeSelectedToolStripButton.Enabled = true;
                        }
                    }
                }
                else if (e.Node.Name.ToLower().EndsWith(".mph"))
                {
                    openButton.Enabled = true;
                    if (_modelLibraryModelsDict.ContainsKey(e.Node.Name))
                    {
                        modelPictureBox.Image = _modelLibraryModelsDict[e.Node.Name].ModelImagePng;
                        modelDescriptionLabel.Text = Localize(_modelLibraryModelsDict[e.Node.Name].ModelDescription);
                        modelPdfButton.Enabled = true;
                    }
                    else
                    {
                        List<LLutil.ZipFile.CompressedFileEntry> tmpZipFile =
                            LLutil.ZipFile.ReadZipCompressedFile(new FileInfo(e.Node.Name));
                        foreach (LLutil.ZipFile.CompressedFileEntry entry in tmpZipFile)
                        {
                            if (entry.FileName.CompareTo("modelimage.png") == 0)
                            {
                                using (MemoryStream ms = new MemoryStream(LLutil.ZipFile.GetZipFileEntry(entry)))
                                {
                                    using (System.Drawing.Image modelImage = System.Drawing.Image.FromStream(ms))
                                    {
                                        modelPictureBox.Image = new System.Drawing.Bitmap(modelImage);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises OpenModelCalled with the selected model file; with no subscriber nothing happens.
        /// </summary>
        private void openButton_Click(object sender, EventArgs e)
        {
            if (modelTreeView.SelectedNode != null)
            {
                if (OpenModelCalled != null)
                    OpenModelCalled(GetSelectedModelLibraryModelMph());
            }
        }

        /// <summary>
        /// Opens the selected library model's PDF with the program Windows associates with the file
        /// type. User-library models are not in the dictionary, so nothing opens for them; any
        /// exception from starting the viewer is caught.
        /// </summary>
        private void modelPdfButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (modelTreeView.SelectedNode != null && _modelLibraryModelsDict.ContainsKey(modelTreeView.SelectedNode.Name))
                {
                    ModelLibraryModel modelLibraryModel = _modelLibraryModelsDict[modelTreeView.SelectedNode.Name];
                    if (modelLibraryModel.ModelPdfFileInfo != null)
                    {
                        Process.Start(modelLibraryModel.ModelPdfFileInfo.FullName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the PDF first, then the model. PerformClick fires only an enabled button, so for a
        /// user-library model only the open step runs.
        /// </summary>
        private void openModelAndPdfButton_Click(object sender, EventArgs e)
        {
            modelPdfButton.PerformClick();
            openButton.PerformClick();
        }

        /// <summary>
        /// Selection is lost when the tree is cleared, so the open and PDF buttons are disabled
        /// afterwards.
        /// </summary>
        private void refreshToolStripButton_Click(object sender, EventArgs e)
        {
            RefreshModelLibrary();
            DisableButtons();
        }


        private void DisableButtons()
        {
            openButton.Enabled = false;
            modelPdfButton.Enabled = false;            
        }


        /// <summary>
        /// The dictionary must be cleared along with the nodes: AddModelFolder and
        /// AddFilteredModelFolder skip any model whose path is already recorded, so a stale
        /// dictionary would leave every library model leaf out. The prefs file is not read again;
        /// the in-memory root and user libraries are used.
        /// </summary>
        private void RefreshModelLibrary()
        {
            modelTreeView.Nodes.Clear();
            _modelLibraryModelsDict.Clear();
            modelDescriptionLabel.Text = "";
            modelPictureBox.Image = modelTreeView.ImageList.Images["modlib_empty.png"];
            AddModelsContent(_modelFilterContent);
        }

        // Converts a path from the rennetor.prefs to internal representation.
        private string ConvertPropertyPathToInternal(string path)
        {
            // On rennetor.prefs format: "C\:\\apa\\bepa"
            // On internal format: "C:\apa\bepa"
            string patternWindowsRoot = "(\\w+)\\\\:" ;
            // The pattern matches a word followed by an escaped colon. Worked example for
            // C\:\\apa\\bepa: splitting on backslash with empty entries removed gives C, :, apa,
            // bepa. The loop appends a backslash after every element except the first, so C and :
            // join into C:, and the result C:\apa\bepa\ is trimmed to C:\apa\bepa.
            Regex regexWindowsRoot = new Regex(patternWindowsRoot, RegexOptions.IgnoreCase);
            Match match = regexWindowsRoot.Match(path);
            if (match.Success && match.Groups.Count != 0)
            {     
                string a = match.Groups[1].Captures[0].Value;
                string[] array = path.Replace(a+"\\\\:",a+":").Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder sb = new StringBuilder();
                bool firstTime = true;
                foreach (string elem in array)
                {
                    sb.Append(elem);
                    if (!firstTime) sb.Append("\\");
                    else firstTime = false;
                }
                return sb.ToString().TrimEnd(new char[] { '\\' });
            }
            // Paths without an escaped drive are parsed as a Uri, and its local path is used
            // without trailing backslashes; a string that is not a valid URI throws to the caller.
            Uri uri = new Uri(path);
            return uri.LocalPath.TrimEnd(new char[] { '\\' });

        }

        /// <summary>
        /// Convert the specified path to a property style path.
        /// </summary>
        /// <param name="path">The directory path</param>
        /// <returns>The property path</returns>
        private string ConvertInternalPathToProperty(string path)
        {
            // Inverse of ConvertPropertyPathToInternal for drive paths: C:\apa\bepa has every
            // backslash doubled to C:\\apa\\bepa, then the drive's colon is escaped, giving
            // C\:\\apa\\bepa. Other paths go through a Uri with backslashes doubled; if that
            // fails, the path is returned unchanged and the failure traced.
            string patternWindowsRoot = "(\\w+):";
            Regex regexWindowsRoot = new Regex(patternWindowsRoot, RegexOptions.IgnoreCase);
            Match match = regexWindowsRoot.Match(path);
            if (match.Success && match.Groups.Count != 0)
            {
                string a = match.Groups[1].Captures[0].Value;
                return path.Replace("\\", "\\\\").Replace(a + ":", a + "\\:");
            }
            else
            {
                try
                {
                    //Have to use URI class to escape with '%20' instead of spaces or '+'.
                    Uri uri = new Uri(path); 
                    return uri.LocalPath.Replace("\\", "\\\\");
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("Could not make URI of {0}", path));
                    Trace.WriteLine(ex);
                }
            }
            return path;
        }
       
        /// <summary>
        /// Lets the user pick the library root for this installation and saves it in the prefs
        /// file; nothing happens when the prefs file does not exist. The file is scanned the same
        /// way as in ResolveModelsLibraryRoot, and index records which entry of the parallel lists
        /// belongs to this install root.
        /// </summary>
        private void modelLibPathToolStripButton_Click(object sender, EventArgs e)
        {
            try
            {
                FileInfo prefs = new FileInfo(Path.Combine(CsPaths.CsSettingsFolder, "rennetor.prefs"));

                if (prefs.Exists)
                {
                    string librootValues = "";
                    string librootKeys = "";
                    string[] fileLines = File.ReadAllLines(prefs.FullName);
                    int libraryRootValuesLineNumber = -1;
                    int libraryRootKeysLineNumber = -1;
                    for (int i = 0; i < fileLines.Length; i++)
                    {
                        if (fileLines[i].StartsWith(ModelLibRootPrefsValuesString))
                        {
                            librootValues = fileLines[i].Replace(ModelLibRootPrefsValuesString, "");
                            libraryRootValuesLineNumber = i;
                            if (libraryRootKeysLineNumber != -1) break;
                        }
                        if (fileLines[i].StartsWith(ModelLibRootPrefsKeyString))
                        {
                            librootKeys = fileLines[i].Replace(ModelLibRootPrefsKeyString, "");
                            libraryRootKeysLineNumber = i;
                            if (libraryRootValuesLineNumber != -1) break;
                        }
                    }
                    FolderBrowserDialog fileBrowser = new FolderBrowserDialog();
                    fileBrowser.Description = Localize("Set_library_root");
                    int index = -1;
                    if (libraryRootValuesLineNumber != -1 && libraryRootKeysLineNumber != -1)
                    {
                        string[] roots = librootValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        string[] keys = librootKeys.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (keys.Length > 0 && keys.Length == roots.Length)
                        {
                            for (int i = 0; i < keys.Length; i++)
                            {
                                string keyPath = keys[i];
                                if (string.Compare(
                                        ConvertPropertyPathToInternal(keyPath),
                                        CsPaths.CsRoot.Replace(@"/", @"\")) == 0)
                                {
                                    string value = roots[i];
                                    value = ConvertPropertyPathToInternal(value);
                                    if (value.Length > 0)
                                    {
                                        // The dialog opens at the current root for this install;
                                        // with several matching keys the last one decides, as at
                                        // startup.
                                        fileBrowser.SelectedPath = value;
                                        index = i;
                                    }
                                }
                            }
                        }
                    }
                    fileBrowser.ShowNewFolderButton = true;
                    DialogResult dialogResult = fileBrowser.ShowDialog();
                    if (dialogResult == DialogResult.OK)
                    {
                        // Search TreeView for paths identical to the selected path, or if the selected path contains
                        //  or is contained in any already used top nodes.
                        TreeNode[] nodesFound = modelTreeView.Nodes.Find(fileBrowser.SelectedPath, true);
                        // Find compares whole keys at every level, so a path already shown as any
                        // node in the tree is refused.
                        if (nodesFound.Length != 0)
                        {
                            MessageBox.Show(
                                Localize("It_is_not_possible_to_add_a_library_identical_to,_containing,_or_being_contained_in,_any_already_used_library."),
                                Localize("Duplicate_model_libraries"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        string replacement = fileBrowser.SelectedPath;
                        // There are three ways to save: replace this install's entry in place;
                        // append a new key/value pair to both existing lines; or, when either
                        // line is missing, append both lines to the end of the file. Example for the
                        // second case: values=A and keys=K become values=A,<new root> and
                        // keys=K,<install root>, both in escaped form.
                        if (index != -1)
                        {
                            string[] roots = librootValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            roots[index] = ConvertInternalPathToProperty(replacement);
                            StringBuilder newRootsPath = new StringBuilder();
                            foreach (string root in roots)
                            {
                                newRootsPath.Append(root);
                                newRootsPath.Append(",");
                            }
                            librootValues = newRootsPath.ToString().TrimEnd(new char[] { ',' });
                            fileLines[libraryRootValuesLineNumber] = ModelLibRootPrefsValuesString + librootValues;
                        }
                        else if (libraryRootValuesLineNumber != -1 && libraryRootKeysLineNumber != -1)
                        {
                            fileLines[libraryRootValuesLineNumber] = ModelLibRootPrefsValuesString + librootValues + "," + ConvertInternalPathToProperty(replacement);
                            fileLines[libraryRootKeysLineNumber] = ModelLibRootPrefsKeyString + librootKeys + "," + 
                                ConvertInternalPathToProperty(CsPaths.CsRoot.Replace(@"/", @"\"));
                        }
                        else
                        {
                            // Arrays cannot grow, so the lines are copied into an array two slots
                            // longer, and the values and keys lines fill those last two slots.
                            string[] tmpLines = new string[fileLines.Length];
                            fileLines.CopyTo(tmpLines, 0);
                            fileLines = new string[fileLines.Length + 2];
                            tmpLines.CopyTo(fileLines, 0);
                            fileLines[tmpLines.Length] = ModelLibRootPrefsValuesString + ConvertInternalPathToProperty(replacement);
                            fileLines[tmpLines.Length + 1] = ModelLibRootPrefsKeyString + ConvertInternalPathToProperty(CsPaths.CsRoot.Replace(@"/", @"\"));
                        }
                        // The tree is rebuilt from the new root before the prefs file is written;
                        // picking the current root skips the rebuild but still saves.
                        if (_modelsDirectoryInfo.FullName.CompareTo(replacement) != 0)
                        {
                            _modelsDirectoryInfo = new DirectoryInfo(replacement);
                            RefreshModelLibrary();
                        }
                        File.WriteAllLines(prefs.FullName, fileLines);
                    }
                }
            }
            catch (Exception exLibraryRoot)
            {
                // Errors are written to the trace output, and the method ends.
                Trace.WriteLine(exLibraryRoot);
            }
        }

        /// <summary>
        /// Rewrites the user-library line from _userDefinedLibrariesDirectoryInfo, escaping each
        /// path as the prefs format needs, so C:\my\libs becomes C\:\\my\\libs, and skipping
        /// folders that no longer exist. The existing line is replaced in place or, if absent,
        /// appended; with no prefs file nothing is written. With an empty list the line keeps only
        /// its key.
        /// </summary>
        private void WriteUserDefLibToPreferences()
        {
            FileInfo prefs = new FileInfo(Path.Combine(CsPaths.CsSettingsFolder, "rennetor.prefs"));
            if (prefs.Exists)
            {
                string[] fileLines = File.ReadAllLines(prefs.FullName);
                int userLibraryLine = -1;
                for (int i = 0; i < fileLines.Length; i++)
                {
                    if (fileLines[i].StartsWith(UserLibraryPrefsString))
                    {
                        userLibraryLine = i;
                        break;
                    }
                }
                
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(UserLibraryPrefsString);
                foreach (DirectoryInfo dirInfo in _userDefinedLibrariesDirectoryInfo)
                {
                    if (dirInfo.Exists)
                    {
                        string tmpstr = dirInfo.ToString().Replace(@"\", @"\\").Replace(":", @"\:");
                        stringBuilder.Append(tmpstr);
                        stringBuilder.Append(",");
                    }
                }
                if (userLibraryLine != -1)
                {
                    // TrimEnd drops the comma left after the last entry.
                    fileLines[userLibraryLine] = stringBuilder.ToString().TrimEnd(new char[] { ',' });
                }
                else
                {
                    List<string> tmpList = new List<string>();
                    tmpList.AddRange(fileLines);
                    tmpList.Add(stringBuilder.ToString().TrimEnd(new char[] { ',' }));
                    fileLines = tmpList.ToArray();
                }
                File.WriteAllLines(prefs.FullName, fileLines);
            }
        }

        /// <summary>
        /// Adds a folder the user picks as a user library after two duplicate checks, saves the
        /// list and shows the new node without rebuilding the tree.
        /// </summary>
        private void userModelLibraryToolStripButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fileBrowser =
              new FolderBrowserDialog();
            fileBrowser.Description = Localize("Add_user_library");
            fileBrowser.ShowNewFolderButton = true;
            DialogResult dialogResult = fileBrowser.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                // Search TreeView for paths identical to the selected path, or if the selected path contains 
                //  or is contained in any already used top nodes.
                TreeNode[] nodesFound = modelTreeView.Nodes.Find(fileBrowser.SelectedPath, true);
                if (nodesFound.Length != 0)
                {
                    MessageBox.Show(
                        Localize("It_is_not_possible_to_add_a_library_identical_to,_containing,_or_being_contained_in,_any_already_used_library."),
                        Localize("Duplicate_model_libraries"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Search TreeView for any contained nodes in the about to be added node.
                TreeNode tmpNode = new TreeNode();
                // The new library is built into a detached node first, in user mode so
                // _modelLibraryModelsDict is untouched. Each direct child, subfolder or top-level
                // model, is then looked up in the tree. For example, picking the parent of the
                // library root gives children whose keys equal existing top-level nodes, so the
                // folder is refused; only the first level of children is compared.
                DirectoryInfo tmpDirInfo = new DirectoryInfo(fileBrowser.SelectedPath);
                tmpNode.Name = tmpDirInfo.FullName;
                tmpNode.Text = tmpDirInfo.Name;
                tmpNode.ImageKey = "modlibfolder.png";
                tmpNode.SelectedImageKey = "modlibfolder.png";
                AddModelFolder(new DirectoryInfo(fileBrowser.SelectedPath), tmpNode, true);
                foreach (TreeNode childNode in tmpNode.Nodes)
                {
                    nodesFound = modelTreeView.Nodes.Find(childNode.Name, true);
                    if (nodesFound.Length != 0)
                    {
                        MessageBox.Show(
                            Localize("It_is_not_possible_to_add_a_library_identical_to,_containing,_or_being_contained_in,_any_already_used_library."),
                            Localize("Duplicate_model_libraries"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }

                // Saved only after both checks pass; the already-filled temporary node becomes the
                // new top-level node.
                _userDefinedLibrariesDirectoryInfo.Add(new DirectoryInfo(fileBrowser.SelectedPath));
                WriteUserDefLibToPreferences();
                modelTreeView.Nodes.Add(tmpNode);
            }
        }

        /// <summary>
        /// Removes the selected top-level user library, matched by its path without a trailing
        /// backslash, saves the shortened list and rebuilds the whole tree. A selected node that is
        /// not a user library changes nothing.
        /// </summary>
        private void removeSelectedToolStripButton_Click(object sender, EventArgs e)
        {
            if (modelTreeView.SelectedNode != null)
            {
                DirectoryInfo foundDirInfo = null;
                foreach (DirectoryInfo dirInfo in _userDefinedLibrariesDirectoryInfo)
                {
                    if (dirInfo.FullName.TrimEnd(new char[] { '\\' }).CompareTo(modelTreeView.SelectedNode.Name) == 0)
                    {
                        foundDirInfo = dirInfo;
                        break;
                    }
                }
                if (foundDirInfo != null)
                {
                    _userDefinedLibrariesDirectoryInfo.Remove(foundDirInfo);
                    WriteUserDefLibToPreferences();
                    RefreshModelLibrary();
                }
            }
        }
    }
}
