/*
 * Holds an IHostDesktop and forwards each interface call to it, so this object can be handed
 * across a remoting boundary in place of the host. Dialog handling is routed differently:
 * ShowWindowGridAsDialog, CloseDialogWindow, DialogContentDisabled and the two flag properties go
 * to the static WindowsHandling class instead of the host. The lifetime service is overridden with
 * null, so a remote reference to the object never expires by lease. The wrapped host is fixed in
 * the constructor and can only be read afterwards.
 */
using System.AddIn.Contract;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public class HostDesktopWrapper:System.MarshalByRefObject, IHostDesktop
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Set once by the constructor and never reassigned; a null value is accepted there and
        /// only fails, with NullReferenceException, on the first forwarded call.
        /// </summary>
        IHostDesktop m_hostDesktop;

        public IHostDesktop HostDesktop
        {
            get
            {
                return m_hostDesktop;
            }
        }

      
        /// <summary>
        /// Both flags are read live from WindowsHandling on each access, not cached, so they follow
        /// that static state at the moment of reading.
        /// </summary>
        public bool DialogsNeedToBeHandledInDefaultDomain { get { return WindowsHandling.DialogsNeedToBeHandledInDefaultDomain; } }
        public bool ErrorDialogsNeedToBeHandledInDefaultDomain { get { return WindowsHandling.ErrorDialogsNeedToBeHandledInDefaultDomain; } }
        /// <summary>
        /// No copy of the host is made; every call goes to the same object the caller passed in.
        /// </summary>
        public HostDesktopWrapper(IHostDesktop hostDesktop)
        {
            m_hostDesktop = hostDesktop;
        }

        public void SetTitle(string title)
        {
            m_hostDesktop.SetTitle(title);
        }

        public void SetTitle(string viewID, string title)
        {
            m_hostDesktop.SetTitle(viewID, title);
        }

        public void SetIcon(string viewID, string icon)
        {
            m_hostDesktop.SetIcon(viewID, icon);
        }


        public void ShowView(string viewID)
        {
            m_hostDesktop.ShowView(viewID);
        }


        public void ViewCreated(string viewID)
        {
            m_hostDesktop.ViewCreated(viewID);
        }

        public int GetWidth()
        {
            return m_hostDesktop.GetWidth();
        }

        public int GetHeight()
        {
            return m_hostDesktop.GetHeight();
        }

        public int[] GetDesktopLocation()
        {
            // The location array comes from the host as is; its length and meaning are decided
            // there.
            return m_hostDesktop.GetDesktopLocation();
        }


        public void RenderContext()
        {
            m_hostDesktop.RenderContext();
        }

        public void StatusBarDataUpdated()
        {
            m_hostDesktop.StatusBarDataUpdated();
        }

        public void ShowProgress(int work)
        {
            m_hostDesktop.ShowProgress(work);
        }


        public void HighlightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll)
        {
            m_hostDesktop.HighlightSelected(type, partIds, flag, changedDomain, clearAll);
        }

        public void TransferGeometryToCad(string cadFile, long geomId)
        {
            m_hostDesktop.TransferGeometryToCad(cadFile, geomId);
        }

        public void StoreRealToVirtualMap(int[][] realToVirtualMap)
        {
            // The jagged map is passed through by reference within one application domain; nothing
            // here copies or checks it.
            m_hostDesktop.StoreRealToVirtualMap(realToVirtualMap);
        }

        public bool ShowGeometryInCad(long geomId)
        {
            return m_hostDesktop.ShowGeometryInCad(geomId);
        }


        public void PostApplicationStartup()
        {
            m_hostDesktop.PostApplicationStartup();
        }

        public void SetBlockingClose(string viewId, bool blockingClose)
        {
            m_hostDesktop.SetBlockingClose(viewId, blockingClose);
        }


        public void ModelBuilderEnableChanged(bool oldValue, bool newValue)
        {
            m_hostDesktop.ModelBuilderEnableChanged(oldValue, newValue);
        }


        public void ChangeMouseListener(string mouseListenerType)
        {
            m_hostDesktop.ChangeMouseListener(mouseListenerType);
        }

        public void ChangeSelectionFilter(int selectionDimension)
        {
            m_hostDesktop.ChangeSelectionFilter(selectionDimension);
        }

        public void SetRenderMode(int renderMode)
        {
            m_hostDesktop.SetRenderMode(renderMode);
        }

        public void SetSymbolsRenderMode(bool renderSymbols)
        {
            m_hostDesktop.SetSymbolsRenderMode(renderSymbols);
        }

        public void HideProgress(bool operationalCancelButton)
        {
            m_hostDesktop.HideProgress(operationalCancelButton);
        }

        public void OpenModelLibraryModel(string fileName)
        {
            m_hostDesktop.OpenModelLibraryModel(fileName);
        }

        public void ExecuteTestCommand(string command, string[] parameters)
        {
            m_hostDesktop.ExecuteTestCommand(command, parameters);
        }


        public void UpdateToolbarContext(string toolbar)
        {
            m_hostDesktop.UpdateToolbarContext(toolbar);
        }

        public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip)
        {
            m_hostDesktop.SetCancel(visible, enabled, icon, cancelTooltip, progressTooltip);
        }
        /// <summary>
        /// This does not go to m_hostDesktop. The grid's native handle contract goes to
        /// WindowsHandling with the icon and title, both null by default, and isErrorDialog false
        /// unless given.
        /// </summary>
        public void ShowWindowGridAsDialog(INativeHandleContract gridNativeHandleContract, string icon = null, string title = null, bool isErrorDialog = false)
        {
            WindowsHandling.ShowWindowGridAsDialog(gridNativeHandleContract, icon, title, isErrorDialog);
        }
        /// <summary>
        /// Like the methods on either side of it, this goes to WindowsHandling rather than to the
        /// wrapped host.
        /// </summary>
        public void CloseDialogWindow()
        {
            WindowsHandling.CloseDialogWindow();
        }

        public void DialogContentDisabled()
        {
            WindowsHandling.DialogContentDisabled();
        }
    }
}
