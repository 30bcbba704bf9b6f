/*
 * Holds the desktop client's application-wide state: the window store, the renderer event port,
 * the file manager and the current command manager. It also applies each CommandAnswer that
 * arrives back from the command side. The constructor builds the store with one initial window,
 * starts the text renderer and routes every renderer message through CommandManager. InitRenderer
 * picks a 3D renderer for a window and shows a dialog when its requirements are not met.
 * ApplyChanges works through one answer section by section: renderer events, URIs, clipboard text
 * and images, printing, accelerators, one-shot graphics callbacks, the documentation server and
 * widget data. Its replies go out through whatever CommandManager holds at that moment.
 */
using System.Windows;
using Rennetor.Communication;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rennetor.CommunicationUtil;
using System.Windows.Input;
using Rennetor.Util;
using System.Diagnostics;
using System.Windows.Interop;
using IxteTia.Util;
using IxteTia.TextRenderer;
using IxteTia.ControlsImpl;
using IxteTia.Bridge;
using CsCustom;
using Rennetor.Command;
using Rennetor.NData;


namespace IxteTia {
    public class DesktopApplication {
        // A list of "modes" for the windows:
        // MULTIPLE: This is the normal mode that allows multiple windows.
        // SINGLE_ONLY: This is a mode that allows only a single window and disabled
        // all buttons and menu-items that can spawn new windows
        // SINGLE_HIDDEN: This is a mode that allows only a single window and hides
        // all buttons and menu-items that can spawn new windows
        public ApplicationWindowMode WindowMode = ApplicationWindowMode.MULTIPLE;
        // An application wide store of Windows:
        public WindowManager WindowManager {
            get; private set;
        }
        /// <summary>
        /// Created in the constructor, this port receives every renderer event from ApplyChanges,
        /// and its listener forwards renderer messages to the topmost window via CommandManager.
        /// </summary>
        public RendererEventClientPort RendererEventClientPort {
            get; protected set;
        }

        public FileManager FileManager {
            get; protected set;
        }
        /// <summary>
        /// Starts as a NullBridgeCommandManager, so the field holds a manager object even before a
        /// real one is assigned.
        /// </summary>
        private IBridgeCommandManager cmdMgr = new NullBridgeCommandManager();
        public IBridgeCommandManager CommandManager {
            get {
                return this.cmdMgr;
            }
            // The new manager is pushed to FileManager and to the CadOperation of every window in
            // the store at this moment; windows added later are not touched by this setter.
            set {
                if (value == null) {
                    // Refusing null here means the getter never hands out null to the many callers
                    // that call Run on it directly.
                    throw new NullReferenceException("Command manager may not be null.");
                }
                this.cmdMgr = value;
                // FileManager is created in the constructor, so this assignment relies on
                // construction having finished.
                FileManager.CommandManager = value;
                foreach (MainWindow window in WindowManager) {
                    window.CadOperation.CommandManager = value;
                }
            }
        }

        /// <summary>
        /// The window store is created first, because the renderer listener looks up the topmost
        /// window in it whenever a message arrives.
        /// </summary>
        public DesktopApplication() {
            // Create a new Window Store, and add an Initial Window to it:
            WindowManager = new WindowManager();

            WindowManager.AddWindow(new MainWindow("MAINWINDOW", false) { Tag = "InitialWindow" }); //When we send messages to Java, we will want to give them the correct window tag, if they have one


            // Initialize text renderer
            CsTextRenderer.Init(SystemUtil.GetCsRoot());

            // Initialize graphics rendering related e.g. picture
            RendererEventClientPort = new RendererEventClientPort(this);
            // The renderer's messages go to the server.
            RendererEventClientPort.RendererMessageListeners += message =>
                CommandManager.Run(new RendererMessageCommand(WindowManager.GetTopMostWindow(), message));

            // The FileManager must exist before its ImageFileHandler is set, and the handler
            // receives this application instance.
            FileManager = new FileManager();

            FileManager.ImageFileHandler = new ImageFileHandler(this);
        }

        /// <summary>
        /// Builds a window from a server message, copying its WindowTag and XTag, and registers it
        /// in the store before its view is created and Init runs.
        /// </summary>
        public void NewWindow(NNewWindow nNewWindow, bool secondary, string windowType) {
            MainWindow window = new MainWindow(windowType, secondary) {
                Tag = nNewWindow.WindowTag,
                XTag = nNewWindow.XTag,
            };

            WindowManager.AddWindow(window);
            window.Init(MainWindowView.CreateMainWindowView(window, nNewWindow.ShareWithPrimary));
        }
        
