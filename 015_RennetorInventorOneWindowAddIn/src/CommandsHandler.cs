/*
 * Dispatches ribbon action tags and keeps the ribbon toggle buttons in line with them.
 * ExecuteCommandAction handles some tags locally (new model, linked-model dialog, startup-server
 * setting, desktop reset, view tabs, model tree display option) and may rename one tag. It then
 * flips any matching toggle button and forwards the tag through CsCommands.RunAction, but only
 * while the RENNETOR application is marked started. Callers fill the public ToggleButtons
 * dictionary and the ModelTreeSettingsToggleButtons list. NewModel hands a selection to the static
 * NewModelSessionDel delegate and does nothing while that delegate is unset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rennetor.FendaTix.AddIn;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Rennetor.InventorOneWindowAddIn.Forms;
using Microsoft.Win32;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling;
using Inventor;
using System.Linq;


namespace Rennetor.InventorOneWindowAddIn
{
    internal class CommandsHandler
    {
        private readonly EmbeddedControlsHandler m_embeddedControlsHandler;

        private readonly Inventor.Application m_inventorApplication;

        private string m_clientId;

        public delegate void NewModelSessionDelegate(NewModelSessionSelection modelLoadOption);

        /// <summary>
        /// Static, so it is shared by every instance; NewModel checks it for null and silently
        /// skips the request when nothing is assigned.
        /// </summary>
        internal static NewModelSessionDelegate NewModelSessionDel { get; set; }

        /// <summary>
        /// Member names must match the text after "model_tree_settings" in the model tree button
        /// internal names, because UpdateModelTreeSettingsToggleButtons turns that text back into a
        /// value with Enum.Parse.
        /// </summary>
        public enum ModelTreeViewOption
        {
            Name,
            NameId,
            NameTag,
            TypeId,
            TypeTag
        }

        /// <summary>
        /// Starts as NameId, set in the constructor, and changes only through the
        /// model_tree_settings tags.
        /// </summary>
        public ModelTreeViewOption SelectedModelTreeViewOption { get; private set; }

        public delegate void PostToggleButtonToggledHandler();

        /// <summary>
        /// Raised in ExecuteCommandAction after a toggle button's Pressed state has changed and
        /// before the tag is forwarded.
        /// </summary>
        public event PostToggleButtonToggledHandler PostToggleButtonToggled;

        private bool m_isRennetorStarted;
        /// <summary>
        /// Starts true; set to true on the "evaluate3d" toggle tag and to false on any other tag
        /// found in ToggleButtons, while tags without a toggle button leave it unchanged.
        /// </summary>
        internal static bool M_EvaluateButtonToggled = true;

        /// <summary>
        /// Decides whether tags reach CsCommands.RunAction and whether "openmodlibButton",
        /// "help_desk" and "testviewaction" are handled locally instead.
        /// </summary>
        public bool IsRennetorStarted
        {
            get { return m_isRennetorStarted; }
            set { m_isRennetorStarted = value; }
        }

        /// <summary>
        /// The part of each button's InternalName before the first ':' must be
        /// "model_tree_settings" followed by a ModelTreeViewOption name, otherwise Enum.Parse
        /// throws during a refresh.
        /// </summary>
        public List<ButtonDefinition> 
            ModelTreeSettingsToggleButtons = new List<ButtonDefinition>();

        /// <summary>
        /// Keyed by action tag; only tags present here take part in toggle handling.
        /// </summary>
        public Dictionary<string, ButtonDefinition> 
            ToggleButtons = new Dictionary<string, ButtonDefinition>();

        private OneWindowAddin m_oneWindowAddin;

        /// <summary>
        /// Mutually exclusive group: pressing one member flips it and releases all the others.
        /// Every entry must exist in ToggleButtons once any of them is pressed, because the loop
        /// indexes each entry directly.
        /// </summary>
        private List<string> LinkedPostToggleButtons = new List<string>() {"evaluate3d", "line_first_point", "line_second_point", "line_dir", "line_normal", "plane_dir",
                                                                           "plane_first_point", "plane_second_point", "plane_normal"};

        /// <summary>
        /// The command ending identifier is also pushed into the embedded controls handler so both
        /// objects hold the same value.
        /// </summary>
        public CommandsHandler(EmbeddedControlsHandler embeddedControlsHandler, Inventor.Application inventorApplication, string clientId, OneWindowAddin oneWindowAddin)
        {
            // Set command ending in respective preference
            CommandEndingIdentifier = "RENNETOR51";
            CommandExecuterList = new List<CommandExecuter>();
            m_embeddedControlsHandler = embeddedControlsHandler;
            m_embeddedControlsHandler.CommandEndingIdentifier = CommandEndingIdentifier;
            m_clientId = clientId;
            m_inventorApplication = inventorApplication;
            m_oneWindowAddin = oneWindowAddin;
            SelectedModelTreeViewOption = ModelTreeViewOption.NameId;
        }

        internal List<CommandExecuter> CommandExecuterList { get; private set; }

        public string CommandEndingIdentifier { get; private set; }

        /// <summary>
        /// Cases that end in return skip toggle handling and forwarding. Cases that end in break,
        /// and tags with no case at all, continue to both steps below.
        /// </summary>
        public void ExecuteCommandAction(string actionTag)
        {
            switch (actionTag)
            {
                case "new":
                    NewModel(ModelLoadOption.NewModelFromCadDoc);
                    return;
                case "open":
                    OpenLinkedDialog();
                    return;
                case "openmodlibButton":
                    if (!m_isRennetorStarted)
                    {
                        m_embeddedControlsHandler.OpenModelLibrary();
                        return;
                    }
                    // When the application is started, the tag is renamed, so the toggle lookup
                    // and the forwarded action both use "openapplib".
                    actionTag = "openapplib";
                    break;
                case "Connect_to_Server_at_Startup":
                    UpdateSelectServerAtStartup();
                    return;
                case "help_desk":
                    if (!m_isRennetorStarted)
                    {
                        try
                        {
                            // A failure while starting the help page is logged and not rethrown,
                            // and the method returns either way.
                            string helpDeskPath = System.IO.Path.Combine(CsPaths.CsRoot, @"doc\html\rennetor\helpdesk.htm ");
                            System.Diagnostics.Process.Start(@helpDeskPath);
                        }
                        catch (Exception exp)
                        {
                            LogHandler.LogException(exp);
                        }
                        return;
                    }
                    // When the application is started, help_desk is forwarded to it rather than
                    // opening the local page.
                    break;
                // These view tags show a tab and then still go through toggle handling and, when
                // the application is started, forwarding.
                case "open_log_view":
                    m_embeddedControlsHandler.ShowLogTab();
                    break;
                case "open_progress_view":
                    m_embeddedControlsHandler.ShowProgressTab();
                    break;
                case "show_table_view":
                    m_embeddedControlsHandler.ShowResultsTab();
                    break;
                case "show_external_process_view":
                    m_embeddedControlsHandler.ShowExternalProcess();
                    break;
                case "open_message_view":
                    m_embeddedControlsHandler.ShowMessagesTab();
                    break;
                // Each model tree tag records the option, then refreshes the whole button group so
                // that only buttons for the chosen option stay pressed.
                case "model_tree_settingsName":
                    SelectedModelTreeViewOption = ModelTreeViewOption.Name;
                    UpdateModelTreeSettingsToggleButtons();
                    break;
                case "model_tree_settingsNameId":
                    SelectedModelTreeViewOption = ModelTreeViewOption.NameId;
                    UpdateModelTreeSettingsToggleButtons();
                    break;
                case "model_tree_settingsNameTag":
                    SelectedModelTreeViewOption = ModelTreeViewOption.NameTag;
                    UpdateModelTreeSettingsToggleButtons();
                    break;
                case "model_tree_settingsTypeId":
                    SelectedModelTreeViewOption = ModelTreeViewOption.TypeId;
                    UpdateModelTreeSettingsToggleButtons();
                    break;
                case "model_tree_settingsTypeTag":
                    SelectedModelTreeViewOption = ModelTreeViewOption.TypeTag;
                    UpdateModelTreeSettingsToggleButtons();
                    break;
                case "reset_desktop":
                    m_embeddedControlsHandler.ResetDesktop();
                    return; 
                case "testviewaction":
                    m_oneWindowAddin.CreateInventorTestRunner();
                    // When the application is not started, the action runs here; when it is
                    // started, it runs through the forwarding step below, so it runs once either
                    // way.
                    if (!m_isRennetorStarted)
                        CsCommands.RunAction(actionTag);
                    break;
            }
            // Toggle Buttons
            if (ToggleButtons.ContainsKey(actionTag))
            {
                if (actionTag == "evaluate3d") {
                    M_EvaluateButtonToggled = true;
                } else {
                    M_EvaluateButtonToggled = false;
                }

                // Example: pressing "line_dir" while "plane_dir" is pressed leaves line_dir
                // pressed and plane_dir released; pressing "line_dir" again releases it, leaving
                // the group with none pressed.
                if (LinkedPostToggleButtons.Contains(actionTag)) {
                    foreach(string postToggleButton in LinkedPostToggleButtons) {
                        if (actionTag.Equals(postToggleButton)) {
                            ToggleButtons[postToggleButton].Pressed = !ToggleButtons[postToggleButton].Pressed; 
                        } else {
                            ToggleButtons[postToggleButton].Pressed = false;
                        }
                    }
                } else {
                    // Buttons outside the linked group toggle on their own without affecting any
                    // other button.
                    ToggleButtons[actionTag].Pressed = !ToggleButtons[actionTag].Pressed;
                }
                if (PostToggleButtonToggled != null) {
                    PostToggleButtonToggled();
                }
            }
            // Send the action to the RENNETOR Application only when it is started
            if (actionTag.Length > 0 && m_isRennetorStarted)
            {
                // Send an action
                CsCommands.RunAction(actionTag);
            }
        }

        // Toggles the stored setting for selecting a server at startup
        internal void UpdateSelectServerAtStartup()
        {
            // Uncheck and store false
            if (Properties.Settings.Default.SelectServerAtStartup)
            {
                Properties.Settings.Default.SelectServerAtStartup = false;
                // Saved at once so the choice persists; the ribbon button is then set to match the
                // stored value, and it must be registered under this key or the indexer throws.
                Properties.Settings.Default.Save();
                ToggleButtons["Connect_to_Server_at_Startup"].Pressed = false;
            }
            // Check and store true
            else
            {
                Properties.Settings.Default.SelectServerAtStartup = true;
                Properties.Settings.Default.Save();
                ToggleButtons["Connect_to_Server_at_Startup"].Pressed = true;
            }
        }

        /// <summary>
        /// For each button, the option name comes from its internal name. Example:
        /// "model_tree_settingsTypeId:" followed by anything is cut at ':' to
        /// "model_tree_settingsTypeId", then becomes "TypeId", and that button is pressed only when
        /// TypeId is selected.
        /// </summary>
        private void UpdateModelTreeSettingsToggleButtons()
        {
            foreach (ButtonDefinition toggleButton in ModelTreeSettingsToggleButtons)
            {
                string toggleButtonModelTreeViewOption = toggleButton.InternalName.Split(":".ToCharArray()).First();

                // Enum.Parse is case-sensitive here and throws on a name that is not a
                // ModelTreeViewOption member.
                if (SelectedModelTreeViewOption.Equals(
                    Enum.Parse(typeof(ModelTreeViewOption),
                    toggleButtonModelTreeViewOption.Replace("model_tree_settings", ""))))
                {
                    toggleButton.Pressed = true;
                }
                else
                {
                    toggleButton.Pressed = false;
                }
            }
        }

        /// <summary>
        /// The empty-document check runs before the delegate is called, so an active document
        /// without geometry shows a localized info dialog and no session is requested.
        /// </summary>
        internal void NewModel(ModelLoadOption modelLoadOption)
        {
            if (NewModelSessionDel != null)
            {
                // Check if the document is empty and display info dialog,
                // Info dialog will be used from open document flow to avoid loss of model builder
                if (IsDocumentEmpty(m_inventorApplication.ActiveDocument))
                {
                    string message = "The_Inventor_document_contains_no_geometry";
                    var dlg = new InfoDialog() { Message = CsResources.LocalizeError(message) };
                    dlg.ShowDialog();
                    return;
                }

                // Only the load option is filled in; the three string arguments are passed empty.
                NewModelSessionSelection selection = new NewModelSessionSelection(modelLoadOption, "", "", "");
                NewModelSessionDel(selection);
            }
        }

        /// <summary>
        ///  checks if the document contains no geometry
        /// </summary>
        /// <param name="sourceDocument"> souce document to be validated</param>
        /// <returns>returns true if the document contains no geometry otherwise returns false</returns>
        private static bool IsDocumentEmpty(_Document sourceDocument)
        {
            // Any exception is logged and the method falls through to false, so a failed check
            // counts as non-empty and the new-model request goes ahead.
            try
            {
                if (sourceDocument.DocumentType ==
                    DocumentTypeEnum.kPartDocumentObject)
                {
                    var partDocument = sourceDocument as PartDocument;

                    var srfBodies = partDocument.ComponentDefinition.SurfaceBodies;
                    if (srfBodies != null && 
                        srfBodies.Count > 0)
                        return false;

                    // A part with no surface bodies but at least one work surface still counts as
                    // containing geometry.
                    if (partDocument.ComponentDefinition.WorkSurfaces != null && 
                        partDocument.ComponentDefinition.WorkSurfaces.Count > 0)
                        return false;

                    return true;
                }

                // Document types other than part and assembly reach the final false and are
                // treated as containing geometry.
                if (sourceDocument.DocumentType ==
                    DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    var assemblyDocument = sourceDocument as AssemblyDocument;

                    // On assembly documents, loop through the component occurrences to find SurfaceBodies and work surfaces
                    var allOccurences = assemblyDocument.ComponentDefinition.Occurrences.AllLeafOccurrences;

                    // An assembly without leaf occurrences counts as empty.
                    if (allOccurences.Count == 0)
                        return true;

                    // Stops at the first leaf that has surface bodies or whose part document has
                    // work surfaces; getting through every leaf means the assembly is empty.
                    foreach (ComponentOccurrence occurrence in allOccurences)
                    {
                        // Check for surface bodies at the component
                        if (occurrence.SurfaceBodies.Count > 0)
                            return false;

                        // check for the components of type part
                        var occDocument = occurrence.Definition.Document as Inventor.Document;
                        // The as cast yields null for definitions that are not Inventor documents;
                        // such leaves and non-part leaves count only through their surface bodies.
                        if (occDocument != null && occDocument.DocumentType == DocumentTypeEnum.kPartDocumentObject)
                        {
                            var partDocument = occDocument as PartDocument;

                            if (partDocument != null && partDocument.ComponentDefinition.WorkSurfaces != null && 
                                    partDocument.ComponentDefinition.WorkSurfaces.Count > 0)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception exp)
            {
                LogHandler.LogException(exp);
            }
            return false;
        }

        /// <summary>
        /// Reads the model files linked to the active document. With none, it shows an info dialog
        /// and stops; otherwise it opens the chosen file only when the dialog returns OK with a
        /// selection.
        /// </summary>
        internal void OpenLinkedDialog()
        {
            // Opens Linked model dialog
            var mphFiles = new List<FileInfo>();
            // The list created above is replaced by this result.
            mphFiles = FileHandler.ReadLinkedModels(m_inventorApplication.ActiveDocument);

            if (mphFiles.Count == 0)
            {
                var dlg = new InfoDialog();
                string strNoLinks = CsResources.Localize("X_does_contain_any_links_to_RENNETOR_Multiphyscis_models");
                dlg.Message = strNoLinks;
                dlg.Caption = CsResources.LocalizeAndCapitalize("RENNETOR", false);
                dlg.ShowDialog();
                return;
            }

            var dlgOpenLinked = new OpenLinkedForm(mphFiles);

            if (dlgOpenLinked.ShowDialog() == System.Windows.Forms.DialogResult.OK && dlgOpenLinked.SelectedMphFile != null)
            {
                // Loading selected model
                FileHandler.OpenMphFile(dlgOpenLinked.SelectedMphFile, true, false);
            }
        }
    }
}
