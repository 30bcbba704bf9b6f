/*
 * Remotable IHostDesktop endpoint that passes every desktop call straight on to a
 * HostDesktopWrapper and returns its results unchanged. HostDesktopWrapper must be assigned before
 * the first call, otherwise each method throws NullReferenceException. The lifetime service
 * override returns null, which under .NET Remoting gives the object an infinite lease, so a remote
 * proxy to it does not expire while idle. No method adds checks, conversion or state of its own.
 * Behaviour for null or invalid arguments is therefore whatever the wrapper and the host behind it
 * do.
 */
using System;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public  class HostDesktopCommunicator: MarshalByRefObject, IHostDesktop
    {
        /// <summary>
        /// A null lease keeps the object alive until its application domain unloads or it is
        /// disconnected through RemotingServices.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public HostDesktopWrapper HostDesktopWrapper { get; set; }
        public ManagedCommandsWrapper MangedCommandsWrapper { get; set; }

        public void SetTitle(string title)
        {
            this.HostDesktopWrapper.SetTitle(title);
        }

        public void SetTitle(string viewID, string title)
        {
            this.HostDesktopWrapper.SetTitle(viewID, title);
        }

        public void SetIcon(string viewID, string icon)
        {
            this.HostDesktopWrapper.SetIcon(viewID, icon);
        }


        public void ShowView(string viewID)
        {
            this.HostDesktopWrapper.ShowView(viewID);
        }


        public void ViewCreated(string viewID)
        {
            this.HostDesktopWrapper.ViewCreated(viewID);
        }

        public int GetWidth()
        {
            return this.HostDesktopWrapper.GetWidth();
        }

        public int GetHeight()
        {
            return this.HostDesktopWrapper.GetHeight();
        }

        public int[] GetDesktopLocation()
        {
            // Returns the host's array; a caller going through a remoting proxy receives a
            // serialized copy, so changing it does not affect the host.
            return this.HostDesktopWrapper.GetDesktopLocation();
        }


        public void RenderContext()
        {
            this.HostDesktopWrapper.RenderContext();
        }

        public void StatusBarDataUpdated()
        {
            this.HostDesktopWrapper.StatusBarDataUpdated();
        }

        public void ShowProgress(int work)
        {
            this.HostDesktopWrapper.ShowProgress(work);
        }


        public void HighlightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll)
        {
            // Arguments go through in declared order; with two bool parameters, swapping flag and
            // clearAll would still compile and invert the behaviour silently.
            this.HostDesktopWrapper.HighlightSelected(type, partIds, flag, changedDomain, clearAll);
        }

        public void TransferGeometryToCad(string cadFile, long geomId)
        {
            this.HostDesktopWrapper.TransferGeometryToCad(cadFile, geomId);
        }

        public void StoreRealToVirtualMap(int[][] realToVirtualMap)
        {
            this.HostDesktopWrapper.StoreRealToVirtualMap(realToVirtualMap);
        }

        public bool ShowGeometryInCad(long geomId)
        {
            // The boolean is the host's own answer, passed back without change.
            return this.HostDesktopWrapper.ShowGeometryInCad(geomId);
        }


        public void PostApplicationStartup()
        {
            this.HostDesktopWrapper.PostApplicationStartup();
        }

        public void SetBlockingClose(string viewId, bool blockingClose)
        {
            this.HostDesktopWrapper.SetBlockingClose(viewId, blockingClose);
        }


        public void ModelBuilderEnableChanged(bool oldValue, bool newValue)
        {
            this.HostDesktopWrapper.ModelBuilderEnableChanged(oldValue, newValue);
        }


        public void ChangeMouseListener(string mouseListenerType)
        {
            this.HostDesktopWrapper.ChangeMouseListener(mouseListenerType);
        }

        public void ChangeSelectionFilter(int selectionDimension)
        {
            this.HostDesktopWrapper.ChangeSelectionFilter(selectionDimension);
        }

        public void SetRenderMode(int renderMode)
        {
            this.HostDesktopWrapper.SetRenderMode(renderMode);
        }

        public void SetSymbolsRenderMode(bool renderSymbols)
        {
            this.HostDesktopWrapper.SetSymbolsRenderMode(renderSymbols);
        }

        public void HideProgress(bool operationalCancelButton)
        {
            this.HostDesktopWrapper.HideProgress(operationalCancelButton);
        }

        public void OpenModelLibraryModel(string fileName)
        {
            this.HostDesktopWrapper.OpenModelLibraryModel(fileName);
        }

        public void ExecuteTestCommand(string command, string[] parameters)
        {
            // The command name and parameter array reach the host untouched; no validation happens
            // at this layer.
            this.HostDesktopWrapper.ExecuteTestCommand(command, parameters);
        }


        public void UpdateToolbarContext(string toolbar)
        {
            this.HostDesktopWrapper.UpdateToolbarContext(toolbar);
        }

        public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip)
        {
            // Five positional arguments, three of them strings, so their order matters: swapped
            // tooltips or icon would still compile and show the wrong text.
            this.HostDesktopWrapper.SetCancel(visible, enabled, icon, cancelTooltip, progressTooltip);
        }
    }
}