        /// <summary>
        /// Closes in two passes: first every secondary window through CloseDesktopWindow, then
        /// every non-secondary window through ForceClose(false).
        /// </summary>
        public void CloseAllWindows() {
            IEnumerator<MainWindow> windowIterator = WindowManager.GetEnumerator();

            while (windowIterator.MoveNext()) {
                MainWindow mainWindow = windowIterator.Current;
                if (mainWindow.IsSecondary) {
                    mainWindow.MainView.CloseDesktopWindow();
                }
            }

            // A new enumerator is needed because the first one has already run to its end.
            windowIterator = WindowManager.GetEnumerator();

            while (windowIterator.MoveNext()) {
                MainWindow mainWindow = windowIterator.Current;
                if (!mainWindow.IsSecondary) {
                    mainWindow.MainView.ForceClose(false);
                }
            }
        }

        /// <summary>
        /// Configures the error log and the 3D canvas from system properties, then reports the
        /// canvas init status. It calls ErrorLog.init and Canvas3D.init on every call.
        /// </summary>
        internal void InitRenderer(MainWindow mainWindow) {
            // log file:
            string logflush = SystemUtil.GetProperty("cs.3dlogflush", "").ToLower();
            // Matching is case-insensitive through ToLower, so "YES", "True" and "1" all turn
            // flushing on; any other value, including the default "", leaves it off.
            bool flush = logflush.Equals("yes") || logflush.Equals("true") || logflush.Equals("1");
            ErrorLog.init(SystemUtil.GetProperty("cs.3dlogfile", ""), SystemUtil.GetProperty("cs.3dloglevel", ""), flush);

            // renderer to use:
            string rendType;
            // Force renderer for cad operations to be 3d
            if (mainWindow.MainView.IsCadWindowView()) {
                // CAD window views always get "ogl", whatever the properties or preferences say.
                rendType = "ogl";
            } else {
                // The property must equal "ogl", "dx9" or "sw" exactly, since there is no ToLower
                // here. A missing property or a value such as "OGL" falls back to the stored
                // renderer preference.
                rendType = SystemUtil.GetProperty("cs.3drend");
                if (rendType == null ||
                    (!rendType.Equals("ogl") && !rendType.Equals("dx9") && !rendType.Equals("sw"))) {
                    // fall back to registry:
                    RendererPreferences rend = RendererPreferences.GetRendererPreferences();
                    rendType = rend.Renderer;
                }
            }
            // Allow rendering with depthpeling at low depth buffer precision. Default 1 (yes)
            bool allowDepthpeling = !SystemUtil.GetProperty("cs.3ddepthpeeling", "1").ToLower().Equals("0");
            // Depth peeling stays allowed unless the property is exactly "0" after lowering. A
            // missing property defaults to "1", and a value like "off" also counts as allowed.
            Canvas3D.init(rendType, allowDepthpeling);

            // display a warning if any requirements are not fulfilled or fatal error if all renderers failed
            if (!Canvas3D.RendererInitStatus.isRendererRequirementsFulfilled()) {
                // build title of the warning depending on what went wrong
                string warningTitle = null;
                // Passed to the ErrorDialog, and set for every action except Warning and Nothing.
                bool quitOnOkay = false;
                // Warning shows a dialog and carries on. Restart shows a dialog and quits on OK.
                // RestartSW also changes the stored renderer. Nothing shows no dialog at all.
                switch (Canvas3D.RendererInitStatus.getMissingRequirementAction()) {
                    case cscontext3d.MissingRequirementAction.Warning:
                        warningTitle = FlLocale.getString("Problems_when_initializing_graphics_Tries_to_start_anyway");
                        break;
                    case cscontext3d.MissingRequirementAction.Restart:
                        warningTitle = FlLocale.getString("Could_not_initialize_3D_graphics");
                        quitOnOkay = true;
                        break;
                    case cscontext3d.MissingRequirementAction.RestartSW:
                        // If the failed renderer was "ogl" or "dx9", the stored preference becomes
                        // "sw" for the next start. If "sw" itself failed, no preference is changed
                        // and an internal-error title is shown instead.
                        if (rendType != "sw") {
                            // should always have sw and warned above
                            warningTitle = FlLocale.getString("Could_not_initialize_3D_graphics") + " " + FlLocale.getString("When_you_restart_software_rendering_will_be_used");
                            // Something went wrong with opengl or dx, fall back to sw
                            RendererPreferences.ChangeRenderer("sw");
                        } else {
                            warningTitle = FlLocale.getString("Internal_error_when_initializing_graphics");
                        }
                        quitOnOkay = true;
                        break;
                    // The title stays null, so the check below skips the dialog.
                    case cscontext3d.MissingRequirementAction.Nothing:
                        break;
                    // Any other action value is handled the same way as Restart.
                    default:
                        warningTitle = FlLocale.getString("Could_not_initialize_3D_graphics");
                        quitOnOkay = true;
                        break;
                }

                // A dialog appears only when a title was set. The list of missing requirements is
                // fetched only at this point.
                if (warningTitle != null) {
                    // lazy initialization to avoid Java calls during startup
                    string[] missingRequirements = Canvas3D.RendererInitStatus.getMissingRequirements();

                        // The dialog is centred on screen and shown modally, so InitRenderer does
                        // not return until it is closed.
                        ErrorDialog e = new ErrorDialog(warningTitle, missingRequirements, quitOnOkay) {
                            MainWindow = mainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterScreen
                        };
                        e.ShowDialog();
                }
            }
        }

