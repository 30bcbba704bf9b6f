/*
 * Adapts host-desktop requests to an embedded CAD desktop and marshals almost every call onto its
 * GUI thread through SynchronizationControl.InvokeIfNecessary. The constructor registers two
 * private callbacks on the embedded desktop, builds the render API handler, and sets up commands
 * on the GUI thread. If the desktop asks for managed events, it also creates managed render
 * commands. ViewCreated records view IDs in a lock-guarded list, and CloseDesktopView and
 * ClosingAction read that list to decide which views to close. Getters fill a captured local
 * inside the marshaled delegate and then return that local.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;
using Rennetor.FendaTix.AddIn.Test;

namespace RENNETOR.External.DesktopLauncher
{
    [Serializable]
    public partial class CadDesktopHostWindow : IHostDesktop
    {
        /// <summary>
        /// Readonly, so it is assigned only in the constructor from CreateRenderApiHandler, using
        /// the domain passed in.
        /// </summary>
        private readonly IRenderApiHandler m_renderApiHandler = null;
        /// <summary>
        /// Holds IDs added by ViewCreated and removed by CloseDesktopView; every access locks the
        /// list itself because ViewCreated touches it on the caller's thread rather than inside the
        /// marshaled delegate.
        /// </summary>
        private readonly List<string> m_createdViews = new List<string>();

        private ICadEmbeddedDesktop m_CadEmbeddedDesktop = null;
        private IMainWindowInitializer m_MainWindowInitializer = null;

        private AppDomain m_ixteTiaDomain = null;

        public IManagedRenderCommands ManagedRenderCommands { get; set; }
        public bool HandleManagedEvents { get; set; }
        /// <summary>
        /// Static, so one shutdown callback is shared by all instances; ClosingAction invokes it
        /// only when it has been set.
        /// </summary>
        public static Action CloseRennetorServer { get; set; }

        public CadDesktopHostWindow(ICadEmbeddedDesktop cadEmbeddedDesktop,
                                    IMainWindowInitializer mainWindowInitializer,
                                    AppDomain ixteTiaDomain)
        {
            m_CadEmbeddedDesktop = cadEmbeddedDesktop;
            m_MainWindowInitializer = mainWindowInitializer;
            m_ixteTiaDomain = ixteTiaDomain;

            // From here on, the embedded desktop drives shutdown and per-view closing through
            // these private methods.
            cadEmbeddedDesktop.ClosingAction = ClosingAction;
            cadEmbeddedDesktop.CloseDesktopViewAction = CloseDesktopView;

            m_renderApiHandler = CreateRenderApiHandler(ixteTiaDomain);

            // Initialize commands on the GUI-thread.
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(SetupCommands);

            // Copied once at construction; later changes to the desktop's flag do not change
            // whether ManagedRenderCommands is created.
            HandleManagedEvents = cadEmbeddedDesktop.HandleManagedEvents;

            if (HandleManagedEvents)
            {
                var renderCommands = new RenderCommands(m_CadEmbeddedDesktop);
                ManagedRenderCommands = renderCommands;
            }
        }

        /// <summary>
        /// Forwards both the old and new value unchanged on the GUI thread.
        /// </summary>
        public void ModelBuilderEnableChanged(bool oldValue, bool newValue)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => 
                m_CadEmbeddedDesktop.ModelBuilderEnableChanged(oldValue, newValue));
        }

        /// <summary>
        /// Closes tracked views, then triggers server shutdown, then closes the initializer; the
        /// outer catch swallows any failure so closing never throws back into the desktop.
        /// </summary>
        private void ClosingAction()
        {
            try
            {
                //close plugin views
                if (m_MainWindowInitializer != null)
                {
                    string[] views;
                    // Copies under the lock and iterates the copy, so CloseDesktopView can lock
                    // and remove entries without changing a collection that is being enumerated.
                    lock (m_createdViews)
                        views = m_createdViews.ToArray();
                    foreach (string viewID in views)
                    {
                        try
                        {
                            // Passes true for the silent flag; a failure on one view is ignored so
                            // the remaining views still get closed.
                            m_MainWindowInitializer.CloseDesktopView(viewID, true);
                        }
                        catch (Exception)
                        {
                            //continue closing the remaining views
                        }
                    }
                }

                //trigger main server shutdown
                CloseRennetorServer?.Invoke();

                //close rest
                m_MainWindowInitializer?.Close();
                // Once this is null, StatusBarDataUpdated returns early, and a second
                // ClosingAction skips the view loop and the Close call.
                m_MainWindowInitializer = null;
            }
            catch (Exception)
            {
                //do nothing on exception
            }
        }

        /// <summary>
        /// Acts only on IDs recorded by ViewCreated, so an unknown ID does nothing. The close call
        /// runs outside the lock, and the ID is removed only after it returns, so an exception
        /// leaves the ID tracked.
        /// </summary>
        private void CloseDesktopView(string viewID, bool silent)
        {
            bool contains;
            lock (m_createdViews)
                contains = m_createdViews.Contains(viewID);
            if (contains)
            {
                m_MainWindowInitializer.CloseDesktopView(viewID, silent);
                lock (m_createdViews)
                    m_createdViews.Remove(viewID);
            }
        }

        public void SetTitle(string title)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetTitle(title));
        }

        public void SetTitle(string viewID, string title)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetTitle(viewID, title));
        }

        public void SetIcon(string viewID, string icon)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetIcon(viewID, icon));
        }

        public void ShowView(string viewID)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.ShowView(viewID));
        }

        public void ViewCreated(string viewID)
        {
             // Opening is marshaled to the GUI thread, but tracking below runs on the caller's
             // thread.
             m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() =>
             {
                 //Open the view in the model builder (the renderer automatically closes when the view is created).
                 m_MainWindowInitializer.OpenViewIfNecessary(viewID);
             });

             //The close event only happens once, but we do an check to be sure, if this call is neccessarry with multiple opening and closing of the view
             lock (m_createdViews)
             {
                 // Keeps duplicates out. If view "A" is reported twice, the list holds "A" once,
                 // so a single CloseDesktopView removes it.
                 if (!m_createdViews.Contains(viewID)) 
                     m_createdViews.Add(viewID);
             }
        }

        public int GetWidth()
        {
            // The compiler cannot see that the lambda assigns width, so it needs a value
            // beforehand; 1000 is what gets returned if the delegate has not assigned it.
            int width = 1000; // Need to initialize anyway.
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => width = m_CadEmbeddedDesktop.GetWidth());
            return width;
        }

        public int GetHeight()
        {
            // The same pattern as GetWidth, with 700 as the preset value.
            int heigth = 700; // Need to initialize anyway.
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => heigth = m_CadEmbeddedDesktop.GetHeight());
            return heigth;
        }

        public int[] GetDesktopLocation()
        {
            // Starts as a two-element array of zeros; the delegate replaces the reference with the
            // array the desktop returns.
            int[] location = new int[2];
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => location = m_CadEmbeddedDesktop.GetDesktopLocation());
            return location;
        }

        public void SetSymbolsRenderMode(bool renderSymbols)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.SetSymbolsRenderMode(renderSymbols));
        }

        public void StatusBarDataUpdated()
        {
            // Skips updates after ClosingAction has released the initializer. Both status text and
            // memory tooltip are read inside the delegate, on the GUI thread.
            if (m_MainWindowInitializer == null) return;
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetStatusBar(m_MainWindowInitializer.GetStatusBarData(), m_MainWindowInitializer.GetServerMemoryToolTip()));
        }

        public void ShowProgress(int work)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetProgress(work));
        }

        public void HideProgress(bool operationalCancelButton)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.HideProgress(operationalCancelButton));
        }

        public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetCancel(visible, enabled, icon, cancelTooltip, progressTooltip));
        }

        public void OpenModelLibraryModel(string fileName)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.OpenModelLibrary(fileName));
        }

        public void ExecuteTestCommand(string command, string[] parameters)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => TestCommandHandler.ExecuteTestCommand(command, parameters));
        }

        /// <summary>
        /// Calls the initializer directly, without the GUI-thread marshaling the public members
        /// use.
        /// </summary>
        private void RunAction(string action)
        {
            m_MainWindowInitializer.RunAction(action);
        }

        public void UpdateToolbarContext(string toolbar)
        {
            MethodInvoker methodInvoker = null;

            // Any exception from marshaling or from updating the tool group is swallowed, so
            // toolbar refreshes never fail the caller.
            try
            {
                if (methodInvoker == null) methodInvoker = () => CsCallbackCommands.UpdateToolGroup(toolbar);
                m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(methodInvoker);
            }
            catch (Exception)
            {
            }
            
        }

        public void TransferGeometryToCad(string cadFile, long geomId)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.TransferGeometryToCadHandling(cadFile, geomId));
        }

        public void StoreRealToVirtualMap(int[][] realToVirtualMap)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.StoreRealToVirtualMapHandling(realToVirtualMap));
        }

        public bool ShowGeometryInCad(long geomId)
        {
            // Stays false unless the delegate assigns the handler's result before the return.
            bool show = false;
            m_CadEmbeddedDesktop
                .SynchronizationControl.InvokeIfNecessary(() => show = CsCallbackCommands.ShowGeometryInCadHandling(geomId));
            return show;
        }

        public void PostApplicationStartup()
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.PostApplicationStartup());
        }

        public void SetBlockingClose(string viewId, bool blockingClose)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => m_CadEmbeddedDesktop.SetBlockingClose(viewId, blockingClose));
        }

        public void RenderContext()
        {
            // We need to use the synchronization control here also due to the call to SymbolRenderingChanged in the Renderer.
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(CsCallbackCommands.Repaint);
        }

        /// <summary>
        /// Passes all five highlight arguments through unchanged to the static callback commands.
        /// </summary>
        public void HighlightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.HighlightSelected(type, partIds, flag, changedDomain, clearAll));
        }

        public void ChangeMouseListener(string mouseListenerType)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.ChangeMouseListener(mouseListenerType));
        }

        public void ChangeSelectionFilter(int selectionDimension)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.ChangeSelectionFilter(selectionDimension));
        }

        /// <summary>
        /// Like the other mode setters, the integer is forwarded as-is on the GUI thread; no range
        /// check happens here.
        /// </summary>
        public void SetRenderMode(int renderMode)
        {
            m_CadEmbeddedDesktop.SynchronizationControl.InvokeIfNecessary(() => CsCallbackCommands.SetRenderMode(renderMode));
        }
    }
}
