using System;
using System.IO;
using Rennetor.FendaTix.AddIn;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Inventor;

namespace Rennetor.InventorOneWindowAddIn
{
    internal partial class OneWindowAddin
    {
        #region Activation

        /// <summary>
        /// Builds the one window part in the running Inventor: resources, the embedded controls, the
        /// command and ribbon handlers with the RENNETOR Multiphysics environment, tabs and buttons,
        /// the file and selection handlers, and the progress handler. It then joins them: the New and
        /// Open commands start sessions through NewModelSession, preferences from the desktop reach
        /// the settings, and Inventor's document, environment and file events reach the handlers.
        /// </summary>
        public void Activate(ApplicationAddInSite addInSiteObject, bool firstTime)
        {
            m_inventorApplication = addInSiteObject.Application;

            m_csResources = new CsResources(Addin.ProductName, false, resourceUnpacker);
            ResourceHandler.IconsFolder = CsResources.GetIconsFolder(Addin.ProductName);
            ResourceHandler.CacheFolder = Path.Combine(m_csResources.ExtractFolder, "Cache");

            m_ApplicationEvents = m_inventorApplication.ApplicationEvents;
            m_FileUIEvents = m_inventorApplication.FileUIEvents;
            m_userInterfaceEvents = m_inventorApplication.UserInterfaceManager.UserInterfaceEvents;

            m_embeddedControlsHandler = new EmbeddedControlsHandler(m_clientId, m_inventorApplication, m_csResources);
            m_commandsHandler = new CommandsHandler(m_embeddedControlsHandler, m_inventorApplication, m_clientId, this);
            m_ribbonHandler = new RibbonHandler(m_inventorApplication, m_clientId, m_csResources, m_commandsHandler, m_embeddedControlsHandler);
            m_fileHandler = new FileHandler(m_inventorApplication, m_csResources, m_ribbonHandler, m_FileUIEvents, m_ApplicationEvents);
            m_selectionHandler = new SelectionHandler(m_inventorApplication, m_fileHandler, m_embeddedControlsHandler, m_ribbonHandler);
            m_progressHandler = new InventorProgressHandler(new InventorProgressBarHandler(m_inventorApplication), m_csResources);

            m_ribbonHandler.CreateRennetorMultiphysicsRibbonTab();
            m_ribbonHandler.AddContextRibbonPanels();

            CommandsHandler.NewModelSessionDel = NewModelSession;
            CsCallbackCommands.PreferenceChanged = (name, value) => PreferenceHandler.PreferenceChanged(new[] { name, value });

            m_ApplicationEvents.OnInitializeDocument += m_ribbonHandler.OnInitializeDocument;
            m_userInterfaceEvents.OnEnvironmentChange += m_ribbonHandler.UserInterfaceEvents_OnEnvironmentChange;
            m_fileHandler.AttachFileEvents();

            // A test run is started by the test suite once Inventor is ready
            if (System.Environment.GetEnvironmentVariable("-Dcs.testsuite") != null)
            {
                m_ApplicationEvents.OnReady += ApplicationEvents_OnReady;
            }
        }

        /// <summary>
        /// Unloads the one window part: Inventor's events are released, the graphics handler frees
        /// its color tables, and the commands to and from the desktop are let go.
        /// </summary>
        public void Deactivate()
        {
            m_ApplicationEvents.OnInitializeDocument -= m_ribbonHandler.OnInitializeDocument;
            m_ApplicationEvents.OnReady -= ApplicationEvents_OnReady;
            m_userInterfaceEvents.OnEnvironmentChange -= m_ribbonHandler.UserInterfaceEvents_OnEnvironmentChange;
            m_fileHandler.DettachFileEvents();

            if (m_graphicsHandler != null)
            {
                m_graphicsHandler.Dispose();
            }

            CommandsHandler.NewModelSessionDel = null;
            SessionStartHandling.DettachBridgeDelegates();
        }

        #endregion
    }
}
