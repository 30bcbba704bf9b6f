/*
 * Declares two attached properties that a view sets on itself for the pane hosting it: a
 * description, null by default, and a standalone flag, false by default.
 */
using System.Windows;

namespace IxteTia.Controls
{
    /// <summary>
    /// Values a desktop view puts on its dockable pane: its description and whether it stands alone.
    /// </summary>
    public static class DockablePaneBehavior
    {
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached(
            "Description", typeof(string), typeof(DockablePaneBehavior), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsStandaloneProperty = DependencyProperty.RegisterAttached(
            "IsStandalone", typeof(bool), typeof(DockablePaneBehavior), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Only setters are offered, so readers call GetValue with DescriptionProperty or
        /// IsStandaloneProperty directly.
        /// </summary>
        public static void SetDescription(DependencyObject element, string value)
        {
            element.SetValue(DescriptionProperty, value);
        }

        public static void SetIsStandalone(DependencyObject element, bool value)
        {
            element.SetValue(IsStandaloneProperty, value);
        }
    }
}
