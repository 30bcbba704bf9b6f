/*
 * Shows a filterable expression tree inside a popup that closes after an action runs.
 * ShowExpressionTreePopup records the focused element, sets the localized hint, loads the menu
 * into the filter view, opens the popup and puts focus in its edit field. When the popup closes,
 * by Escape or otherwise, focus returns to the recorded element. Thumbs resize the popup, keeping
 * it at least 120 wide and 80 high.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MineLia;
using MineLia.Util;
using Rennetor.NData;
using IxteTia.Util;
using Util = IxteTia.Util;
using IxteTia;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for ExpressionTreePopup.xaml
    /// </summary>
    public partial class ExpressionTreePopup : UserControl
    {
        private static string hintText;

        /// <summary>
        /// Element that had keyboard focus when the popup opened; restored on close.
        /// </summary>
        private FrameworkElement previouslyFocusedControl = null;

        public ExpressionTreePopup(NWidgetToWpf widgetFactory)
        {
            InitializeComponent();
            this.ExpressionTreeFilterView.SetWidgetFactory(widgetFactory);
        }

        public void AttachButton(Control button)
        {
            this.ExpressionTreePopupGrid.Children.Add(button);
        }

        private static void InitLocalizedStrings()
        {
            if (hintText == null)
            {
                hintText = Rennetor.Util.FlLocale.getString("Double-click_or_press_Enter_to_add_selected_expression");
            }
        }

        private void TreePopup_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.TreePopup.IsOpen = false;
                e.Handled = true;
            }
        }

        private void TreePopup_Closed(object sender, EventArgs e)
        {
            if (this.previouslyFocusedControl != null)
            {
                Keyboard.Focus(previouslyFocusedControl);
            }
        }    

        public void ShowExpressionTreePopup(NMenu menu)
        {
            // Captured before the popup opens and the filter view takes focus.
            this.previouslyFocusedControl = Keyboard.FocusedElement as FrameworkElement;
            // Gives the tree view the popup so AddSelectedExpression can close it.
            this.ExpressionTreeFilterView.SetPopup(TreePopup);
            InitLocalizedStrings();
            this.HintText.Text = hintText;

            this.ExpressionTreeFilterView.InitExpressionFilterView(menu);
            TreePopup.IsOpen = true;
            this.ExpressionTreeFilterView.SetEditFocus();
        }

        private void PopupThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // The thumb's cursor decides which sides it resizes: east-west changes width,
            // north-south height, diagonal both.
            if (thumb.Cursor == Cursors.SizeWE || thumb.Cursor == Cursors.SizeNWSE)
            {
                this.TreePopup.Width = Math.Max(120, this.TreePopup.Width + e.HorizontalChange);
            }
            if (thumb.Cursor == Cursors.SizeNS || thumb.Cursor == Cursors.SizeNWSE)
            {
                this.TreePopup.Height = Math.Max(80, this.TreePopup.Height + e.VerticalChange);
            }
        }
    }
}
