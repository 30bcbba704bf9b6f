using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using Rennetor.FendaTix.AddIn;

namespace Rennetor.InventorOneWindowAddIn
{
    using Rennetor.InventorOneWindowAddIn.Common;
    using Inventor;
    using AxHost = System.Windows.Forms.AxHost;
    using Bitmap = System.Drawing.Bitmap;
    using Environment = Inventor.Environment;
    using Image = System.Drawing.Image;
    using Point = System.Drawing.Point;
    using Size = System.Drawing.Size;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// One instance holds the ribbon state for both the Part and the Assembly ribbon. Its
    /// collections grow as tabs, panels and definitions are created and are read back by the event
    /// handlers, so the build methods must run before the handlers can find anything to update.
    /// </summary>
    internal class RibbonHandler
    {
        /// <summary>
        /// Internal name of the custom environment. The constructor creates the environment under
        /// it, OnEnvironmentChange recognizes activations of it, and SetupEnvironments skips it
        /// when disabling the environment's own control elsewhere.
        /// </summary>
        internal static string RennetorMultiphysicsAnalyzeEnvironmentInternalName = "RENNETOR Multiphysics:Environment";
        /// <summary>
        /// Internal name of Inventor's built-in part environment; it keys m_addedToDisableList and
        /// is compared against in the environment-change handler.
        /// </summary>
        internal static readonly string PartEnvironmentInternalName = "PMxPartEnvironment";
        /// <summary>
        /// Internal name of Inventor's built-in assembly environment; it is used in the same places
        /// as PartEnvironmentInternalName.
        /// </summary>
        internal static readonly string AssemblyEnvironmentInternalName = "AMxAssemblyEnvironment";

        /// <summary>
        /// Static, so the value is shared by every instance. AddLiveLinkButtonsToOneWindowTab sets
        /// it only when both the Part and the Assembly buttons were found in the same call; until
        /// then MergeLiveLinkTabsIfNotDone retries on every activation of the part or assembly
        /// environment.
        /// </summary>
        private static bool m_isRibbonsMerged = false;

        private Inventor.Application m_inventorApplication;
        /// <summary>
        /// Client id passed to every ribbon tab, panel and button definition created here, tying
        /// them to this add-in.
        /// </summary>
        private string m_clientId;
        private Rennetor.FendaTix.AddIn.CsResources m_csResources;

        /// <summary>
        /// Supplies CommandEndingIdentifier for internal names and receives every new
        /// CommandExecuter and toggle button registered here.
        /// </summary>
        private CommandsHandler m_commandsHandler;
        /// <summary>
        /// Source of the embedded controls and dockable windows that UpdateGuiEnvironment enables,
        /// disables, shows and hides.
        /// </summary>
        private EmbeddedControlsHandler m_embeddedControlsHandle;

        /// <summary>
        /// Cache of definitions created by this class, keyed by internal name
        /// "Name:CommandEndingIdentifier". Tabs are built twice from the same XML, once for Part
        /// and once for Assembly, so on the second pass the definition is taken from here instead
        /// of calling AddButtonDefinition again with the same name.
        /// </summary>
        private Dictionary<string, ControlDefinition> m_controlDefinitions = new Dictionary<string, ControlDefinition>();

        /// <summary>
        /// Set by LoadDefaultIcons from "rennetor_small.png" scaled to 16x16; it stays null if that
        /// image is not in the small image list. It serves as the fallback when a named small icon
        /// is missing.
        /// </summary>
        private Bitmap smallDefaultBitmap;
        /// <summary>
        /// Set by LoadDefaultIcons from "rennetor_large.png" scaled to 32x32, with the same null
        /// rule; it serves as the fallback large icon.
        /// </summary>
        private Bitmap largeDefaultBitmap;

        private System.Drawing.Size smallIconSize = new System.Drawing.Size(16, 16);
        private System.Drawing.Size largeIconSize = new System.Drawing.Size(32, 32);

        public Inventor.Environment RennetorMultiphysicsAnalyzeEnvironment { get; private set; }
        /// <summary>
        /// Large image list obtained from CsResources, which AddCustomIconsToImageList extends with
        /// the embedded 32 px icons before any lookups are made.
        /// </summary>
        private ImageList m_largeImageList;

        /// <summary>
        /// Every tab created by CreateRennetorMultiphysicsRibbonTab, Part tabs first and then
        /// Assembly tabs. SetupEnvironments makes the first entry the custom environment's default
        /// tab, and most later methods iterate this list.
        /// </summary>
        private List<RibbonTab> m_rennetorRibbonTabs = new List<RibbonTab>();
        /// <summary>
        /// Maps a panel's internal name to the context parsed from its XML Context attribute. A
        /// panel is listed once even though it exists on several tabs; EnableDisableContextCommands
        /// and HideContextualRibbonPanels look the name up on each tab.
        /// </summary>
        private Dictionary<string, ModelOperationContext> contextSpecificRibbonPanels = new Dictionary<string, ModelOperationContext>();

        /// <summary>
        /// Set at the end of SetupEnvironments; it makes every later call return at once.
        /// </summary>
        public bool IsEnvironmentSetup { get; private set; }
        /// <summary>
        /// Set the first time activating the custom environment is turned into running the "new"
        /// command; from then on such activations are only cancelled.
        /// </summary>
        public bool HasStartedViaEnvironmentButton { get; private set; }

        /// <summary>
        /// Overwritten on each tab by AddSelectServerAtStartupOption, so it holds the popup added
        /// to the last tab in m_rennetorRibbonTabs.
        /// </summary>
        private CommandControl m_modelTreeSettingsTogglePopup;

        /// <summary>
        /// Set by SetLiveLinkTabsVisibility only while the Part ribbon is active;
        /// MergeLiveLinkTabsIfNotDone keeps calling the update until this flag and
        /// AssemblyRibbonIsUpdated are both true.
        /// </summary>
        private bool PartRibbonIsUpdated;
        private bool AssemblyRibbonIsUpdated;

        /// <summary>
        /// Menu tree built by AddMenuCommandGroup and AddRennetorMenuItem. Both methods dereference
        /// Root, so the call whose group path plus name is exactly "RENNETOR" must come before any
        /// other group or item.
        /// </summary>
        private XDocument m_rennetorMenuXml = new XDocument();

        /// <summary>
        /// Menu tree read from the embedded XmlRennetorMenus.xml. It starts as an empty document
        /// whose Root is null, which is the test AddMenuItemsToGUI uses to load it lazily.
        /// </summary>
        private XDocument m_preLoadedRennetorMenuXml = new XDocument();

        /// <summary>
        /// Internal names kept out of the native disabled-command lists in SetupEnvironments:
        /// buttons marked EnabledInNative in the ribbon XML, plus the connect-at-startup toggle.
        /// </summary>
        private readonly List<string> m_doNotAddToDisableList = new List<string>();

        /// <summary>
        /// Records, per native environment, which internal names were already added to that
        /// environment's DisabledCommandList, so repeated passes do not add a command twice.
        /// SetupEnvironments indexes it only with these two keys.
        /// </summary>
        private readonly Dictionary<string, List<string>> m_addedToDisableList = new Dictionary<string, List<string>>
        {
            {PartEnvironmentInternalName,     new List<string>()},
            {AssemblyEnvironmentInternalName, new List<string>()},
        };

        /// <summary>
        /// Last context given to UpdateRibbon; UpdateGuiEnvironment reapplies it whenever the
        /// analyze view is switched on.
        /// </summary>
        private ModelOperationContext m_currentModelOperationContext;

        /// <summary>
        /// The order matters: AddCustomIconsToImageList puts "rennetor_large.png" into the large
        /// list, and LoadDefaultIcons must run after it to find that key; the default bitmaps are
        /// then used as the environment's icons.
        /// </summary>
        public RibbonHandler(Inventor.Application inventorApplication, string clientId, CsResources csResources, CommandsHandler commandsHandler, EmbeddedControlsHandler embeddedControlsHandler)
        {
            m_clientId = clientId;
            m_inventorApplication = inventorApplication;
            m_csResources = csResources;
            m_commandsHandler = commandsHandler;
            m_embeddedControlsHandle = embeddedControlsHandler;
            m_largeImageList = csResources.GetLargeImageList();
            AddCustomIconsToImageList();
            LoadDefaultIcons();

            // The three Missing.Value arguments leave the optional Environments.Add parameters at
            // their defaults.
            RennetorMultiphysicsAnalyzeEnvironment = m_inventorApplication.UserInterfaceManager.Environments.Add(
                "RENNETOR Multiphysics",
                RennetorMultiphysicsAnalyzeEnvironmentInternalName,
                Missing.Value,
                Missing.Value,
                Missing.Value);

            RennetorMultiphysicsAnalyzeEnvironment.StandardIcon = ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallDefaultBitmap);
            RennetorMultiphysicsAnalyzeEnvironment.LargeIcon = ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeDefaultBitmap);

            // With inheritance off, the environment shows only the tabs SetupEnvironments later
            // assigns to AdditionalVisibleRibbonTabs.
            RennetorMultiphysicsAnalyzeEnvironment.InheritAllRibbonTabs = false;

