/*
 * Routes a dialog from the client to one of two handlers. BridgeCommonDialogManager shows standard
 * dialogs through BridgeDialog and sends the answer back. BridgeDialogViewManager shows view-based
 * dialogs, either as modal windows tracked on a stack or as non-modal windows tracked by
 * container. A modal window's close request is turned into a HideDialogViewCommand, and the window
 * finally closes only when HideDialogViewWindow takes its tag off the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Util;

namespace IxteTia.Bridge
{
    public abstract class BridgeDialogManager
    {
        protected BridgeDialogManager()
        {
        }

        /// <summary>
        /// Each subclass ignores the content kind it does not handle, so both managers can be given
        /// the same content.
        /// </summary>
        public abstract void HandleClientDialog(DialogViewWindow dialog, NDialogContent dialogContent, List<NWidgetChange> widgetChanges);
    }

    public class BridgeCommonDialogManager : BridgeDialogManager
    {
        private readonly MainWindow mainWindow;

        public BridgeCommonDialogManager(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        public override void HandleClientDialog(DialogViewWindow dialog, NDialogContent dialogContent, List<NWidgetChange> widgetChanges)
        {
            if (dialogContent == null || !dialogContent.HasDialog() || dialogContent.IsDialogView())
            {
                return;
            }

            // Ownership goes to the topmost modal dialog view, if any, so the new dialog stays
            // above it; otherwise the main view's owner is used.
            System.Windows.Window owner = mainWindow.MainView.GetOwner();
            if (mainWindow.DialogViewManager.DialogWindowStack.Count() > 0)
            {
                DialogViewWindow topDialogWindow = mainWindow.DialogViewManager.Windows[mainWindow.DialogViewManager.DialogWindowStack.Peek()];
                owner = topDialogWindow;
            }
            BridgeDialog bridgeDialog = new BridgeDialog(dialogContent.GetDialog(), mainWindow, owner);
            IBridgeDialogResponse bridgeResponse = bridgeDialog.ShowDialog();
            Exception exception = bridgeResponse.GetException();
            if (exception == null)
            {
                // Without an exception, the response command is only queued, so this method
                // returns without waiting for it.
                mainWindow.CommandManager.Run(bridgeResponse.GetResponseCommand(mainWindow));
            }
            else
            {
                // The response must reach the client before the exception is thrown.
                mainWindow.CommandManager.RunAndWait(bridgeResponse.GetResponseCommand(mainWindow));
                // The exception reaches the caller only after the response has been sent, so the
                // client is never left waiting for the dialog's answer.
                throw exception;
            }
        }
    }

    public class BridgeDialogViewManager : BridgeDialogManager
    {
        /// <summary>
        /// Modal dialog tags; the top entry is the one that gets activation and ownership of new
        /// dialogs.
        /// </summary>
        public Stack<string> DialogWindowStack { get; private set; } // the most recent are at the top of the stack
        /// <summary>
        /// Maps each view container to the view tag currently shown in it, so showing a new view in
        /// the same container replaces that entry.
        /// </summary>
        public Dictionary<string, string> NonModalWindows { get; private set; }
        /// <summary>
        /// Every dialog window shown so far, modal or not, keyed by view tag; closing a window does
        /// not remove its entry.
        /// </summary>
        public Dictionary<string, DialogViewWindow> Windows { get; private set; }
        /// <summary>
        /// Stored even when no modal dialog is open, so dialogs shown later start out blocked.
        /// </summary>
        public bool BlockDialogs { get; private set; }
        private readonly MainWindow mainWindow;

        public BridgeDialogViewManager(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            DialogWindowStack = new Stack<string>();
            NonModalWindows = new Dictionary<string, string>();
            Windows = new Dictionary<string, DialogViewWindow>();
        }

        /// <summary>
        /// Only visible windows are closed; the NonModalWindows and Windows maps keep their
        /// entries.
        /// </summary>
        public void CloseAllNonModalWindows()
        {
            DialogViewWindow dialogWindow;
            foreach (string viewTag in NonModalWindows.Values)
            {
                dialogWindow = Windows[viewTag];

                if (dialogWindow.IsVisible) {
                    dialogWindow.Close();
                }
            }
        }

        /// <summary>
        /// The stack is emptied as windows close, so Closing handlers no longer find their tags and
        /// do not cancel the close.
        /// </summary>
        public void CloseAllModalDialogs()
        {
            while (DialogWindowStack.Count > 0)
            {
                string viewTag = DialogWindowStack.Pop();
                DialogViewWindow dialogWindow = Windows[viewTag];
                if (dialogWindow.IsVisible)
                {
                    dialogWindow.Close();
                }

            }
        }

        /// <summary>
        /// Does nothing if the container has no recorded window or its window is already hidden.
        /// </summary>
        public void CloseNonModalWindow(string viewContainer)
        {
            if (NonModalWindows.ContainsKey(viewContainer) &&
                Windows[NonModalWindows[viewContainer]].IsVisible)
            {
                Windows[NonModalWindows[viewContainer]].Close();
            }
        }

        /// <summary>
        /// Returns true only if at least one modal dialog was open to block or unblock; the flag
        /// itself is updated in either case.
        /// </summary>
        public bool Block(bool block)
        {
            BlockDialogs = block;
            if (DialogWindowStack.Count() > 0)
            {
                foreach (string viewTag in DialogWindowStack)
                {
                    DialogViewWindow dialogWindow = Windows[viewTag];
                    if (block)
                    {
                        dialogWindow.Block(true);
                    }
                    else
                    {
                        dialogWindow.Block(false);
                    }
                }
                return true;
            }
            return false;
        }

        public bool IsDialogViewShown()
        {
            return DialogWindowStack.Count() > 0;
        }

        /// <summary>
        /// Only content holding a dialog view is handled here; standard dialogs belong to
        /// BridgeCommonDialogManager.
        /// </summary>
        public override void HandleClientDialog(DialogViewWindow dialog, NDialogContent dialogContent, List<NWidgetChange> widgetChanges)
        {
            if (dialogContent == null || !dialogContent.HasDialog() || !dialogContent.IsDialogView())
            {
                return;
            }

            this.ShowDialogViewWindow(dialog, dialogContent.DialogView.View, widgetChanges);
        }

        private void ShowDialogViewWindow(DialogViewWindow dialog, NView view, List<NWidgetChange> widgetChanges)
        {
            // A caller that passes no window gets a new one built from the view description.
            if (dialog == null)
            {
                dialog = this.CreateDialogViewWindow(view);
            }

            if (view.ShowAsWindow)
            {
                // A desktop window is owned by the main view only while that owner is visible; a
                // window outside the desktop has no owner and moves independently.
                if (view.BelongsToDesktop)
                {
                    if (mainWindow != null && mainWindow.MainView.GetOwner().IsVisible) 
                    {
                        dialog.Owner = mainWindow.MainView.GetOwner();
                    }
                }
                else
                {
                    dialog.Owner = null;
                }

                // Show the NonModalWindow
                NonModalWindows[view.ViewContainer] = view.ViewTag;
                Windows[view.ViewTag] = dialog;
                dialog.ShowDialogAsWindow();
                string viewTag = view.ViewTag;
                // Closing a non-modal window tells the client to hide the view; the tag is copied
                // into a local so the handler captures it.
                dialog.Closed += (object s, EventArgs e) => { 
                    HideDialogViewCommand hideDialogViewCommand = new HideDialogViewCommand(mainWindow, viewTag);
                    mainWindow.CommandManager.Run(hideDialogViewCommand);
                };
            }
            else
            {
                // Show the ModalDialog
                DialogWindowStack.Push(dialog.ViewTag); // the dialog on the top of the stack is the topmost dialog
                Windows[dialog.ViewTag] = dialog;
  
                // Only changes aimed at the "dialog" container and this view's tag are applied
                // before the window appears.
                List<NWidgetChange> viewWidgetChanges = new List<NWidgetChange>();
                foreach (NWidgetChange widgetChange in widgetChanges)
                {
                    if ("dialog" == widgetChange.ViewContainer &&
                        widgetChange.ViewTag == view.ViewTag)
                    {
                        viewWidgetChanges.Add(widgetChange);
                    }
                }
                if (viewWidgetChanges.Count > 0)
                {
                    mainWindow.WidgetUpdateManager.UpdateWidgets(viewWidgetChanges);
                }

                // While the tag is still on the stack, a native close is cancelled and turned into
                // a HideDialogViewCommand. Once HideDialogViewWindow has popped the tag, a later
                // close goes through unchanged.
                dialog.Closing += (s, e)=>
                {
                    DialogViewWindow dialogWindow = s as DialogViewWindow;
                    if (dialogWindow != null && DialogWindowStack.Contains(dialogWindow.ViewTag))
                    {
                        // in some situations changes made in DialogViewWindow are not visible outside it
                        // e.g. when pressing the Select button in a file chooser popup
                        dialogWindow.TriggerFocusLost();
                        e.Cancel = true;
                        HideDialogViewCommand hideDialogViewCommand = new HideDialogViewCommand(mainWindow, dialogWindow.ViewTag);
                            mainWindow.CommandManager.Run(hideDialogViewCommand);
                    }
                };
                if (BlockDialogs)
                {
                    dialog.Block(true);
                }
                // A fake modal view is shown as an ordinary window, so it is still tracked on the
                // modal stack but does not block the main view.
                if (!view.FakeModal)
                {
                    dialog.ShowDialogViewWindow();
                }
                else
                {
                    dialog.ShowDialogAsWindow();
                }
            }
        }

        /// <summary>
        /// Removes every occurrence of the tag and keeps the order of the other tags. For example,
        /// with stack top to bottom [C,B,A], hiding B pops C into the temporary stack, closes B,
        /// and pops A; pushing A and then C back gives [C,A].
        /// </summary>
        public void HideDialogViewWindow(string viewTag)
        {
            Stack<string> viewTags = new Stack<string>();
            while (DialogWindowStack.Count() > 0)
            {
                string previousViewTag = DialogWindowStack.Pop();
                if (!string.Equals(previousViewTag, viewTag))
                {
                    viewTags.Push(previousViewTag);
                }
                else
                {
                    DialogViewWindow dialogWindow = Windows[previousViewTag];
                    dialogWindow.CloseDialogViewWindow();
                }
            }

            while (viewTags.Count() > 0)
            {
                DialogWindowStack.Push(viewTags.Pop());
            }

            // Focus returns to the new topmost dialog, or to the main view when no modal dialog is
            // left.
            if (DialogWindowStack.Count() > 0)
            {
                Windows[DialogWindowStack.Peek()].Activate();
            }
            else
            {
                mainWindow.MainView.Activate();
            }
        }

        public DialogViewWindow CreateDialogViewWindow(NView view)
        {
            DialogViewWindow dialogWindow = new DialogViewWindow(mainWindow, view.ViewTag, view.ViewContainer,
                    view.ShowAsWindow, view.Documentation);

            dialogWindow.Title = view.Text;
            dialogWindow.DefaultFocusedWidget = view.DialogDefaultFocusedWidget;

            // Without an icon in the view, the built-in small image is used.
            if (view.Icon != null && view.Icon.Count() > 0)
            {
                dialogWindow.Icon = IxteTia.Controls.WidgetUtil.GetImageSource(view.Icon);
            }
            else
            {
                dialogWindow.Icon = IxteTia.Controls.WidgetUtil.GetImageSource("rennetor_small.png");
            }

            if (view.DialogStyleTag != null)
            {
                // A named dialog style replaces the panel's style and clears its margin.
                dialogWindow.ViewPanel.Style = (Style)mainWindow.MainView.TryFindResource(view.DialogStyleTag);
                dialogWindow.ViewPanel.Margin = new Thickness(0);
            }

            // A negative width means no width was given; fixed-size dialogs without one size
            // themselves to their content.
            bool autoResize = !view.ResizableDialog && view.DialogWidth < 0;
            var grid = mainWindow.ViewManager.GetDialogView(view, dialogWindow, autoResize);
            System.Windows.Controls.Grid.SetIsSharedSizeScope(grid, true);

            if (view.ResizableDialog)
            {
                dialogWindow.ResizeMode = ResizeMode.CanResize;
            }
            // Only the given dimensions are fixed. For example, width 400 and height -1 choose
            // SizeToContent.Height and set Width to 400 plus twice the vertical frame border.
            if (view.DialogWidth >= 0 || view.DialogHeight >= 0)
            {
                if (view.DialogWidth >= 0 && view.DialogHeight >= 0)
                {
                    dialogWindow.SizeToContent = SizeToContent.Manual;
                }
                else if (view.DialogWidth >= 0)
                {
                    dialogWindow.SizeToContent = SizeToContent.Height;
                }
                else
                {
                    dialogWindow.SizeToContent = SizeToContent.Width;
                }

                if (view.DialogWidth >= 0)
                {
                    dialogWindow.Width = view.DialogWidth + System.Windows.SystemParameters.ResizeFrameVerticalBorderWidth * 2;
                }
                if (view.DialogHeight >= 0)
                {
                    // The height also includes the caption bar as well as the top and bottom frame
                    // borders.
                    dialogWindow.Height = view.DialogHeight + System.Windows.SystemParameters.ResizeFrameHorizontalBorderHeight * 2
                        + System.Windows.SystemParameters.WindowCaptionHeight;
                }
            }

            // The panel is cleared so that it holds only the newly built grid.
            dialogWindow.ViewPanel.Children.Clear();
            dialogWindow.ViewPanel.Children.Add(grid);
            IxteTia.Controls.AttachedProperties.SetWidgetBlockingMethod(dialogWindow.ViewPanel,
                    IxteTia.Controls.WidgetUtil.GetBlockingMethod(view.BlockingMethodStr));
            
            return dialogWindow;
        }

        /// <summary>
        /// Returns null when no modal dialog view is open.
        /// </summary>
        public string GetCurrentDialogViewTag()
        {
            if (DialogWindowStack.Count > 0)
            {
                return DialogWindowStack.Peek();
            }
            return null;
        }

        public bool IsNonModalContainer(string viewContainer)
        {
            // Container names with the non-modal prefix, and the documentation view, count as
            // non-modal.
            return viewContainer.StartsWith("nonmodaldialog#") || 
                    viewContainer == "documentationview";
        }
    }
}
