using System.Windows;
using System.Windows.Media;

namespace IxteTia.Controls
{
    /// <summary>
    /// Values the desktop keeps on its controls: how a widget reacts when the desktop is blocked and
    /// whether the server left it enabled, a large icon for styles, the text field's formatted and
    /// unformatted values and precision, and the code recording flag of a docking manager.
    /// </summary>
    public static class AttachedProperties
    {
        public static readonly DependencyProperty WidgetBlockingMethodProperty = DependencyProperty.RegisterAttached(
            "WidgetBlockingMethod", typeof(WidgetUtil.WidgetBlockingMethod), typeof(AttachedProperties),
            new FrameworkPropertyMetadata(WidgetUtil.WidgetBlockingMethod.DEFAULT_NON_BLOCKED));

        public static WidgetUtil.WidgetBlockingMethod GetWidgetBlockingMethod(DependencyObject element)
        {
            return (WidgetUtil.WidgetBlockingMethod)element.GetValue(WidgetBlockingMethodProperty);
        }

        public static void SetWidgetBlockingMethod(DependencyObject element, WidgetUtil.WidgetBlockingMethod value)
        {
            element.SetValue(WidgetBlockingMethodProperty, value);
        }

        /// <summary>
        /// Whether the server has the widget enabled; blocking disables it and unblocking restores this.
        /// </summary>
        public static readonly DependencyProperty WidgetSetEnabledStateProperty = DependencyProperty.RegisterAttached(
            "WidgetSetEnabledState", typeof(bool), typeof(AttachedProperties), new FrameworkPropertyMetadata(true));

        public static bool GetWidgetSetEnabledState(DependencyObject element)
        {
            return (bool)element.GetValue(WidgetSetEnabledStateProperty);
        }

        public static void SetWidgetSetEnabledState(DependencyObject element, bool value)
        {
            element.SetValue(WidgetSetEnabledStateProperty, value);
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.RegisterAttached(
            "Icon", typeof(ImageSource), typeof(AttachedProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty UnformattedValueProperty = DependencyProperty.RegisterAttached(
            "UnformattedValue", typeof(string), typeof(AttachedProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ShortValueProperty = DependencyProperty.RegisterAttached(
            "ShortValue", typeof(string), typeof(AttachedProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty OldValueProperty = DependencyProperty.RegisterAttached(
            "OldValue", typeof(string), typeof(AttachedProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty PrecisionFormatProperty = DependencyProperty.RegisterAttached(
            "PrecisionFormat", typeof(int), typeof(AttachedProperties), new FrameworkPropertyMetadata(-1));

        public static readonly DependencyProperty PrecisionEnabledProperty = DependencyProperty.RegisterAttached(
            "PrecisionEnabled", typeof(bool), typeof(AttachedProperties), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsRecordingCode = DependencyProperty.RegisterAttached(
            "IsRecordingCode", typeof(bool), typeof(AttachedProperties), new FrameworkPropertyMetadata(false));
    }
}