        public delegate void GraphicsInitEventHandler();

        public delegate void GraphicsDisconnectEventHandler();

        /// <summary>
        /// Holds the combined handlers that run once when an answer reports GraphicsInitFinished.
        /// </summary>
        private GraphicsInitEventHandler graphicsInitHandlers;

        /// <summary>
        /// Subscription uses a compare-exchange loop. It reads the current list, builds the
        /// combined delegate, and stores it only if the field is still unchanged; otherwise it
        /// retries. Two subscribers racing from different threads therefore keep both handlers.
        /// </summary>
        public event GraphicsInitEventHandler GraphicsInitEventHandlers{
            add {
                GraphicsInitEventHandler oldHandler, knownHandler;
                do {
                    oldHandler = graphicsInitHandlers;
                    GraphicsInitEventHandler newHandler = (GraphicsInitEventHandler)Delegate.Combine(oldHandler, value);
                    knownHandler = System.Threading.Interlocked.CompareExchange(ref graphicsInitHandlers, newHandler, oldHandler);
                } while (knownHandler != oldHandler);
            }
            // Uses the same retry loop with Delegate.Remove; removing a handler that was never
            // added leaves the list as it was.
            remove {
                GraphicsInitEventHandler oldHandler, knownHandler;
                do {
                    oldHandler = graphicsInitHandlers;
                    GraphicsInitEventHandler newHandler = (GraphicsInitEventHandler)Delegate.Remove(oldHandler, value);
                    knownHandler = System.Threading.Interlocked.CompareExchange(ref graphicsInitHandlers, newHandler, oldHandler);
                } while (knownHandler != oldHandler);
            }
        }

        /// <summary>
        /// Holds the combined handlers that run once when an answer reports
        /// GraphicsDisconnectFinished.
        /// </summary>
        private GraphicsDisconnectEventHandler graphicsDisconnectHandlers;

        /// <summary>
        /// Uses the same compare-exchange subscription scheme as GraphicsInitEventHandlers.
        /// </summary>
        public event GraphicsDisconnectEventHandler GraphicsDisconnectEventHandlers{
            add {
                GraphicsDisconnectEventHandler oldHandler, knownHandler;
                do {
                    oldHandler = graphicsDisconnectHandlers;
                    GraphicsDisconnectEventHandler newHandler = (GraphicsDisconnectEventHandler)Delegate.Combine(oldHandler, value);
                    knownHandler = System.Threading.Interlocked.CompareExchange(ref graphicsDisconnectHandlers, newHandler, oldHandler);
                } while (knownHandler != oldHandler);
            }
            remove {
                GraphicsDisconnectEventHandler oldHandler, knownHandler;
                do {
                    oldHandler = graphicsDisconnectHandlers;
                    GraphicsDisconnectEventHandler newHandler = (GraphicsDisconnectEventHandler)Delegate.Remove(oldHandler, value);
                    knownHandler = System.Threading.Interlocked.CompareExchange(ref graphicsDisconnectHandlers, newHandler, oldHandler);
                } while (knownHandler != oldHandler);
            }
        }

