/*
 * Hosts one desktop window of the client and applies the change batches that the Java server sends
 * to it. ApplyChanges is the entry point: it registers perspectives and updates progress, ribbon,
 * views, sections and widgets, then handles dialogs, window size and reconnection. In the default
 * perspective, view content is held in per-container dictionaries until a batch arrives in another
 * perspective. Modal dialogs that arrive while the GUI is blocked wait until Block(false) brings
 * the block count back to zero. The window also starts and initializes the server session, walks
 * nested controls to set focus, and passes progress to progress windows, widgets and listeners.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using Rennetor.Communication;
using Rennetor.Command;
using Rennetor.Logging;
using Rennetor.NData;
using MineLia;
using MineLia.Controls;
using IxteTia;
using IxteTia.Bridge;
using IxteTia.Controls;
using IxteTia.ControlsImpl;
using XPlayer = IxteTia.XFiles.XPlayer;
using IxteTia.XFiles;
using IxteTia.TextRenderer;
using Rennetor.Util;
using Rennetor.CommunicationUtil;

using CsCustom;
using Path=System.IO.Path;

namespace IxteTia
{
	/// <summary>
	/// Contains the main window and the dispatching for hosting the shared Java application model in the shared application.
	/// </summary>
	public class MainWindow
	{
		/// <summary>
		/// Sent with the graphics-init command that selects objects once the session has started.
		/// </summary>
		private string _tag;
		public string Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		private string _xtag;
		public string XTag
		{
			get
			{
				return _xtag;
			}
			set
			{
				_xtag = value;
			}
		}

		private string _windowType;

		public string WindowType
		{
			get
			{
				return _windowType;
			}
			set
			{
				_windowType = value;
			}
		}

		private bool _isSecondary;

		public bool IsSecondary
		{
			get
			{
				return _isSecondary;
			}
			private set
			{
				_isSecondary = value;
			}
		}

		private bool _blockKeyboardShortcuts = false;
		public bool BlockKeyboardShortcuts
		{
			get
			{
				return _blockKeyboardShortcuts;
			}
			set
			{
				_blockKeyboardShortcuts = value;
			}
		}

		public IMainWindowView MainView
		{
			get;
			protected set;
		}

		public bool FirstConnect
		{
			get;
			set;
		}

		/// <summary>
		/// Reads and writes the single command manager held by the desktop application, so
		/// replacing it from any window replaces it for every window.
		/// </summary>
		public IBridgeCommandManager CommandManager
		{
			get
			{
				return App.DesktopApplication.CommandManager;
			}
			set
			{
				App.DesktopApplication.CommandManager = value;
			}
		}

		public BridgeCommonDialogManager CommonDialogManager
		{
			get;
			protected set;
		}

		public BridgeDialogViewManager DialogViewManager
		{
			get;
			protected set;
		}

		public ViewManager ViewManager
		{
			get;
			protected set;
		}

		public IxteTia.Help.HelpManager HelpManager
		{
			get;
			private set;
		}

		public WidgetUpdateManager WidgetUpdateManager
		{
			get;
			protected set;
		}

		public ModelBuilder ModelBuilder
		{
			get;
			set;
		}

		public ICodeEditorModel CodeEditorModel
		{
			get;
			set;
		}

		public ProgressWindow ProgressWindow
		{
			get;
			private set;
		}

		public CadOperation CadOperation
		{
			get;
			protected set;
		}

		/// <summary>
		/// Created lazily: while the field is null, each read asks the ViewManager for a progress
		/// view, so the ViewManager must exist before anything reads this. Init sets it directly
		/// for CAD window views.
		/// </summary>
		private ProgressView _progressView;
		private ProgressView ProgressView
		{
			get
			{
				if (_progressView == null)
				{
					_progressView = this.ViewManager.GetProgressView();
				}
				return _progressView;
			}
			set
			{
				_progressView = value;
			}
		}

		/// <summary>
		/// Some widgets like text field or combo box need the mouse down/up information despite not having focus. Thus we set the last interacted text field before other widgets can reset it.
		/// </summary>
		public string LastTextFieldMouseDown
		{
			get;
			set;
		}
		public string LastTextFieldMouseUp
		{
			get;
			set;
		}

		/// <summary>
		/// Comes from the view, so it works only after Init has set MainView.
		/// </summary>
		public Dispatcher Dispatcher
		{
			get
			{
				return MainView.GetDispatcher();
			}
		}

		/// <summary>
		/// Listeners that ApplyChanges notifies of progress updates. Entries are added by
		/// AddCsProglevelListener and removed when their progress bar unloads. The set stays null
		/// until Init runs.
		/// </summary>
		public System.Collections.Generic.ISet<IProgressListener> ProgressListeners;

		/// <summary> UI control that has focus, needed for testing and help desk bug reporting. </summary>
		public Control focusControl;
		/// <summary>
		/// Set only while WaitForWidgetLoadingToBeDone pumps the dispatcher. While it is non-null,
		/// SetFocus and TriggerFocusLost do nothing, which keeps re-entrant calls made during that
		/// pumping from acting.
		/// </summary>
		private FrameworkElement controlAboutToGetFocus;

		/// <summary>
		/// Two delayed stages of blocking, both started by Block(true). After 300 ms the panels and
		/// blocking elements stop taking mouse input; after 1500 ms they are also disabled. A block
		/// that ends before a timer ticks changes nothing visible.
		/// </summary>
		private DispatcherTimer hitTestVisibleTimer;
		private DispatcherTimer disableTimer;

		/// <summary>
		/// Only records the window type and role. The view and all managers are created in Init,
		/// which must run before any other member is used.
		/// </summary>
		public MainWindow(string windowType, bool secondary)
		{
			WindowType = windowType;
			IsSecondary = secondary;
		}

		public void Init(IMainWindowView mainWindowView)
		{
			// The bridge gets its utilities before MainView is set. The ViewManager is built right
			// after, because the CAD branch below and the lazy ProgressView both depend on it.
			mainWindowView.ExternalBridge.SetDesktopUtils(new IxteTiaUtils(this));
			MainView = mainWindowView;
			this.ViewManager = new ViewManager(this);
			// For CAD window views, a progress panel is connected into the view named progress,
			// and its progress view replaces the lazy lookup.
			if (MainView.IsCadWindowView())
			{
				MainView.InitExternalBridge();
				var progressPanel = new ProgressPanel();
				MainView.GetView("progress").Connect(progressPanel.MainPanel);
				this.ProgressView = progressPanel.ProgressView;
			}
			// Catch focus
			focusControl = MainView.GetFocusControl();
			HelpManager = new IxteTia.Help.HelpManager(this);
			this.WidgetUpdateManager = new WidgetUpdateManager(this);

			CommonDialogManager = new BridgeCommonDialogManager(this);
			DialogViewManager = new BridgeDialogViewManager(this);

			prefsListener = new DesktopPreferencesListener(this);
			prefsListener.AddPreferenceListener();
			CadOperation = new CadOperation(MainView.GetStatusBar());
			ProgressListeners = new System.Collections.Generic.HashSet<IProgressListener>();
			// The first window to run Init becomes the XPlayer's main window; later windows leave
			// it unchanged.
			if (XPlayer.MainWindow == null)
			{
				XPlayer.MainWindow = this;
			}

			{
				hitTestVisibleTimer = new DispatcherTimer(DispatcherPriority.Normal);
				// First stage. If the GUI is still blocked when the timer ticks, panels and
				// blocking elements stop reacting to the mouse but keep their look. The timer
				// stops itself either way, so it ticks at most once per start.
				hitTestVisibleTimer.Tick += (s, e) =>
				{
					if (IsBlocked())
					{
						foreach (FrameworkElement panelElem in MainView.GetViewPanels())
						{
							WidgetUtil.SetBlocking(panelElem, false, false, true, true);
						}
						foreach (FrameworkElement element in MainView.GetBlockingElements())
						{
							element.IsHitTestVisible = false;
						}
						foreach (FrameworkElement element in MainView.GetBlockingRibbonElements())
						{
							element.IsHitTestVisible = false;
						}
					}
					hitTestVisibleTimer.Stop();
				};
				hitTestVisibleTimer.Interval = TimeSpan.FromMilliseconds(300);
			}

			{
				disableTimer = new DispatcherTimer(DispatcherPriority.Normal);
				// Second stage: disables the elements. For each ribbon element, the enabled state
				// from before this tick is stored in ribbonTabEnableMap, on its first record only,
				// so Block(false) can restore that state instead of simply enabling the element.
				disableTimer.Tick += (s, e) =>
				{
					if (IsBlocked())
					{
						foreach (FrameworkElement panelElem in MainView.GetViewPanels())
						{
							WidgetUtil.SetBlocking(panelElem, false, true, false, true);
						}
						foreach (FrameworkElement element in MainView.GetBlockingElements())
						{
							element.IsEnabled = false;
						}
						foreach (FrameworkElement element in MainView.GetBlockingRibbonElements())
						{
							var before = element.IsEnabled;
							element.IsEnabled = false;
							if (!ribbonTabEnableMap.ContainsKey(element))
							{
								ribbonTabEnableMap.Add(element, before);
							}
						}
					}
					disableTimer.Stop();
				};
				disableTimer.Interval = TimeSpan.FromMilliseconds(1500);
			}

			// Try to load CSCodeEditor
			try
			{
				// The editor assembly is looked for in the architecture-specific bin folder under
				// the GetCsRoot root. If the file is present, its CodeEditorModel type is created
				// with this window as the constructor argument. Any exception, such as a missing
				// type or a failed cast, is logged, and CodeEditorModel stays null.
				char pSep = System.IO.Path.DirectorySeparatorChar;
				string pPath = Rennetor.Util.SystemUtil.GetCsRoot() + pSep + "bin" + pSep + Rennetor.Util.SystemUtil.GetArch() + pSep;
				string fileName = "CsCodeEditor.dll";
				string file = pPath + pSep + fileName;

				if (System.IO.File.Exists(file))
				{
					var a = System.Reflection.Assembly.LoadFrom(file);
					var t = a.GetType("CsCodeEditor.CodeEditorModel");
					var c = (ICodeEditorModel)Activator.CreateInstance(t, this);
					CodeEditorModel = c;
				}
			}
			catch (Exception ex)
			{
				Logger.Log("Could not load CSCodeEditor: " + ex.Message);
			}
		}

		/// <summary>
		/// Counterpart to Init: removes the preference listener that Init registered and disposes
		/// the code editor if one was loaded.
		/// </summary>
		public void Dispose()
		{
			prefsListener.RemovePreferenceListener();

			if (CodeEditorModel != null)
			{
				CodeEditorModel.Dispose();
			}
		}

		/// <summary>
		/// blocked tells whether the GUI is blocked. blockCounter counts Block(true) calls not yet
		/// matched by a Block(false).
		/// </summary>
		private volatile bool blocked;

		private volatile int blockCounter;

		/// <summary>
		/// Per view container: views, and their sections, widgets and widget changes, held back in
		/// the default perspective until carryOutChangesOnHold replays them.
		/// </summary>
		private Dictionary<string, NView> viewsOnHold = new Dictionary<string, NView>();
		private Dictionary<string, List<NSectionAdded>> sectionAddedsOnHold = new Dictionary<string, List<NSectionAdded>>();
		private Dictionary<string, List<NWidgetAdded>> widgetAddedsOnHold = new Dictionary<string, List<NWidgetAdded>>();
		private Dictionary<string, List<NWidgetChange>> widgetChangesOnHold = new Dictionary<string, List<NWidgetChange>>();
		/// <summary>
		/// deadViews holds containers whose children were added, cleared or removed in the default
		/// perspective; later changes to them are dropped until replay. killedViews holds
		/// containers that had a removal in the current batch.
		/// </summary>
		private HashSet<string> deadViews = new HashSet<string>();
		private HashSet<string> killedViews = new HashSet<string>();
		/// <summary> Maps the ribbon elements disabled while the GUI is blocked to their enabled state from before the blocking. </summary>
		private Dictionary<FrameworkElement, bool> ribbonTabEnableMap = new Dictionary<FrameworkElement, bool>();

		public bool IsViewKilled(string viewContainer)
		{
			return killedViews.Contains(viewContainer);
		}

		public bool IsBlocked()
		{
			return blocked;
		}

		/// <summary>
		/// Counts nested blocks. Example: Block(true) twice gives a count of 2 and starts the
		/// timers once. The first Block(false) drops the count to 1 and changes nothing; the second
		/// drops it to 0 and restores the GUI. Block(false) at a count of 0 leaves the count at 0.
		/// </summary>
		public void Block(bool block)
		{
			var wasBlocked = blocked;
			if (!block)
			{
				if (blockCounter > 0)
				{
					blockCounter--;
				}
			}
			else
			{
				blockCounter++;
			}

			// Only the change into the blocked state starts the timers; further Block(true) calls
			// just raise the count.
			if (block && !wasBlocked)
			{
				blocked = true;
				if (!hitTestVisibleTimer.IsEnabled)
				{
					hitTestVisibleTimer.Start();
				}
				if (!disableTimer.IsEnabled)
				{
					disableTimer.Start();
				}
			}
			else if (!block)
			{
				// Unblocking stops pending timers so a late tick cannot disable elements. It then
				// re-enables panels and elements, whichever stage had run.
				if (wasBlocked && blockCounter == 0)
				{
					if (hitTestVisibleTimer.IsEnabled)
					{
						hitTestVisibleTimer.Stop();
					}
					if (disableTimer.IsEnabled)
					{
						disableTimer.Stop();
					}
					// Reset all blocked elements
					foreach (FrameworkElement panelElem in MainView.GetViewPanels())
					{
						WidgetUtil.SetBlocking(panelElem, true, true, true, true);
					}
					foreach (FrameworkElement element in MainView.GetBlockingElements())
					{
						if (!element.IsHitTestVisible)
						{
							element.IsHitTestVisible = true;
						}
						if (!element.IsEnabled)
						{
							element.IsEnabled = true;
						}
					}
					foreach (FrameworkElement element in MainView.GetBlockingRibbonElements())
					{
						if (!element.IsHitTestVisible)
						{
							element.IsHitTestVisible = true;
						}
						// Ribbon elements get back the enabled state recorded when they were
						// disabled, not simply true. Elements that were never recorded keep their
						// current state.
						if (ribbonTabEnableMap.ContainsKey(element))
						{
							var before = ribbonTabEnableMap[element];
							ribbonTabEnableMap.Remove(element);
							if (element.IsEnabled != before)
							{
								element.IsEnabled = before;
							}
						}
					}
					ribbonTabEnableMap.Clear();
					// blocked is cleared before the deferred changes run, because
					// runOrClearBlockedChanges replays them only when IsBlocked is false.
					blocked = false;
					runOrClearBlockedChanges();
				}
			}
		}

		/// <summary>
		/// Lets code that changes a ribbon element's enabled state during a block update the value
		/// that Block(false) will restore. Elements not in the map are ignored.
		/// </summary>
		public void UpdateRibbonTabEnableMap(FrameworkElement element, bool isEnabled)
		{
			if (ribbonTabEnableMap.ContainsKey(element))
			{
				ribbonTabEnableMap[element] = isEnabled;
			}
		}

		/// <summary>A list of WidgetChanges that are held back by widgetChangeOnHoldOrFilteredOrBlocked while the GUI is blocked. Once we unblock the GUI we need to run these changes.</summary>
		private List<NWidgetChange> blockedWidgetChanges = new List<NWidgetChange>();

		// This is the access point for receiving commands from Java. Called from the shared EVT.

		internal void ApplyChanges(NMainWindow nMainWindow)
		{
			// Each stage is timed, and the whole timer group is written to the log in the finally
			// block, even if a stage throws.
			var timer = new TimerGroup("MainWindow.ApplyChanges");
			try
			{
				// Registers a perspective definition for each perspective type the view does not
				// know yet; known types are kept unchanged.
				foreach (NPerspective nPerspective in nMainWindow.Perspectives)
				{
					if (!MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition.ContainsKey(PerspectiveUtil.String2Type(nPerspective.PerspectiveID)))
					{
						var perspective = PerspectiveFactory.createPerspectiveDefinition(nPerspective);
						MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition.Add(perspective.Type, perspective);
					}
				}

				if (MainView is MainWindowView)
				{	
					((MainWindowView)MainView).PerspectiveHandler.InitPerspectives(nMainWindow.Perspectives);
					
					// Update Headless
					foreach (NWidgetChange change in nMainWindow.WidgetChanges)
					{
						// Perspective changes that name the headless type update the application
						// perspective at once, before any other change of the batch is applied.
						if (change.GetChangeType() == NWidgetChange.ChangeType.PERSPECTIVE)
						{
							var type = PerspectiveUtil.String2Type(change.GetValue());
							switch (type)
							{
								case PerspectiveUtil.PerspectiveType.HEADLESS:
									((MainWindowView)MainView).PerspectiveHandler.UpdateApplicationPerspective(change.Perspective);
									break;
							}
						}
					}
				}

				if (nMainWindow.StatusBar != null && MainView.GetStatusBar() != null)
				{
					MainView.GetStatusBar().Update(NDataToExternalDataConverter.ToData(nMainWindow.StatusBar));
				}

				var prog = nMainWindow.Progress;
				// A batch that carries progress only updates progress. The ribbon, views,
				// sections, widgets, held changes, model builder, run action and CAD command below
				// are skipped for it. All progress updates are queued on the dispatcher rather
				// than run inline.
				if (prog != null)
				{
					if (ProgressView != null)
					{
						Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
						{
							ProgressView.Update(this, prog);
						}));
					}

					Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						UpdateProgressWindow(prog);
					}));

					// Each listener gets its own queued update, in the set's iteration order.
					foreach (IProgressListener progressListener in ProgressListeners)
					{
						Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
						{
							progressListener.ProgressUpdate(prog);
						}));
					}
				}
				else
				{
					if (nMainWindow.Ribbon != null)
					{
						// The ribbon is rebuilt only if the batch has tabs or forces a new ribbon;
						// an empty, unforced ribbon leaves the current one in place.
						if (nMainWindow.Ribbon.Tabs.Count > 0 || nMainWindow.Ribbon.ForceNewRibbon)
						{
							timer.Start("FillRibbon");
							MainView.FillRibbon(nMainWindow);
							timer.StopLast();
						}
					}

					// Cards are removed before views are shown and widgets are updated, using the
					// same change list that is filtered further down.
					timer.Start("RemoveCards");
					WidgetUpdateManager.RemoveCards(nMainWindow.WidgetChanges);
					timer.StopLast();

					foreach (NView view in nMainWindow.Views)
					{
						// Views held by viewOnHold are shown later by carryOutChangesOnHold. The
						// post-show command runs only for views shown now.
						if (viewOnHold(view))
						{
							continue;
						}
						timer.Start("ShowView");
						this.ViewManager.ShowView(view);
						if (view.RunPostShow)
						{
							CommandManager.Run(new ViewShownCommand(this, view.ViewTag));
						}
						timer.StopLast();
					}

					if (nMainWindow.SectionAdded != null)
					{
						// A section or widget added to a view on hold is queued under its
						// container instead of being added to a view that is not shown yet.
						if (!addSectionOnHold(nMainWindow.SectionAdded))
						{
							timer.Start("SectionAdded");
							this.ViewManager.AddSection(nMainWindow.SectionAdded);
							timer.StopLast();
						}
					}

					if (nMainWindow.WidgetAdded != null)
					{
						if (!addWidgetOnHold(nMainWindow.WidgetAdded))
						{
							timer.Start("AddWidget");
							this.ViewManager.AddWidget(nMainWindow.WidgetAdded);
							timer.StopLast();
						}
					}

					// Cleared before filtering, so killedViews reflects only the removals of this
					// batch while UpdateWidgets runs.
					killedViews.Clear();

					if (nMainWindow.WidgetChanges.Count > 0)
					{
						// Only changes that are not held, dropped or deferred reach UpdateWidgets.
						// The filter also records dead, killed and blocked views as it goes.
						var builder = new List<NWidgetChange>();
						foreach (NWidgetChange change in nMainWindow.WidgetChanges)
						{
							if (!widgetChangeOnHoldOrFilteredOrBlocked(change))
							{
								builder.Add(change);
							}
						}
						timer.Start("UpdateWidgets");
						WidgetUpdateManager.UpdateWidgets(builder);
						timer.StopLast();
					}

					// Runs after the batch's own changes, so held content is replayed in the first
					// batch that arrives outside the default perspective.
					carryOutChangesOnHold(timer);

					timer.Start("ModelBuilder");
					if (this.ModelBuilder != null)
					{
						this.ModelBuilder.ApplyChanges(nMainWindow);
					}
					timer.StopLast();

					if (nMainWindow.RunAction != null)
					{
						timer.Start("RunAction " + nMainWindow.RunAction.ActionTag);
						var runAction = new RunActionCommand(this, nMainWindow.RunAction.ActionTag, null, null, null, null, true, null, false);
						// LastRenderTime is sent in seconds: a last render time of 250 ms becomes
						// 0.25.
						runAction.AddParameter("LastRenderTime", 0.001 * Canvas3D.LastRenderTimeMs);
						CommandManager.Run(runAction);
						timer.StopLast();
					}

					if (nMainWindow.CadAddinData != null && nMainWindow.CadAddinData.Command != null)
					{
						MainView.ExternalBridge.HandleServerCommand(nMainWindow.CadAddinData.Command, nMainWindow.CadAddinData.Parameters, nMainWindow.CadAddinData.IntMatrix.ToArray());
					}
				}

				{
					// Reached for progress and non-progress batches alike. The value
					// RUNAPPLICATION starts a test run. Any other value opens a secondary window
					// of that type, with the open views read from that type's preferences file.
					if (nMainWindow.NewWindowType != null)
					{
						if (nMainWindow.NewWindowType.Equals("RUNAPPLICATION"))
						{
							CommandManager.Run(new TestRunApplicationCommand(this));
						}
						else
						{
							CommandManager.Run(new NewSecondaryWindowCommand(this, nMainWindow.NewWindowType, PerspectiveHandler.GetOpenViews(PerspectiveHandler.GetDesktopPrefsFile(nMainWindow.NewWindowType))));
						}
					}
				}

				if (nMainWindow.DialogContent != null)
				{
					timer.Start("DialogContent");
					// The dialog view window is created now, but its handling, like that of common
					// dialogs, is queued on the dispatcher.
					if (nMainWindow.DialogContent.IsDialogView())
					{
						var dialogView = DialogViewManager.CreateDialogViewWindow(nMainWindow.DialogContent.DialogView.View);
						Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
						{
							DialogViewManager.HandleClientDialog(dialogView, nMainWindow.DialogContent, nMainWindow.WidgetChanges);
						}));
					}
					else
					{
						Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
						{
							CommonDialogManager.HandleClientDialog(null, nMainWindow.DialogContent, null);
						}));
					}
					timer.StopLast();
				}

				if (nMainWindow.HelpInfo != null)
				{
					HelpManager.GetContextHelp(nMainWindow.HelpInfo.RefreshOnly, false, "", nMainWindow.HelpInfo.SynchWithHelpInThisWindow);
				}

				// Maximize passes -1 for both sizes. If the batch also gives a non-negative width
				// and height, the normal-state size call below runs last.
				if (nMainWindow.Maximize)
				{
					MainView.SetWindowStateAndSize(WindowState.Maximized, -1, -1, true);
				}

				if (nMainWindow.Width >= 0 && nMainWindow.Height >= 0)
				{
					MainView.SetWindowStateAndSize(WindowState.Normal, nMainWindow.Width, nMainWindow.Height, nMainWindow.ExactSize);
				}

				if (nMainWindow.NewModel)
				{
					CommandManager.Run(new ModelReplacedCommand(this));
				}

				if (nMainWindow.DisconnectInfo != null)
				{
					// oldMgr keeps the current manager so the code can tell afterwards whether a
					// new one was connected.
					var oldMgr = CommandManager;
					// In a single process, the connect window is shown from the dispatcher with
					// connect, close-Java and initialize operations. If the dialog leaves a null
					// manager, the old one is put back and the abort command runs. If a different
					// manager was connected and the disconnect info names a model, that model is
					// opened.
					if (CommandManager.SingleProcess)
					{
						Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
						{
							ConnectToServer(new IConnectWindowApplyOperation[] { new ConnectApplyOperation(), new CloseJavaApplyOperation(CommandManager, new InitializeApplyOperation(nMainWindow.DisconnectInfo, App.DesktopApplication.WindowMode == ApplicationWindowMode.SINGLE)) }, new AbortedConnectCommand(nMainWindow.DisconnectInfo));
							if (CommandManager.IsNull())
							{
								CommandManager = oldMgr;
								CommandManager.Run(new AbortedConnectCommand(nMainWindow.DisconnectInfo));
							}
							else if (nMainWindow.DisconnectInfo.ModelPath != "" && CommandManager != oldMgr)
							{
								CommandManager.Run(new OpenModelCommand(this, nMainWindow.DisconnectInfo.ModelPath, true));
							}
						}));
					}
					else
					{
						// Otherwise a handler is registered before the dispose and disconnect
						// commands are sent. When the graphics disconnect, it exits and closes the
						// old manager, removes temporary files and starts Java again with the
						// disconnect info.
						DesktopApplication.GraphicsDisconnectEventHandler disconnHandler = () =>
						{
							oldMgr.RunAndWait(new ExitCommand());
							oldMgr.Close();
							App.DesktopApplication.FileManager.RemoveTemporaryFiles();
							StartJava(false, false, nMainWindow.DisconnectInfo, oldMgr);
						};

						App.DesktopApplication.GraphicsDisconnectEventHandlers += disconnHandler;
						oldMgr.Run(new DisposeCommand());
						oldMgr.Run(new IxteTia.Bridge.DisconnectGraphicsCommand());
					}
				}
			}
			finally
			{
				timer.Stop();
				TimerUtil.GetInstance().UpdateLog(timer, "\n");
			}
		}

		/// <summary>
		/// Views which are part of the default perspective (the Model Builder view) are held back until carryOutChangesOnHold shows them.
		/// The fullwindow, settings, properties and the help views are shown no matter what.
		/// </summary>
		private bool viewOnHold(NView view)
		{
			// Returns true, after storing the view, only in the default perspective and only for
			// containers other than the four named here. A newer view for a container already on
			// hold replaces the old one and discards its held sections, widgets and changes. This
			// also keeps the dictionary Add from failing on a duplicate key.
			if (this.MainView.GetPerspective() == PerspectiveUtil.PerspectiveType.DEFAULT)
			{
				if (!"fullwindow".Equals(view.ViewContainer) && !"helpview".Equals(view.ViewContainer) && !"settings".Equals(view.ViewContainer) && !"properties".Equals(view.ViewContainer))
				{
					if (viewsOnHold.ContainsKey(view.ViewContainer))
					{
						viewsOnHold.Remove(view.ViewContainer);
						sectionAddedsOnHold.Remove(view.ViewContainer);
						widgetAddedsOnHold.Remove(view.ViewContainer);
						widgetChangesOnHold.Remove(view.ViewContainer);
					}
					viewsOnHold.Add(view.ViewContainer, view);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Queues the section under its container and returns true when that view is on hold.
		/// Otherwise it returns false, and the caller adds the section now. Lists are created on
		/// first use for each container.
		/// </summary>
		private bool addSectionOnHold(NSectionAdded sectionAdded)
		{
			if (viewsOnHold.ContainsKey(sectionAdded.ViewContainer))
			{
				if (!sectionAddedsOnHold.ContainsKey(sectionAdded.ViewContainer))
				{
					sectionAddedsOnHold.Add(sectionAdded.ViewContainer, new List<NSectionAdded>());
				}
				sectionAddedsOnHold[sectionAdded.ViewContainer].Add(sectionAdded);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same rule as addSectionOnHold, applied to added widgets.
		/// </summary>
		private bool addWidgetOnHold(NWidgetAdded widgetAdded)
		{
			if (viewsOnHold.ContainsKey(widgetAdded.ViewContainer))
			{
				if (!widgetAddedsOnHold.ContainsKey(widgetAdded.ViewContainer))
				{
					widgetAddedsOnHold.Add(widgetAdded.ViewContainer, new List<NWidgetAdded>());
				}
				widgetAddedsOnHold[widgetAdded.ViewContainer].Add(widgetAdded);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does nothing in the default perspective, so held content builds up there. Otherwise it
		/// replays each container from the union of held views and dead views: first the view, then
		/// its sections, then its widgets, then its held changes, so each step finds what the step
		/// before created.
		/// </summary>
		private void carryOutChangesOnHold(TimerGroup timer)
		{
			if (this.MainView.GetPerspective() != PerspectiveUtil.PerspectiveType.DEFAULT)
			{
				var viewContainers = new HashSet<string>();
				foreach (string viewContainerOnHold in viewsOnHold.Keys)
				{
					viewContainers.Add(viewContainerOnHold);
				}
				foreach (string deadView in deadViews)
				{
					viewContainers.Add(deadView);
				}
				// Dead views are forgotten before replay, so changes that come after are no longer
				// dropped.
				deadViews.Clear();
				try
				{
					foreach (string viewContainer in viewContainers)
					{
						if (viewsOnHold.ContainsKey(viewContainer))
						{
							timer.Start("ShowView");
							this.ViewManager.ShowView(viewsOnHold[viewContainer]);
							timer.StopLast();
						}
						if (sectionAddedsOnHold.ContainsKey(viewContainer))
						{
							foreach (NSectionAdded sectionAdded in sectionAddedsOnHold[viewContainer])
							{
								timer.Start("SectionAdded");
								this.ViewManager.AddSection(sectionAdded);
								timer.StopLast();
							}
						}
						if (widgetAddedsOnHold.ContainsKey(viewContainer))
						{
							foreach (NWidgetAdded widgetAdded in widgetAddedsOnHold[viewContainer])
							{
								timer.Start("WidgetAdded");
								this.ViewManager.AddWidget(widgetAdded);
								timer.StopLast();
							}
						}
						if (widgetChangesOnHold.ContainsKey(viewContainer))
						{
							timer.Start("UpdateWidgets");
							WidgetUpdateManager.UpdateWidgets(widgetChangesOnHold[viewContainer]);
							timer.StopLast();
						}
					}
				}
				finally
				{
					// All holds are cleared even if a replay step throws, so a failing container
					// is not replayed again in the next batch.
					viewsOnHold.Clear();
					sectionAddedsOnHold.Clear();
					widgetAddedsOnHold.Clear();
					widgetChangesOnHold.Clear();
				}
			}
		}

		/// <summary>
		/// Inspects whether the change must be held back. In the default perspective, changes that add, clear or remove
		/// children of a view (outside the fullwindow, settings, properties, help, documentation and dialog containers) mark
		/// the view as dead, and the change is kept until carryOutChangesOnHold runs. Changes for dead views are dropped,
		/// modal dialogs are deferred while the GUI is blocked, and changes for views on hold are kept for later.
		/// </summary>
		/// <param name="widgetChange"></param>
		/// <returns>True if the change must not be run now.</returns>
		private bool widgetChangeOnHoldOrFilteredOrBlocked(NWidgetChange widgetChange)
		{
			// tryGetNewState is true only for view-type changes made in the default perspective
			// outside the fullwindow, settings, properties, help, documentation and dialog
			// containers.
			var tryGetNewState = (NWidgetChange.WidgetType.VIEW.Equals(widgetChange.GetWidgetType()) && this.MainView.GetPerspective() == PerspectiveUtil.PerspectiveType.DEFAULT
				&& !"fullwindow".Equals(widgetChange.ViewContainer) && !"settings".Equals(widgetChange.ViewContainer) && !"properties".Equals(widgetChange.ViewContainer)
				&& !"helpview".Equals(widgetChange.ViewContainer) && !"documentationview".Equals(widgetChange.ViewContainer) && !this.ViewManager.IsDialogContainer(widgetChange.ViewContainer));
			bool deadViewMakingChange;
			if (tryGetNewState && (
				NWidgetChange.ChangeType.ADD_CHILDREN.Equals(widgetChange.GetChangeType()) ||
				NWidgetChange.ChangeType.CLEAR_CHILDREN.Equals(widgetChange.GetChangeType()) ||
				NWidgetChange.ChangeType.REMOVE_CHILD.Equals(widgetChange.GetChangeType()) ||
				NWidgetChange.ChangeType.REMOVE_ALL.Equals(widgetChange.GetChangeType())))
			{
				deadViewMakingChange = true;
			}
			else
			{
				deadViewMakingChange = false;
			}
			// Example: in the default perspective, a CLEAR_CHILDREN change for container A marks A
			// dead and is held. A later value change for A is dropped, not held. When a batch
			// arrives in another perspective, carryOutChangesOnHold replays the held
			// CLEAR_CHILDREN for A and stops treating A as dead.
			if (deadViewMakingChange)
			{
				deadViews.Add(widgetChange.ViewContainer);
			}
			else
			{
				// Test suite hack
				if (deadViews.Contains(widgetChange.ViewContainer))
				{
					return true;
				}

				// A modal show while blocked goes into blockedWidgetChanges, not into the per-view
				// holds. runOrClearBlockedChanges replays it once Block(false) ends the block.
				if (NWidgetChange.ChangeType.SHOW_MODAL.Equals(widgetChange.GetChangeType()) && IsBlocked())
				{
					blockedWidgetChanges.Add(widgetChange);
					return true;
				}
				if (NWidgetChange.WidgetType.VIEW == widgetChange.GetWidgetType())
				{
					// Removals of view widgets that did not make the view dead mark it as killed,
					// which IsViewKilled reports.
					if (NWidgetChange.ChangeType.REMOVE_ALL.Equals(widgetChange.GetChangeType()) || NWidgetChange.ChangeType.REMOVE_CHILD.Equals(widgetChange.GetChangeType()))
					{
						killedViews.Add(widgetChange.ViewContainer);
					}
				}
			}

			// Dead-making changes and changes for views on hold are kept under their container;
			// lists are created on first use.
			if (deadViewMakingChange || viewsOnHold.ContainsKey(widgetChange.ViewContainer))
			{
				if (!widgetChangesOnHold.ContainsKey(widgetChange.ViewContainer))
				{
					widgetChangesOnHold.Add(widgetChange.ViewContainer, new List<NWidgetChange>());
				}
				widgetChangesOnHold[widgetChange.ViewContainer].Add(widgetChange);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Copies and clears the list before updating. Changes deferred again during the update
		/// stay for the next unblock instead of being lost or altering the list being passed on.
		/// </summary>
		private void runOrClearBlockedChanges()
		{
			if (blockedWidgetChanges.Count > 0 && !IsBlocked())
			{
				var changes = new List<NWidgetChange>(blockedWidgetChanges);
				blockedWidgetChanges.Clear();
				WidgetUpdateManager.UpdateWidgets(changes);
			}
		}

		/// <summary>
		/// Branches on the target. The two progress-window targets share one ProgressWindow, the
		/// progress widget target writes into controls of a view, and any other target closes a
		/// window that is not a PROGRESS_WINDOW.
		/// </summary>
		private void UpdateProgressWindow(NProgressInfo info)
		{
			if (info.ProgressTarget() == ProgressTarget.USER_PROGRESS_WINDOW || info.ProgressTarget() == ProgressTarget.PROGRESS_WINDOW)
			{
				if (this.ProgressWindow != null)
				{
					// A window showing the other window target, or a full close request, is closed
					// first, with AllowClose raised before Close. A new window for the new target
					// may then be created below.
					if (this.ProgressWindow.CurrentTarget != info.ProgressTarget() || info.FullCloseUserProgress)
					{
						if (ProgressWindow != null)
						{
							ProgressWindow.AllowClose = true;
							ProgressWindow.Close();
							ProgressWindow = null;
						}
					}
				}

				if (!info.FullCloseUserProgress)
				{
					var cancelVisible = info.CancelEnabled && info.CancelVisible;

					if (ProgressWindow == null)
					{
						ProgressWindow = new ProgressWindow(this);
						ProgressWindow.Title = info.WindowTitle;
						ProgressWindow.Owner = MainView.GetOwner();
						ProgressWindow.Message.Content = info.Message;
						// A negative Work means unknown progress: the bar becomes indeterminate
						// and its value is left unchanged.
						ProgressWindow.Progress.IsIndeterminate = (info.Work < 0);
						if (info.Work >= 0)
						{
							ProgressWindow.Progress.Value = info.Work;
						}
						ProgressWindow.Cancel.Visibility = cancelVisible ? Visibility.Visible : Visibility.Collapsed;
						ProgressWindow.Cancel.Content = info.CancelTooltip;
						ProgressWindow.CurrentTarget = info.ProgressTarget();
						if (info.ProgressTarget() == ProgressTarget.PROGRESS_WINDOW)
						{
							var detailLevelsEnabled = info.DetailLevelEnabled;
							// Counts the leading true entries of DetailLevelEnabled and stops at
							// the first false. Example: true, true, false, true gives 2; null or
							// an empty array gives 0.
							int cctr = 0;
							for (; detailLevelsEnabled != null && cctr < detailLevelsEnabled.Length && detailLevelsEnabled[cctr]; cctr++)
							{
							}
							ProgressWindow.SetShownRennetorProgressLevels(cctr); // Combines cancel(already set) with whatever we find.
							// The progress window is shown modeless; the user progress window is
							// shown through MainView.ShowDialog instead.
							ProgressWindow.Show();
						}
						else
						{
							MainView.ShowDialog(ProgressWindow);
						}
					}
					else
					{
						{
							if (info.ProgressTarget() == ProgressTarget.PROGRESS_WINDOW)
							{
								ProgressWindow.Progress.IsIndeterminate = (info.Work < 0);
								if (info.Work >= 0)
								{
									ProgressWindow.Progress.Value = info.Work;
								}
								var detailLevelsEnabled = info.DetailLevelEnabled;
								int dctr = 0;
								for (; detailLevelsEnabled != null && dctr < detailLevelsEnabled.Length && detailLevelsEnabled[dctr]; dctr++)
								{
								}
								ProgressWindow.SetShownRennetorProgressLevels(dctr); // Combines cancel(already set) with whatever we find.
							}
							else
							{
								// For the user progress window, a negative Work hides the bar
								// instead of making it indeterminate; the value is still assigned.
								ProgressWindow.Progress.Visibility = info.Work < 0 ? Visibility.Hidden : Visibility.Visible; // Hides the progress bar.
								ProgressWindow.Progress.Value = info.Work;
							}
							ProgressWindow.Message.Content = info.Message;
							ProgressWindow.Cancel.Visibility = cancelVisible ? Visibility.Visible : Visibility.Collapsed;
							ProgressWindow.Cancel.Content = info.CancelTooltip;
						}
					}
				}
			}
			else if (info.ProgressTarget() == ProgressTarget.PROGRESS_WIDGET)
			{
				// The control named by PWPathTag in PWViewContainer gets Work as its value if it
				// is a ProgressBar or derives from one.
				var p = this.ViewManager.GetLogicalControl(info.PWPathTag, info.PWViewContainer);
				var progressBar = p as ProgressBar; // Any WPF object derived from ProgressBar
				if (progressBar != null)
				{
					progressBar.Value = info.Work;
				}
				// The message is written only when there is exactly one detail header, which is
				// then used as the tag of a TextBlock in the same container.
				if (info.Message != null && info.DetailHeaders != null && info.DetailHeaders.Length == 1)
				{
					var l = this.ViewManager.GetLogicalControl(info.DetailHeaders[0], info.PWViewContainer);
					var progressMessageTextBlock = l as TextBlock;
					if (progressMessageTextBlock != null)
					{
						progressMessageTextBlock.Text = info.Message;
					}
				}
			}
			else
			{
				// Any other target closes a user progress window but leaves an open
				// PROGRESS_WINDOW in place.
				if (this.ProgressWindow != null && this.ProgressWindow.CurrentTarget != ProgressTarget.PROGRESS_WINDOW)
				{
					ProgressWindow.AllowClose = true;
					ProgressWindow.Close();
					ProgressWindow = null;
				}
			}
		}

		/// <summary>
		/// Closes the views whose names start with application_editor_view. InitializeSession calls
		/// this on every window before it initializes.
		/// </summary>
		public void PrepareConnectToServer()
		{
			foreach (IDesktopView desktopView in MainView.GetViewsStartingWith("application_editor_view"))
			{
				MainView.CloseView(desktopView.GetViewContainerTag());
			}
		}

		public void StartJava(bool debug, bool devPlugins)
		{
			StartJava(debug, devPlugins, null, null);
		}

		/// <summary>
		/// The new manager replaces the shared one for all windows. Host and Port are set to null
		/// before ConnectCommand runs synchronously.
		/// </summary>
		public void StartJava(bool debug, bool devPlugins, NDisconnectInfo disconnectInfo, IBridgeCommandManager oldMgr)
		{
			CommandManager = new JavaBridgeCommandManager(
				new ICommandAnswerHandler[] { new DesktopAnswerHandler(App.DesktopApplication), 
											  new CommonCommandAnswerHandler(App.DesktopApplication.FileManager, CadOperation) },
				new DesktopBlocker(App.DesktopApplication),
				new DesktopCommunicationErrorHandler(this),
				debug,
				devPlugins
				);
			CommandManager.Host = null;
			CommandManager.Port = null;
			CommandManager.RunAndWait(new ConnectCommand());

			// With both cs.cluster and cs.clusterexit set to on, the session is not initialized
			// after connecting.
			if (SystemUtil.GetProperty("cs.cluster") == "on" && SystemUtil.GetProperty("cs.clusterexit") == "on")
			{
				return;
			}

			InitializeSession(disconnectInfo, oldMgr, true, null);
		}

		/// <summary>
		/// Initializes the server session of a connected command manager: system properties,
		/// preferences, then graphics, windows and perspectives once the graphics are up.
		/// </summary>
		public void InitializeSession(NDisconnectInfo disconnectInfo, IBridgeCommandManager oldMgr, bool singleProcess, bool? singleDesktop)
		{
			// Order matters. Windows are prepared, then system properties and preferences are sent
			// and waited for, then the graphics-init handler is registered. CONNECTED_AND_ACTIVE
			// is sent only after that, so the handler is registered before that command goes out.
			foreach (MainWindow mainWindow in App.DesktopApplication.WindowManager)
			{
				mainWindow.PrepareConnectToServer();
			}

			CommandManager.RunAndWait(new InitializeSystemPropertiesCommand());
			CommandManager.RunAndWait(new InitializePreferencesCommand());

			App.DesktopApplication.GraphicsInitEventHandlers += () =>
			{
				// Inside the handler, system font names are sent first. The answer to
				// InitializeCommand supplies the object to select after graphics init, and that
				// selection is sent with this window's Tag.
				CommandManager.RunAndWait(new InitializeGraphicsCommand(InitializeGraphicsCommand.GraphicsInitPhase.SENT_SYSTEM_FONTS, CsTextRenderer.GetAllFontFamilyNames(), null, null, false));
				var initialize = new InitializeCommand(singleProcess, singleDesktop, new string[0], new string[0], disconnectInfo);

				var answer = CommandManager.RunAndWait(initialize);
				CommandManager.RunAndWait(new InitializeGraphicsCommand(InitializeGraphicsCommand.GraphicsInitPhase.READY_TO_SELECT_OBJECTS_AFTER_GRAPHICS_INIT, null, answer.ObjectToSelectAfterGraphicsInit, Tag, false));

				// A reconnect with a new manager opens the model from the disconnect info, or
				// resends the perspectives if the path is empty. Otherwise FirstConnect is true
				// only during PostApplicationStartup and only without disconnect info, and the
				// finally block resets it even if startup throws.
				if (disconnectInfo != null && CommandManager != oldMgr)
				{
					if (disconnectInfo.ModelPath != "")
					{
						CommandManager.Run(new OpenModelCommand(this, disconnectInfo.ModelPath, false));
					}
					else
					{
						CommandManager.RunAndWait(new PerspectiveCommand(this, MainView.GetPerspective().ToString(), MainView.GetLastPerspective().ToString()));
					}
				}
				else
				{
					FirstConnect = disconnectInfo == null;
					try
					{
						MainView.PostApplicationStartup(false, initialize.MainDesktopVisible);
					}
					finally
					{
						FirstConnect = false;
					}
					CommandManager.RunAndWait(new PerspectiveCommand(this, MainView.GetPerspective().ToString(), MainView.GetLastPerspective().ToString()));
				}

				// This trick makes the test suite start with models which we have put that particular
				// cs.open code in, namely the ModelForTests.m
				var openModelFromCsOpenArg = SystemUtil.GetProperty("cs.open");
				// The cs.open model is opened only when cs.client is off or unset. The property is
				// then cleared so later session initializations do not open it again.
				if (openModelFromCsOpenArg != null && SystemUtil.GetProperty("cs.client", "off").Equals("off"))
				{
					CommandManager.Run(new OpenModelCommand(this, openModelFromCsOpenArg, false));
					SystemUtil.ClearProperty("cs.open");
				}

				// Help views already showing in any window are refreshed for the new session.
				foreach (MainWindow mainWindow in App.DesktopApplication.WindowManager)
				{
					if (mainWindow.HelpManager.IsShowingHelpView)
					{
						CommandManager.Run(new RefreshHelpCommand(mainWindow));
					}
				}
			};

			CommandManager.RunAndWait(new InitializeGraphicsCommand(InitializeGraphicsCommand.GraphicsInitPhase.CONNECTED_AND_ACTIVE, null, null, null, false));
		}

		/// <summary>
		/// Both overloads show the connect window modally, owned by the view's owner and linked to
		/// this window.
		/// </summary>
		public void ConnectToServer()
		{
			var connect = new ConnectWindow();
			connect.Owner = MainView.GetOwner();
			connect.MainWindow = this;
			MainView.ShowDialog(connect);
		}

		public void ConnectToServer(IConnectWindowApplyOperation[] applyOperations, AbortedConnectCommand abortConnectCommand)
		{
			var connect = new ConnectWindow(applyOperations, abortConnectCommand);
			connect.Owner = MainView.GetOwner();
			connect.MainWindow = this;
			MainView.ShowDialog(connect);
		}

		/// <summary>
		/// True only while FirstConnect is set during startup and no cs.open model is requested.
		/// </summary>
		public bool AllowInitialModelWizard()
		{
			return SystemUtil.GetProperty("cs.open") == null && FirstConnect;
		}

		public void RevertToFactorySettings()
		{
			// Names containing a dot are deleted as files, the others as directories with their
			// contents. Any failure is ignored so the remaining entries are still tried. The
			// static flag then blocks settings saving.
			string[] prefsNames = { "mainwindow.xml", "formeditor.xml", "methodeditor.xml", "rennetor.prefs", "workspace" };
			foreach (string p in prefsNames)
			{
				try
				{
					var path = SystemUtil.getSettingsDirName() + "\\" + p;
					if (p.Contains("."))
						System.IO.File.Delete(path);
					else
						System.IO.Directory.Delete(path, true);
				}
				catch (Exception)
				{
				}
			}
			blockSettingsSave = true;
		}

		/// <summary>
		/// Static, and set only by RevertToFactorySettings in this class, so once any window
		/// reverts, BlockSettingsSave reports true for every window.
		/// </summary>
		private static bool blockSettingsSave;

		public static bool BlockSettingsSave
		{
			get { return blockSettingsSave; }
		}


		private DesktopPreferencesListener prefsListener;

		/// <summary>
		/// Returns the live set, not a copy.
		/// </summary>
		public HashSet<string> GetDeadViews()
		{
			return deadViews;
		}

		internal void SetPerspective(PerspectiveUtil.PerspectiveType? perspectiveType)
		{
			MainView.SetPerspective(perspectiveType);
		}

		public void EnterFullWindowMode()
		{
			MainView.EnterFullWindowMode();
		}

		public void LeaveFullWindowMode(PerspectiveUtil.PerspectiveType? newPerspective)
		{
			MainView.LeaveFullWindowMode(newPerspective);
		}

		/// <summary>
		/// Makes the control focusable only for the focus call and restores its Focusable value in
		/// the finally block. Returns false without trying when the owner window is not loaded.
		/// </summary>
		public bool ForceFocus(FrameworkElement control)
		{
			if (!MainView.GetOwner().IsLoaded)
			{
				return false;
			}
			var focusable = control.Focusable;
			bool result;
			try
			{
				control.Focusable = true;
				result = doSetFocus(control);
			}
			finally
			{
				control.Focusable = focusable;
			}
			return result;
		}

		/// <summary>
		/// Tries a strict pass first and a generous pass only if that fails. The passes differ only
		/// for ScrollViewers: in the generous pass, the ScrollViewer itself may take focus when
		/// nothing in its content did.
		/// </summary>
		public bool SetFocus(FrameworkElement control)
		{
			if (!MainView.GetOwner().IsLoaded)
			{
				return false;
			}
			if (SetFocus(control, false))
			{
				return true;
			}
			return SetFocus(control, true);
		}

		/// <summary>
		/// Walks into container controls to find something to focus and returns true on the first
		/// success. It returns false at once while controlAboutToGetFocus is set, so calls made
		/// during WaitForWidgetLoadingToBeDone's dispatcher pumping have no effect.
		/// </summary>
		private bool SetFocus(FrameworkElement control, bool generous)
		{
			if (controlAboutToGetFocus == null)
			{
				var recursionJustMakeUpSomeInformationAboutSomething = false;
				if (control is Panel)
				{
					var panel = control as Panel;

					// First go through all non toolBar elements
					foreach (FrameworkElement child in panel.Children)
					{
						// Tool bars, and stacks whose names end with _toolBarStack, are skipped
						// here and tried in the second loop, so they get focus only when no other
						// child takes it.
						if (!(child is SimpleToolBar)) // Checked later
						{
							if (child.Name != null && child.Name.EndsWith("_toolBarStack")) // Checked later
							{
								continue;
							}
							else if (SetFocus(child, generous))
							{
								return true;
							}
						}
					}

					// Then check tool bars
					foreach (FrameworkElement child in panel.Children)
					{
						if (child is SimpleToolBar || (child.Name != null && child.Name.EndsWith("_toolBarStack")))
						{
							if (SetFocus(child, generous))
								return true;
						}
					}
				}
				else if (control is Section)
				{
					var section = control as Section;
					// An expanded section tries its grid first. Otherwise, or if that fails, it
					// tries the header site if that is a FrameworkElement, else the expander. This
					// branch always returns.
					if (section.SectionExpander.IsExpanded && SetFocus(WidgetUtil.FindLogicalNode(section, "SectionGrid"), generous))
					{
						return true;
					}
					else if (WidgetUtil.GetChildControl(section, "HeaderSite") is FrameworkElement)
					{
						return SetFocus(WidgetUtil.GetChildControl(section, "HeaderSite") as FrameworkElement, generous);
					}
					return SetFocus(WidgetUtil.FindLogicalNode(section, "SectionExpander"), generous);
				}
				else if (control is ScrollViewer)
				{
					var scrollViewer = control as ScrollViewer;
					var result = SetFocus((FrameworkElement)scrollViewer.Content, generous);
					if (result || !generous)
					{
						return result;
					}
				}
				else if (control is StyledTextArea)
				{
					var styledTextArea = control as UserControl;
					if (SetFocus((FrameworkElement)styledTextArea.Content, generous))
					{
						return true;
					}
				}
				else if (control is TextArea)
				{
					var textArea = control as TextArea;
					if (SetFocus(textArea.TextAreaBox, generous))
					{
						return true;
					}
				}
				else if (control is ICodeArea)
				{
					var codeArea = control as UserControl;
					if (SetFocus((FrameworkElement)codeArea.Content, generous))
					{
						return true;
					}
				}
				else if (control is SimpleToolBar)
				{
					var toolBar = control as SimpleToolBar;
					if (SetFocus((FrameworkElement)toolBar.Content, generous))
					{
						return true;
					}
				}
				else if (control is MultiTreeView)
				{
					var tree = control as MultiTreeView;
					// Lets the tree finish loading first. With no remembered focus item and no
					// selection, the first item is selected so that something can take focus; the
					// selected item returned by Min then gets focus.
					WaitForWidgetLoadingToBeDone(tree);
					if (tree.inFocus != null)
					{
						return SetFocus(tree.inFocus, generous);
					}
					else if (tree.Items.Count > 0)
					{
						if (tree.SelectedItems.Count == 0)
						{
							var list = new List<string>();
							list.Add(((TreeViewItemModel)tree.Items[0]).Tag);
							((MultiTreeViewModel)tree.DataContext).SetSelection(list, true);
						}
						if (tree.SelectedItems.Count > 0)
						{
							return SetFocus(tree.SelectedItems.Min, generous);
						}
					}
				}
				else if (control is Selector && !(control is ComboBox) && !(control is TabPane))
				{
					// ComboBoxes and TabPanes are excluded. For other selectors, a focusable
					// selected item goes through both passes of the public SetFocus.
					var selectedFrameworkElement = ((Selector)control).SelectedItem as FrameworkElement;
					if (selectedFrameworkElement != null && selectedFrameworkElement.Focusable)
					{
						return SetFocus(selectedFrameworkElement);
					}
				}
				else if (control is ModelTree)
				{
					var modelTree = control as ModelTree;
					if (modelTree.Tree != null && modelTree.Tree.inFocus != null)
					{
						return SetFocus(modelTree.Tree.inFocus, generous);
					}
				}
				else if (control is IxteTia.Controls.Table)
				{
					var table = control as IxteTia.Controls.Table;
					if (table.MainGrid != null)
					{
						return SetFocus(table.MainGrid, generous);
					}
				}
				else if (control is CheckBorderPanel)
				{
					var checkBorderPanel = control as CheckBorderPanel;
					// The border check box is tried before the panel content, each only if it is
					// focusable.
					if (checkBorderPanel.BorderCheckBox.Focusable && SetFocus(checkBorderPanel.BorderCheckBox, generous))
					{
						return true;
					}
					if (checkBorderPanel.PanelContent is FrameworkElement)
					{
						var child = checkBorderPanel.PanelContent as FrameworkElement;
						if (child.Focusable && SetFocus(child, generous))
						{
							return true;
						}
					}
				}

				// Last try - no matches above with a focusable element inside
				if (!recursionJustMakeUpSomeInformationAboutSomething && control.Focusable && control.IsEnabled)
				{
					// In the generous pass, a ScrollViewer whose content took no focus ends up
					// here and is focused itself.
					return doSetFocus(control);
				}
			}
			return false;
		}

		/// <summary>
		/// Runs an empty action synchronously at Loaded priority, so the dispatcher first works
		/// through queued operations of higher priority, such as layout and rendering.
		/// controlAboutToGetFocus is set during the wait and reset in the finally block.
		/// </summary>
		private void WaitForWidgetLoadingToBeDone(FrameworkElement control)
		{
			controlAboutToGetFocus = control;
			try
			{
				Dispatcher.Invoke(DispatcherPriority.Loaded, new System.Threading.ThreadStart(() => { }));
			}
			finally
			{
				controlAboutToGetFocus = null;
			}
		}

		/// <summary>
		/// Waits for an unloaded control to load before focusing it. Always returns true, whatever
		/// Focus reports.
		/// </summary>
		private bool doSetFocus(FrameworkElement control)
		{
			if (!control.IsLoaded)
			{
				WaitForWidgetLoadingToBeDone(control);
			}
			control.Focus();
			return true;
		}

		public void TriggerFocusLost()
		{
			TriggerFocusLost(true);
		}

		/// <summary>
		/// Does nothing while a control is waiting in WaitForWidgetLoadingToBeDone.
		/// </summary>
		public void TriggerFocusLost(bool restoreFocus)
		{
			if (controlAboutToGetFocus == null)
			{
				WidgetUtil.TriggerFocusLost(focusControl, restoreFocus);
			}
		}

		/// <summary>
		/// Gives keyboard focus back to the main focus control before closing all modal dialogs.
		/// </summary>
		public void TearDownGUITest()
		{
			Keyboard.Focus(focusControl);
			// Make sure all modal dialogs are closed

			DialogViewManager.CloseAllModalDialogs();
		}

		/// <summary>
		/// Disposes the canvases of the whole view first, passing a null view tag. Unless silent,
		/// focus then falls back and the server is told the view closed, along with the view's
		/// BlockingClosing flag.
		/// </summary>
		internal void CloseDesktopView(IDesktopView desktopView, bool silent)
		{
			DisposeCanvases(desktopView, null);
			if (!silent)
			{
				MainView.SetFallbackFocus();
				CommandManager.Run(new OpenCloseViewCommand(this, desktopView.GetViewContainerTag(), desktopView.BlockingClosing()));
			}
		}

		internal void DisposeCanvases(IDesktopView desktopView, string viewTag)
		{
			desktopView.GetCanvasCache().DisposeCanvases(viewTag);
		}

		/// <summary>
		/// Negative levels are ignored. The listener lives as long as the progress bar: it is
		/// removed from ProgressListeners when the bar unloads.
		/// </summary>
		public void AddCsProglevelListener(ProgressBar progBar, int csProgressLevel, TextBlock progressMessageLabel)
		{
			if (csProgressLevel < 0) return;
			IProgressListener progListener = new ProgbarUpdater(progBar, csProgressLevel, progressMessageLabel);
			this.ProgressListeners.Add(progListener);

			progBar.Unloaded += (s, e) =>
			{
				this.ProgressListeners.Remove(progListener);
			};
		}
		/// <summary>
		/// Like the overload above, but the label is looked up later by its tag.
		/// </summary>
		public void AddCsProglevelListener(ProgressBar progBar, int csProgressLevel, string csProgLabelTag)
		{
			IProgressListener progListener = new ProgbarUpdater(progBar, csProgressLevel, csProgLabelTag);
			this.ProgressListeners.Add(progListener);

			progBar.Unloaded += (s, e) =>
			{
				this.ProgressListeners.Remove(progListener);
			};
		}

		/// <summary>
		/// Updates a progress bar and its message label from the progress information of one progress level.
		/// </summary>
		class ProgbarUpdater : IProgressListener
		{
			private ProgressBar toUpd;
			private int progLevel;
			private TextBlock progLabel;
			private string progLabelTag;
			public ProgbarUpdater(ProgressBar toUpd, int progLevel, TextBlock progLabel)
			{
				this.toUpd = toUpd;
				this.progLevel = progLevel;
				this.progLabel = progLabel;
			}
			public ProgbarUpdater(ProgressBar toUpd, int progLevel, String progLabelTag)
			{
				this.toUpd = toUpd;
				this.progLevel = progLevel;
				this.progLabelTag = progLabelTag;
			}
			/// <summary>
			/// Acts only on PROGRESS_VIEW updates whose level is enabled and present in
			/// DetailLevels. Each DetailLevels entry holds the message at index 0 and the percent
			/// text at index 1.
			/// </summary>
			public void ProgressUpdate(NProgressInfo info)
			{
				if (toUpd != null && toUpd.IsLoaded && info.ProgressTarget() == ProgressTarget.PROGRESS_VIEW && info.DetailLevelEnabled.Length > progLevel && info.DetailLevelEnabled[progLevel] && info.DetailLevels.Count > progLevel)
				{
					// This code calculates the percentage value based on "progress info" which is supplied by the server
					// Setting: progress percent
					string progressPercentText = info.DetailLevels[progLevel][1];
					string progressMessage = info.DetailLevels[progLevel][0];

					// Every character except digits and dots is removed before parsing, so 42.5 %
					// is reduced to the text 42.5. Text that still fails to parse gives 0.
					string valueStr = System.Text.RegularExpressions.Regex.Replace(progressPercentText, @"[^0-9.]", "");
					double doubleValue = 0;
					double.TryParse(valueStr, out doubleValue);
					toUpd.Value = doubleValue;
					// An empty message clears the tooltip.
					toUpd.ToolTip = ("".Equals(progressMessage)) ? null : progressMessage;

					if (progLabel != null)
					{
						progLabel.Text = progressMessage;
					}
					else if (progLabelTag != null)
					{
						// With no label given, the label is looked for by tag under the bar's
						// parent on each update until it is found, and then kept in progLabel.
						var labelElement = WidgetUtil.FindVisualNode(toUpd.Parent, progLabelTag);
						if (labelElement is TextBlock)
						{
							this.progLabel = labelElement as TextBlock;
							this.progLabel.Text = progressMessage;
						}
					}
				}
			}
		}
	}
}
