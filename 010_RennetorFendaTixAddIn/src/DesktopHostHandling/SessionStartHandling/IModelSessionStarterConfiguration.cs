/*
 * Bundles a StartRennetorConfiguration, the ICadSessionStartHandling hooks and a method that
 * starts IxteTia.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    public interface IModelSessionStarterConfiguration
    {
        StartRennetorConfiguration StartRennetorConfiguration { get; }

        ICadSessionStartHandling CadSessionStartHandling { get; }

        void StartIxteTia();
    }
}