        /// <summary>
        /// Applies one answer in a fixed order. An exception from any section skips the rest, but
        /// the finally block still runs.
        /// </summary>
        internal void ApplyChanges(CommandAnswer data) {
            // The timers measure the render, graphics-init and graphics-disconnect phases and are
            // written to the timer log in the finally block.
            TimerGroup timers = new TimerGroup("DesktopApplication.ApplyChanges");
            try {
            timers.Start("Render");
            // Graphics events
            foreach (NRendererEvent renderEvent in data.RendererEvents) {
                RendererEventClientPort.HandleEvent(renderEvent);
                renderEvent.Dispose();
            }

            timers.StopLast();

            // Web Info            
            if (data.WebInfo != null) {
                // File URIs are opened by their local path and all other schemes by their original
                // string. The first URI that fails throws, and any later URIs are not opened.
                foreach (string urlString in data.WebInfo.UriStrings) {
                    try {
                        Uri uri = new Uri(urlString);
                        string scheme = uri.Scheme;

                        if (uri.IsFile) {
                            Process.Start(uri.LocalPath);
                        } else if (scheme.Equals("http") || scheme.Equals("https")) {
                            Process.Start(uri.OriginalString);
                        } else {
                            Process.Start(uri.OriginalString);
                        }
                    } catch (Exception e) {
                        // The message is the key "Could_not_open_document_X#" followed by the
                        // failing URL, with the underlying error appended.
                        CsException exception = new CsException("Could_not_open_document_X#" + urlString);
                        exception.AppendMessage(e.Message);
                        throw exception;
                    }
                }
            }

            // Clipboard
            if (data.ClipBoardContent != null) {
                // When IsSet is true, the text is written to the clipboard, and null or empty text
                // clears it instead. Otherwise the clipboard is read and its text is sent back.
                if (data.ClipBoardContent.IsSet) {
                    try {
                        string text = data.ClipBoardContent.ClipBoardContentString;
                        if (text == null || text.Length == 0) {
                            Clipboard.Clear();
                        } else {
                            Clipboard.SetText(text);
                        }
                    } catch (ExternalException etitnore) {
                        // There is no significant way for the client to handle clipboard access failures
                    }
                } else {
                    // Defaults to "" so that a failed read still produces a reply; the finally
                    // block guarantees that ClipboardResponseCommand is always sent.
                    string text = "";
                    try {
                        try {
                            text = Clipboard.GetText();
                        } catch (Exception e) {
                            // There is no significant way for the client to handle clipboard access failures
                        }
                    } finally {
                        CommandManager.Run(new ClipboardResponseCommand(text));
                    }
                }
            }

            if (data.Print != null) {
                // Prints the image file at the given path and resolution.
                PrintUtil.Print(data.Print.ImagePath, data.Print.Resolution);
            }

            if (data.ClipboardImage != null) {
                // When IsSet is true, the image is loaded from an absolute path. Only
                // ExternalException is swallowed here, so a relative path makes the Uri
                // constructor throw out of ApplyChanges.
                if (data.ClipboardImage.IsSet) {
                    try {
                        System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage(new Uri(data.ClipboardImage.ImagePath, UriKind.Absolute));
                        Clipboard.SetImage(image);
                    } catch (ExternalException) {
                        // There is no significant way for the client to handle clipboard access failures
                    }
                } else {
                    // The reply defaults to no image and a null path; the finally block sends it
                    // whether or not reading succeeded.
                    bool hasImage = false;
                    string path = null;
                    try {
                        try {
                            if (Clipboard.ContainsImage()) {
                                // We store it as png to avoid lossy conversions
                                path = SystemUtil.GetTempFilePath(".png");
                                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
                                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream()){
                                        System.Windows.Media.Imaging.BitmapSource image = Clipboard.GetImage();

                                        // Convert to chunked MemoryStream since BmpBitmapDecoder() can not resolve images without DIB section
                                        System.Windows.Media.Imaging.PngBitmapEncoder chunkedEncoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                                        // The clipboard bitmap is first encoded as BMP into memory
                                        // and then decoded again as a frame before being written
                                        // to the temp file as PNG.
                                        System.Windows.Media.Imaging.BmpBitmapEncoder encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                                        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
                                        encoder.Save(memoryStream);
                                        // Save leaves the stream position at its end, so it is
                                        // rewound before BitmapFrame.Create reads it back.
                                        memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                                        chunkedEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(memoryStream));
                                        chunkedEncoder.Save(fileStream);
                                    }
                                }
                                // Set only after the PNG has been fully written, so any exception
                                // above leaves the reply reporting no image.
                                hasImage = true;
                            }
                        } catch (Exception ignore) {
                        }
                    } finally {
                        CommandManager.Run(new ClipboardImageResponseCommand(hasImage, path));
                    }
                }
            }


