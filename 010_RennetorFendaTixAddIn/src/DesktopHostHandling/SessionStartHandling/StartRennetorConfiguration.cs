/*
 * Holds the host launch settings passed to ModelSessionStarterConfiguration; only StartTest can
 * change after construction. Most properties are internal, so only this assembly reads them.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    public class StartRennetorConfiguration
    {
        internal ICadEmbeddedDesktop EmbeddeDesktop { get; private set; }
        internal ILauncher Launcher { get; private set; }
        internal string StartupDirectory { get; private set; }
        internal bool SelectServerAtStartup { get; private set; }
        internal string[] AdditionalResourceDictionaries { get; private set; }
        internal string MphFileToLoad { get; private set; }
        internal string MphPasswordToLoad { get; private set; }

        public bool StartTest { get; set; }

        public INewModelSessionSelection ModelSessionSelection { get; private set; }

        /// <summary>
        /// The Mph file, password and resource dictionaries are optional and default to null. A
        /// null or empty file name means no open argument is built at launch.
        /// </summary>
        public StartRennetorConfiguration(ILauncher launcher, 
                                        ICadEmbeddedDesktop embeddeDesktop, 
                                        INewModelSessionSelection modelSessionSelection,
                                        string startupDirectory,
                                        bool selectServerAtStartup,
                                        string mphFileToLoad = null,
                                        string mphPasswordToLoad = null,
                                        string[] additionalResourceDictionaries = null)
        {
            Launcher = launcher;
            EmbeddeDesktop = embeddeDesktop;
            ModelSessionSelection = modelSessionSelection;
            StartupDirectory = startupDirectory;
            SelectServerAtStartup = selectServerAtStartup;
            MphFileToLoad = mphFileToLoad;
            MphPasswordToLoad = mphPasswordToLoad;
            AdditionalResourceDictionaries = additionalResourceDictionaries;
        }
    }
}
