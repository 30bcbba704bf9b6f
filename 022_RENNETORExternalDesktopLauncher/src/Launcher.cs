/*
 * Boots the simulation desktop inside a separate, fully trusted application domain rooted at the
 * product's bin folder, and wires it to a host window. IntitializeMainWindow must run first. It
 * picks the win32 or win64 folder, registers an assembly resolver and creates the domain. It then
 * loads the initializer objects across the domain boundary, may launch a local server process and
 * add that server's host, port and user to the command line, and finally connects the host window
 * and its render commands. StartIxteTia then initializes and executes the desktop
 * executable inside that domain. The domain, loader, initializer and server process are static, so
 * all Launcher instances share them, and CloseRennetorServer ends the server when the host window
 * asks.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Text;
using System.Threading;
using MineLia;
using RENNETOR.External.DesktopLauncher.Properties;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.ManagedRenderEvents;

namespace RENNETOR.External.DesktopLauncher
{
    /// <summary>
    ///     External entry class for initializing and starting the RENNETOR Desktop in a separate application domain
    /// </summary>
    public class Launcher : ILauncher
    {
        private const string AppDomainName = "CadIxteTia";
        private const string IxteTiaFileName = "CsAssembly.exe";
        /// <summary>
        /// Proxy created in the child domain by IntitializeMainWindow; it stays null until then, or
        /// if the initializer assembly is missing.
        /// </summary>
        private IIxteTiaUtil ixteTiaUtil;
        private static IMainWindowInitializer m_mainWindowInitializer;
        private static ICadEmbeddedDesktop m_CadEmbeddedDesktop;
        /// <summary>
        /// The single child domain, shared by all instances; each IntitializeMainWindow call
        /// replaces it.
        /// </summary>
        private static AppDomain appDomain;
        private static ProxyLoader proxyLoader;
        private static string m_additionalBinPath;
        /// <summary>
        /// Folder name under bin that every path here uses. IntitializeMainWindow switches it to
        /// win32 at its start when this assembly runs from a win32 folder, so methods that build
        /// paths must run after that.
        /// </summary>
        private static string Arch = "win64";
        /// <summary>
        /// Server process started by StartRennetorServer and cleared by CloseRennetorServer.
        /// </summary>
        private static Process m_process;
        private Utils m_utils;

        /// <summary>
        /// When true, IntitializeMainWindow skips starting the local server.
        /// </summary>
        private static bool m_selectServerAtStartup = false;
        /// <summary>
        /// StartRennetorServer may replace this with a longer copy that holds the server host, port
        /// and user.
        /// </summary>
        public string[] CommandLineArgs { get; set; } = null;

        public string AdditionalBinPath
        {
            get { return m_additionalBinPath; }
            // Appended verbatim to the private probing path in MakeAppDomainSetup and also
            // forwarded to the initializer. It must therefore be set before IntitializeMainWindow
            // and be semicolon-separated paths relative to the bin folder.
            set { m_additionalBinPath = value; }
        }

        public bool SelectServerAtStartup
        {
            get { return m_selectServerAtStartup; }
            set { m_selectServerAtStartup = value; }
        }

        public IIxteTiaUtil IxteTiaUtil
        {
            get { return ixteTiaUtil; }
        }

        public void SetCadEmbeddedDesktop(ICadEmbeddedDesktop cadEmbeddedDesktop)
        {
            // Stored statically and handed to the host window created in IntitializeMainWindow, so
            // it must be set before that call.
            m_CadEmbeddedDesktop = cadEmbeddedDesktop;
        }

        /// <summary>
        /// Resolver registered on the host's current domain that matches by short name only, so
        /// version and key in the request play no part. Controls and Util assemblies come from
        /// bin\&lt;arch&gt;, as do the graphics assemblies. The initializer, add-in and
        /// render-event assemblies come from this assembly's own folder. Any other name returns
        /// null and normal resolution failure proceeds.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyShortName = new AssemblyName(args.Name).Name;

            if (assemblyShortName.StartsWith("MineLia") || assemblyShortName.Equals("Util"))
            {
                Assembly ass = null;

                string dynamicLoadTestDllLocation = Path.Combine(CsPaths.CsRoot,
                    "bin\\" + Arch + "\\"+ assemblyShortName + ".dll");
                try
                {
                    // Three loads are tried in turn, each one catching the failure of the
                    // previous: LoadFrom, then UnsafeLoadFrom, then loading the raw bytes. If all
                    // three fail, ass is still null and null is returned.
                    ass = Assembly.LoadFrom(dynamicLoadTestDllLocation);
                    return ass;
                }
                catch (Exception ex)
                {
                    try
                    {
                        ass = Assembly.UnsafeLoadFrom(dynamicLoadTestDllLocation);
                        return ass;
                    }
                    catch (Exception ex2)
                    {
                        try
                        {
                            // An assembly loaded from bytes has an empty Location, so its own
                            // dependencies are not probed from its folder.
                            ass = Assembly.Load(File.ReadAllBytes(Path.Combine(CsPaths.CsRoot,
                                "bin\\" + Arch + "\\" + assemblyShortName + ".dll")));
                            return ass;
                        }
                        catch (Exception ex3)
                        {
                            return ass;
                        }
                    }
                }

            }
            else if (assemblyShortName == "csgraphics_wpf_cad" || assemblyShortName == "csgraphics_wpf_common")
            {
                return Assembly.UnsafeLoadFrom(Path.Combine(CsPaths.CsRoot,
                    "bin\\" + Arch + "\\" + assemblyShortName + ".dll"));
            }
            else if (assemblyShortName == "MainWindowInitializer" || assemblyShortName == "csfendatix" || assemblyShortName == "garlalia")
            {
                return Assembly.UnsafeLoadFrom(
                    Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyShortName + ".dll"));
            }

            return null;
        }

        /// <summary>
        /// Builds the child domain setup: the base is CsRoot\bin\, the config file comes from the
        /// arch folder, and probing covers the listed ext and lib subfolders. Example: with Arch
        /// win64 and AdditionalBinPath "plugins", the probing path ends in "lib;plugins".
        /// </summary>
        public static AppDomainSetup MakeAppDomainSetup(string appDomainName)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationName = appDomainName;
            setup.ApplicationBase = Path.Combine(CsPaths.CsRoot, "bin\\");
            setup.ConfigurationFile = Path.Combine(CsPaths.CsRoot, "bin\\" + Arch + "\\CsAssembly.exe.config");
            setup.PrivateBinPath = "ext/avalondock;ext/dotnet;ext/wpftoolkit;ext/websockets;lib;";
            if (m_additionalBinPath != null)
                setup.PrivateBinPath += m_additionalBinPath;
            return setup;
        }

        public void IntitializeMainWindow(string[] args)
        {
            if (Utils.TargetPlatform == Utils.Platform.X86)
                Arch = "win32";


            // The handler goes on the host domain so that type references from the proxies
            // unwrapped below can be resolved here.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            CommandLineArgs = args;

            AppDomainManager manager = new AppDomainManager();

            AppDomainSetup appSetup = MakeAppDomainSetup(AppDomainName);

            if (appDomain != null)
                AppDomain.Unload(appDomain);

            // The domain runs with full trust, an unrestricted permission set and no extra strong
            // names.
            appDomain = AppDomain.CreateDomain(
                        /* Application domain friendly name*/     AppDomainName,
                        /* Application domain security info*/     null,
                        /* Application domain setup info*/        appSetup,
                        /* Application domain permissions info*/  new PermissionSet(PermissionState.Unrestricted),
                        /* Application domain's full trust codes*/new StrongName[0]
                        );

            string baseDir = appDomain.SetupInformation.ApplicationBase;
            string privateBinPath = appDomain.SetupInformation.PrivateBinPath;

            try
            {
                // ProxyLoader is created inside the child domain from csfendatix.dll next to this
                // assembly. Its LoadAssembly calls run there, loading Util and MineLia
                // from the bin\<arch> folder into the child domain.
                proxyLoader =
                    appDomain.CreateInstanceFromAndUnwrap(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\csfendatix.dll",
                        typeof(ProxyLoader).FullName) as ProxyLoader;
                var utilAssembly = proxyLoader.LoadAssembly(string.Format(@"{0}\{1}\Util.dll", appDomain.BaseDirectory, Arch));
                var mineLia = proxyLoader.LoadAssembly(appDomain.BaseDirectory + @"\" + Arch + @"\MineLia.dll");


                string pathToInitializerAssembly = Path.GetDirectoryName(
                                Assembly.GetExecutingAssembly().Location) + @"\MainWindowInitializer.dll";
                // If the initializer assembly is absent, the method returns with the initializer
                // and utility proxies still null, and no server is started.
                if (File.Exists(pathToInitializerAssembly) == false)
                {

                    return;
                }

                m_mainWindowInitializer =
                    appDomain.CreateInstanceFromAndUnwrap(pathToInitializerAssembly,
                        "MainWindowInitializer.MainWindowInitializer") as IMainWindowInitializer;

                ixteTiaUtil =
                    appDomain.CreateInstanceFromAndUnwrap(pathToInitializerAssembly,
                        "MainWindowInitializer.ComsoDesktopUtil") as IIxteTiaUtil;






                // The server must start before SetCommandLineArguments, because it appends host,
                // port and user to CommandLineArgs, which the initializer then receives.
                if (!SelectServerAtStartup)
                    StartRennetorServer();
                m_mainWindowInitializer.SetCommandLineArguments(CommandLineArgs);
                if (AdditionalBinPath != null)
                    m_mainWindowInitializer.AdditionalBinPath = AdditionalBinPath;

                var window = new CadDesktopHostWindow(m_CadEmbeddedDesktop, m_mainWindowInitializer, appDomain);
                var hostDesktopWrapper = new HostDesktopWrapper(window);
                // The communicator obtained from the child domain receives the wrapper around the
                // host window, which links the desktop back to that window.
                var hostDesktopCommunicator = m_mainWindowInitializer.GetHostDesktopCommunicator() as HostDesktopCommunicator;
                hostDesktopCommunicator.HostDesktopWrapper = hostDesktopWrapper;
                // Render command forwarding is set up only when the window handles managed events.
                if (window.HandleManagedEvents)
                {
                    ManagedCommandsWrapper mgmRenderEventsCommandsWrapper  =
                        new ManagedCommandsWrapper(window.ManagedRenderCommands);
                    hostDesktopCommunicator.MangedCommandsWrapper = mgmRenderEventsCommandsWrapper;
                    m_mainWindowInitializer.AttachRenderEventsHandler();
                }


                // Static hook that lets the host window end the local server process.
                CadDesktopHostWindow.CloseRennetorServer = CloseRennetorServer;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards to LoadAssembly in the child domain and does nothing before
        /// IntitializeMainWindow has created the loader.
        /// </summary>
        public void ProxyLoadFrom(string assembly)
        {
            if (proxyLoader != null)
            {
                proxyLoader.LoadAssembly(assembly);
            }
        }

        public void ProxyReflectionOnlyLoadFrom(string assembly)
        {
            if (proxyLoader != null)
            {
                proxyLoader.LoadAssembly(assembly);
            }
        }

        public string GetIconsRoot()
        {
            // Requires a completed IntitializeMainWindow, since the initializer is null until
            // then.
            return m_mainWindowInitializer.GetIconsRoot();
        }

        public UtilsBase GetUtils()
        {
            // Created on the first call and reused afterwards.
            return m_utils ?? (m_utils = new Utils());
        }

        public void StartIxteTia(string[] additionalResourceDictionaries)
        {
            // Initializes the app with the executable name and arch folder before the executable
            // is run.
            m_mainWindowInitializer.InitializeApp(IxteTiaFileName, Arch);
           

            try
            {
                StartIxteTia();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void StartIxteTia()
        {
            try
            {
                // Runs the executable's entry point inside the child domain on the calling thread
                // with the current CommandLineArgs, so this call returns only when that entry
                // point does.
                appDomain.ExecuteAssembly(appDomain.BaseDirectory + "\\" + Arch + "\\CsAssembly.exe", CommandLineArgs);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null && ex.InnerException is InvalidOperationException)
                {
                    if (ex.InnerException.Message == "Cannot create more than one System.Windows.Application instance in the same AppDomain.")
                    {
                        return;
                    }
                }
                throw;
            }
            catch (InvalidOperationException ex)
            {
                // A second start in the same domain fails because WPF allows one Application
                // object per domain. That case returns quietly; other failures propagate.
                if (ex.Message == "Cannot create more than one System.Windows.Application instance in the same AppDomain.")
                {
                    return;
                }
                throw;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the fixed user to the initializer, then launches a server only when "client" or
        /// "mphclient" appears in the process arguments or in CommandLineArgs.
        /// </summary>
        private void StartRennetorServer()
        {
            if (m_mainWindowInitializer != null)
                m_mainWindowInitializer.AddUser("comsolonewindowuser");

            // Debug mode adds Java debug-agent options (socket transport, port 8000, suspended
            // until a debugger attaches). It also leaves the desktop arguments unchanged, so the
            // desktop is not pointed at the server.
            bool debug = CommandLineArgs.Contains("-Dcs.javadebug=on");
            if (Environment.GetCommandLineArgs().Contains("client") || CommandLineArgs.Contains("client") || Environment.GetCommandLineArgs().Contains("mphclient") || CommandLineArgs.Contains("mphclient"))
            {
                var serverToLoad = Utils.TargetPlatform == Utils.Platform.X64
                    ? Path.Combine(CsPaths.CsRoot, "bin\\win64\\comsolmphserver.exe")
                    : Path.Combine(CsPaths.CsRoot, "bin\\win32\\comsolmphserver.exe");

                ProcessStartInfo startInfo = new ProcessStartInfo(serverToLoad);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Minimized;
                startInfo.Domain = AppDomainName;
                StringBuilder arguments = new StringBuilder();
                if (debug)
                    arguments.Append("-Xdebug -Xrunjdwp:transport=dt_socket,server=y,suspend=y,address=8000 ");


                // Example: with 2036 and 2037 already listening, the server receives "-port 2038".
                int port = FindAvailablePort();
                arguments.Append(" -port " + port);

                // Only the first -Dcs.gui= argument is passed on, quoted if it contains spaces,
                // tabs or quotes.
                var guiParam = CommandLineArgs.Where(line => line.StartsWith("-Dcs.gui=")).FirstOrDefault();
                if (guiParam != null)
                    arguments.Append(" " + QuoteArgument(guiParam));

                startInfo.WorkingDirectory = Path.GetDirectoryName(serverToLoad);
                try
                {
                    var fakeCadDirParams = CommandLineArgs.Where(arg => arg.StartsWith("-Dcs.fakecaddir"));
                    if (fakeCadDirParams.Count() > 0)
                    {
                        arguments.Append(" " + QuoteArgument(fakeCadDirParams.FirstOrDefault()));
                    }
                }
                catch (Exception ex)
                {
                }
                arguments.Append(" -Dcs.user=comsolonewindowuser");
                startInfo.Arguments = arguments.ToString();
                CloseRennetorServer();
                m_process = new Process {
                    StartInfo = startInfo  };
                m_process.Start();
                

                try
                {
                    Stopwatch serverStart = new Stopwatch();
                    serverStart.Start();
                    // Polls every 100 ms until the server has used more than 200 ms of user CPU
                    // time or 2 s have passed, giving it time to come up before the desktop
                    // connects. Reading the CPU time of an exited process throws, which ends the
                    // wait.
                    while ((m_process.UserProcessorTime.TotalMilliseconds <= 200) && serverStart.ElapsedMilliseconds <= 2000)
                        Thread.Sleep(100);
                    serverStart.Stop();
                }
                catch (Exception ex)
                {
                }

                if (!debug)
                {
                    // Adds localhost, the chosen port and the fixed user so that the desktop
                    // connects to the server just started.
                    var cmdLineArgs = CommandLineArgs.ToList();
                    cmdLineArgs.Add("-Dcs.host=localhost");
                    cmdLineArgs.Add("-Dcs.port=" + port);
                    cmdLineArgs.Add("-Dcs.user=comsolonewindowuser");
                    CommandLineArgs = cmdLineArgs.ToArray();
                }
            }
        }

        /// <summary>
        /// Quotes one argument by Windows command-line parsing rules so that it reaches the server
        /// as a single argument. Non-empty text without spaces, tabs or quotes is returned
        /// unchanged. Example: C:\my dir\ becomes "C:\my dir\\", and an empty string becomes "".
        /// </summary>
        private static string QuoteArgument(string argument)
        {
            if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
                return argument;
            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled plus one, and others are kept as they
                // are. Example: a\"b becomes "a\\\"b".
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                quoted.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so that the closing quote stays a real delimiter.
            quoted.Append('\\', backslashes * 2).Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Returns the lowest port in 2036–2099 that has no active TCP listener. If every port is
        /// taken, First throws and the catch leaves the default of 2036.
        /// </summary>
        private static int FindAvailablePort()
        {
            int startPort = 2036;
            var range = Enumerable.Range(2036, 64);
            try
            {
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners().Where(ipEndPoint => ipEndPoint.Port >= 2036 && ipEndPoint.Port <= 2100).ToArray();
            var usedPorts = ipEndPoints.Select(ipEndPoint => ipEndPoint.Port);

            startPort = range.Except(usedPorts).First();
        
            }
            catch (Exception ex)
            {

            }
            return startPort;
        }
        /// <summary>
        /// Kills the server only while it is still running, then clears the reference so that later
        /// calls return at once.
        /// </summary>
        private static void CloseRennetorServer()
        {
            if (m_process == null)
                return;
            if (!m_process.HasExited)
                m_process.Kill();
            m_process.Dispose();
            m_process = null;
        }
    }
}
