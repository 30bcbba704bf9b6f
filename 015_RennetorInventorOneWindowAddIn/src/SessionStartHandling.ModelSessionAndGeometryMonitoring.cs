using System;
using System.IO;
using System.Reflection;
using Inventor;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling;

namespace Rennetor.InventorOneWindowAddIn
{
    internal partial class SessionStartHandling
    {
        /// <summary>
        /// Events of the modeling document being watched for geometry changes; null while nothing is watched.
        /// </summary>
        DocumentEvents m_modelingDocumentEvents;

        #region NewModelSession

        /// <summary>
        /// Starts a model session as chosen: the first call configures the session starter with the
        /// desktop launcher, this add-in's folder (where its start options are) and the model file to
        /// open, and starts listening to Inventor's environment changes; every call then runs the
        /// starter, which starts the desktop when needed and makes a new model or loads the file.
        /// </summary>
        public void NewModelSession(INewModelSessionSelection modelSessionSelection)
        {
            LastModelSessionStarted = DateTime.Now;

            if (modelSessionStarter == null)
            {
                startRennetorConfiguration = new StartRennetorConfiguration(
                    DesktopLaunchUtils.Launcher,
                    m_ixteTiaHandler,
                    modelSessionSelection,
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    Properties.Settings.Default.SelectServerAtStartup,
                    modelSessionSelection.OptionalMphFilePath,
                    modelSessionSelection.OptionalMphPassword)
                {
                    StartTest = m_csTestRun
                };

                modelSessionStarter = new ModelSessionStarter(new ModelSessionStarterConfiguration(startRennetorConfiguration, this));

                m_inventorApplication.UserInterfaceManager.UserInterfaceEvents.OnEnvironmentChange += UserInterfaceEvents_OnEnvironmentChange;
            }

            modelSessionStarter.Start(modelSessionSelection);
        }

        #endregion

        #region Geometry change monitoring

        /// <summary>
        /// Watches the modeling document, its assembly occurrences and the documents it references, so
        /// that a change of the geometry is stamped in LastGeometryChange.
        /// </summary>
        internal void AttachEventHandlersForGeometryChangeMonitoring()
        {
            DetachEventHandlersForGeometryChangeMonitoring();

            m_inventorApplication.ApplicationEvents.OnDocumentChange += ApplicationEvents_OnDocumentChange;
            m_inventorApplication.AssemblyEvents.OnDelete += AssemblyEvents_OnDelete;
            m_inventorApplication.AssemblyEvents.OnNewOccurrence += AssemblyEvents_OnNewOccurrence;
            m_inventorApplication.AssemblyEvents.OnOccurrenceChange += AssemblyEvents_OnOccurrenceChange;

            if (m_fileHandler.ModelingDocument != null)
            {
                m_modelingDocumentEvents = m_fileHandler.ModelingDocument.DocumentEvents;
                m_modelingDocumentEvents.OnChange += RennetorModelDocDocumentEvents_OnChange;
            }
        }

        internal void DetachEventHandlersForGeometryChangeMonitoring()
        {
            m_inventorApplication.ApplicationEvents.OnDocumentChange -= ApplicationEvents_OnDocumentChange;
            m_inventorApplication.AssemblyEvents.OnDelete -= AssemblyEvents_OnDelete;
            m_inventorApplication.AssemblyEvents.OnNewOccurrence -= AssemblyEvents_OnNewOccurrence;
            m_inventorApplication.AssemblyEvents.OnOccurrenceChange -= AssemblyEvents_OnOccurrenceChange;

            if (m_modelingDocumentEvents != null)
            {
                m_modelingDocumentEvents.OnChange -= RennetorModelDocDocumentEvents_OnChange;
                m_modelingDocumentEvents = null;
            }
        }

        #endregion
    }
}
