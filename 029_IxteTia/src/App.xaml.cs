/*
 * Starts the WPF desktop client. Main reuses an App that a CAD host has already created in this
 * domain, or builds a new one, and OnStartup then drives startup in a fixed order. That order is:
 * help and version flags, argument normalization, splash, native library search path, resource
 * unpacking, optional test assemblies, then the DesktopApplication and its main window. After that
 * it either connects to a server through a ConnectWindow or starts the Java side. Unhandled
 * dispatcher exceptions go to a shared error dialog, and in test mode a background thread waits
 * for the GUI to unblock before invoking a test runner by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Rennetor.Logging;
using Rennetor.Util;
using MineLia;
using IxteTia.ControlsImpl;

namespace IxteTia
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App
  {
    /// <summary>
    /// Static so ShowErrorDialog can reach the window manager; it stays null until OnStartup gets
    /// past argument handling, and ShowErrorDialog checks for that.
    /// </summary>
    public static DesktopApplication DesktopApplication { get; protected set; }
    /// <summary>
    /// Holds the delegate that OnStartup registers on the dispatcher, exposed so the same instance
    /// can be reached elsewhere.
    /// </summary>
    public static DispatcherUnhandledExceptionEventHandler UnhandledExceptionHandler { get; protected set; }

    /// <summary>
    /// Set once a CsException with ExitOnClose has been shown; after that, unhandled exceptions are
    /// still marked handled but produce no further dialog.
    /// </summary>
    private bool _preventUnhandledExceptionErrorDialogs;

    [STAThread]
    public static void Main()
    {
      // Inside a CAD host MainWindowInitializer.InitializeApp has created and initialized the App in this domain.
      Application app = Current;
      // Current is null in a standalone run, so a fresh App is created and its XAML loaded;
      // otherwise the existing instance is run.
      if ( app == null )
      {
        App newApp = new App();
        newApp.InitializeComponent();
        app = newApp;
      }
      app.Run();
    }

    private void ShowSplash()
    {
      // Cluster mode shows no splash; otherwise the image depends on the client kind and on
      // whether cs.ckl is set.
      if ( SystemUtil.GetProperty("cs.cluster")!="on" )
      {
        if ( SystemUtil.IsApplicationClient() )
          ScreenSplasher.Splash = new SplashScreen("Images/splash_client.bmp");
        else if ( SystemUtil.GetProperty("cs.ckl") == null )
          ScreenSplasher.Splash = new SplashScreen("Images/splash.bmp");
        else
          ScreenSplasher.Splash = new SplashScreen("Images/splash_classkit.bmp");
        ScreenSplasher.ShowSplash();
      }
    }
    protected override void OnStartup(StartupEventArgs e)
    {
      // Registering before base.OnStartup means exceptions raised anywhere later in startup on the
      // dispatcher reach the error dialog.
      UnhandledExceptionHandler = AppDispatcherUnhandledException;
      Current.DispatcherUnhandledException += UnhandledExceptionHandler;

      base.OnStartup(e);

      // Help wins over version when both are given; either shows a modal window and returns, so no
      // splash, path setup or DesktopApplication is created.
      if ( e.Args.Contains("-h") || e.Args.Contains("-help") ||
        e.Args.Contains("/h") || e.Args.Contains("/help") )
      {
        DisplayHelp();
        return;
      }
      else if ( e.Args.Contains("-v") || e.Args.Contains("-version") ||
        e.Args.Contains("/v") || e.Args.Contains("/version") )
      {
        DisplayVersion();
        return;
      }

      // If App is called from MineLia.Launcher, use the arguments passed to the Launcher, not the original command line
      string[] appArgs = ExternalBridge.GetCommandLineArgs() != null ? ExternalBridge.GetCommandLineArgs() : e.Args;
      String[] args = SystemUtil.ParseCommandLineArguments(appArgs);

      // Application and MPH clients get a leading mode token so the later Contains checks see a
      // client mode; e.g. args {"x"} becomes {"appclient","x"}.
      if ( SystemUtil.IsApplicationClient() )
      {
        List<string> newArgs = new List<string>();
        newArgs.Add("appclient");
        newArgs.AddRange(args);
        args = newArgs.ToArray();
      }
      else if ( SystemUtil.IsMphClient() )
      {
        List<string> newArgs = new List<string>();
        newArgs.Add("mphclient");
        newArgs.AddRange(args);
        args = newArgs.ToArray();
      }

      ShowSplash();
      // An "application" mode needs a second argument naming an existing file, stored as
      // cs.applicationserver; a missing file aborts startup with an exception.
      if ( args.Length > 1 && args[0] == "application" )
      {
        string path = args[1];
        if ( !File.Exists(path) )
          throw new Exception("Illegal application '" + path + "'");
        SystemUtil.SetProperty("cs.applicationserver", path);
      }
      bool isTestMode = false;
      if ( args.Contains("test") )
        isTestMode = true;

      // SetPath runs before anything below can load native libraries, and UnpackResources before
      // icons and keys are needed.
      SetPath();
      UnpackResources();

      bool isDevelop = SystemUtil.IsDevelop();
      // In develop or test mode every Test*.dll in the test path is loaded by its name without
      // extension.
      if ( isDevelop || isTestMode )
      {
        string path = SystemUtil.GetTestPath();
        string[] files = Directory.GetFiles(path, "Test*.dll");
        // load all test dll files
        foreach ( string file in files )
        {
          string name = Path.GetFileNameWithoutExtension(file);
          SystemUtil.LoadFrom(path, name);
        }
      }
      FlLocale.SetDefaultCulture(CultureInfo.GetCultureInfo("en"));
      DesktopApplication = new DesktopApplication();
      MainWindow mainWindow = DesktopApplication.WindowManager.GetTopMostWindow();
      // A non-null view means a CAD host supplied its own main view, so the app is flagged as CAD
      // desktop and only shuts down explicitly; otherwise a standalone view is built and browsers
      // are initialized.
      IMainWindowView mainView = ExternalBridge.PopMainWindowView();
      if ( mainView == null )
      {
        mainView = MainWindowView.CreateMainWindowView(mainWindow, false);
        WebServerManager.InitAvailableBrowsers();
      }
      else
      {
        SystemUtil.IsCadDesktop = true;
        ShutdownMode = ShutdownMode.OnExplicitShutdown;
      }
      mainWindow.Init(mainView);

      DesktopApplication.InitRenderer(mainWindow);
      if ( isTestMode )
        SystemUtil.SetProperties(new List<string>() { "cs.testrun", "true" });

      string host = SystemUtil.GetProperty("cs.host");
      string port = SystemUtil.GetProperty("cs.port");
      if ( args.Contains("client") || args.Contains("mphclient") || args.Contains("appclient") )
      {
        // A CAD window view with host and port connects directly with cs.user and no password,
        // closing the splash right away.
        if ( mainView.IsCadWindowView() && host != null && port != null )
        {
          string user = SystemUtil.GetProperty("cs.user");
          ConnectWindow connectWindow = new ConnectWindow();
          connectWindow.MainWindow = mainWindow;
          connectWindow.Connect(host, port, user, null, null);
          ScreenSplasher.CloseSplash();
        }
        else if ( !isTestMode || !args.Contains("appclient") )
        {
          // With cs.connect set, the password is read from the console and passed through
          // SecurityUtil.Encrypt. The dialog is driven without being shown and closed right after.
          // If host, port, user or password is null, nothing happens and the splash stays open.
          if ( SystemUtil.GetProperty("cs.connect") != null ) // autoconnect?
          {
            ConnectWindow connectWindow = null;
            try
            {
              string user = SystemUtil.GetProperty("cs.user");
              string encryption = SystemUtil.GetProperty("cs.encryption");
              // The value "nostore" clears the Remember checkbox, and any non-null cs.encryption
              // value turns encryption on.
              bool noStore = "nostore" == SystemUtil.GetProperty("cs.passwd");
              Console.WriteLine(FlLocale.getString("Enter_password"));
              string passWord = Console.ReadLine();
              if ( host != null && port != null && user != null && passWord != null )
              {
                connectWindow = new ConnectWindow() { MainWindow = mainWindow };
                if ( noStore )
                  connectWindow.Remember.IsChecked = false;
                connectWindow.Encryption.IsChecked = ( encryption == null ) ? false : true;
                connectWindow.Connect(host, port, user, new string(SecurityUtil.Encrypt(passWord.ToCharArray())), null);
                connectWindow.Close();
                // The splash closes only when graphics initialization fires, not when Connect
                // returns.
                DesktopApplication.GraphicsInitEventHandlers += ( ) => ScreenSplasher.CloseSplash();
              }
            }
            catch ( Exception exception )
            {
              // On failure the splash and any opened connect window are closed, the error is
              // shown, and all windows are closed.
              ScreenSplasher.CloseSplash();
              if ( connectWindow != null )
                connectWindow.Close();

              ShowErrorDialog(exception);
              DesktopApplication.CloseAllWindows();
            }
          }
          else // show the connect window...
          {
            // Interactive path: the splash closes when the dialog loads, ExitOnCancel makes Cancel
            // shut the app down, and ShowDialog blocks OnStartup until the dialog closes.
            ConnectWindow connectWindow = new ConnectWindow();
            connectWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            connectWindow.MainWindow = mainWindow;
            connectWindow.Loaded += ScreenSplasher.CloseHandler;
            if ( SystemUtil.IsApplicationClient() && SystemUtil.IsDevelop() && SystemUtil.IsMeasureReady() )
              connectWindow.Loaded += ( s, rea ) => Console.WriteLine(Rennetor.Util.Version.GetFullName() + " ready");
            /* Open Connect Window and shut down if user press cancel button. */
            connectWindow.ExitOnCancel = true;
            connectWindow.ShowDialog();
          }
        }
      }
      else if ( !isTestMode || host == null || port == null )
        mainWindow.StartJava("on".Equals(SystemUtil.GetProperty("cs.javadebug")), SystemUtil.GetProperty("cs.devplugins") != null);

      // Cluster mode with cs.clusterexit on exits Java right after startup and never reaches the
      // test runner.
      if ( SystemUtil.GetProperty("cs.cluster") == "on" && SystemUtil.GetProperty("cs.clusterexit") == "on" )
      {
        IxteTia.DesktopApplication.ExitJava();
        return;
      }
      if ( isTestMode )
      {
        if ( host != null && port != null )
        {
          ConnectWindow connectWindow = new ConnectWindow() { MainWindow = mainWindow };
          connectWindow.Connect(host, port, null, null, null);
        }
        // The runner gets its own thread so the dispatcher stays free to finish building the GUI
        // that StartTestRunner waits on.
        Thread t = new Thread(delegate ()
        {
          StartTestRunner(args);
        }) { Name = "TestRunnerThread" };
        t.Start();
      }
    } // OnStartup

    private void SetPath()
    {
      // The parent of the executable folder is the root; e.g. base C:\cs\bin\ on a 64-bit process
      // gives root C:\cs and library folder C:\cs\lib\win64, which must exist.
      string path = AppDomain.CurrentDomain.BaseDirectory;
      DirectoryInfo di = new DirectoryInfo(path);
      string arch = Environment.Is64BitProcess ? "win64" : "win32";
      string csRoot = di.Parent.FullName;
      string libPath = csRoot + @"\lib\" + arch;
      DirectoryInfo libDir = new DirectoryInfo(libPath);
      if ( !libDir.Exists )
        throw new Exception("Could not find library directory for '" + arch + "' in " + libPath);
      var env = Environment.GetEnvironmentVariable("Path");
      string magickPath = csRoot + "/ext/graphicsmagick/" + arch;
      var lib = magickPath;
      lib += ";" + libPath;
      // Exactly one of the ipv6 or ipv4 subfolders is added, chosen only by whether cs.ipv6 is set
      // at all.
      if ( SystemUtil.GetProperty("cs.ipv6") != null )
        lib += ";" + libPath + @"\ipv6";
      else
        lib += ";" + libPath + @"\ipv4";
      lib += ";" + csRoot + @"\bin\" + arch;
      // Prepending gives these folders priority over existing entries, in the order
      // graphicsmagick, lib, lib\ipv*, bin; the change affects only this process, and the MAGICK
      // variables point GraphicsMagick at the same folder.
      env = lib + ";" + env;
      Environment.SetEnvironmentVariable("Path", env, EnvironmentVariableTarget.Process);
      Environment.SetEnvironmentVariable("MAGICK_FILTER_MODULE_PATH", magickPath);
      Environment.SetEnvironmentVariable("MAGICK_CODER_MODULE_PATH", magickPath);
      Environment.SetEnvironmentVariable("MAGICK_CONFIGURE_PATH", magickPath);
    }

    private void UnpackResources()
    {
      // Get all the resource files from the .jar packages, icons, overrideicon and keys
      string plugins = SystemUtil.GetCsRoot();
      // Under the comemulator GUI, when no plugins folder sits beneath the root, plugins are
      // looked for two levels up.
      if ( SystemUtil.GetProperty("cs.gui", "").Equals("comemulator") && !Directory.Exists(plugins + "/plugins") )
        plugins = SystemUtil.GetCsRoot() + "/../..";

      //From resources jar
      string jarName = plugins + "/plugins/com.rennetor.resources_1.0.0.jar";

      //Extract icons and overrideicons
      string destinationDir = SystemUtil.GetIconsRoot();
      // Any nonzero code from an extraction aborts startup with a CsException; icons and
      // overrideicons go to the icons root, while keys and docformat.xml go to the resources root.
      int errorCode = ResourceUnpacker.CopyFromArchive(jarName, destinationDir, new[] { "icons", "overrideicons" }, 7);
      if ( errorCode != 0 )
        throw new CsException("Error when unpacking resources. Error code: " + errorCode);

      //Extracts keys
      destinationDir = SystemUtil.GetResourcesRoot();
      errorCode = ResourceUnpacker.CopyFromArchive(jarName, destinationDir, "keys", 0);
      if ( errorCode != 0 )
        throw new CsException("Error when unpacking resources. Error code: " + errorCode);

      //Extract doc/docformat.xml
      jarName = plugins + "/plugins/com.rennetor.report_1.0.0.jar";
      errorCode = ResourceUnpacker.CopyFromArchive(jarName, destinationDir, "doc/docformat.xml", 0);
      if ( errorCode != 0 )
        throw new CsException("Error when unpacking resources. Error code: " + errorCode);
    }

    private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      // Every dispatcher exception is marked handled, so WPF does not terminate the application.
      e.Handled = true;

      if ( e.Exception is System.Runtime.InteropServices.COMException )
      {
        var ex = e.Exception as System.Runtime.InteropServices.COMException;
        // A COMException with this exact error code is dropped silently, with no dialog.
        if ( ex != null && ex.ErrorCode == -2147221040 )
          return;
      }

      if ( !_preventUnhandledExceptionErrorDialogs )
      {
        // The flag is set before the dialog is shown, so this dialog is the last one the handler
        // shows.
        if ( e.Exception is CsException && ( ( CsException )e.Exception ).ExitOnClose )
          _preventUnhandledExceptionErrorDialogs = true;

        ShowErrorDialog(e.Exception);
      }
    }

    public static void ShowErrorDialog(Exception exception)
    {
      // Also called when DesktopApplication is still null, e.g. for a failure during startup; then
      // the dialog has no main window and opens centered. Otherwise shortcuts are unblocked on
      // every window.
      ErrorDialog errorDialog = new ErrorDialog(exception);
      MainWindow mainWindow = null;

      if ( DesktopApplication != null )
      {
        foreach ( var window in DesktopApplication.WindowManager )
          window.BlockKeyboardShortcuts = false;

        mainWindow = DesktopApplication.WindowManager.GetTopMostWindow();
        errorDialog.MainWindow = mainWindow;
      }

      // When using created CadWindow reset the startuplocation to avoid the dialog being placed somewhere unexpected
      if ( mainWindow != null && mainWindow.MainView != null && mainWindow.MainView.GetOwner().IsVisible )
        errorDialog.Owner = mainWindow.MainView.GetOwner();
      else
        errorDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;

      // With a main view the dialog is shown through it and the view reactivated afterwards;
      // without one it opens as a plain modal window.
      if ( mainWindow != null && mainWindow.MainView != null )
      {
        mainWindow.MainView.ShowDialog(errorDialog);
        mainWindow.MainView.Activate();
      }
      else
        errorDialog.ShowDialog();
    }

    private void StartTestRunner(string[] args)
    {
      //Wait until the GUI is ready
      int msToWait = 0;
      // Polls the first window every 100 ms for up to 300000 ms, i.e. at most 3000 polls, and
      // throws if it is still blocked after that.
      int steps = 100;
      int timeout = 300000;
      IEnumerator<MainWindow> en = DesktopApplication.WindowManager.GetEnumerator();
      en.MoveNext();
      MainWindow main = en.Current;
      while ( main.IsBlocked() && msToWait < timeout )
      {
        Thread.Sleep(steps);
        msToWait += steps;
      }
      if ( msToWait >= timeout && main.IsBlocked() )
        throw new Exception("Timeout waiting for GUI to unblock");

      // TestCore.TestRunner is created with its parameterless constructor and RunTests(args, true)
      // invoked; an exception thrown inside RunTests arrives wrapped, is logged, and the process
      // exits with code 1.
      System.Reflection.Assembly assembly = SystemUtil.LoadFrom(SystemUtil.GetTestPath(), "TestCore");
      Type t = assembly.GetType("TestCore.TestRunner");
      object testRunner = Activator.CreateInstance(t);
      System.Reflection.MethodInfo methodInfo = t.GetMethod("RunTests");
      try
      {
        methodInfo.Invoke(testRunner, new object[] { args, true });
      }
      catch ( System.Reflection.TargetInvocationException e )
      {
        Logger.Log(e.StackTrace);
        Environment.Exit(1);
      }
    }

    private void DisplayHelp()
    {
      var window = new ShowHelpWindow();
      window.ShowDialog();
    }
    private void DisplayVersion()
    {
      var window = new ShowVersionWindow();
      window.ShowDialog();
    }

    private void Application_Exit(object sender, ExitEventArgs e)
    {
      // Whenever the application exits, the Java side is stopped as well.
      IxteTia.DesktopApplication.ExitJava();
    }
  }
}
