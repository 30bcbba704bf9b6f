/*
 * Declares a host desktop contract covering view titles, icons and display by ID, size and
 * location queries, render, selection and symbol modes, progress and cancel display, highlighting
 * of selected parts, geometry transfer to a CAD file, and toolbar, model library and test
 * commands. Several members repeat ICadEmbeddedDesktop signatures, such as both SetTitle
 * overloads, SetCancel and HideProgress.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public interface IHostDesktop
    {
        void SetTitle(string title);

        void SetTitle(string viewID, string title);

        void SetIcon(string viewID, string icon);

        void ShowView(string viewID);

        void ViewCreated(string viewID);

        int GetWidth();

        int GetHeight();

        int[] GetDesktopLocation();

        void RenderContext();

        void ChangeMouseListener(string mouseListenerType);

        void ChangeSelectionFilter(int selectionDimension);

        void SetRenderMode(int renderMode);

        void SetSymbolsRenderMode(bool renderSymbols);

        void StatusBarDataUpdated();

        void ShowProgress(int work);

        /// <summary>
        /// clearAll is optional and is false whenever a caller leaves it out.
        /// </summary>
        void HighlightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll = false);

        void TransferGeometryToCad(string cadFile, long geomId);

        void StoreRealToVirtualMap(int[][] realToVirtualMap);

        bool ShowGeometryInCad(long geomId);

        void PostApplicationStartup();

        void SetBlockingClose(string viewId, bool blockingClose);

        void ModelBuilderEnableChanged(bool oldValue, bool newValue);

        void HideProgress(bool operationalCancelButton);

        void OpenModelLibraryModel(string fileName);

        void ExecuteTestCommand(string command, string[] parameters);

        void UpdateToolbarContext(string toolbar);

        void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip);
    }
}
