/*
 * Acts as the COM-visible add-in object that the CAD host loads. On connection it keeps the host's
 * application and add-in objects, starts a named-pipe service, builds the parameter UI, and gives
 * that UI's parameter handler to the pipe service, so both work on one parameter list. On
 * disconnection it closes the service and releases the COM references. Static register and
 * unregister functions write or delete the registry keys under which the host finds the add-in.
 * The two handler methods at the end only forward to the parameter UI, so OnConnection must have
 * run first.
 */
using Rennetor.SolidEdgeAddIn.Common;
using Rennetor.SolidEdgeAddIn.CADParameters;
using Microsoft.Win32;
using SolidEdgeFramework;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// Add-in requirements: http://solidedgecodegallery.codeplex.com/wikipage?title=Addin%20requirements%20.NET&referringTitle=Examples

namespace Rennetor.SolidEdgeAddIn
{
    /// <summary>
    /// RegisterFunction and UnregisterFunction build the CLSID registry key path from this GUID
    /// through t.GUID.
    /// </summary>
    [
        Guid("3B143971-AFC0-4424-9AD2-95ECB8011A55"),
        ProgId("Rennetor.SolidEdgeAddIn"),
        ComVisible(true)
    ]
    public class SolidEdgeAddIn : ISolidEdgeAddIn, IParameterVersionHandler
    {
        /* COM class overview which expose functionality for Solid Edge AddIn
         * 
         * Noteworthy : Do not touch the COM and ADDIN GUID */

        #region Class Members

        // constants
        private const string CATID_SolidEdgeAddIn = "{26B1D2D1-2B03-11d2-B589-080036E8B802}"; // Solid Edge AddIns (symbol "SeAddins")
        private const string CATID_SEApplication  = "{26618394-09D6-11d1-BA07-080036230602}"; // Solid Edge application (symbol "SeApplication")
        private const string CATID_SEPart         = "{26618396-09D6-11d1-BA07-080036230602}"; // Solid Edge part (section of doc symbol "SeAppSection")
        private const string CATID_SEAssembly     = "{26618395-09D6-11d1-BA07-080036230602}"; // Solid Edge assembly (section of doc symbol "SeAppSection")

        // fields
        private SolidEdgeFramework.AddIn         _Addin                      = null;
        private SolidEdgeFramework.Application   _Application               = null;
        /// <summary>
        /// Set by Dispose so that a second call does nothing.
        /// </summary>
        private bool                             disposed;

        /// <summary>
        /// Assigned in OnConnection. If OnConnection failed before assigning it, the
        /// CloseServiceHost call in OnDisconnection throws, and the empty catch there absorbs it.
        /// </summary>
        private BidirectionalHandler             _BidirectionalHandler       = null;

        // properties
        public ParameterUI _ParameterUI { get; private set; }
        #endregion

        #region Constructors & Destructors

        // Constructor

        public SolidEdgeAddIn() { }

        #endregion

        /// <summary>
        /// Order matters here: the pipe service starts before the UI exists, and it gets its
        /// ParameterHandler only after ParameterUI has been built.
        /// </summary>
        public void OnConnection(object Application, SolidEdgeFramework.SeConnectMode ConnectMode, SolidEdgeFramework.AddIn AddInInstance)
        {
            try
            {
                _Addin = AddInInstance;
                _Application = (SolidEdgeFramework.Application)Application;

                _BidirectionalHandler = new BidirectionalHandler(_Application);
                _BidirectionalHandler.StartBidirectionalService("net.pipe://pipe/com.rennetor.bidirectional.llse.50", "llse", false);
                
                _ParameterUI = new ParameterUI(_Application, _Addin);
                // From here on, the dialog side and the pipe side hold the same handler instance,
                // so both act on one parameter list.
                _BidirectionalHandler.ParameterHandler = _ParameterUI.ParameterHandler;

                // Exposes this instance, with its IParameterVersionHandler methods, through the
                // host's add-in object.
                _Addin.Object = this;
                AddInInstance.GuiVersion = 2;
            }
            catch (Exception ex)
            {
               
                // Exceptions are only logged and nothing is rethrown. Any fields assigned before
                // the failure stay set.
                DebugMsgOutputer.writeExceptionToFile(ex, true);    }
            
        }

