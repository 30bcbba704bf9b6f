/*
 * Bundles the start settings and CAD callbacks that ModelSessionStarter reads, and supplies
 * StartIxteTia, which ModelSessionStarter runs as its host launch step. StartIxteTia links the
 * embedded desktop to the launcher, builds command-line style arguments, reads the startup options
 * and starts the host.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    public class ModelSessionStarterConfiguration : IModelSessionStarterConfiguration
    {
        public StartRennetorConfiguration StartRennetorConfiguration { get; private set; }
        public ICadSessionStartHandling CadSessionStartHandling { get; private set; }

        public ModelSessionStarterConfiguration(
            StartRennetorConfiguration startRennetorConfiguration,
            ICadSessionStartHandling cadSessionStartHandling)
        {
            StartRennetorConfiguration = startRennetorConfiguration;
            CadSessionStartHandling = cadSessionStartHandling;
        }

        /// <summary>
        /// Argument example: with MphFileToLoad set and StartTest true, args become the open
        /// argument, an optional test log file argument, the literal "test" and an optional suite
        /// name. With neither set, args stays null.
        /// </summary>
        public void StartIxteTia()
        {
            // The embedded desktop and the server selection flag are handed to the launchers
            // before anything is started.
            StartRennetorConfiguration.Launcher.SetCadEmbeddedDesktop(StartRennetorConfiguration.EmbeddeDesktop);
            DesktopLaunchUtils.Launcher.SelectServerAtStartup = StartRennetorConfiguration.SelectServerAtStartup;

            string[] args = null;
            if (!string.IsNullOrEmpty(StartRennetorConfiguration.MphFileToLoad))
            {
                args = new[] { "-Dcs.open=" + StartRennetorConfiguration.MphFileToLoad };
            }

            if (StartRennetorConfiguration.StartTest)
            {
                var argsList = new System.Collections.Generic.List<string>();

                if (args != null)
                {
                    argsList.AddRange(args);
                }

                // Both test settings come from environment variables and are left out of the
                // arguments when unset.
                string testLogfile = System.Environment.GetEnvironmentVariable("-Dcs.testlogfile");
                
                if (testLogfile != null)
                {
                    argsList.Add("-Dcs.testlogfile=" + testLogfile);
                }

                argsList.Add("test");

                string testsuite = System.Environment.GetEnvironmentVariable("-Dcs.testsuite");
                if (testsuite != null)
                {
                    argsList.Add(testsuite);
                }

                args = argsList.ToArray();
            }

            // The options read for the startup directory, combined with args, must exist before
            // the main window is initialized and the host is started.
            string[] options = DesktopLaunchUtils.ReadIniFile(StartRennetorConfiguration.StartupDirectory, args);
            StartRennetorConfiguration.Launcher.IntitializeMainWindow(options);
            // The extra resource dictionaries are passed to the host only when some are
            // configured.
            if (StartRennetorConfiguration.AdditionalResourceDictionaries != null)
            {
                DesktopLaunchUtils.Launcher.StartIxteTia(StartRennetorConfiguration.AdditionalResourceDictionaries);
            }
            else
            {
                DesktopLaunchUtils.Launcher.StartIxteTia();
            }
        }
    }
}
