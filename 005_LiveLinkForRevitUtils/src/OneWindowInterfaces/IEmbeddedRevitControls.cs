/*
 * Contract for registering a framework element as a titled dockable pane.
 */
namespace LiveLinkForRevitUtils.OneWindowInterfaces
{
    public interface IEmbeddedRevitControls
    {
        void RegisterDockablePane(string id, string title, object frameworkElement);
    }
}
