/*
 * Contract for a desktop view container: tag, icon, title and description, its main grid,
 * visibility queries, focus and close-blocking settings.
 */
using System.Windows.Controls;

namespace MineLia {
    public interface IDesktopView:ICanvasCacheContainer {
        string GetViewContainerTag();
        void SetIcon(string image);
        void SetTitle(string title);
        void SetDescription(string description);

        bool IsDefaultWidgetBlockingType { get; set; }

        Grid GetMainGrid();

        bool ViewExists();
        bool IsViewHidden();
        bool IsViewVisible();

        void Connect(Grid grid);

        void SetFocus(bool forceFocusToTopGrid);
        void SetFocus();
        void SetBlockingClose(bool blockingClose);
        void SetDisableCloseWhileBlocked(bool disableCloseWhileBlocked);
        /// <summary>
        /// Reports whether closing is currently blocked, which the two setters above configure.
        /// </summary>
        bool BlockingClosing();
        bool GetCanHide();
    }

}