        public void OnConnectToEnvironment(string EnvCatID, object pEnvironmentDispatch, bool bFirstTime) 
        {
            /* [Descpription]
                We run as addon only so we don't provide anything on these
                environments */
        }

        /// <summary>
        /// Runs on unload. The empty catch ensures that a failing or never-created service host
        /// cannot stop the COM releases below.
        /// </summary>
        public void OnDisconnection(SolidEdgeFramework.SeDisconnectMode DisconnectMode) 
        {
            try
            {
                _BidirectionalHandler.CloseServiceHost();
            }
            catch
            {
            }

            if(_Addin != null)
            {
                // Drops one COM reference. Nulling the field afterwards keeps Dispose from
                // releasing it a second time.
                if (Marshal.IsComObject(_Addin)) Marshal.ReleaseComObject(_Addin);
                _Addin = null;
            }

            if (_Application != null)
            {
                if (Marshal.IsComObject(_Application)) Marshal.ReleaseComObject(_Application);
                _Application = null;
            } 
        }

        /// <summary>
        /// Called when the add-in is registered for COM.
        /// </summary>
        [ComRegisterFunction()]
        private static void RegisterFunction(Type t)
        {
            /* (..) Do not pay attention to REGISTRY Read/Write speed, we just read/write once stuffs to
               registry during install (~10 Operations) */

            RegistryKey layoutKey  = null;
            RegistryKey summaryKey = null;

            // Runs at COM registration time, and every exception here is passed on to the caller.
            try
            {
                /* 0. Register as COM "part" and "assy" */
                layoutKey = Registry.ClassesRoot.CreateSubKey("CLSID\\{" + t.GUID.ToString() + "}");

                if (layoutKey != null)
                {
                    // The host reads the AutoConnect value and the display-name values from this
                    // CLSID key.
                    layoutKey.SetValue("AutoConnect", 1);
                    layoutKey.SetValue("409", "LiveLink for RENNETOR (5.0)");

                    summaryKey = layoutKey.CreateSubKey("Summary");
                    summaryKey.SetValue("409", "LiveLink for RENNETOR (5.0)");

                    /* 1. Tell that we are a SolidEdge add-in */
                    using (layoutKey.CreateSubKey("Implemented Categories\\" + CATID_SolidEdgeAddIn)) { }     // "{26B1D2D1-2B03-11d2-B589-080036E8B802}"

                    /* 2. Tell that we are a part of SolidEdge itself (SEApplication) */
                    using (layoutKey.CreateSubKey("Environment Categories\\" + CATID_SEApplication)) { }      // "{26618394-09D6-11d1-BA07-080036230602}"

                    /* 3. Tell that we are a (part / assembly ???) */
                    using (layoutKey.CreateSubKey("Environment Categories\\" + CATID_SEPart)) { }             // "{26618396-09D6-11d1-BA07-080036230602}"
                    using (layoutKey.CreateSubKey("Environment Categories\\" + CATID_SEAssembly)) { }         // "{26618395-09D6-11d1-BA07-080036230602}"
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closing the keys in finally releases the handles even when a write throws.
                // summaryKey stays null if the failure happened before it was created.
                if (layoutKey != null) { layoutKey.Close(); }
                if (summaryKey != null) { summaryKey.Close(); }
            }
        }

        #region Unregister

        /// <summary>
        /// Called when the add-in is unregistered from COM.
        /// </summary>
        [ComUnregisterFunction()]
        private static void UnregisterFunction(Type t)
        {
            try
            {
                // Removes the CLSID key together with every value and category subkey that
                // RegisterFunction wrote. A missing key throws, and the exception is ignored.
                Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\{" + t.GUID.ToString() + "}");
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// FinalReleaseComObject brings the reference count to zero, unlike the single release in
        /// OnDisconnection. The disposed flag turns repeat calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (_Addin != null)
                    {
                        Marshal.FinalReleaseComObject(_Addin);
                    }

                    if (_Application != null)
                    {
                        Marshal.FinalReleaseComObject(_Application);
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// _ParameterUI is set only in OnConnection, so calling either of these methods before
        /// connection throws NullReferenceException.
        /// </summary>
        public void SetActiveParameterListHandler(object activeParameterListHandler)
        {
            _ParameterUI.SetActiveParameterListHandler(activeParameterListHandler);
        }

        public object GetParameterListHandler()
        {
            return _ParameterUI.GetParameterListHandler();
        }
    }
}
