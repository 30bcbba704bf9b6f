/*
 * Attached property that, when true, keeps an element from taking wheel input unless keyboard
 * focus is inside it. Setting the property subscribes the element to PreviewMouseWheel, and
 * clearing it unsubscribes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IxteTia.Controls
{
    public static class MouseWheelBehavior
    {
        public static bool GetIgnoreIfNotFocus(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IgnoreIfNotFocusProperty);
        }

        public static void SetIgnoreIfNotFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IgnoreIfNotFocusProperty, value);
        }

        public static readonly DependencyProperty IgnoreIfNotFocusProperty =
            DependencyProperty.RegisterAttached(
                "IgnoreIfNotFocus",
                typeof(bool),
                typeof(MouseWheelBehavior),
                new UIPropertyMetadata(
                    false,
                    OnIgnoreIfNotFocusChanged
                    ));

        private static void OnIgnoreIfNotFocusChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var targetElement = obj as UIElement;
            if (targetElement == null) return;

            // The handler is only added or removed when the new value is a bool.
            if (!(e.NewValue is bool)) return;

            if ((bool)e.NewValue)
                targetElement.PreviewMouseWheel += OnPreviewMouseWheel;
            else
                targetElement.PreviewMouseWheel -= OnPreviewMouseWheel;
        }

        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var targetElement = sender as UIElement;

            // Redirection happens only while the pointer is over the element and focus is
            // elsewhere. A focused element keeps normal wheel handling.
            if (targetElement != null && targetElement.IsMouseOver && !targetElement.IsKeyboardFocusWithin)
            {
                e.Handled = true;

                // The original preview event is handled, and a new MouseWheel event is raised from
                // the parent element instead. It keeps the original device, timestamp and delta and
                // starts unhandled.
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                               {
                                   RoutedEvent = UIElement.MouseWheelEvent,
                               };
                (VisualTreeHelper.GetParent(targetElement) as UIElement)?.RaiseEvent(eventArg);
            }
        }
    }
}
