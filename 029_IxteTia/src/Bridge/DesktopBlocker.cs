/*
 * Blocks or unblocks every desktop window around a bridge command, using the same dispatcher
 * routing as the answer handler, and then sets X blocking to match. Each window is first offered
 * to its DialogViewManager, and the window itself is blocked only when that call returns false.
 */
using System;
using System.Threading;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Util;

using IxteTia.Util;

namespace IxteTia.Bridge {
	public class DesktopBlocker : IClientBlocker {
		public DesktopApplication desktopApp { get; protected set; }

		public DesktopBlocker(DesktopApplication desktopApp) {
			this.desktopApp = desktopApp;
		}

		public void Block(BridgeCommand command, bool block) {
			if ( command.IsAPICommand() || SystemUtil.IsCadDesktop ) {
				if ( Thread.CurrentThread != desktopApp.WindowManager.GetDispatcher().Thread ) {
					desktopApp.WindowManager.GetDispatcher().Invoke(
						() => doBlock(command, block)
					);
					return;
				}
			}
			doBlock(command, block);
		}


		private void doBlock(BridgeCommand command, bool block) {
			System.Collections.Generic.List<string> desktopsCommandWasRunFor = null;
			if (command.WillOpenNewDesktop) {
				// For commands that open a new desktop, blocking records each blocked window's tag
				// in command.BlockedDesktops. Unblocking then touches only those tags.
				desktopsCommandWasRunFor = block ? new System.Collections.Generic.List<string>() : command.BlockedDesktops;
				if (block) {
					command.BlockedDesktops = desktopsCommandWasRunFor;
				}
			}
			foreach (MainWindow window in desktopApp.WindowManager) {
				if (block || desktopsCommandWasRunFor == null || desktopsCommandWasRunFor.Contains(window.Tag)) { // add this check to deal with an odd close after reset desktop bug
					if (block && (desktopsCommandWasRunFor != null)) {
						desktopsCommandWasRunFor.Add(window.Tag);
					}
					if (!window.DialogViewManager.Block(block)) {
						window.Block(block);
					}
				}
			}
			IxteTia.XFiles.XPlayer.SetXBlocking(block);
		}
	}
}
