/*
 * Forwards a widget's mouse events to the server. Each public handler, attached to a WPF mouse
 * event, names the event and picks a number. Send wraps both, together with KeyStroke's modifier
 * bits, in a WidgetMouseCommand run through the main window's command manager.
 */
using System.Windows;
using System.Windows.Input;
using IxteTia.Bridge;

namespace IxteTia.Controls
{
    /// <summary>
    /// Sends the server the mouse events a widget listens to, with the button (1 left, 2 middle,
    /// 3 right) or the wheel notches and the pressed modifier keys.
    /// </summary>
    public class MouseEventHandler
    {
        private readonly string tag;
        private readonly string viewTag;
        private readonly MainWindow mainWindow;

        public MouseEventHandler(string tag, string viewTag, MainWindow mainWindow)
        {
            this.tag = tag;
            this.viewTag = viewTag;
            this.mainWindow = mainWindow;
        }

        private void Send(string mouseEvent, int button)
        {
            mainWindow.CommandManager.Run(new WidgetMouseCommand(mainWindow, tag, viewTag, mouseEvent, button,
                KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers()));
        }

        private static int Button(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return 1;
                case MouseButton.Middle: return 2;
                case MouseButton.Right: return 3;
                // Any other button, such as the two extra side buttons, is sent as 0.
                default: return 0;
            }
        }

        /// <summary>
        /// Used for events that have no changed button. When several buttons are held, left wins
        /// over middle and middle over right; 0 means none is held.
        /// </summary>
        private static int PressedButton()
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed) return 1;
            if (Mouse.MiddleButton == MouseButtonState.Pressed) return 2;
            if (Mouse.RightButton == MouseButtonState.Pressed) return 3;
            return 0;
        }

        public void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            Send("PRESSED", Button(e.ChangedButton));
        }

        public void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            Send("RELEASED", Button(e.ChangedButton));
        }

        public void HandleMouseClick(object sender, MouseButtonEventArgs e)
        {
            Send("CLICKED", Button(e.ChangedButton));
        }

        public void HandleMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            MouseButtonEventArgs mouseEvent = e as MouseButtonEventArgs;
            // Double-click events that carry no button data are reported as the left button.
            Send("DOUBLECLICKED", mouseEvent != null ? Button(mouseEvent.ChangedButton) : 1);
        }

        public void HandleMouseMove(object sender, MouseEventArgs e)
        {
            Send("MOVED", PressedButton());
        }

        /// <summary>
        /// WPF's Delta is positive away from the user. Dividing by MouseWheelDeltaForOneLine (120)
        /// and negating gives -1 for one notch away and 2 for a delta of -240. Integer division
        /// drops partial notches, so a delta of 60 gives 0.
        /// </summary>
        public void HandleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // the server counts notches towards the user as positive
            Send("WHEELMOVED", -e.Delta / Mouse.MouseWheelDeltaForOneLine);
        }

        public void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            Send("ENTER", PressedButton());
        }

        public void HandleMouseExit(object sender, MouseEventArgs e)
        {
            Send("EXIT", PressedButton());
        }
    }
}
