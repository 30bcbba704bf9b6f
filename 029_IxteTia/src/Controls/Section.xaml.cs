/*
 * A collapsible section placed in a StackPanel together with its sibling sections, with keyboard
 * handling on its header. Tab with no modifiers on the header gives focus through the main window:
 * to this section when it is expanded, or to the next visible section when it is collapsed. Left
 * and Right collapse or expand the section, and Up and Down move focus to the header of the
 * previous or next visible section found by findNextSection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for Section.xaml
    /// </summary>
    public partial class Section : UserControl
    {
        private readonly StackPanel stackPanel;
        private readonly MainWindow mainWindow;
        public bool SemiBlocked { get; set; }
        public bool ResetSemiBlocked { get; set; }
        public Section(StackPanel stackPanel, MainWindow mainWindow)
        {
            this.stackPanel = stackPanel;
            this.mainWindow = mainWindow;
            this.InitializeComponent();
        }
        /// <summary>
        /// The label is the first child of the header DockPanel, so the toolbar becomes the last
        /// child and fills the remaining space when LastChildFill is on. Right alignment keeps the
        /// toolbar against the right edge of that space.
        /// </summary>
        public void SetToolBar(SimpleToolBar toolBar)
        {
            toolBar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            DockPanel.SetDock(toolBar, Dock.Right);
            SectionHead.Children.Add(toolBar);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab && KeyStrokeEventHandler.KeyStroke.GetCurrentPressedKeyboardModifiers() == 0)
            {
                FrameworkElement elm = Keyboard.FocusedElement as FrameworkElement;
                if (elm != null && (elm == SectionExpander || "HeaderSite".Equals(elm.Name)))
                {
                    e.Handled = true;
                    if (SectionExpander.IsExpanded)
                    {
                        this.mainWindow.SetFocus(this);
                    }
                    else
                    {
                        // When there is no next visible section, the key is still handled and
                        // focus does not move.
                        Section s = findNextSection(false);
                        if (s != null)
                        {
                            this.mainWindow.SetFocus(s);
                        }
                    }
                    return;
                }
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // Only reacts when the header panel is visible. Right expands the section and Left
                // collapses it.
                if (((DockPanel)SectionExpander.Header).Visibility == Visibility.Visible)
                {
                    e.Handled = true;
                    SectionExpander.IsExpanded = e.Key == Key.Right;
                    return;
                }
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (this.stackPanel != null)
                {
                    e.Handled = true;
                    bool up = e.Key == Key.Up;
                    Section s = findNextSection(up);
                    if (s != null)
                    {
                        // Focus goes to the element named HeaderSite inside the other section when
                        // one is found, and to its expander otherwise.
                        var elm = WidgetUtil.GetChildControl(s, "HeaderSite");
                        if (elm is FrameworkElement)
                        {
                            Keyboard.Focus(elm as FrameworkElement);
                        }
                        else
                        {
                            Keyboard.Focus(s.SectionExpander);
                        }
                    }
                    return;
                }
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// Scans the panel in child order and skips invisible or non-Section children. Going up, it
        /// keeps the last section seen before this one. Going down, it returns the first one after
        /// this one. Example with visible A, B (this) and C: up gives A and down gives C. It
        /// returns null at either end.
        /// </summary>
        private Section findNextSection(bool up)
        {
            bool ok = false;
            Section cand = null;
            foreach (UIElement elm in this.stackPanel.Children)
            {
                if (elm is Section && elm.IsVisible)
                {
                    if (elm == this)
                    {
                        if (up)
                        {
                            break;
                        }
                        ok = true;
                    }
                    else if (up)
                    {
                        cand = elm as Section;
                    }
                    else if (ok)
                    {
                        cand = elm as Section;
                        break;
                    }
                }
            }
            return cand;
        }
    }
}