            // Applied only when a window with that DesktopTag exists and its view is a
            // MainWindowView; otherwise the section is ignored without error.
            if (data.OverrideKeyboardAccelerators != null) {
                if (WindowManager.HasWindow(data.OverrideKeyboardAccelerators.DesktopTag)) {
                    MainWindow window = WindowManager.GetWindow(data.OverrideKeyboardAccelerators.DesktopTag);
                    IxteTia.ControlsImpl.MainWindowView mWindow = window.MainView as IxteTia.ControlsImpl.MainWindowView;
                    if (mWindow != null) {
                        mWindow.SetOverrideKeyboardAccelerators(data.OverrideKeyboardAccelerators.OverrideKeystrokes, data.OverrideKeyboardAccelerators.WorksWhenBlockedKeystrokes, data.OverrideKeyboardAccelerators.ViewTag);
                    }
                }
            }

            // The flag must be the exact string "True". Handlers run once and are then cleared in
            // a finally block, even if one throws. Anything subscribed afterwards waits for the
            // next "True".
            if (data.GraphicsInitFinished == "True") {
                timers.Start("GraphicsInit");
                if (graphicsInitHandlers != null) {
                    try {
                        graphicsInitHandlers();
                    } finally {
                        graphicsInitHandlers = null;
                    }
                }
                timers.StopLast();
            }

            // This uses the same one-shot pattern as graphics init, applied to the disconnect
            // handlers.
            if (data.GraphicsDisconnectFinished == "True") {
                timers.Start("GraphicsDisconnected");
                if (graphicsDisconnectHandlers != null) {
                    try {
                        graphicsDisconnectHandlers();
                    } finally {
                        graphicsDisconnectHandlers = null;
                    }
                }
                timers.StopLast();
            }

            // Task timing data, when present, is added to TaskTimeManager.
            if (data.TimeInfo != null)
                TaskTimeManager.addTaskTimes(data.TimeInfo);

            // These are sent to the client as Commands and handled in executeCommand
            if (data.StartDocumentationServer == "True") {
                // A null result, or one starting with DOC_SERVER_PORT_MESSAGE, sends a null
                // alternative. Any other returned string is sent as is, so the reply carries it in
                // that slot.
                string exceptionStr = Rennetor.Util.TomcatLaunchUtil.StartDocumentationServer();
                // Send the actual port as a data answer only if the port has been changed
                // if the correct port was not available, send exceptions or null instead
                string altPortNumberStr = null;
                if (exceptionStr == null || exceptionStr.StartsWith(Rennetor.Util.TomcatLaunchUtil.DOC_SERVER_PORT_MESSAGE))
                    altPortNumberStr = null;
                else
                    altPortNumberStr = exceptionStr;

                // The reply always carries the local IP address and the configured documentation
                // port.
                CommandManager.Run(new DocumentationServerStartedCommand(SystemUtil.GetLocalIpAddress(), SystemUtil.GetDocPort(), altPortNumberStr));
            }
            // Stopping runs after a possible start in the same answer, so an answer with both
            // flags set ends with the server stopped.
            if (data.StopDocumentationServer == "True") {
                Rennetor.Util.TomcatLaunchUtil.StopDocumentationServer();
            }

            if (data.TestWebApplication != null) {
                // Starts the application server for the requested browser and application.
                WebServerManager.StartApplicationServer(data.TestWebApplication.Browser, data.TestWebApplication.Application);
            }

            if (data.WidgetDataRequest != null) {
                // The request is routed to the ViewManager of the window with the given
                // DesktopTag.
                this.WindowManager.GetWindow(data.WidgetDataRequest.DesktopTag).ViewManager.HandleWidgetDataRequest(data.WidgetDataRequest);
            }
            } finally {
                // The response is sent whenever SendResponse is "True", even if an earlier section
                // threw. The timer group is then stopped and logged.
                if(data.SendResponse == "True")
                    this.CommandManager.Run(new Rennetor.Command.ResponseCommand());
                timers.Stop();
                Rennetor.Util.TimerUtil.GetInstance().UpdateLog(timers, "\n");
            }
        }
        /// <summary>
        /// Static, and goes to BridgeCommandManager directly rather than to the instance's
        /// CommandManager.
        /// </summary>
        public static void ExitJava() {
			// Bridge must be active before calling CallExit. It also must be killed after calling CallExit(always buggy)
            BridgeCommandManager.ExitJava();
        }

    }
}
