/*
 * Hooks a Revit add-in into the host application: at startup it checks that this build is the
 * active installed version, then wires the ribbon, the two-way sync handler and the document
 * events. Each project document is tracked by an id, which is its path once saved and its title
 * before that, and AssocHandler.CurrentAssocHandlerId follows creation, opening, switching and
 * save-as. Closing removes that id's settings, and change events feed element ids into change
 * tracking. Model export runs from the Idling event, which BidirectionalHandler turns on through
 * SubscribeIdling and which is turned off again just before the export runs.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using RENNETOR.LiveLink.Revit.Interfaces;
using RENNETOR.LiveLink.Revit.Interfaces.VersionHandling;
using RENNETOR.LiveLink.Revit.UI;
using RENNETOR.LiveLink.Revit.VersionHandling;
using LiveLinkForRevitUtils;
using LiveLinkForRevitUtils.AssocHandling;
using LiveLinkForRevitUtils.ExtensibleStorageHandling;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RENNETOR.LiveLink.Revit
{
    /// <summary>
    /// Receives OnStartup and OnShutdown from Revit; the manual transaction and regeneration
    /// attributes leave model transactions and regeneration to the add-in code.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class LiveLinkApplication : IExternalApplication
    {
        private UIControlledApplication application;
        private BidirectionalHandler bidirectionalHandler;
        /// <summary>
        /// Guards SubscribeIdling so the Idling handler is never attached twice while the flag is
        /// true.
        /// </summary>
        private bool idlingIsSubscribed = false;
        private RibbonHandler ribbonHandler;
        private IDialogUtils errorDialogUtils = new DialogUtils();
        private VersionHandler versionHandler;
        public Logger Logger { get; private set; }

        /// <summary>
        /// Pairs Revit's DocumentId with the settings key (path or title) of the project being
        /// closed, because the closed event carries only the id.
        /// </summary>
        private Tuple<int, string> closingProject;

        /// <summary>
        /// Holds the title of a never-saved project during Save As, so its title-keyed settings can
        /// be moved to the new path afterwards.
        /// </summary>
        private string unsavedDocumentSavingAsTitleName = string.Empty;

        public Result OnStartup(UIControlledApplication application)
        {
            // Runs first so the static AssocHandler and ExtensibleStorageHandler can already log
            // during version handling.
            InitializeLogger();
            Logger.Log("OnStartUp in LiveLinkApplication");
            this.application = application;
            var revitApiProvider = new RevitApiProvider(application);
            var addInLocationPath = Assembly.GetExecutingAssembly().Location;
            try
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(addInLocationPath);
                versionHandler = new RENNETOR.LiveLink.Revit.VersionHandling.VersionHandler(
                    myFileVersionInfo.FileVersion, application.ControlledApplication.AllUsersAddinsLocation, revitApiProvider, Logger);
                // The marker file in the all-users add-ins folder turns off the active-version
                // check; because of short-circuiting, IsActiveVersion is not even called when the
                // file exists.
                if (!File.Exists(Path.Combine(application.ControlledApplication.AllUsersAddinsLocation, "SkipVersionHandlingForLiveLinkForRevit.txt"))
                    && !versionHandler.IsActiveVersion())
                {
                    Logger.Log($"Loading of LiveLink version {myFileVersionInfo} is cancelled");
                    return Result.Cancelled;
                }
                Logger.Log($"Loading LiveLink version {myFileVersionInfo}");
                AssocHandler.VersionHandler = versionHandler;

            }
            catch (Exception e)
            {
                Logger.Log("Exception while version handling.");
                Logger.LogException(e);
            }
            ExtensibleStorageHandler.VersionHandler = versionHandler;
            // SubscribeIdling is passed in so the sync handler can request an idle-time export
            // later.
            bidirectionalHandler = new BidirectionalHandler(application, Logger, errorDialogUtils, SubscribeIdling);
            ribbonHandler = new RibbonHandler(application, new RennetorPaths(addInLocationPath, Logger), revitApiProvider, versionHandler, errorDialogUtils);
            errorDialogUtils.Localization = ribbonHandler.Localization;
            // These two delegates make the ribbon read and write
            // BidirectionalHandler.ActiveConfiguration, so ribbon settings and sync settings stay
            // the same object.
            RibbonHandler.SynchronizationOptionsChanged = (config) => BidirectionalHandler.ActiveConfiguration = config;
            RibbonHandler.GetSynchronizationOptions = () => BidirectionalHandler.ActiveConfiguration;
            application.ControlledApplication.DocumentCreated += ControlledApplication_DocumentCreated;
            application.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            application.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;
            application.ControlledApplication.DocumentClosed += ControlledApplication_DocumentClosed;
            application.ControlledApplication.DocumentClosing += ControlledApplication_DocumentClosing;
            application.ControlledApplication.DocumentSavedAs += ControlledApplication_DocumentSavedAs;
            application.ControlledApplication.DocumentSavingAs += ControlledApplication_DocumentSavingAs;
            application.ViewActivated += application_ViewActivated;
            return Result.Succeeded;
        }

        /// <summary>
        /// Attaches ApplicationIdling once; the null checks allow a call before a Logger exists.
        /// </summary>
        public void SubscribeIdling()
        {
            if (!idlingIsSubscribed)
            {
                idlingIsSubscribed = true;
                if (Logger != null)
                {
                    Logger.Log("SubscribeIdling");
                }
                application.Idling += ApplicationIdling;
            }
        }

        public void UnsubscribeIdling()
        {
            // Detaches without checking the flag; removing a handler that is not attached has no
            // effect on a .NET event.
            application.Idling -= ApplicationIdling;
            idlingIsSubscribed = false;
            if (Logger != null)
            {
                Logger.Log("UnsubscribeIdling");
            }
        }

        private void ControlledApplication_DocumentSavingAs(object sender, DocumentSavingAsEventArgs e)
        {
            // Cleared first, so a save of an already-saved document leaves no stale title from an
            // earlier Save As.
            unsavedDocumentSavingAsTitleName = string.Empty;
            if (e.Document.ProjectInformation != null && string.IsNullOrWhiteSpace(e.Document.PathName))
            {
                unsavedDocumentSavingAsTitleName = e.Document.Title;
            }
        }

        private void ControlledApplication_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            if (e.Document.ProjectInformation != null)
            {
                // An empty OriginalPath with a remembered title means a new project was saved for
                // the first time; for example, settings stored under the title "Project1" are
                // moved to the new path.
                if (string.IsNullOrWhiteSpace(e.OriginalPath) && !string.IsNullOrWhiteSpace(unsavedDocumentSavingAsTitleName))
                {
                    AssocHandler.UpdateSettingsIdentifier(unsavedDocumentSavingAsTitleName, e.Document.PathName);
                }
                else
                {
                    AssocHandler.UpdateSettingsIdentifier(e.OriginalPath, e.Document.PathName);
                }
                // After Save As the document's path is its id, matching what
                // OnProjectDocumentSwitched derives for saved documents.
                AssocHandler.CurrentAssocHandlerId = e.Document.PathName;
                unsavedDocumentSavingAsTitleName = string.Empty;
            }
        }

        private void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            if (e.Document.ProjectInformation != null)
            {
                string documentId;
                if (!string.IsNullOrWhiteSpace(e.Document.PathName))
                {
                    documentId = e.Document.PathName;
                }
                else
                {
                    documentId = e.Document.Title;
                }
                // Recorded here because the settings key must be taken from the document before it
                // is closed.
                closingProject = new Tuple<int, string>(e.DocumentId, documentId);
            }
        }

        void application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            // Skipped while an export is requested, so view changes made during export don't
            // switch the current document.
            if (!BidirectionalHandler.exportModelRequested)
            {
                if (e.PreviousActiveView != null && e.CurrentActiveView != null
                    && !e.CurrentActiveView.Document.IsFamilyDocument && e.CurrentActiveView.Document.ProjectInformation != null)
                {
                    Autodesk.Revit.DB.View oldView = e.PreviousActiveView;
                    Autodesk.Revit.DB.View activeView = e.CurrentActiveView;

                    // Both path and title are compared because unsaved documents have empty paths;
                    // two unsaved projects differ only by title.
                    if (oldView.Document.PathName != activeView.Document.PathName || oldView.Document.Title != activeView.Document.Title)
                    {
                        OnProjectDocumentSwitched(activeView.Document);
                    }
                }
            }
        }

        private void ControlledApplication_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            // Settings are removed only when this is the same document recorded in DocumentClosing
            // and the close succeeded, so a cancelled close keeps them.
            if (closingProject != null && closingProject.Item1 == e.DocumentId && e.Status == RevitAPIEventStatus.Succeeded)
            {
                AssocHandler.RemoveSettings(closingProject.Item2);
            }
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Null when startup returned early after the version check.
            if (bidirectionalHandler != null)
            {
                bidirectionalHandler.CleanUp();
            }

            return Result.Succeeded;
        }

        private void InitializeLogger()
        {
            Logger = new Logger();
            AssocHandler.Logger = Logger;
            ExtensibleStorageHandler.Logger = Logger;
        }

        private void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // While an export is requested, element changes are not passed to change tracking.
            if (!BidirectionalHandler.exportModelRequested)
            {
                Document document = e.GetDocument();
                if (document != null && !document.IsFamilyDocument && document.ProjectInformation != null)
                {
                    AssocHandler.BIMChangeHandler.DeletedElementIds(e.GetDeletedElementIds());
                    AssocHandler.BIMChangeHandler.AddedElementIds(e.GetAddedElementIds());
                    AssocHandler.BIMChangeHandler.ModifiedElementIds(e.GetModifiedElementIds());
                    UnitHandler.UpdateDocumentUnitSettings(e.GetDocument());
                }
            }
        }

        private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            if (!e.Document.IsFamilyDocument && e.Status == RevitAPIEventStatus.Succeeded && e.Document.ProjectInformation != null)
            {
                #region Update AssocHandler.CurrentAssocHandlerId
                // An opened document always has a path, so the path is used as its id here.
                string id = e.Document.PathName;
                AssocHandler.CurrentAssocHandlerId = id;
                Logger.Log($"AssocHandler.CurrentAssocHandlerId switched to = {AssocHandler.CurrentAssocHandlerId}");
                #endregion

                // Called after the id switch, so the reset and the settings read below run with
                // this document's id current.
                AssocHandler.Reset();

                bool settingsAvailable = ExtensibleStorageHandler.ReadSynchronizationSettings(e.Document, errorDialogUtils);

                if (settingsAvailable && RibbonHandler.SynchronizationOptionsChanged != null && AssocHandler.Configurations != null)
                {
                    // Takes the first configuration marked Selected and pushes its settings to
                    // BidirectionalHandler.ActiveConfiguration through the delegate wired in
                    // OnStartup.
                    Configuration config = AssocHandler.Configurations
                        .Where(c => c.Value.Selected)
                        .Select(c => c.Value)
                        .FirstOrDefault();

                    if (config != null && config.Settings != null)
                    {
                        RibbonHandler.SynchronizationOptionsChanged(config.Settings);
                    }
                }
                UnitHandler.UpdateDocumentUnitSettings(e.Document);
            }
        }


        private void ControlledApplication_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {

            if (!e.Document.IsFamilyDocument && e.Status == RevitAPIEventStatus.Succeeded && e.Document.ProjectInformation != null)
            {
                // A newly created project has no path yet, so its title is the id; DocumentSavedAs
                // later moves it to the path.
                string id = e.Document.Title;
                AssocHandler.CurrentAssocHandlerId = id;
                Logger.Log($"AssocHandler.CurrentAssocHandlerId switched to = {AssocHandler.CurrentAssocHandlerId}");


                AssocHandler.Reset();

                bool settingsAvailable = ExtensibleStorageHandler.ReadSynchronizationSettings(e.Document, errorDialogUtils);


                if (settingsAvailable && RibbonHandler.SynchronizationOptionsChanged != null && AssocHandler.Configurations != null)
                {
                    Configuration config = AssocHandler.Configurations
                        .Where(c => c.Value.Selected)
                        .Select(c => c.Value)
                        .FirstOrDefault();

                    if (config != null && config.Settings != null)
                    {
                        RibbonHandler.SynchronizationOptionsChanged(config.Settings);
                    }
                }
                UnitHandler.UpdateDocumentUnitSettings(e.Document);

            }
        }


        #region Switch ProjectDocument event handling

        /// <summary>
        /// Uses the same path-or-title rule as DocumentClosing, so the current id matches the key
        /// that closing will remove.
        /// </summary>
        public  void OnProjectDocumentSwitched(Autodesk.Revit.DB.Document document)
        {
            #region Update AssocHandler.CurrentAssocHandlerId
            string id;
            if (!string.IsNullOrWhiteSpace(document.PathName))
            {
                id = document.PathName;
            }
            else
            {
                id = document.Title;
            }
            AssocHandler.CurrentAssocHandlerId = id;
            Logger.Log($"AssocHandler.CurrentAssocHandlerId switched to = {AssocHandler.CurrentAssocHandlerId}");
            #endregion
            UnitHandler.UpdateDocumentUnitSettings(document);
        }

        #endregion
        private void ApplicationIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            UIApplication uiApp = sender as UIApplication;
            // Makes Revit raise Idling again without waiting for user input, so pending requests
            // are picked up quickly while subscribed.
            e.SetRaiseWithoutDelay();
            if (BidirectionalHandler.exportModelRequested && !BidirectionalHandler.exportModelFinished && uiApp != null)
            {
                // Unsubscribed before the export runs so it starts only once; the parameter-info
                // and window checks below still run in this same call.
                UnsubscribeIdling();
                BidirectionalHandler.RunExportModel(uiApp);
            }
            if (BidirectionalHandler.getParameterInfoRequested && !BidirectionalHandler.getParameterInfoFinished && uiApp != null)
            {
                BidirectionalHandler.RunGetParameterInfo(uiApp);
            }
            if (RibbonHandler.StartOneWindow && !RibbonHandler.OneWindowIsStarted)
            {
                // Set before InitializeOneWindow so a later Idling call cannot start the window a
                // second time.
                RibbonHandler.OneWindowIsStarted = true;
                ribbonHandler.InitializeOneWindow();
            }
        }
    }
}