            HasStartedViaEnvironmentButton = false;
        }

        /// <summary>
        /// Adds the embedded default_32.png under the key "rennetor_large.png", then every embedded
        /// resource whose name starts with the NewIcons prefix, keyed by the rest of its name. Any
        /// exception is logged and stops the remaining icons from loading.
        /// </summary>
        private void AddCustomIconsToImageList()
        {
            try
            {
                using (var fileStream =
                    Assembly.GetCallingAssembly()
                        .GetManifestResourceStream("Rennetor.InventorOneWindowAddIn.Images.default_32.png"))
                {
                    // default icon
                    if (fileStream != null)
                    {
                        var customDefImage32 = Image.FromStream(fileStream);
                        m_largeImageList.Images.Add("rennetor_large.png", customDefImage32);
                    }
                }

                var configFileName = "Rennetor.InventorOneWindowAddIn.Images.NewIcons.";
                var fileNames = Assembly.GetCallingAssembly().GetManifestResourceNames();
                foreach (var embeddedFile in fileNames)
                {
                    // The key is the resource name with the prefix removed, for example
                    // "…Images.NewIcons.mesh_32.png" becomes "mesh_32.png".
                    if (!embeddedFile.StartsWith(configFileName)) continue;
                    var fileName = embeddedFile.Replace(configFileName, "");
                    using (var fileStream = Assembly.GetCallingAssembly().GetManifestResourceStream(embeddedFile))
                    {
                        if (fileStream != null)
                        {
                            ImageList myImageList;
                            // Names ending in "32.png" go to the large list and all others to the
                            // small list, which is how the "_32." lookups elsewhere find their
                            // large variant.
                            if (fileName.EndsWith("32.png"))
                                myImageList = m_largeImageList;
                            else
                                myImageList = m_csResources.GetImageList();

                            // A key already present is left as it is, so icons shipped in
                            // CsResources take precedence over embedded ones with the same name.
                            if (!myImageList.Images.ContainsKey(fileName))
                            {
                                var customBitmap = Image.FromStream(fileStream);
                                myImageList.Images.Add(fileName, customBitmap);
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }

        /// <summary>
        /// Loads the Default resource images and makes them bitmaps
        /// of the correct size (both for small and large).
        /// </summary>
        private void LoadDefaultIcons()
        {
            // new Bitmap(image, size) rescales, so the defaults are always exactly 16x16 and 32x32
            // whatever size the stored images have.
            var defaultImage = m_csResources.GetImageList().Images["rennetor_small.png"];
            if (defaultImage != null)
            {
                smallDefaultBitmap = new Bitmap(defaultImage, smallIconSize);
            }
            defaultImage = m_largeImageList.Images["rennetor_large.png"];
            if (defaultImage != null)
            {
                largeDefaultBitmap = new Bitmap(defaultImage, largeIconSize);
            }
        }

        /// <summary>
        /// Only used for the RENNETOR menu system
        /// Example: AddChildToXmlMenu("RENNETOR\\File", "", "RENNETOR_file", "File", "", true);
        /// </summary>
        internal void AddMenuCommandGroup(string[] args)
        {
            // Argument layout: [0] context tag, [1] menu tag, [2] group name, [3] group path, [4]
            // icon name, [5] a flag that is true when its lowercased text contains "true". Fewer
            // than six entries throws IndexOutOfRangeException, which is not caught here.
            string contextTag = args[0];
            string menuTag = args[1];
            string groupName = args[2];
            string groupPathName = args[3];
            string iconName = args[4];
            bool noCommands = args[5].ToLower().Contains("true");

            // Group path plus group name, for example "" plus "RENNETOR" gives "RENNETOR", which
            // creates the root; "RENNETOR\\" plus "File" gives a child group.
            string treePathName = groupPathName + groupName;

            // The root is created only once; a second RENNETOR call leaves the existing tree
            // untouched.
            if (treePathName.CompareTo("RENNETOR") == 0)
            {
                if (m_rennetorMenuXml.Root == null)
                {
                    m_rennetorMenuXml.Add(new XElement("RENNETOR"));
                }
            }

            if (treePathName.CompareTo("RENNETOR") != 0)
            {
                // The duplicate check looks only at direct children of the root with the same
                // menuTag, so a nested group with a repeated tag is not detected.
                var existingGroup =
                    m_rennetorMenuXml.Root.Elements().Where(
                        item =>
                            (item.Name == "Menu") && (item.Attribute("menuTag").Value.Equals(menuTag)));

                var firstOrDefault = existingGroup.FirstOrDefault();
                if (firstOrDefault == null)
                {
                    XElement parentGroup = m_rennetorMenuXml.Root;
                    // The parent is the last non-empty segment of the path, for example
                    // "RENNETOR\\File\\" gives "File". The path must contain at least one
                    // non-empty segment, otherwise Last throws.
                    var parentGroupName = groupPathName.Split(
                        new[] {"\\"}, StringSplitOptions.RemoveEmptyEntries).Last();
                    if (parentGroupName.CompareTo("RENNETOR") != 0)
                    {
                        // The parent is sought among the root's direct Menu children by groupName;
                        // when none matches, parentGroup becomes null and the group is not added.
                        var parent = m_rennetorMenuXml.Root.Elements().Where(
                                item =>
                                    (item.Name == "Menu") && (item.Attribute("groupName").Value.Equals(parentGroupName)));
                        parentGroup = parent.FirstOrDefault();
                    }

                    if (parentGroup != null)
                    {
                        // noCommands is stored as the text "true" or "false", since XAttribute
                        // converts a bool that way.
                        var newGroup = new XElement("Menu", new XAttribute("menuTag", menuTag),
                            new XAttribute("groupName", groupName), new XAttribute("icon", iconName),
                            new XAttribute("noCommands", noCommands));
                        parentGroup.Add(newGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Argument layout: [0] context tag, [1] menu tag, [2] command tag, [3] description, [4]
        /// icon, [5] next-to-spacer flag, [6] last-item flag, [7] parent path. The whole body sits
        /// in a try with an empty catch, so short arrays, a missing root or other failures leave
        /// the tree unchanged without a trace.
        /// </summary>
        internal void AddRennetorMenuItem(string[] args)
        {
            try
            {
                string contextTag = args[0];
                string menuTag = args[1];
                string cmdTag = args[2];
                string commandDescription = args[3];
                string icon = args[4];
                bool nextToSpacer = args[5].ToLower().Contains("true");
                bool lastItem = args[6].ToLower().Contains("true");
                string cmdPathName = args[7]; //e.g. parent\\uicommand1\\uicommand2

                string treePathName = cmdPathName + cmdTag;

                // Check that a command with the same name is not already added.
                var cmdItem = m_rennetorMenuXml.Root.Descendants("MenuItem").Where(
                        item =>
                            (item.Attribute("cmdTag").Value.Equals(cmdTag)));

                // Unlike groups, command tags are checked across the whole tree, so a command tag
                // can appear in at most one menu.
                if (cmdItem.FirstOrDefault() == null)
                {
                    XElement parentGroup = m_rennetorMenuXml.Root;
                    // Parent lookup searches all Menu descendants, not only the root's children,
                    // and takes the first whose groupName matches the last path segment; a path
                    // ending in "RENNETOR" attaches the item to the root.
                    var parentGroupName = cmdPathName.Split(new[] {"\\"}, StringSplitOptions.RemoveEmptyEntries).Last();
                    if (parentGroupName.CompareTo("RENNETOR") != 0)
                    {
                        var parent = m_rennetorMenuXml.Root.Descendants("Menu").Where(
                                item =>
                                    (item.Attribute("groupName").Value.Equals(parentGroupName)));
                        parentGroup = parent.FirstOrDefault();
                    }

                    if (parentGroup != null)
                    {
                        // The description appears both as element text and as an attribute;
                        // GetButtonDefinitionFromMenuItem reads the attribute. nextToSpacer and
                        // lastItem become "true" or "false", which AddMenuItemsToGUI compares
                        // after lowercasing.
                        var newMenuItem = new XElement("MenuItem", commandDescription, new XAttribute("menuTag", menuTag),
                            new XAttribute("cmdTag", cmdTag), new XAttribute("commandDescription", commandDescription),
                            new XAttribute("icon", icon), new XAttribute("nextToSpacer", nextToSpacer),
                            new XAttribute("lastItem", lastItem));

                        parentGroup.Add(newMenuItem);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the preloaded document only when the resource stream exists; otherwise the
        /// empty document stays and its Root remains null.
        /// </summary>
        private void LoadXmlMenu()
        {
            using (var xmlStream = Assembly.GetCallingAssembly().GetManifestResourceStream("Rennetor.InventorOneWindowAddIn.Xml.XmlRennetorMenus.xml"))
            {
                if (xmlStream != null)
                {
                    using (var xmlRennetorMenu = XmlReader.Create(xmlStream))
                    {
                        // The reader is disposed only after XDocument.Load has read the whole
                        // stream.
                        m_preLoadedRennetorMenuXml = XDocument.Load(xmlRennetorMenu);
                    }
                }
            }
        }

        /// <summary>
        /// For each of the Part and Assembly ribbons, every XML RibbonTab becomes a tab named Name
        /// + ":RibbonTab" and every panel without a Context attribute is found or created and
        /// filled. The whole body is one try with an empty catch, so a failure on any tab ends the
        /// remaining tabs and skips the select-server and menu steps silently.
        /// </summary>
        internal void CreateRennetorMultiphysicsRibbonTab()
        {
            try
            {
                XDocument xmlRibbonTabs = null;
                using (var xmlStream = Assembly.GetCallingAssembly().GetManifestResourceStream("Rennetor.InventorOneWindowAddIn.Xml.XmlRibbonTabs.xml"))
                {
                    // read document content
                    if (xmlStream != null)
                    {
                        using (var reader = XmlReader.Create(xmlStream))
                        {
                            xmlRibbonTabs = XDocument.Load(reader);
                        }
                    }
                }

                // Create Part and Assembly RibbonTabs
                if (xmlRibbonTabs != null)
                {
                    ControlDefinitions controlDefinitions = m_inventorApplication.CommandManager.ControlDefinitions;
                // The same XML is applied to both ribbons, so each XML tab yields two tabs in
                // m_rennetorRibbonTabs and each definition is first created on the Part pass and
                // reused on the Assembly pass.
                string[] ribbons = { "Part", "Assembly" };

                foreach (var ribEnv in ribbons)
                {
                    dynamic partRibbons = m_inventorApplication.UserInterfaceManager.Ribbons[ribEnv];
                    var xmlRibTabs = xmlRibbonTabs.Descendants("RibbonTab").Select(ribTab => ribTab); 
                    foreach (var xmlRibTab in xmlRibTabs)
                    {
                        var label = xmlRibTab.Attribute("Header").Value;
                        // For example Name="Main" gives the internal name "Main:RibbonTab"; the
                        // tab is then fetched back by that name, since the add call's result is
                        // not kept.
                        var naming = xmlRibTab.Attribute("Name").Value + ":RibbonTab";

                        ((Ribbon) partRibbons).RibbonTabs.Add(label, naming, m_clientId, "", false, false);
                        dynamic ribTab = ((Ribbon) partRibbons).RibbonTabs[naming];
                        // The list is filled in ribbon order, Part tabs before Assembly tabs,
                        // which determines the default tab chosen in SetupEnvironments.
                        m_rennetorRibbonTabs.Add(ribTab as RibbonTab);

                        var xmlRibPanels = xmlRibTab.Descendants("RibbonPanel").Select(ribPanel => ribPanel); 
                        foreach (var xmlRibPanel in xmlRibPanels)
                        {
                            // Panels with a Context attribute are skipped here;
                            // AddContextRibbonPanels adds them in a later call.
                            if (xmlRibPanel.Attribute("Context") == null)
                            {
                                dynamic ribbonPanel = null;
                                var ribPanelName = xmlRibPanel.Attribute("Name").Value + ":RibbonPanel";
                                var ribPanelDescription = "";
                                if (xmlRibPanel.Attribute("Header") != null)
                                    ribPanelDescription = xmlRibPanel.Attribute("Header").Value;
                                // The header is localized before use as the panel's display name.
                                ribPanelDescription = CsResources.LocalizeAndCapitalize(ribPanelDescription, false);
                                try
                                {
                                    // The RibbonPanels indexer throws when the name is absent, so
                                    // the catch is the create path; a panel already present from
                                    // an earlier run is reused and gets its controls added again.
                                    ribbonPanel = ribTab.RibbonPanels[ribPanelName];
                                }
                                catch(Exception)
                                {
                                    ribbonPanel = ribTab.RibbonPanels.Add(ribPanelDescription, ribPanelName, m_clientId);
                                }

                                if (ribbonPanel != null)
                                {
                                    var panel = xmlRibPanel; // not allowed to access forEach variable in closure

                                    // Only direct children of the panel element are taken; buttons
                                    // nested in a split button are added through their SplitButton
                                    // parent, not as separate panel controls.
                                    var ribPanelControls = xmlRibPanel.Descendants().Where(
                                            ribControl => (ribControl.Parent == panel)); 

                                    foreach (var ribControl in ribPanelControls)
                                    {
                                        AddRibControlToPanel(ribControl, ribbonPanel as RibbonPanel, controlDefinitions);
                                    }
                                    if (xmlRibPanel.Attribute("Context") != null)
                                    {
                                        try
                                        {
                                            if (!contextSpecificRibbonPanels.ContainsKey(ribbonPanel.InternalName))
                                            {
                                                contextSpecificRibbonPanels.Add
                                                    (
                                                        ribbonPanel.InternalName,
                                                        (ModelOperationContext)
                                                            Enum.Parse(
                                                                typeof(ModelOperationContext),
                                                                xmlRibPanel.Attribute("Context").Value)
                                                    );
                                            }
                                            // Would like this to be done an the AddIn instance but do not 
                                            // know when, so active check is here
                                            if (ribbonPanel.Parent.Active && ribbonPanel.Parent.Parent.Active)
                                            {
                                                ribbonPanel.Visible = false;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                }

                // These run only when every tab above was built without an exception, since a
                // throw jumps straight to the catch.
                AddSelectServerAtStartupOption();
                AddMenuItemsToGUI();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Must run after CreateRennetorMultiphysicsRibbonTab, because it walks
        /// m_rennetorRibbonTabs; with an empty list it does nothing. Every created tab receives the
        /// Context panels of every XML RibbonTab element, not only those of the XML tab it was
        /// built from. Errors are logged.
        /// </summary>
        internal void AddContextRibbonPanels()
        {
            try
            {
                XDocument xmlRibbonTabs = null;
                using (var xmlStream = Assembly.GetCallingAssembly().GetManifestResourceStream("Rennetor.InventorOneWindowAddIn.Xml.XmlRibbonTabs.xml"))
                {
                    // read document content
                    if (xmlStream != null)
                    {
                        using (var reader = XmlReader.Create(xmlStream))
                        {
                            xmlRibbonTabs = XDocument.Load(reader);
                        }
                    }
                }

                // Without the embedded XML there is nothing to add.
                if (xmlRibbonTabs == null) return;

                ControlDefinitions controlDefinitions = m_inventorApplication.CommandManager.ControlDefinitions;
                foreach (var ribbonTab in m_rennetorRibbonTabs)
                {
                    var xmlRibTabs = xmlRibbonTabs.Descendants("RibbonTab").Select(ribTab => ribTab); 
                    foreach (var xmlRibTab in xmlRibTabs)
                    {
                        var xmlRibPanels = xmlRibTab.Descendants("RibbonPanel").Where(ribPanel => ribPanel.Attribute("Context") != null); 
                        foreach (var xmlRibPanel in xmlRibPanels)
                        {
                            dynamic ribbonPanel = null;
                            // The panel's display name here is the raw Header text, while
                            // CreateRennetorMultiphysicsRibbonTab localizes it for panels without
                            // a Context.
                            var ribPanelName = xmlRibPanel.Attribute("Name").Value + ":RibbonPanel";
                            var ribPanelDescription = "";
                            if (xmlRibPanel.Attribute("Header") != null)
                                ribPanelDescription = xmlRibPanel.Attribute("Header").Value;
                            try
                            {
                                // The indexer throws for a missing name, so the catch creates the
                                // panel; a second call reuses panels it already made.
                                ribbonPanel = ribbonTab.RibbonPanels[ribPanelName];
                            }
                            catch (Exception)
                            {
                                ribbonPanel = ribbonTab.RibbonPanels.Add(ribPanelDescription, ribPanelName, m_clientId);
                            }

                            var panel = xmlRibPanel; // not allowed to access forEach variable in closure

                            var ribPanelControls = xmlRibPanel.Descendants().Where(
                                    ribControl => (ribControl.Parent == panel)); 
                            foreach (var ribControl in ribPanelControls)
                            {
                                AddRibControlToPanel(ribControl, ribbonPanel as RibbonPanel, controlDefinitions);
                            }
                            if (xmlRibPanel.Attribute("Context") != null)
                            {
                                try
                                {
                                    // Each internal name is registered once. Enum.Parse throws for
                                    // a text that is not a ModelOperationContext name; the empty
                                    // catch then leaves the panel added but unregistered, so
                                    // context switches never hide or show it.
                                    if (!contextSpecificRibbonPanels.ContainsKey(ribbonPanel.InternalName))
                                    {
                                        contextSpecificRibbonPanels.Add
                                            (
                                                ribbonPanel.InternalName,
                                                (ModelOperationContext) Enum.Parse(typeof (ModelOperationContext), xmlRibPanel.Attribute("Context").Value)
                                            );
                                    }
                                    // Would like this to be done an the AddIn instance but do not 
                                    // know when, so active check is here
                                    if (ribbonPanel.Parent.Active && ribbonPanel.Parent.Parent.Active)
                                    {
                                        ribbonPanel.Visible = false;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Looks up two fixed-name definitions per ribbon and, when the parameters definition is a
        /// button, adds a localized "Tools" panel named Rennetor.LiveLink:RibbonPanel holding both
        /// buttons at large size, positioned relative to the tab's first panel. A lookup or add
        /// that throws is logged and ends the loop for the remaining tabs.
        /// </summary>
        internal void AddLiveLinkButtonsToOneWindowTab()
        {
            bool switchPartEnv = false;
            bool switchAssemblyEnv = false;

            try
            {
                foreach (var ribbonTab in m_rennetorRibbonTabs)
                {
                    if (ribbonTab.Parent.InternalName.CompareTo("Part") == 0)
                    {
                        ControlDefinition partParametersControlDef = m_inventorApplication.CommandManager.ControlDefinitions["Rennetor.ParametersPartButtonDefition"];
                        ControlDefinition partSelectionControlDef = m_inventorApplication.CommandManager.ControlDefinitions["Rennetor.SelectionsPartButtonDefition"];
                        if (partParametersControlDef != null)
                        {
                            if (partParametersControlDef.DefinitionType == ControlDefinitionTypeEnum.kButtonDefinitionType)
                            {
                                // RibbonPanels is indexed from 1, so this is the tab's first
                                // panel, used as the target position for the new panel.
                                var ribbonPanelName = ribbonTab.RibbonPanels[1].InternalName;
                                // Checking by internal name keeps repeated calls from adding a
                                // second LiveLink panel to the same tab.
                                if (!ribbonTab.ContainsRibbonPanel("Rennetor.LiveLink:RibbonPanel"))
                                {
                                    var ribbonPanel = ribbonTab.RibbonPanels.Add(
                                        CsResources.LocalizeAndCapitalize("Tools", false), "Rennetor.LiveLink:RibbonPanel",
                                        m_clientId, ribbonPanelName);
                                    ribbonPanel.CommandControls.AddButton(partParametersControlDef as ButtonDefinition, true);
                                    ribbonPanel.CommandControls.AddButton(partSelectionControlDef as ButtonDefinition, true);
                                }
                                // The flag is set whether the panel was added now or found already
                                // present.
                                switchPartEnv = true;
                            }
                        }
                    }

                    if (ribbonTab.Parent.InternalName.CompareTo("Assembly") == 0)
                    {
                        ControlDefinition assemblyParamDef = m_inventorApplication.CommandManager.ControlDefinitions["Rennetor.ParametersButtonAssemblyDefition"];
                        ControlDefinition assemblySelectionDef = m_inventorApplication.CommandManager.ControlDefinitions["Rennetor.SelectionsButtonAssemblyDefition"];
                        if (assemblyParamDef != null)
                        {
                            if (assemblyParamDef.DefinitionType == ControlDefinitionTypeEnum.kButtonDefinitionType)
                            {
                                var ribbonPanelName = ribbonTab.RibbonPanels[1].InternalName;
                                if (!ribbonTab.ContainsRibbonPanel("Rennetor.LiveLink:RibbonPanel"))
                                {
                                    var ribbonPanel = ribbonTab.RibbonPanels.Add(
                                        CsResources.LocalizeAndCapitalize("Tools", false),
                                        "Rennetor.LiveLink:RibbonPanel", m_clientId, ribbonPanelName);
                                    ribbonPanel.CommandControls.AddButton(assemblyParamDef as ButtonDefinition, true);
                                    ribbonPanel.CommandControls.AddButton(assemblySelectionDef as ButtonDefinition, true);
                                }
                                switchAssemblyEnv = true;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }

            // Both flags must be set in the same call for the static merged flag to become true;
            // if either definition was missing, the next part or assembly activation tries again.
            if (switchPartEnv)
            {
                if (switchAssemblyEnv)
                {
                    m_isRibbonsMerged = true;
                }
            }
        }

        /// <summary>
        /// Used only outside the analyze environment; inside it EnableDisableContextCommands
        /// decides panel visibility. Only the active tab on the active ribbon is touched, so tabs
        /// elsewhere are handled on their own later activation.
        /// </summary>
        private void HideContextualRibbonPanels()
        {
            if (!IsAnalyzeEnvironmentActive())
            {
                try
                {
                    foreach (var ribbonTab in m_rennetorRibbonTabs)
                    {
                        if (ribbonTab.Parent.Active && ribbonTab.Active)
                        {
                            // Each panel is matched by internal name against the contexts
                            // registered from the XML, and every matching one is hidden whatever
                            // its context.
                            foreach (RibbonPanel panel in ribbonTab.RibbonPanels)
                            {
                                if (contextSpecificRibbonPanels.ContainsKey(panel.InternalName))
                                {
                                    panel.Visible = false;
                                }
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    LogHandler.LogException(e);
                }
            }
        }

        /// <summary>
        /// Hides the LiveLink parameter tabs and then the contextual panels on the active ribbon.
        /// </summary>
        internal void UpdatePartAndAssemblyRibbons()
        {
            SetLiveLinkTabsVisibility(false);
            HideContextualRibbonPanels();
        }

        /// <summary>
        /// The tabs named parametersPartRibbonTab and parametersAssemblyRibbonTab are looked up in
        /// the ribbon, not created here. A ribbon that is not active is skipped and its flag stays
        /// false, so MergeLiveLinkTabsIfNotDone calls again on a later activation.
        /// </summary>
        internal void SetLiveLinkTabsVisibility(bool show)
        {
            try
            {
                foreach (var ribbonTab in m_rennetorRibbonTabs)
                {
                    if (ribbonTab.Parent.InternalName.CompareTo("Part") == 0)
                    {
                        try
                        {
                            if (ribbonTab.Parent.Active)
                            {
                                // The indexer throws when the ribbon has no such tab; the inner
                                // catch logs it and the loop goes on with the next tab.
                                ribbonTab.Parent.RibbonTabs["parametersPartRibbonTab"].Visible = show;
                                PartRibbonIsUpdated = true;
                            }
                        }
                        catch (Exception e)
                        {
                            LogHandler.LogException(e);
                        }
                    }
                    if (ribbonTab.Parent.InternalName.CompareTo("Assembly") == 0)
                    {
                        try
                        {
                            if (ribbonTab.Parent.Active)
                            {
                                ribbonTab.Parent.RibbonTabs["parametersAssemblyRibbonTab"].Visible = show;
                                AssemblyRibbonIsUpdated = true;
                            }
                        }
                        catch (Exception e)
                        {
                            LogHandler.LogException(e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }

        /// <summary>
        /// Returns the definition for a RibbonButton element, creating it on first use and taking
        /// it from m_controlDefinitions afterwards. The element must have Name and Label
        /// attributes, otherwise Value on a null attribute throws.
        /// </summary>
        private ButtonDefinition GetButtonDefinitionForRibbonButtonElement(XElement ribControl, ControlDefinitions controlDefinitions)
        {
            ButtonDefinition buttonDefinition = null;
            // The internal name is the XML Name plus the handler's ending identifier, for example
            // "save" becomes "save:" followed by that identifier.
            var controlName = ribControl.Attribute("Name").Value + ":" + m_commandsHandler.CommandEndingIdentifier;
            var label = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Label").Value, false);
            if (ribControl.Attribute("Label").Value == "RENNETOR_log")
            {
                // For this label only, the word "RENNETOR" is removed from the localized text and
                // the result trimmed; a localized "RENNETOR Log" would become "Log".
                label = label.Replace("RENNETOR", "").Trim();
            }
            var ribPanelDescription = "";
            if (ribControl.Attribute("Description") != null)
                ribPanelDescription = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Description").Value, false);
            var ribPanelToolTip = "";
            if (ribControl.Attribute("ToolTip") != null)
                ribPanelToolTip = CsResources.LocalizeAndCapitalize(ribControl.Attribute("ToolTip").Value, false);
            if (ribControl.Attribute("LocalizeWithRennetorResources") != null &&
                ribControl.Attribute("LocalizeWithRennetorResources").Value.ToLowerInvariant() == "true")
            {
                label = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Label").Value, false);
                if (ribControl.Attribute("Description") != null)
                    ribPanelDescription = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Description").Value, false);
                if (ribControl.Attribute("ToolTip") != null)
                    ribPanelToolTip = CsResources.LocalizeAndCapitalize(ribControl.Attribute("ToolTip").Value, false);
            }
            // Images are resolved only on first creation. The small icon comes from the small list
            // by SmallImageSource, with the default bitmap as fallback. The large icon comes from
            // LargeImageSource scaled to 32 px; failing that, from the "_32." variant of the small
            // name; failing that, the small icon scaled up. With neither attribute both images
            // stay null.
            if (!m_controlDefinitions.ContainsKey(controlName))
            {
                Bitmap smallImage = null;
                Bitmap largeImage = null;
                if (ribControl.Attribute("SmallImageSource") != null)
                {
                    var image = m_csResources.GetImageList().Images[ribControl.Attribute("SmallImageSource").Value];
                    smallImage = image != null ? new Bitmap(image): smallDefaultBitmap;
                }
                if (ribControl.Attribute("LargeImageSource") != null)
                {
                    var image = m_largeImageList.Images[ribControl.Attribute("LargeImageSource").Value];
                    largeImage = image != null ? ResourceHandler.ConvertToSize(image,
                        ribControl.Attribute("LargeImageSource").Value, largeIconSize): largeDefaultBitmap;
                }
                else if (smallImage != null)
                {
                    // Replace changes every dot, so "mesh.png" becomes "mesh_32.png", while a name
                    // with two dots such as "a.b.png" becomes "a_32.b_32.png".
                    var largePath = ribControl.Attribute("SmallImageSource").Value.Replace(".", "_32.");
                    if (m_largeImageList.Images.ContainsKey(largePath))
                    {
                        var image = m_largeImageList.Images[largePath];
                        largeImage = image != null ? ResourceHandler.ConvertToSize(image, largePath, largeIconSize): largeDefaultBitmap;
                    }
                    else
                    {
                        largeImage = smallImage != null ? ResourceHandler.ConvertToSize(smallImage,
                            ribControl.Attribute("SmallImageSource").Value, largeIconSize): largeDefaultBitmap;
                    }
                }
                // The button is a non-shape-edit command whose text shows only in learning mode.
                buttonDefinition = controlDefinitions.AddButtonDefinition(label, controlName, CommandTypesEnum.kNonShapeEditCmdType, m_clientId, ribPanelDescription, ribPanelToolTip,
                    ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage), ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeImage),
                    ButtonDisplayEnum.kDisplayTextInLearningMode);
                var xmlCmdTag = "";
                xmlCmdTag = ribControl.Attribute("Name").Value;

                // Each definition is registered exactly once, together with its XML Name as the
                // command tag; SetupEnvironments later walks CommandExecuterList to fill the
                // native disabled lists.
                CommandExecuter ce = new CommandExecuter(m_commandsHandler, buttonDefinition, xmlCmdTag);
                m_commandsHandler.CommandExecuterList.Add(ce);
                // Buttons whose Name starts with model_tree_settings are also kept in the
                // handler's model-tree toggle list.
                if (xmlCmdTag.StartsWith("model_tree_settings"))
                    m_commandsHandler.ModelTreeSettingsToggleButtons.Add(buttonDefinition);

                // Caching here is what lets the Assembly pass reuse the definition made on the
                // Part pass.
                m_controlDefinitions.Add(controlName, buttonDefinition as ControlDefinition);

                // bool.TryParse accepts "true" in any letter case; an unparsable value counts as
                // false. A true value keeps the command usable in the native part and assembly
                // environments.
                if (ribControl.Attribute("EnabledInNative") != null)
                {
                    bool enabledInNative;
                    if (!bool.TryParse(ribControl.Attribute("EnabledInNative").Value, out enabledInNative))
                        enabledInNative = false;
                    if (enabledInNative)
                    {
                        if (!m_doNotAddToDisableList.Contains(controlName))
                            m_doNotAddToDisableList.Add(controlName);
                    }
                }


            }
            else
            {
                // A reused definition gets no second executer, and its images and labels from this
                // element are ignored.
                buttonDefinition = m_controlDefinitions[controlName] as ButtonDefinition;
            }

            return buttonDefinition;
        }

        /// <summary>
        /// Dispatches on the element name: RibbonButton, SplitButtonMRU, SplitButton and
        /// RibbonToggleButton; other element names add nothing. UseLargeIcon defaults to false when
        /// it is absent or unparsable.
        /// </summary>
        private void AddRibControlToPanel(XElement ribControl, RibbonPanel ribbonPanel, ControlDefinitions controlDefinitions)
        {
            bool useLargeIcon = false;
            if (ribControl.Attribute("UseLargeIcon") != null)
            {
                if (!bool.TryParse((ribControl.Attribute("UseLargeIcon").Value), out useLargeIcon))
                    useLargeIcon = false;
            }

            if (ribControl.Name.LocalName.CompareTo("RibbonButton") == 0)
            {
                var buttonDefinition = GetButtonDefinitionForRibbonButtonElement(ribControl, controlDefinitions);
                // add button definition to ribbons
                if (ribControl.Attribute("LargeImageSource") != null)
                {
                    if (useLargeIcon)
                    {
                        ribbonPanel.CommandControls.AddButton(buttonDefinition, true);
                    }
                    else
                    {
                        ribbonPanel.CommandControls.AddButton(buttonDefinition, false);
                    }
                }
                else
                {
                    ribbonPanel.CommandControls.AddButton(buttonDefinition, false);
                }
            }
            else if (ribControl.Name.LocalName.CompareTo("SplitButtonMRU") == 0)
            {
                // Every RibbonButton below the element at any depth becomes a member; the MRU
                // split button gets no definition of its own.
                var btnControls = ribControl.Descendants("RibbonButton").Select(buttonItem => buttonItem);
                List<ButtonDefinition> buttonDefinitionList = new List<ButtonDefinition>();
                foreach (var btnControl in btnControls)
                {
                    var buttonDefinition = GetButtonDefinitionForRibbonButtonElement(btnControl, controlDefinitions);
                    buttonDefinitionList.Add(buttonDefinition);
                }
                var transientObjectCollection = m_inventorApplication.TransientObjects.CreateObjectCollection();
                foreach (var buttonDefinition in buttonDefinitionList)
                {
                    transientObjectCollection.Add(buttonDefinition);
                }
                ribbonPanel.CommandControls.AddSplitButtonMRU(transientObjectCollection, useLargeIcon);
            }

            else if (ribControl.Name.LocalName.CompareTo("SplitButton") == 0)
            {
                var btnControls = ribControl.Descendants("RibbonButton").Select(buttonItem => buttonItem); 
                List<ButtonDefinition> buttonDefinitionList = new List<ButtonDefinition>();
                foreach (var btnControl in btnControls)
                {
                    var buttonDefinition = GetButtonDefinitionForRibbonButtonElement(btnControl, controlDefinitions);
                    buttonDefinitionList.Add(buttonDefinition);
                }
                // The split button's face is a separate definition built from the SplitButton
                // element's own attributes; it is not given a CommandExecuter, unlike the member
                // buttons. Without members nothing is added.
                if (buttonDefinitionList.Count > 0)
                {
                    var transientObjectCollection = m_inventorApplication.TransientObjects.CreateObjectCollection();
                    foreach (var memberDefinition in buttonDefinitionList)
                    {
                        transientObjectCollection.Add(memberDefinition);
                    }

                    var controlName = ribControl.Attribute("Name").Value + ":" + m_commandsHandler.CommandEndingIdentifier;
                    var label = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Label").Value, false);
                    var ribPanelDescription = "";
                    if (ribControl.Attribute("Description") != null)
                        ribPanelDescription = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Description").Value, false);
                    var ribPanelToolTip = "";
                    if (ribControl.Attribute("ToolTip") != null)
                        ribPanelToolTip = CsResources.LocalizeAndCapitalize(ribControl.Attribute("ToolTip").Value, false);

                    Bitmap smallImage = smallDefaultBitmap;
                    if (ribControl.Attribute("SmallImageSource") != null)
                    {
                        var image = m_csResources.GetImageList().Images[ribControl.Attribute("SmallImageSource").Value];
                        if (image != null)
                        {
                            smallImage = new Bitmap(image);
                        }
                    }

                    Bitmap largeImage = null;
                    // The large image starts as the unscaled small image and is replaced only when
                    // a large key is found; a LargeImageSource naming a missing key therefore
                    // keeps the small bitmap.
                    largeImage = smallImage;
                    if (ribControl.Attribute("LargeImageSource") != null)
                    {
                        if (m_largeImageList.Images.ContainsKey(ribControl.Attribute("LargeImageSource").Value))
                        {
                            var image = m_largeImageList.Images[ribControl.Attribute("LargeImageSource").Value];
                            largeImage = ResourceHandler.ConvertToSize(image,ribControl.Attribute("LargeImageSource").Value, largeIconSize);
                        }
                    }
                    else if (ribControl.Attribute("SmallImageSource") != null)
                    {
                        // As elsewhere, "name.png" becomes "name_32.png" to look for a large
                        // variant.
                        var largePath = ribControl.Attribute("SmallImageSource").Value.Replace(".", "_32.");
                        if (m_largeImageList.Images.ContainsKey(largePath))
                        {
                            var image = m_largeImageList.Images[largePath];
                            largeImage = image != null ? ResourceHandler.ConvertToSize(image, largePath, largeIconSize): largeDefaultBitmap;
                        }
                    }
                    ButtonDefinition buttonDefinition = null;
                    if (!m_controlDefinitions.ContainsKey(controlName))
                    {
                        buttonDefinition = controlDefinitions.AddButtonDefinition(label, controlName,
                            CommandTypesEnum.kNonShapeEditCmdType, m_clientId, ribPanelDescription, ribPanelToolTip,
                            ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage),
                            ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeImage),
                            ButtonDisplayEnum.kDisplayTextInLearningMode);

                        m_controlDefinitions.Add(controlName, buttonDefinition as ControlDefinition);
                    }
                    else
                    {
                        buttonDefinition = m_controlDefinitions[controlName] as ButtonDefinition;
                    }
                    // useLargeIcon comes from the element's UseLargeIcon attribute, not from
                    // whether a large image was found.
                    ribbonPanel.CommandControls.AddSplitButton(buttonDefinition, transientObjectCollection, useLargeIcon);
                }
            }
            else if (ribControl.Name.LocalName.CompareTo("RibbonToggleButton") == 0)
            {
                // Unlike the other branches, Label is optional here and an absent one leaves the
                // label empty.
                var controlName = ribControl.Attribute("Name").Value + ":" + m_commandsHandler.CommandEndingIdentifier;
                var label = "";
                var ribPanelDescription = "";
                var ribPanelToolTip = "";
                if (ribControl.Attribute("Name").Value.Contains("evaluate3d"))
                {
                    if (ribControl.Attribute("Label") != null)
                        label = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Label").Value, false);
                    if (ribControl.Attribute("Description") != null)
                        ribPanelDescription = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Description").Value, false);
                    if (ribControl.Attribute("ToolTip") != null)
                        ribPanelToolTip = CsResources.LocalizeAndCapitalize(ribControl.Attribute("ToolTip").Value, false);
                }
                else
                {
                    if (ribControl.Attribute("Label") != null)
                        label = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Label").Value, false);
                    if (ribControl.Attribute("Description") != null)
                        ribPanelDescription = CsResources.LocalizeAndCapitalize(ribControl.Attribute("Description").Value, false);
                    if (ribControl.Attribute("ToolTip") != null)
                        ribPanelToolTip = CsResources.LocalizeAndCapitalize(ribControl.Attribute("ToolTip").Value, false);
                }
                Bitmap smallImage = null;
                Bitmap largeImage = null;
                if (ribControl.Attribute("SmallImageSource") != null)
                {
                    var image = m_csResources.GetImageList().Images[ribControl.Attribute("SmallImageSource").Value];
                    smallImage = image != null ? new Bitmap(image): smallDefaultBitmap;
                }
                // A LargeImageSource switches the toggle to large display regardless of its
                // UseLargeIcon attribute.
                if (ribControl.Attribute("LargeImageSource") != null)
                {
                    useLargeIcon = true;
                    var image = m_largeImageList.Images[ribControl.Attribute("LargeImageSource").Value];
                    largeImage = image != null ? ResourceHandler.ConvertToSize(image, 
                        ribControl.Attribute("LargeImageSource").Value, largeIconSize): largeDefaultBitmap;
                }
                else if (smallImage != null)
                {
                    var largePath = ribControl.Attribute("SmallImageSource").Value.Replace(".", "_32.");
                    if (m_largeImageList.Images.ContainsKey(largePath))
                    {
                        var image = m_largeImageList.Images[largePath];
                        largeImage = image != null ? ResourceHandler.ConvertToSize(image, largePath, largeIconSize): largeDefaultBitmap;
                    }
                    else
                    {
                        largeImage = smallImage != null ? ResourceHandler.ConvertToSize(smallImage,
                            ribControl.Attribute("SmallImageSource").Value, largeIconSize): largeDefaultBitmap;
                    }
                }
                ButtonDefinition buttonDefinition = null;
                if (!m_controlDefinitions.ContainsKey(controlName))
                {
                    // Toggle buttons always show only their icon.
                    buttonDefinition = controlDefinitions.AddButtonDefinition(label, controlName, CommandTypesEnum.kNonShapeEditCmdType, m_clientId, ribPanelDescription, ribPanelToolTip,
                        ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage), ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeImage),
                        ButtonDisplayEnum.kNoTextWithIcon);

                    m_controlDefinitions.Add(controlName, buttonDefinition as ControlDefinition);

                    var xmlCmdTag = "";
                    xmlCmdTag = ribControl.Attribute("Name").Value;

                    CommandExecuter ce = new CommandExecuter(m_commandsHandler, buttonDefinition, xmlCmdTag);
                    m_commandsHandler.CommandExecuterList.Add(ce);
                    // ToggleButtons is keyed by the XML Name; the first definition registered for
                    // a name is kept, and SetToggleState uses these keys.
                    if (!m_commandsHandler.ToggleButtons.ContainsKey(xmlCmdTag))
                    {
                        m_commandsHandler.ToggleButtons.Add(xmlCmdTag, buttonDefinition);
                    }
                }
                else
                {
                    buttonDefinition = m_controlDefinitions[controlName] as ButtonDefinition;
                }

                if (useLargeIcon)
                {
                    ribbonPanel.CommandControls.AddButton(buttonDefinition, true);
                }
                else
                {
                    ribbonPanel.CommandControls.AddButton(buttonDefinition, false);
                }
            }
        }

        /// <summary>
        /// For each tab, creates or reuses a toggle button "Connect_to_Server_at_Startup" whose
        /// pressed state comes from the SelectServerAtStartup setting, and a "Client_server" button
        /// that acts as the toggle popup in the MainGroup panel's slideout. The tab must have a
        /// MainGroup:RibbonPanel, otherwise the indexer throws to the caller.
        /// </summary>
        internal void AddSelectServerAtStartupOption()
        {
            ControlDefinitions controlDefinitions = m_inventorApplication.CommandManager.ControlDefinitions;

            foreach (var t in m_rennetorRibbonTabs)
            {
                RibbonPanel ribbonPanel = t.RibbonPanels["MainGroup:RibbonPanel"];

                var xmlCmdTag = "Connect_to_Server_at_Startup";
                var smallIconName = "client_server.png";
                var largeIconName = "client_server_32.png";
                var controlName = xmlCmdTag + ":" + m_commandsHandler.CommandEndingIdentifier; ;
                var label = CsResources.LocalizeAndCapitalize(xmlCmdTag, false);

                Bitmap smallImage = null;
                var image = m_csResources.GetImageList().Images[smallIconName];
                // A missing small icon falls back to the default bitmap.
                smallImage = image != null ? new Bitmap(image) : smallDefaultBitmap;

                Bitmap largeImage = null;
                {
                    var tmpImage = m_largeImageList.Images[largeIconName];
                    largeImage = tmpImage != null ? new Bitmap(tmpImage): largeDefaultBitmap;
                }

                ButtonDefinition buttonDefinition = null;

                try
                {
                    // The catch below is the creation path: it runs when the lookup throws, so the
                    // first tab creates and registers the toggle and later tabs reuse it.
                    buttonDefinition = controlDefinitions[controlName] as ButtonDefinition;
                }
                catch (Exception)
                {
                    buttonDefinition = controlDefinitions.AddButtonDefinition(label, controlName,
                        CommandTypesEnum.kNonShapeEditCmdType, m_clientId, label, label,
                        ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage),
                        ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeImage),
                        ButtonDisplayEnum.kAlwaysDisplayText);

                    var tmpXmlCmdTag = "";
                    tmpXmlCmdTag = xmlCmdTag;

                    CommandExecuter ce = new CommandExecuter(m_commandsHandler, buttonDefinition, tmpXmlCmdTag);
                    m_commandsHandler.CommandExecuterList.Add(ce);
                    // The initial pressed state mirrors the stored setting only when the
                    // definition is first created.
                    buttonDefinition.Pressed = Rennetor.InventorOneWindowAddIn.Properties.Settings.Default.SelectServerAtStartup;

                    m_controlDefinitions.Add(controlName, buttonDefinition as ControlDefinition);

                    if (!m_commandsHandler.ToggleButtons.ContainsKey(xmlCmdTag))
                    {
                        m_commandsHandler.ToggleButtons.Add(xmlCmdTag, buttonDefinition);
                    }

                    // The toggle is always kept out of the native disabled lists, so it works in
                    // part and assembly environments.
                    m_doNotAddToDisableList.Add(buttonDefinition.InternalName);
                }

                var transientObjectCollection = m_inventorApplication.TransientObjects.CreateObjectCollection();
                transientObjectCollection.Add(buttonDefinition);

                ButtonDefinition buttonDefinitionTogglePopup = null;
                var togglePopupLabel = "Client_server";
                var tmpTogglePopupLabel = CsResources.Localize(togglePopupLabel);
                var togglePopupControlName = togglePopupLabel + ":" + m_commandsHandler.CommandEndingIdentifier;
                try
                {
                    buttonDefinitionTogglePopup = controlDefinitions[togglePopupControlName] as ButtonDefinition;
                }
                catch (Exception)
                {
                    // ignored
                }
                // A lookup that threw leaves the variable null, which is the signal to create the
                // popup definition; it receives the same images as the toggle.
                if (buttonDefinitionTogglePopup == null)
                {
                    buttonDefinitionTogglePopup = controlDefinitions.AddButtonDefinition(tmpTogglePopupLabel,
                        togglePopupControlName, CommandTypesEnum.kNonShapeEditCmdType, m_clientId,
                        tmpTogglePopupLabel, tmpTogglePopupLabel,
                        ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage),
                        ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeImage),
                        ButtonDisplayEnum.kDisplayTextInLearningMode);
                    buttonDefinitionTogglePopup.Pressed = Rennetor.InventorOneWindowAddIn.Properties.Settings.Default.SelectServerAtStartup;
                }
                // The popup shows the toggle collection in the panel's slideout; the field keeps
                // only the popup from the last tab.
                m_modelTreeSettingsTogglePopup = ribbonPanel.SlideoutControls.AddTogglePopup(
                    buttonDefinitionTogglePopup, transientObjectCollection);
            }
        }

        /// <summary>
        /// For each tab it adds, from the preloaded menu XML: the preferences item to the MainGroup
        /// slideout, the file menu items to the same slideout, help items and a help popup via the
        /// Help panel, develop items in develop mode, and the edit menu as its own panel. Any
        /// failure ends the loop silently through the empty catch.
        /// </summary>
        internal void AddMenuItemsToGUI()
        {
            ControlDefinitions controlDefinitions = m_inventorApplication.CommandManager.ControlDefinitions;

            // The menu XML is read on the first call only; later calls use the document already
            // loaded.
            if (m_preLoadedRennetorMenuXml.Root == null) LoadXmlMenu();
            var xmlRennetorMenu = m_preLoadedRennetorMenuXml;

            try
            {
                foreach (var ribbonTab in m_rennetorRibbonTabs)
                {
                    Inventor.RibbonPanel ribbonPanel = ribbonTab.RibbonPanels["MainGroup:RibbonPanel"];

                    // The first MenuItem with cmdTag "preferences" anywhere in the tree is used,
                    // and a separator follows it.
                    var menuItems = xmlRennetorMenu.Root.Descendants("MenuItem").Where(
                        item =>
                            (item.Attribute("cmdTag").Value.Equals("preferences")));
                    if (menuItems.FirstOrDefault() != null)
                    {
                        var theLastElement = menuItems.FirstOrDefault();
                        var preferencesDefinition = GetButtonDefinitionFromMenuItem(theLastElement);
                        ribbonPanel.SlideoutControls.AddButton(preferencesDefinition);
                        ribbonPanel.SlideoutControls.AddSeparator();
                    }

                    var menuFile = xmlRennetorMenu.Root.Descendants("Menu").Where(
                        item =>
                            (item.Attribute("menuTag").Value.Equals("file")));
                    if (menuFile.FirstOrDefault() != null)
                    {
                        // Descendants covers MenuItems at any depth under every Menu tagged
                        // "file"; an item marked nextToSpacer gets a separator before it.
                        foreach (var menuItem in menuFile.Descendants("MenuItem"))
                        {
                            var buttonDefinition = GetButtonDefinitionFromMenuItem(menuItem);
                            if (menuItem.Attribute("nextToSpacer") != null && menuItem.Attribute("nextToSpacer").Value.ToLower().Equals("true"))
                            {
                                ribbonPanel.SlideoutControls.AddSeparator();
                            }
                            ribbonPanel.SlideoutControls.AddButton(buttonDefinition);
                        }
                    }

                    // From here the variable points at the Help panel, so the help and develop
                    // slideout buttons below land there.
                    ribbonPanel = ribbonTab.RibbonPanels["Help:RibbonPanel"];

                    var menuHelp = xmlRennetorMenu.Root.Descendants("Menu").Where(
                        item =>
                            (item.Attribute("menuTag").Value.Equals("help")));

                    if (menuHelp.FirstOrDefault() != null)
                    {
                        var theHelpMenu = menuHelp.FirstOrDefault();
                        var helpAddInCommandsCollection = m_inventorApplication.TransientObjects.CreateObjectCollection();
                        // Only direct MenuItem children of the help menu are taken. Every item
                        // goes into the popup collection, but it is added to the slideout only
                        // when the panel's CommandControls lookup does not find it; a throwing
                        // lookup counts as not found.
                        foreach (var menuItem in menuHelp.Elements("MenuItem"))
                        {
                            var rennetorHelpAddInCommandDefinition = GetButtonDefinitionFromMenuItem(menuItem);
                            helpAddInCommandsCollection.Add(rennetorHelpAddInCommandDefinition);
                            try
                            {
                                if (ribbonPanel.CommandControls[rennetorHelpAddInCommandDefinition.InternalName] != null)
                                {
                                    continue;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            ribbonPanel.SlideoutControls.AddButton(rennetorHelpAddInCommandDefinition);
                        }

                        ButtonDefinition rennetorCommandGroupHelpAddIn = null;
                        // The popup label is "RENNETOR " followed by the localized group name; its
                        // internal name is the menu tag plus the ending identifier.
                        var helpLabel = "RENNETOR " + CsResources.LocalizeAndCapitalize(theHelpMenu.Attribute("groupName").Value, false);
                        var helpControlName = theHelpMenu.Attribute("menuTag").Value + ":" + m_commandsHandler.CommandEndingIdentifier;

                        var iconName = theHelpMenu.Attribute("icon").Value;
                        Bitmap smallImage = null;
                        // An empty icon name leaves the small image null, and the large image is
                        // passed as Missing.
                        if (iconName.Length > 0)
                        {
                            var image = m_csResources.GetImageList().Images[iconName];
                            smallImage = image != null ? new Bitmap(image) : smallDefaultBitmap;
                        }

                        try
                        {
                            rennetorCommandGroupHelpAddIn = controlDefinitions[helpControlName] as ButtonDefinition;
                        }
                        catch (Exception)
                        {
                        }

                        if (rennetorCommandGroupHelpAddIn == null)
                        {
                            rennetorCommandGroupHelpAddIn = controlDefinitions.AddButtonDefinition(helpLabel, helpControlName, CommandTypesEnum.kNonShapeEditCmdType, m_clientId, helpLabel, helpLabel,
                                ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage), Type.Missing as System.Reflection.Missing,
                                ButtonDisplayEnum.kDisplayTextInLearningMode);
                        }

                        try
                        {
                            // The popup is added to Inventor's help controls only when not already
                            // there; a lookup that throws also leads to adding it. On the second
                            // tab the popup is found and not added again.
                            if (m_inventorApplication.UserInterfaceManager.HelpControls[rennetorCommandGroupHelpAddIn.InternalName] == null)
                            {
                                m_inventorApplication.UserInterfaceManager.HelpControls.AddPopup(
                                    rennetorCommandGroupHelpAddIn, helpAddInCommandsCollection);
                            }
                        }
                        catch (Exception)
                        {
                            m_inventorApplication.UserInterfaceManager.HelpControls.AddPopup(
                                rennetorCommandGroupHelpAddIn, helpAddInCommandsCollection);
                        }
                    }

                    // The develop menu is built only in develop mode; its items go straight into
                    // the Help panel slideout and into a second help popup, built the same way as
                    // the help one.
                    if (Rennetor.FendaTix.AddIn.Addin.DevelopMode)
                    {
                        var menuDevelop = xmlRennetorMenu.Root.Descendants("Menu").Where(
                            item =>
                                (item.Attribute("menuTag").Value.Equals("develop")));

                        if (menuDevelop.FirstOrDefault() != null)
                        {
                            var theMenu = menuDevelop.FirstOrDefault();
                            var helpAddInCommandsCollection =
                                m_inventorApplication.TransientObjects.CreateObjectCollection();
                            foreach (var menuItem in menuDevelop.Elements("MenuItem"))
                            {
                                var rennetorHelpAddInCommandDefinition = GetButtonDefinitionFromMenuItem(menuItem);
                                helpAddInCommandsCollection.Add(rennetorHelpAddInCommandDefinition);
                                ribbonPanel.SlideoutControls.AddButton(rennetorHelpAddInCommandDefinition);
                            }

                            ButtonDefinition rennetorCommandGroupHelpAddIn = null;
                            var helpLabel = "RENNETOR " +
                                            CsResources.LocalizeAndCapitalize(theMenu.Attribute("groupName").Value, false);
                            var helpControlName = theMenu.Attribute("menuTag").Value + ":" +
                                                  m_commandsHandler.CommandEndingIdentifier;

                            var iconName = theMenu.Attribute("icon").Value;
                            Bitmap smallImage = null;
                            if (iconName.Length > 0)
                            {
                                var image = m_csResources.GetImageList().Images[iconName];
                                smallImage = image != null ? new Bitmap(image) : smallDefaultBitmap;
                            }

                            try
                            {
                                rennetorCommandGroupHelpAddIn = controlDefinitions[helpControlName] as ButtonDefinition;
                            }
                            catch (Exception)
                            {
                            }

                            if (rennetorCommandGroupHelpAddIn == null)
                            {
                                rennetorCommandGroupHelpAddIn = controlDefinitions.AddButtonDefinition(helpLabel,
                                    helpControlName, CommandTypesEnum.kNonShapeEditCmdType, m_clientId, helpLabel,
                                    helpLabel,
                                    ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage),
                                    Type.Missing as System.Reflection.Missing,
                                    ButtonDisplayEnum.kDisplayTextInLearningMode);
                            }

                            try
                            {
                                if (m_inventorApplication.UserInterfaceManager.HelpControls[
                                        rennetorCommandGroupHelpAddIn.InternalName] == null)
                                {
                                    m_inventorApplication.UserInterfaceManager.HelpControls.AddPopup(
                                        rennetorCommandGroupHelpAddIn, helpAddInCommandsCollection);
                                }
                            }
                            catch (Exception)
                            {
                                m_inventorApplication.UserInterfaceManager.HelpControls.AddPopup(
                                    rennetorCommandGroupHelpAddIn, helpAddInCommandsCollection);
                            }
                        }
                    }

                    var menuSettings = xmlRennetorMenu.Root.Descendants("Menu").Where(
                        item =>
                            (item.Attribute("menuTag").Value.Equals("edit")));

                    if (menuSettings.FirstOrDefault() != null)
                    {
                        var theMenu = menuSettings.FirstOrDefault();
                        // The panel's internal name comes from the menu tag, for example
                        // "edit:RibbonPanel"; if absent it is created relative to the Help panel.
                        var ribPanelName = theMenu.Attribute("menuTag").Value + ":RibbonPanel";
                        var ribPanelDescription = CsResources.LocalizeAndCapitalize(theMenu.Attribute("groupName").Value,
                            false);
                        try
                        {
                            ribbonPanel = ribbonTab.RibbonPanels[ribPanelName];
                        }
                        catch (Exception)
                        {
                            ribbonPanel = ribbonTab.RibbonPanels.Add(ribPanelDescription, ribPanelName, m_clientId,
                                "Help:RibbonPanel");
                        }

                        // Only items with a non-empty icon are shown. Items whose cmdTag ends in
                        // "selectall" go into the slideout and all others onto the panel itself.
                        var settingItems = theMenu.Elements("MenuItem").Where(item => item.Attribute("icon").Value.Length > 0);

                        foreach (var menuItem in settingItems)
                        {
                            var buttonDefinition = GetButtonDefinitionFromMenuItem(menuItem);
                            if (!(menuItem.Attribute("cmdTag").Value.EndsWith("selectall")))
                                ribbonPanel.CommandControls.AddButton(buttonDefinition);
                            else
                                ribbonPanel.SlideoutControls.AddButton(buttonDefinition);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs once per instance. It makes the custom environment a parallel environment showing
        /// only this add-in's tabs plus the View tab, disables its launcher everywhere except part
        /// and assembly, and disables this add-in's commands inside the native part and assembly
        /// environments.
        /// </summary>
        internal void SetupEnvironments()
        {
            if (IsEnvironmentSetup) return;
            LogHandler.Log("SetupEnvironments()");
            try
            {
                // One slot more than the tab count for "id_TabView"; with tabs A and B the array
                // is ["A", "B", "id_TabView"] and A becomes the default. With no tabs the array is
                // just ["id_TabView"].
                var tabsInternalNames = new string[m_rennetorRibbonTabs.Count + 1];
                for (var i = 0; i < m_rennetorRibbonTabs.Count; i++)
                    tabsInternalNames[i] = m_rennetorRibbonTabs[i].InternalName;
                tabsInternalNames[tabsInternalNames.Length - 1] = "id_TabView";
                RennetorMultiphysicsAnalyzeEnvironment.AdditionalVisibleRibbonTabs = tabsInternalNames;
                RennetorMultiphysicsAnalyzeEnvironment.DefaultRibbonTab = tabsInternalNames[0];

                m_inventorApplication.UserInterfaceManager.ParallelEnvironments.Add(RennetorMultiphysicsAnalyzeEnvironment);
                foreach (Environment environment in m_inventorApplication.UserInterfaceManager.Environments)
                {
                    if ((environment.InternalName != AssemblyEnvironmentInternalName) &&
                        (environment.InternalName != PartEnvironmentInternalName))
                    {
                        try
                        {
                            // Add this environment as disabled for other than our own environment when shown in Analysis mode.
                            if ((environment.InternalName != RennetorMultiphysicsAnalyzeEnvironmentInternalName) &&
                                (environment.InternalName != "FTC.ChangeManagerEnvironment"))
                            {
                                // The control definition carrying the environment's internal name
                                // is disabled in every environment other than part, assembly, the
                                // custom one and FTC.ChangeManagerEnvironment; a lookup or add
                                // that throws is logged per environment.
                                environment.DisabledCommandList.Add(
                                    m_inventorApplication.CommandManager.ControlDefinitions[
                                        RennetorMultiphysicsAnalyzeEnvironment.InternalName]);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHandler.LogException(e);
                        }
                    }
                    if ((environment.InternalName == AssemblyEnvironmentInternalName) ||
                        (environment.InternalName == PartEnvironmentInternalName))
                    {
                        try
                        {
                            // Every registered command is disabled in the native part and assembly
                            // environments unless it is in the do-not-disable list. The name is
                            // recorded before the Add, so a command whose Add throws is not
                            // retried on a later pass.
                            foreach (var commandExecuter in m_commandsHandler.CommandExecuterList)
                            {
                                if (!m_doNotAddToDisableList.Contains(commandExecuter.InternalName))
                                {
                                    if (!m_addedToDisableList[environment.InternalName].Contains(commandExecuter.InternalName))
                                    {
                                        try
                                        {
                                            m_addedToDisableList[environment.InternalName].Add(commandExecuter.InternalName);
                                            environment.DisabledCommandList.Add(
                                                m_inventorApplication.CommandManager.ControlDefinitions[commandExecuter.InternalName]);
                                        }
                                        catch (Exception e)
                                        {
                                            LogHandler.LogException(e);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogHandler.LogException(e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
            // Set even after errors, so a partly failed setup is not repeated.
            IsEnvironmentSetup = true;
        }

        /// <summary>
        /// The LiveLink merge runs until it has succeeded for both ribbons, and the visibility
        /// update runs until both ribbons have been active once; each condition is checked on every
        /// call.
        /// </summary>
        public void MergeLiveLinkTabsIfNotDone()
        {
            try
            {
                if (!m_isRibbonsMerged)
                {
                    AddLiveLinkButtonsToOneWindowTab();
                }
                if ((!PartRibbonIsUpdated) || (!AssemblyRibbonIsUpdated))
                {
                    UpdatePartAndAssemblyRibbons();
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }

        public void UserInterfaceEvents_OnEnvironmentChange(
            Environment environment,
            EnvironmentStateEnum environmentstate,
            EventTimingEnum beforeorafter,
            NameValueMap context,
            out HandlingCodeEnum handlingcode)
        {
            // The event is reported as handled unless the analyze environment is being redirected
            // below.
            handlingcode = HandlingCodeEnum.kEventHandled;
            try
            {
                if ((environment.InternalName.CompareTo(PartEnvironmentInternalName) == 0) || 
                    (environment.InternalName.CompareTo(AssemblyEnvironmentInternalName) == 0))
                {

                    if ((environmentstate == EnvironmentStateEnum.kActivateEnvironmentState) ||
                        (environmentstate == EnvironmentStateEnum.kResumeEnvironmentState))
                    {

                        // Only after the part or assembly environment has become active or
                        // resumed, so the ribbon being updated is the active one.
                        if (beforeorafter == EventTimingEnum.kAfter)
                        {
                            MergeLiveLinkTabsIfNotDone();
                        }
                    }
                }
                if (environment.InternalName.Equals(RennetorMultiphysicsAnalyzeEnvironmentInternalName))
                {
                    if (environmentstate == EnvironmentStateEnum.kActivatingEnvironmentState)
                    {
                        if (beforeorafter == EventTimingEnum.kBefore)
                        {
                            // Applies only while the add-in is not started and a part or assembly
                            // document is open; otherwise the environment switch proceeds
                            // normally.
                            if (!m_commandsHandler.IsRennetorStarted && (m_inventorApplication.ActiveDocument != null))
                            {
                                if ((m_inventorApplication.ActiveDocument.DocumentType ==
                                     DocumentTypeEnum.kPartDocumentObject) ||
                                    (m_inventorApplication.ActiveDocument.DocumentType ==
                                     DocumentTypeEnum.kAssemblyDocumentObject))
                                {
                                    // The switch is cancelled before the started check, so after
                                    // the first redirect every further attempt is cancelled and
                                    // returns without doing anything.
                                    handlingcode = HandlingCodeEnum.kEventCanceled;
                                    try
                                    {
                                        //first check if the rennetor analyze environment has been started via the RENNETOR Multiphysics environment
                                        if (HasStartedViaEnvironmentButton) return;

                                        // Inventor seems behave strangely in the Assembly tab - 
                                        // start from a tab that has a button under Model in the MainGroup panel
                                        foreach (var ribbonTab in m_rennetorRibbonTabs)
                                        {
                                            try
                                            {
                                                // The first visible add-in tab that the active
                                                // environment's ribbon contains is activated; a
                                                // lookup that throws is logged and the next tab is
                                                // tried.
                                                if (ribbonTab.Visible && m_inventorApplication.UserInterfaceManager.ActiveEnvironment.Ribbon.RibbonTabs[ribbonTab.InternalName] != null)
                                                {
                                                    LogHandler.Log(string.Format("Activating ribbon tab {0} before starting via Environment", ribbonTab.InternalName));
                                                    ribbonTab.Active = true;
                                                    break;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogHandler.LogException(ex);
                                            }
                                        }

                                        HasStartedViaEnvironmentButton = true;

                                        // Get the New command controls to Execute
                                        CommandExecuter ce = m_commandsHandler.CommandExecuterList.Find(ce1 => ce1.ActionCommandTag.Equals("new"));
                                        if (ce != null)
                                        {
                                            LogHandler.Log("Starting RENNETOR via Enviroment button.");
                                            m_inventorApplication.CommandManager.ControlDefinitions[ce.InternalName].Execute2(false);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true only when the active document is a part or assembly whose current
        /// environment is the custom one; with no document or any other document type it returns
        /// false.
        /// </summary>
        internal bool IsAnalyzeEnvironmentActive()
        {
            var doc = m_inventorApplication.ActiveDocument;
            if (doc != null)
            {
                if (doc.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                {
                    Environment currentEvnironment;
                    string strEnvName;
                    ((PartDocument) doc).EnvironmentManager.GetCurrentEnvironment(out currentEvnironment, out strEnvName);
                    return currentEvnironment.Equals(RennetorMultiphysicsAnalyzeEnvironment);
                }
                if (doc.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    Environment currentEvnironment;
                    string strEnvName;
                    ((AssemblyDocument) doc).EnvironmentManager.GetCurrentEnvironment(out currentEvnironment, out strEnvName);
                    return currentEvnironment.Equals(RennetorMultiphysicsAnalyzeEnvironment);
                }
            }
            return false;
        }

        /// <summary>
        /// Needs a non-null ActiveDocument, since DocumentType is read without a check; other
        /// document types are left unchanged.
        /// </summary>
        internal void ActivateAnalyzeEnvironment()
        {
            var doc = m_inventorApplication.ActiveDocument;
            if (doc.DocumentType == DocumentTypeEnum.kPartDocumentObject)
            {
                ((PartDocument) doc).EnvironmentManager.SetCurrentEnvironment(RennetorMultiphysicsAnalyzeEnvironment, "");
            }
            if (doc.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                ((AssemblyDocument) doc).EnvironmentManager.SetCurrentEnvironment(RennetorMultiphysicsAnalyzeEnvironment, "");
            }
        }

        /// <summary>
        /// Returns a part or assembly document to its base environment; like
        /// ActivateAnalyzeEnvironment it needs an active document.
        /// </summary>
        internal void DeactivateAnalyzeEnvironment()
        {
            var doc = m_inventorApplication.ActiveDocument;
            if (doc.DocumentType == DocumentTypeEnum.kPartDocumentObject)
            {
                ((PartDocument)doc).EnvironmentManager.SetCurrentEnvironment(
                    ((PartDocument)doc).EnvironmentManager.BaseEnvironment, "");
            }
            if (doc.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                ((AssemblyDocument)doc).EnvironmentManager.SetCurrentEnvironment(
                    ((AssemblyDocument)doc).EnvironmentManager.BaseEnvironment, "");
            }
        }

        /// <summary>
        /// Other hides the embedded panes and shows Inventor's browser; Analyze does the reverse,
        /// reapplies the last context's panel visibility and focuses the model builder. Each branch
        /// swallows exceptions, so a failing step skips the remaining steps of that branch. Any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateGuiEnvironment(CurrentEnvironment currentEnvironment)
        {
            switch (currentEnvironment)
            {
                case CurrentEnvironment.Other:
                    try
                    {
                        m_inventorApplication.UserInterfaceManager.ShowBrowser = true;
                        m_embeddedControlsHandle.ModelBuilderControl.Enabled = false;
                        m_embeddedControlsHandle.OptionalViewsTabControl.Enabled = false;
                        m_embeddedControlsHandle.SettingsPanesTabControl.Enabled = false;
                        m_embeddedControlsHandle.DockableWindowSettingsTabs.Visible = false;
                        m_embeddedControlsHandle.DockableWindowMphTree.Visible = false;
                        m_embeddedControlsHandle.DockableWindowBottomPanes.Visible = false;
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case CurrentEnvironment.Analyze:
                    try
                    {
                        m_embeddedControlsHandle.ModelBuilderControl.Enabled = true;
                        m_embeddedControlsHandle.OptionalViewsTabControl.Enabled = true;
                        m_embeddedControlsHandle.SettingsPanesTabControl.Enabled = true;
                        m_embeddedControlsHandle.DockableWindowSettingsTabs.Visible = true;
                        m_embeddedControlsHandle.DockableWindowMphTree.Visible = true;
                        m_embeddedControlsHandle.DockableWindowBottomPanes.Visible = true;
                        m_inventorApplication.UserInterfaceManager.ShowBrowser = false;
                        // Reapplies the context stored by UpdateRibbon, so panels match the model
                        // state from before the analyze view was left.
                        EnableDisableContextCommands(m_currentModelOperationContext);

                        m_embeddedControlsHandle.ModelBuilderControl.Focus();
                    }
                    catch (Exception)
                    {
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("currentEnvironment");
            }
        }

        /// <summary>
        /// Returns the definition for a menu item, reusing an existing Inventor definition of the
        /// same internal name and creating it otherwise. Only on creation are a CommandExecuter and
        /// a cache entry added.
        /// </summary>
        private ButtonDefinition GetButtonDefinitionFromMenuItem(XElement menuItem)
        {
            ControlDefinitions controlDefinitions = m_inventorApplication.CommandManager.ControlDefinitions;

            var controlName = menuItem.Attribute("cmdTag").Value + ":" + m_commandsHandler.CommandEndingIdentifier;
            var label = CsResources.LocalizeAndCapitalize(menuItem.Attribute("commandDescription").Value, false);
            var iconName = menuItem.Attribute("icon").Value;

            Bitmap smallImage = null;
            if (iconName.Length > 0)
            {
                var image = m_csResources.GetImageList().Images[iconName];
                smallImage = image != null ? new Bitmap(image): smallDefaultBitmap;
            }

            Bitmap largeImage = null;
            if (smallImage != null)
            {
                // For example "file.png" becomes "file_32.png"; without that large icon the small
                // one is scaled to 32 px.
                var largePath = iconName.Replace(".", "_32.");
                if (m_largeImageList.Images.ContainsKey(largePath))
                {
                    var image = m_largeImageList.Images[largePath];
                    largeImage = image != null ? ResourceHandler.ConvertToSize(image, largePath, largeIconSize): largeDefaultBitmap;
                }
                else
                {
                    largeImage = smallImage != null ? ResourceHandler.ConvertToSize(smallImage, largePath, largeIconSize): largeDefaultBitmap;
                }
            }

            ButtonDefinition buttonDefinition = null;
            try
            {
                // The indexer throws when the name is absent, which makes the catch the creation
                // path.
                buttonDefinition = controlDefinitions[controlName] as ButtonDefinition;
            }
            catch (Exception)
            {
                // Menu buttons always show their text, unlike ribbon buttons that show text only
                // in learning mode.
                buttonDefinition = controlDefinitions.AddButtonDefinition(label, controlName, CommandTypesEnum.kNonShapeEditCmdType, m_clientId, label, label,
                    ResourceHandler.ConverterForImageAndIPictureDisp.Convert(smallImage),
                    ResourceHandler.ConverterForImageAndIPictureDisp.Convert(largeImage),
                    ButtonDisplayEnum.kAlwaysDisplayText);

                var cmdTag = "";
                cmdTag = menuItem.Attribute("cmdTag").Value;

                CommandExecuter ce = new CommandExecuter(m_commandsHandler, buttonDefinition, cmdTag);
                m_commandsHandler.CommandExecuterList.Add(ce);
                
                m_controlDefinitions.Add(controlName,buttonDefinition as ControlDefinition);
            }

            return buttonDefinition;
        }

        /// <summary>
        /// The context is stored before use, so UpdateGuiEnvironment can reapply it later even if
        /// the call below fails; all exceptions are swallowed.
        /// </summary>
        internal void UpdateRibbon(ModelOperationContext modelOperationContext)
        {
            try
            {
                m_currentModelOperationContext = modelOperationContext;
                EnableDisableContextCommands(modelOperationContext);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The key is the command tag used when the toggle was registered, such as the XML Name; an
        /// unknown key is ignored.
        /// </summary>
        internal void SetToggleState(string commandButton, bool state)
        {
            if (m_commandsHandler.ToggleButtons.ContainsKey(commandButton))
            {
                var btn = m_commandsHandler.ToggleButtons[commandButton];
                btn.Pressed = state;
            }
        }

        /// <summary>
        /// For each registered panel and each active tab, the panel is shown when its context
        /// equals the given one and hidden otherwise; a tab lacking the panel throws and is skipped
        /// by the empty catch.
        /// </summary>
        private void EnableDisableContextCommands(ModelOperationContext modelOperationContext)
        {
            foreach (var currentEntry in contextSpecificRibbonPanels)
            {
                foreach (var ribbonTab in m_rennetorRibbonTabs)
                {
                    try
                    {
                        if (ribbonTab.Active)
                        {
                            if (currentEntry.Value == modelOperationContext)
                            {
                                dynamic ribPanel = ribbonTab.RibbonPanels[currentEntry.Key];
                                ribPanel.Visible = true;
                            }
                            else
                            {
                                dynamic ribPanel = ribbonTab.RibbonPanels[currentEntry.Key];
                                ribPanel.Visible = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// After a part or assembly document has been initialized, merges the LiveLink buttons and
        /// then runs the one-time environment setup; errors are logged and the event is reported as
        /// handled.
        /// </summary>
        public void OnInitializeDocument(_Document documentobject, string fulldocumentname, EventTimingEnum beforeorafter, NameValueMap context, out HandlingCodeEnum handlingcode)
        {
            handlingcode = HandlingCodeEnum.kEventHandled;
            try
            {
                if (beforeorafter == EventTimingEnum.kAfter)
                {
                    if (((Document)documentobject).DocumentType == DocumentTypeEnum.kPartDocumentObject ||
                        ((Document)documentobject).DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                    {
                        MergeLiveLinkTabsIfNotDone();
                        SetupEnvironments();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }
    }
}
