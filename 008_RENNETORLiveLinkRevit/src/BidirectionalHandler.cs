/*
 * Answers calls that arrive through the bidirectional service started in the constructor and turns
 * the export request into work done inside Revit. exportModel2 runs on the service side: it loads
 * any stored association XML, sets the static request flags, stores ExportModel in
 * ExportModelAction and calls the subscribe action, then polls until exportModelFinished turns
 * true. ExportModel runs when RunExportModel is called with a UIApplication. It writes geometry
 * files and association data and reports back only through the static exportedGeometry list,
 * ExportModelError and the flags. Those statics are shared across calls, so each export resets
 * them before returning.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Rennetor.Bidirectional.Base;
using RENNETOR.LiveLink.Revit.Interfaces;
using View = Autodesk.Revit.DB.View;

namespace RENNETOR.LiveLink.Revit
{
    /// <summary>
    /// Overrides the base service callbacks. Most of them only show an optional trace message box
    /// and return a fixed value.
    /// </summary>
    class BidirectionalHandler : BidirectionalBase
    {
        #region Public members
        /// <summary>
        /// Holds an error key set by ExportModel. exportModel2 copies it into _lastError and clears
        /// it, so an error is reported only once.
        /// </summary>
        public static string ExportModelError { get; set; } = string.Empty;
        /// <summary>
        /// Set to ExportModel by exportModel2 and run by RunExportModel. It stays null until the
        /// first export request.
        /// </summary>
        internal static Action<UIApplication> ExportModelAction { get; set; }
        internal static Action<UIApplication> GetParameterInfoAction { get; set; }

        public static LiveLinkForRevitUtils.SynchronizationOptions SynchronizationOptions { get; set; }
        public static ConfigurationSettings ActiveConfiguration { get; set; }
        public static ILogger Logger { get; private set; }
        public Action SubscribeIdlingAction { get; private set; }
        #endregion

        #region Private members
        private UIControlledApplication _uiControlledApplication;
        /// <summary>
        /// Collects the full paths of the .sat files and their .txt companions for one export.
        /// ExportModel clears it at the start, and exportModel2 returns a copy of it.
        /// </summary>
        internal static List<string> exportedGeometry = new List<string>();
        #endregion

        /// <summary>
        /// Handshake between the two sides. exportModel2 sets Requested. ExportModel clears
        /// Requested and sets Started when it begins, and sets Finished in its finally block.
        /// exportModel2 then resets Finished and Requested for the next call.
        /// </summary>
        internal static bool exportModelRequested = false;
        internal static bool exportModelStarted = false;
        internal static bool exportModelFinished = false;
        private readonly IDialogUtils errorDialogUtils;
        private static bool needsToSwitchForSynchronizing;

        private bool showMethodCallDialogs = false; //set to true to see method calls from RENNETOR
        public static bool getParameterInfoRequested = false;
        public static bool getParameterInfoFinished = false;
        /// <summary>
        /// Set once the switch dialog has been shown, so the polling loop shows it only once per
        /// wait. getGeomUnit clears it again.
        /// </summary>
        private bool taskDialogDisplayed;

        /// <summary>
        /// The export folder is a static property shared by every instance. Each construction
        /// points it at a new folder, and CleanUp deletes the current one.
        /// </summary>
        public BidirectionalHandler(UIControlledApplication uiControlledApplication, ILogger logger, IDialogUtils errorDialogUtils, Action subscribeIdlingAction)
        {
            SubscribeIdlingAction = subscribeIdlingAction;
            this.errorDialogUtils = errorDialogUtils;
            Logger = logger;
            // GetRandomFileName gives a name that does not exist yet, so every instance works in
            // its own fresh folder under the temp path.
            LiveLinkForRevitUtils.SynchronizationOptions.ExportFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(LiveLinkForRevitUtils.SynchronizationOptions.ExportFolder);
            SynchronizationOptions = new LiveLinkForRevitUtils.SynchronizationOptions(true, true);
            this.StartBidirectionalService("net.pipe://pipe/com.rennetor.bidirectional.llrev.50", "llrev", false);
            _uiControlledApplication = uiControlledApplication;
        }

        /// <summary>
        /// Deletes the export folder recursively, together with every file written by earlier
        /// exports.
        /// </summary>
        public void CleanUp()
        {
            Directory.Delete(LiveLinkForRevitUtils.SynchronizationOptions.ExportFolder, true);
        }
        #region Overridden methods
        /// <summary>
        /// Finds no parameters by name. It reports every name it was given as missing and always
        /// returns 1.
        /// </summary>
        public override int setEquations(int nEquations, string[] names, string[] values)
        {
            _lastWarnings = string.Empty;
            _lastErrorDetails = string.Empty;
            _lastError = string.Empty;

            if (showMethodCallDialogs)
                MessageBox.Show("setEquations");

            // Aggregate throws on an empty sequence, so this check keeps the join from running
            // when there are no names.
            if (names.Any())
            {
                // Joins the names with commas. For example, ["A","B","C"] becomes "A, B, C".
                var missingParameters = names.Aggregate((first, second) => string.Format("{0}, {1}", first, second));
                // Swaps one product name in the localized text for Revit, then puts the joined
                // names in place of "#".
                var localizedMissingParameter = errorDialogUtils.Localization.LocalizeError("The_following_parameters_were_not_found_in_SolidWorks_X").Replace("SolidWorks", "Revit").Replace("#", missingParameters);
                _lastWarnings = localizedMissingParameter;
            }

            // Adds two NUL characters to the warning text even when it is empty.
            _lastWarnings = _lastWarnings + '\u0000' + '\u0000';
            return 1;
        }

        /// <summary>
        /// Blocks the calling thread until ExportModel has run, then returns the exported file
        /// paths. On error it returns an empty list and sets _lastError instead.
        /// </summary>
        public override List<string> exportModel2(string assocFileName)
        {
            _lastError = string.Empty; 

            // Association data from the file is optional. If the file is missing, empty or not
            // valid XML, the export still goes ahead without it.
            if (!string.IsNullOrEmpty(assocFileName) && File.Exists(assocFileName))
            {
                var xmlText = File.ReadAllText(assocFileName);
                if (!string.IsNullOrEmpty(xmlText))
                {
                    try
                    {
                        var assocInformation = System.Xml.Linq.XDocument.Parse(xmlText, System.Xml.Linq.LoadOptions.PreserveWhitespace);

                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.XMLAssocInformation = assocInformation;

                        // Restarts the face label counter from the stored count so new labels
                        // continue from there. If int.Parse fails, the catch below logs the
                        // exception.
                        var lastFaceLabelCountElement = assocInformation.Descendants("LastFaceLabelCount").FirstOrDefault();
                        if (lastFaceLabelCountElement != null)
                        {
                            var lastFaceLabelCount = int.Parse(lastFaceLabelCountElement.Value);
                            LiveLinkForRevitUtils.AssocHandling.AssocHandler.InititializeFaceLabelCounter(lastFaceLabelCount);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log("Exception when reading stored associativity information");
                        Logger.LogException(e);
                    }
                }
            }

            var returnList = new List<string>();

            if (showMethodCallDialogs)
                MessageBox.Show("exportModel2");

            // These three steps queue the export. ExportModel refuses to run unless
            // exportModelRequested is true, so the flag must be set before the action can do
            // anything.
            exportModelRequested = true;
            ExportModelAction = ExportModel;
            SubscribeIdlingAction?.Invoke();

            // The deadline is 2000 ms from now. At 50 ms per loop pass, that is about 40 passes
            // before the dialog appears.
            var exportModelTimeout = (DateTime.Now.AddMilliseconds(2000).Ticks);
            needsToSwitchForSynchronizing = false;
            exportModelStarted = false;
            // Application.DoEvents keeps the message loop on this thread pumping while it waits
            // for ExportModel to set the finished flag.
            while (!exportModelFinished)
            {
                Thread.Sleep(50);
                Application.DoEvents();

                // Once the export has started, or the dialog is already up, the timeout no longer
                // applies and the loop just waits.
                if (exportModelStarted || taskDialogDisplayed)
                    continue;

                if (DateTime.Now.Ticks > exportModelTimeout)
                {
                    DisplaySwitchToSynchDialog();
                    needsToSwitchForSynchronizing = true;
                }
            }
            // Resets both flags so the next export request starts from a clean handshake.
            exportModelFinished = false;
            exportModelRequested = false;
            if (!string.IsNullOrWhiteSpace(ExportModelError))
            {
                _lastError = ExportModelError;
                ExportModelError = string.Empty;
            }
            else
            {
                // Copies the list so that a later ExportModel, which clears exportedGeometry,
                // cannot change the list already returned.
                returnList = new List<string>(exportedGeometry);

                // Writes the association XML, which ExportModel may have rebuilt, back to the same
                // file it was read from.
                if (LiveLinkForRevitUtils.AssocHandling.AssocHandler.XMLAssocInformation != null && !string.IsNullOrEmpty(assocFileName))
                    LiveLinkForRevitUtils.AssocHandling.AssocHandler.XMLAssocInformation.Save(assocFileName, System.Xml.Linq.SaveOptions.None);
            }
            return returnList;
        }

        /// <summary>
        /// Entry point used with a live UIApplication. It does nothing until exportModel2 has set
        /// ExportModelAction.
        /// </summary>
        public static void RunExportModel(UIApplication uiApplication)
        {
            if (ExportModelAction != null)
                ExportModelAction(uiApplication);
        }

        /// <summary>
        /// Uses the first configuration whose Selected flag is set. It then compiles that
        /// configuration's element lists against the document, so the callers must have a
        /// transaction open.
        /// </summary>
        private static void SetActiveConfiguration(Document document)
        {
            var selectedConfiguration = LiveLinkForRevitUtils.AssocHandling.AssocHandler.Configurations.Where(c => c.Value.Selected).Select(c => c.Value).FirstOrDefault();
            // ExportModel catches this exception type and maps it to the
            // "No_active_configuration_found" error key.
            if (selectedConfiguration == null)
                throw new NullReferenceException("No active configuration found.");

            ActiveConfiguration = selectedConfiguration.Settings;
            IConfigurationSettingsElementsCompiler configurationSettingsCompiler = new LiveLinkForRevitUtils.AssocHandling.ConfigurationSettingsElementsCompiler(document);
            ActiveConfiguration.CompileElementsForSynchronization(ref configurationSettingsCompiler);
        }

        /// <summary>
        /// Does the actual export inside Revit. It turns volume computation on, compiles the active
        /// configuration, clears the old association data and exports the energy and element
        /// geometry into the export folder. The outer finally deletes the temporary view and puts
        /// the volume setting back, whichever way the export ends.
        /// </summary>
        private static void ExportModel(UIApplication uiapp)
        {
            string tempViewId = string.Empty;
            // Holds the setting as read before it is switched on. It stays false if reading fails.
            var originalComputeVolumesValue = false;
            try
            {
                try
                {
                    // Runs only for a pending request. Clearing exportModelRequested at once means
                    // a second call before the next request does nothing, although the finally
                    // block still sets the finished flag.
                    if (exportModelRequested && !exportModelFinished && uiapp != null)
                    {
                        exportedGeometry.Clear();
                        exportModelRequested = false;
                        exportModelStarted = true;
                        ExportModelError = string.Empty;

                        var uiDoc = uiapp.ActiveUIDocument;

                        // Each settings change has its own transaction. Errors here stop the
                        // export with a specific error key, but the finally blocks still run.
                        try
                        {
                            AreaVolumeSettings areaVolumeSettings;
                            using (Transaction trans = new Transaction(uiDoc.Document))
                            {
                                var doc = uiDoc.Document;
                                trans.Start("Turn on volume computation settings");
                                areaVolumeSettings = AreaVolumeSettings.GetAreaVolumeSettings(doc);
                                originalComputeVolumesValue = areaVolumeSettings.ComputeVolumes;
                                areaVolumeSettings.ComputeVolumes = true;
                                trans.Commit();
                            }

                            using (Transaction t = new Transaction(uiDoc.Document))
                            {
                                t.Start("Set Active Configuration");
                                SetActiveConfiguration(uiDoc.Document);
                                t.Commit();
                            }
                        }
                        catch (NullReferenceException e)
                        {
                            Logger.LogException(e);
                            ExportModelError = "No_active_configuration_found";
                            return;
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                            ExportModelError = "Internal_error";
                            return;
                        }

                        // With no compiled spatial elements there is nothing to export, so this
                        // returns early with an error key.
                        if (ActiveConfiguration.CompiledElements.SpatialElementsIds == null || ActiveConfiguration.CompiledElements.SpatialElementsIds.Count() == 0)
                        {
                            Logger.Log("The active configuration contains no rooms"); 
                            ExportModelError = "The_active_configuration_contains_no_rooms";
                            return;
                        }

                        // Clears the association lists before the export fills them again, so
                        // entries from an earlier export do not remain.
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.ElementAssocInfos.Clear();
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.SpatialElementAssocInfos.Clear();
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.EnergySurfaceAssocInfos.Clear();
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.EnergyOpeningAssocInfos.Clear();
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.SurfaceAssocInfos.Clear();

                        using (Transaction t = new Transaction(uiDoc.Document))
                        {
                            Document doc = uiDoc.Document;
                            t.Start("Export Geometry For Synchronization");

                            LiveLinkForRevitUtils.AssocHandling.AssocHandler.SpatialElementBoundaryAdjacency = ActiveConfiguration.CompiledElements.SpatialElementsBoundaryAdjacency as LiveLinkForRevitUtils.SpatialElementsBoundaryAdjacency;
                            try
                            {
                                // Errors in the energy geometry export are only logged. The
                                // element export and file collection below still run.
                                GeometryHandling.ExportEnergyGeometryForModelling.Export(uiDoc.Document, SynchronizationOptions, ActiveConfiguration);
                            }
                            catch (Exception e)
                            {
                                Logger.LogException(e);
                            }

                            // The temporary 3D view is created only when there are elements to
                            // sync or room-bounding elements are requested.
                            if (ActiveConfiguration.CompiledElements.ContainsElementsForSynchronization || ActiveConfiguration.SynchronizeRoomBoundingElements)
                            {
                                string viewName = Path.GetRandomFileName();
                                View synchView = LiveLinkForRevitUtils.ViewUtils.GetView(viewName, doc, ViewDetailLevel.Medium);

                                if (synchView != null)
                                {
                                    // The id is stored before the view is set up, so the outer
                                    // finally can delete the view even if a later step throws.
                                    tempViewId = synchView.UniqueId;
                                    synchView = LiveLinkForRevitUtils.ViewUtils.CreateViewForSynchronization(doc, synchView, ActiveConfiguration);
                                    var elementExportFiles = GeometryHandling.ExportElementsForModelling.ExportElementsIn3DView(uiDoc.Document, synchView, ActiveConfiguration);
                                    if (elementExportFiles != null)
                                    {
                                        foreach (var elementExportFile in elementExportFiles)
                                        {
                                            exportedGeometry.Add(elementExportFile);
                                            // Looks for a companion .txt file. For example,
                                            // "x.sat" becomes "x.txt"; Replace changes every
                                            // ".sat" in the path.
                                            var txtFile = elementExportFile.Replace(".sat", ".txt");
                                            if (File.Exists(txtFile))
                                                exportedGeometry.Add(txtFile);
                                        }
                                    }
                                }
                            }

                            // Picks up only the energy space file with this exact name, together
                            // with its .txt companion if one exists.
                            foreach (var f in Directory.EnumerateFiles(LiveLinkForRevitUtils.SynchronizationOptions.ExportFolder, "RENNETOR_EnergyAnalysisSpace_SpaceAndSurfaces.sat"))
                            {
                                exportedGeometry.Add(f);
                                var txtFile = f.Replace(".sat", ".txt");
                                if (File.Exists(txtFile))
                                    exportedGeometry.Add(txtFile);
                            }
                            t.Commit();

                        }

                        // Builds the association XML from the lists filled during the export.
                        // exportModel2 later saves it to the caller's file.
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.CreateXmlAssocInformation();
                        if (LiveLinkForRevitUtils.AssocHandling.AssocHandler.XMLAssocInformation != null && Directory.Exists(@"C:\RennetorTemp"))
                            LiveLinkForRevitUtils.AssocHandling.AssocHandler.XMLAssocInformation.Save(@"C:\RennetorTemp\XmlAssocInformation.xml", System.Xml.Linq.SaveOptions.None);

                        // When a fixed folder on drive C exists, copies every exported file into
                        // it, overwriting older copies.
                        if (Directory.Exists(@"C:\RennetorTemp"))
                        {
                            foreach (var eg in exportedGeometry)
                            {
                                File.Copy(eg, @"C:\RennetorTemp\" + Path.GetFileName(eg), true);
                            }
                        }
                        LiveLinkForRevitUtils.AssocHandling.AssocHandler.LastSynchronization = DateTime.Now;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    ExportModelError = "Internal_error";
                }
                finally
                {
                    // Always set, even after an error or an early return, so the polling loop in
                    // exportModel2 can end.
                    exportModelFinished = true;
                }
            }
            finally
            {
                // Cleanup runs after the finished flag is set, so exportModel2 may already have
                // returned. Errors here are only logged.
                try
                {
                    if (uiapp != null && !string.IsNullOrEmpty(tempViewId))
                    {
                        {
                            var doc = uiapp.ActiveUIDocument.Document;
                            using (Transaction trans = new Transaction(doc))
                            {
                                trans.Start("Delete temporary view for synchronization");
                                var tempView = doc.GetElement(tempViewId);
                                if (tempView != null)
                                    doc.Delete(tempView.Id);
                                trans.Commit();
                            }
                        }
                    }

                    // Puts ComputeVolumes back to the value it had before the export.
                    using (Transaction reverseChangesTrans = new Transaction(uiapp.ActiveUIDocument.Document))
                    {
                        var doc = uiapp.ActiveUIDocument.Document;
                        reverseChangesTrans.Start("Reset volume computation settings");
                        var areaVolumeSettings = AreaVolumeSettings.GetAreaVolumeSettings(doc);
                        areaVolumeSettings.ComputeVolumes = originalComputeVolumesValue;
                        reverseChangesTrans.Commit();
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }

        /// <summary>
        /// Ignores needAllBodies and treats the ids file as the association file for exportModel2.
        /// </summary>
        public override List<string> exportModel3(string cadIdsFile, int needAllBodies)
        {
            if (showMethodCallDialogs)
                MessageBox.Show("exportModel3");
            return exportModel2(cadIdsFile);
        }

        /// <summary>
        /// Clears the dialog flag so a later export wait can show the switch dialog again. It also
        /// calls the subscribe action and brings the Revit window forward.
        /// </summary>
        public override string getGeomUnit(int type)
        {
            taskDialogDisplayed = false;
            SubscribeIdlingAction?.Invoke();
            LiveLinkForRevitUtils.ViewUtils.ActivateRevitApplication();
            try
            {
                if (showMethodCallDialogs)
                    MessageBox.Show("getGeomUnit");

                // Type 1 is the length unit and type 2 the angle unit. Any other type, or an
                // exception, returns an empty string.
                if (type == 1)
                {
                    return LiveLinkForRevitUtils.UnitHandler.CurrentRennetorDocumentLengthUnit;
                }
                else if (type == 2)
                {
                    return LiveLinkForRevitUtils.UnitHandler.CurrentRennetorDocumentAngleUnit;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                _lastError = "Internal_error";
                _lastErrorDetails = string.Format("Exception when retrieving unit for unit type: {0}", type);
            }
            return "";
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public override string queryFeatureType(string featStr)
        {
            if (showMethodCallDialogs)
                MessageBox.Show(string.Format("queryFeatureType. featStr {0}", featStr));
            return null;
        }
        
        /// <summary>
        /// Shows the info dialog once per wait, with keys that ask the user to start the
        /// synchronization from within Revit.
        /// </summary>
        private void DisplaySwitchToSynchDialog()
        {
            if (taskDialogDisplayed)
                return;
            taskDialogDisplayed = true;
            var headLine = "Start_Synchronization";
            var message = @"Click_OK_to_start_the_synchronization_If_the_synchronization_does_not_start_double-click_one_of_the_floor_plan_or_section_views_in_the_Revit_Project_Browser";
            errorDialogUtils.ShowInfoDialog(headLine, message,
                    true, "Click here to start the synchronization.");
        }

        /// <summary>
        /// Ignores the names and the warning and always returns an empty list, after bringing the
        /// Revit window forward.
        /// </summary>
        public override List<string> getParameterInfo(string[] inNames, ref string warning)
        {
            LiveLinkForRevitUtils.ViewUtils.ActivateRevitApplication();

            return new List<string>();            
        }

        /// <summary>
        /// Only shows the trace message. The flags are not stored.
        /// </summary>
        public override void setAssocFlags(int assocFlags)
        {
            if (showMethodCallDialogs)
                MessageBox.Show("setAssocFlags");
        }
        
        public override int openModel(string model)
        {
            if (showMethodCallDialogs)
                MessageBox.Show("openModel");
            return 0;
        }

        public override int saveModel(string filename)
        {
            if (showMethodCallDialogs)
                MessageBox.Show("saveModel");
            return 0;
        }

        public override int close()
        {
            if (showMethodCallDialogs)
                MessageBox.Show("close");
            return 0;
        }

        public override void quit()
        {
            if (showMethodCallDialogs)
                MessageBox.Show("quit");
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Runs GetParameterInfoAction if one has been set. Nothing in this class sets it.
        /// </summary>
        internal static void RunGetParameterInfo(UIApplication uiapp)
        {
            if (GetParameterInfoAction != null)
            {
                GetParameterInfoAction(uiapp);
            }
        }

        #endregion
    }
}
