/*
 * A partial class that hosts an expression TextBox and offers completion from a tree popup.
 * AttachTextBox puts the box in the grid and hooks its key events. Ctrl+Space synchronously asks
 * the main window's command manager for a context menu and, if one comes back, fills
 * ExpressionTree and opens TreePopup. While the popup is open, the arrow keys, Enter and Escape
 * are routed to the tree instead of the text box, and other key releases refilter the tree by the
 * word before the caret. Drag thumbs let the user resize the popup within minimum bounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IxteTia.Bridge;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for ExpressionCompletionBox.xaml  -- expression expansion controller
    /// </summary>
    public partial class ExpressionCompletionBox
    {
        #region field
        private NWidgetToWpf widgetFactory;
        private TextBox expressionEdit;
        private String expressionEditTag;
        private Rennetor.NData.NTextField.ExpressionCompletionType expressionCompletionType;
        #endregion

        public ExpressionCompletionBox(NWidgetToWpf widgetFactory)
        {
            InitializeComponent();
            this.widgetFactory = widgetFactory;
        }

        #region public method
        public void AttachTextBox(TextBox expressionEdit, String expressionEditTag, Rennetor.NData.NTextField.ExpressionCompletionType expressionCompletionType)
        {
            this.expressionEdit = expressionEdit;
            this.expressionEditTag = expressionEditTag;
            this.expressionCompletionType = expressionCompletionType;

            // In WPF an element can have only one parent panel, so the box must not already sit in
            // another panel.
            ExpressionCompletionGrid.Children.Add(expressionEdit);

            expressionEdit.KeyUp += ExpressionEdit_KeyUp;
            expressionEdit.PreviewKeyDown += ExpressionEdit_PreviewKeyDown;
        }

        #endregion
        private void ExpressionEdit_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // An exact modifier match: Ctrl+Shift+Space does not open the popup.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Space)
            {
                var cmd = new GetContextMenuCommand(widgetFactory.GetMainWindow(), expressionEditTag, null, widgetFactory.viewTag,
                    null, null, null, null, false);

                var ans = widgetFactory.GetMainWindow().CommandManager.RunAndWait(cmd);
                if (ans.Menu != null)
                {
                    ShowExpressionTreePopup(ans.Menu);
                }
                e.Handled = true;
            }

            if (e.Key == Key.Enter)
            {
                if (TreePopup.IsOpen)
                {    
                    // The selection is adjusted first, then AddSelectedExpression runs against it.
                    SelectReplacePart();
                    ExpressionTree.AddSelectedExpression();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Left)
            {
                if (TreePopup.IsOpen)
                {
                    ExpressionTree.CollapseExpressionNode();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Right)
            {
                if (TreePopup.IsOpen)
                {
                    ExpressionTree.ExpandExpressionNode();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Down)
            {
                if (TreePopup.IsOpen)
                {
                    ExpressionTree.SelectNextExpression();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Up)
            {
                if (TreePopup.IsOpen)
                {
                    ExpressionTree.SelectPreviousExpression();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (TreePopup.IsOpen)
                {
                    TreePopup.IsOpen = false;
                    e.Handled = true;
                }
            }
        }
        private void ExpressionEdit_KeyUp(object sender, KeyEventArgs e)
        {
            // These keys already acted on the popup in PreviewKeyDown, so their release must not
            // refilter the tree.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Escape || e.Key == Key.Enter)
            {
                return;
            }

            if (TreePopup.IsOpen)
            {
                ExpressionTree.FilterExpressionTree(GetSearchString(), true);
            }
        }

        /// <summary>
        /// Escape pressed while focus is inside the popup closes it here, since the text box's
        /// handler does not see it.
        /// </summary>
        private void TreePopup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                TreePopup.IsOpen = false;
                e.Handled = true;
            }
        }

        private String GetSearchString()
        {
            // In FULL mode the filter is empty and the whole tree stays shown.
            if (expressionCompletionType == Rennetor.NData.NTextField.ExpressionCompletionType.FULL)
            {
                return "";
            }

            char[] separator = new char[] { '.', '+', '-', '*', '/', '(' };
            String txt = expressionEdit.Text.Substring(0, expressionEdit.SelectionStart);

            // '.' counts as a separator here, so only the last member name is matched. For
            // example, "a+b.c" with the caret at the end gives "c".
            int i = txt.LastIndexOfAny(separator);

            if (i < 0)
            {
                return txt;
            }
            else
            {
                return txt.Substring(i + 1, txt.Length - i - 1);
            }
        }

        private void SelectReplacePart()
        {
            // An existing selection is left as the user made it.
            if (expressionEdit.SelectionLength > 0 || expressionCompletionType == Rennetor.NData.NTextField.ExpressionCompletionType.FULL)
            {
                return;
            }

            // Unlike GetSearchString, '.' is not a separator here. For example, "a+b.c" with the
            // caret at 5 finds '+' at 1 and selects start 2, length 3, which is "b.c": the whole
            // dotted path.
            char[] separator = new char[] { '+', '-', '*', '/', '(' };
            string txt = expressionEdit.Text.Substring(0, expressionEdit.SelectionStart);
            int i = txt.LastIndexOfAny(separator);

            int oldSelection;
            if (i < 0)
            {
                oldSelection = expressionEdit.SelectionStart;
                expressionEdit.SelectionStart = 0;
                expressionEdit.SelectionLength = oldSelection;
            }
            else
            {
                oldSelection = expressionEdit.SelectionStart;
                expressionEdit.SelectionStart = i + 1;
                expressionEdit.SelectionLength = oldSelection - i - 1;
            }
        }

        public void ShowExpressionTreePopup(Rennetor.NData.NMenu menu)
        {
            ExpressionTree.SetPopup(TreePopup);
            ExpressionTree.SetWidgetFactory(widgetFactory);
            ExpressionTree.PopulateExpressionTree(menu);
            
            TreePopup.IsOpen = true;
        }

        private void PopupThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // The thumb's cursor identifies which edge it sits on. The corner thumb (SizeNWSE)
            // resizes both width and height.
            if (thumb.Cursor == Cursors.SizeWE || thumb.Cursor == Cursors.SizeNWSE)
            {
                // Clamped to at least 120 wide. For example, width 200 dragged by -100 gives 120.
                TreePopup.Width = Math.Max(120, TreePopup.Width + e.HorizontalChange);
            }

            if (thumb.Cursor == Cursors.SizeNS || thumb.Cursor == Cursors.SizeNWSE)
            {
                // Clamped to at least 80 high.
                TreePopup.Height = Math.Max(80, TreePopup.Height + e.VerticalChange);
            }
        }
    }
}
