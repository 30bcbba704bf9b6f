/*
 * Declares start-up settings (command-line arguments, an extra binary path, a server-selection
 * flag), attaching an ICadEmbeddedDesktop, main-window initialization, starting IxteTia with or
 * without extra resource dictionaries, and assembly loading by path.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public interface ILauncher
    {
        string[] CommandLineArgs { get; set; }

        string AdditionalBinPath { get; set; }

        bool SelectServerAtStartup { get; set; }

        void SetCadEmbeddedDesktop(ICadEmbeddedDesktop cadEmbeddedDesktop);

        void IntitializeMainWindow(string[] args);

        string GetIconsRoot();

        void StartIxteTia();

        void StartIxteTia(string[] additionalResourDictionaries);

        void ProxyLoadFrom(string assembly);

        void ProxyReflectionOnlyLoadFrom(string assembly);

        IIxteTiaUtil IxteTiaUtil { get; }
    }
}
