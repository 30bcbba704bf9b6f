/*
 * Applies the answers, server pushes and error callbacks that come back over the command bridge to
 * the desktop application's windows. Callbacks for API commands, or for any command when
 * SystemUtil.IsCadDesktop is set, are moved onto the window dispatcher's thread if they arrive on
 * another thread; other commands run on the calling thread. doHandleEventData applies one answer
 * in a fixed order: window mode and retagging, new-window creation, per-window changes, conflict
 * refreshes, application-wide changes, post-startup of the new window, and then closing desktops.
 * When the server is locked, a dialog is shown while a worker checks the lock once a second.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using Rennetor.NData;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Logging;
using Rennetor.Util;

using IxteTia.Util;
using CsCustom;

namespace IxteTia.Bridge {
	public class DesktopAnswerHandler : ICommandAnswerHandler {
		public DesktopApplication desktopApp { get; protected set; }

		public DesktopAnswerHandler(DesktopApplication desktopApp) {
			this.desktopApp = desktopApp;
		}

		/// <summary>
		/// Runs on each connection answer and installs the renderer event factory. An empty session
		/// token replaces the application's command manager with a NullBridgeCommandManager.
		/// </summary>
		public void HandleConnection(CommandAnswer answer) {
			NRendererEvent.factory = RendererEventFactory.GetInstance();
			if (answer.SessionToken == "") {
				desktopApp.CommandManager = new NullBridgeCommandManager();
			}
		}

		public void HandleLowPriorityError(BridgeCommand command, Exception exception) {
			if (command.IsAPICommand() || SystemUtil.IsCadDesktop) {
				if (Thread.CurrentThread != desktopApp.WindowManager.GetDispatcher().Thread) {
					desktopApp.WindowManager.GetDispatcher().Invoke(
						() => App.ShowErrorDialog(exception)
					);
					return;
				}
			}
			App.ShowErrorDialog(exception);
		}

		public void HandleEventData(BridgeCommand command, CommandAnswer data) {
			// The flag is compared as text, so only the exact string "False" skips the answer;
			// null or any other value is handled.
			if (data.HasGUIData == "False") return;

			if (command.IsAPICommand() || SystemUtil.IsCadDesktop) {
				if (Thread.CurrentThread != desktopApp.WindowManager.GetDispatcher().Thread) {
					desktopApp.WindowManager.GetDispatcher().Invoke(
						() => doHandleEventData(data)
					);
					return;
				}
			}
			doHandleEventData(data);
		}

		private void doHandleEventData(CommandAnswer data) {
			// A null answer does nothing. The finally block stops the timer group and writes it to
			// the timer log even when a step throws.
			if (data != null) {
				TimerGroup tg = new TimerGroup("DesktopAnswerHandler.doHandleEventData");
				try {
					if (data.SingleDesktop == "True") {
						desktopApp.WindowMode = ApplicationWindowMode.SINGLE;
					}
					if (data.InitialDesktopTag != null) {
						desktopApp.WindowManager.ReTag(data.InitialClientDesktopTag, data.InitialDesktopTag, data.XTag);
					}

					// The matching MainWindows entry supplies the secondary flag and window type.
					// A non-null client tag means the window is retagged from that client tag
					// instead of being created.
					if (data.NewWindow != null) {
						foreach (NMainWindow inws in data.MainWindows) {
							if (data.NewWindow.WindowTag == inws.Tag) {
								if (data.NewWindow.WindowClientTag != null) {
									desktopApp.WindowManager.ReTag(data.NewWindow.WindowClientTag, data.NewWindow.WindowTag, data.XTag);
								}
								else {
									tg.Start("NewWindow");
									desktopApp.NewWindow(data.NewWindow, inws.SecondaryWindow, inws.WindowType);
									tg.StopLast();
								}
							}
						}
					}

					foreach (NMainWindow inw in data.MainWindows) {
						if (desktopApp.WindowManager.HasWindow(inw.Tag)) {
							MainWindow window = desktopApp.WindowManager.GetWindow(inw.Tag);
							if (!inw.CloseDesktop) {
								tg.Start("ApplyChanges");
								window.ApplyChanges(inw);
								tg.StopLast();
							}
						}
					}

					foreach (MainWindow window in desktopApp.WindowManager) {
						// Only windows whose model tag is listed get a ConflictRefreshCommand; a
						// null list refreshes none.
						if (data.RefreshDueToConflicts != null && data.RefreshDueToConflicts.Contains(window.ModelBuilder.ModelTag)) {
							window.CommandManager.Run(new ConflictRefreshCommand(window));
						}
					}

					desktopApp.ApplyChanges(data);

					if (data.NewWindow != null) {
						// This window was created or retagged above. The last argument is true
						// only when it was created, that is, when there is no client tag.
						MainWindow window = desktopApp.WindowManager.GetWindow(data.NewWindow.WindowTag);
						tg.Start("PostStartup");
						window.MainView.PostApplicationStartup(data.NewWindow.ShareWithPrimary, data.NewWindow.WindowClientTag == null);
						tg.StopLast();
					}

					// Secondary windows are closed before primary ones.
					handleCloseDesktops(data, true);
					handleCloseDesktops(data, false);
				}
				finally {
					tg.Stop();
					TimerUtil.GetInstance().UpdateLog(tg, "\n");
				}
			}
		}

		/// <summary>
		/// Acts only on windows still registered with the window manager. If the closing window is
		/// the only one left, ForceClose(true) is called and the window stays registered. Otherwise
		/// it is removed before its desktop window closes, so the count drops for the next check.
		/// For example, with three windows where two secondaries close, both are removed and the
		/// count falls to 1.
		/// </summary>
		private void handleCloseDesktops(CommandAnswer data, bool secondaryWindows) {
			foreach (NMainWindow inw in data.MainWindows) {
				if (desktopApp.WindowManager.HasWindow(inw.Tag)) {
					MainWindow window = desktopApp.WindowManager.GetWindow(inw.Tag);
					if (inw.CloseDesktop && (inw.SecondaryWindow == secondaryWindows)) {
						if (desktopApp.WindowManager.Count == 1) {
							window.MainView.ForceClose(true);
						} else {
							desktopApp.WindowManager.RemoveWindow(window.Tag);
							window.MainView.CloseDesktopWindow();
						}
					}
				}
			}
		}

		public void HandleServerCommand(CommandAnswer data) {
			// GUI answers are queued on the dispatcher with BeginInvoke, so the caller does not
			// wait. BACKGROUND answers run on a BackgroundWorker thread, and any other type is
			// ignored.
			switch (data.ServerCommand()) {
				case ServerCommandType.GUI:
					desktopApp.WindowManager.GetDispatcher().BeginInvoke(
						(Action) (() => doHandleEventData(data))
					);
					break;
				case ServerCommandType.BACKGROUND:
					BackgroundWorker worker = new BackgroundWorker();
					worker.DoWork +=
						(object s, DoWorkEventArgs e) => {
							doHandleEventData(data);
						};
					worker.RunWorkerAsync();
					break;
			}
		}

		public void HandleConflict(List<NConflict> conflicts) {
			foreach (MainWindow window in desktopApp.WindowManager) {
				window.CommandManager.Run(new ConflictRefreshCommand(window));
			}
		}

		public void HandleServerLocked(BridgeCommand command, NServerLockedInfo lockedInfo, bool runAndWait) {
			// A lock held by this client's own session throws an exception naming the command and
			// the blocking command. Any other lock builds and shows the dialog asynchronously on
			// the dispatcher thread.
			if (lockedInfo.Session == desktopApp.CommandManager.SessionToken) {
				throw new Exception("Server is locked while trying to run command " + command.CommandName + ".\n\n" + command.ToCommandString() + "\nBlocking command:" + lockedInfo.RunningCommand);
			}
			desktopApp.WindowManager.GetDispatcher().BeginInvoke(
				(Action) (() => {
					MainWindow mainWindow = desktopApp.WindowManager.GetTopMostWindow();
					ServerLockedDialog dialog = new ServerLockedDialog();
					dialog.HostName.Text = lockedInfo.HostName;
					dialog.UserName.Text = lockedInfo.UserName;
					dialog.MainWindow = mainWindow;
					// The dialog is owned by the top-most window's owner only when that owner is
					// visible; otherwise it is centred on screen.
					if (mainWindow != null && mainWindow.MainView.GetOwner().IsVisible) {
						dialog.Owner = mainWindow.MainView.GetOwner(); 
					} else {
						dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					}
					HandleServerLock(command, runAndWait, dialog);
					if (mainWindow != null) {
						mainWindow.MainView.ShowDialog(dialog);
					} else {
						dialog.ShowDialog();
					}
				})
			);
		}

		private void HandleServerLock(BridgeCommand command, bool runAndWait, ServerLockedDialog window) {
			// isBlocked starts true, so the first lock check runs after one second of sleep and
			// then repeats every second until IsServerLocked returns false.
			bool isBlocked = true;
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork +=
				(object s, DoWorkEventArgs e) => {
					while (isBlocked) {
						Thread.Sleep(1000);
						isBlocked = desktopApp.CommandManager.IsServerLocked();
					}
				};
			worker.RunWorkerCompleted +=
				(object s, RunWorkerCompletedEventArgs e) => {
					window.ForceClose();
					command.AfterServerBusyHook();
					if (!runAndWait) {
						desktopApp.CommandManager.Run(command);
					}
				};
			worker.RunWorkerAsync();

		}
	}

}
