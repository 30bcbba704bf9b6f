/*
 * Contract exposing embedded Revit controls and starting the one-window layout.
 */
namespace LiveLinkForRevitUtils.OneWindowInterfaces
{
    public interface IOneWindowHandler
    {
        IEmbeddedRevitControls EmbeddedRevitControls { get; }

        void CreateDockablePane(string viewId);

        void StartOneWindow();
    }
}
