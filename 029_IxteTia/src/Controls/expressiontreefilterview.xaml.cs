/*
 * Code-behind for a filter text box placed above an ExpressionTree. In PreviewKeyDown, Enter, the
 * arrow keys and Escape add, navigate or close the popup. On KeyUp, every other key re-filters the
 * tree with the box's current text. InitExpressionFilterView fills the tree from a menu and puts
 * localized placeholder text in the box. RefreshMenu runs the bridge command again to get a new
 * menu. The popup given to SetPopup is shared with the tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Rennetor.NData;
using Rennetor.Util;

namespace IxteTia.Controls
{
	public partial class ExpressionTreeFilterView
	{
		private NWidgetToWpf widgetFactory;
		/// <summary>
		/// This field is static, so the localized placeholder is fetched once and shared by all
		/// instances.
		/// </summary>
		private static string filterText;

		private Popup popup;
		public bool FilterMatchesAnySubstring { get; set; }

		private readonly Rennetor.Command.BridgeCommand command;
		private readonly MainWindow mainWindow;
		public ExpressionTreeFilterView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Only this constructor sets command and mainWindow, which RefreshMenu uses. The
        /// parameterless constructor also leaves the tree without a widget factory.
        /// </summary>
        public ExpressionTreeFilterView(NWidgetToWpf widgetFactory, MainWindow mainWindow, Rennetor.Command.BridgeCommand command)
		{
			InitializeComponent();
			SetWidgetFactory(widgetFactory);
			this.command = command;
			this.mainWindow = mainWindow;
			FilterMatchesAnySubstring = false;
		}

		public void SetWidgetFactory(NWidgetToWpf widgetFactory)
		{
			ExpressionTree.SetWidgetFactory(widgetFactory);
		}

		private static void InitLocalizedStrings()
		{
			if (filterText == null)
				filterText = FlLocale.getString("Type_filter_text");
		}

		private void ExpressionTreeEdit_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// enter key add selected expression
			if (e.Key == Key.Return)
			{
				ExpressionTree.AddSelectedExpression();
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Left)
			{
				ExpressionTree.CollapseExpressionNode();
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Right)
			{
				ExpressionTree.ExpandExpressionNode();
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Down)
			{
                // On Down, the placeholder is cleared before moving into the tree. Until
                // filterText has been loaded it is null, so Equals returns false and the text
                // stays as it is.
                if (ExpressionTreeEdit.Text.Equals(filterText))
                    ExpressionTreeEdit.Text = "";

				ExpressionTree.SelectNextExpression();
				e.Handled = true;
				return;
			}
			if (e.Key == Key.Up)
			{
				ExpressionTree.SelectPreviousExpression();
				e.Handled = true;
				return;
			}
			// escape to close popup
			if (e.Key == Key.Escape && popup != null)
			{
				popup.IsOpen = false;
				e.Handled = true;
				return;
			}

		}

		private void ExpressionTreeEdit_KeyUp(object sender, KeyEventArgs e)
		{
			// ignore keys that have separately managed functions
			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Escape || e.Key == Key.Return)
				return;

			// change in text so apply filter
			var tb = sender as TextBox;
			if (tb != null)
			{
                ExpressionTree.FilterExpressionTree(tb.Text, false, FilterMatchesAnySubstring);
				tb.Focus();
			}
		}

		public void InitExpressionFilterView(NMenu menu)
		{
			ExpressionTree.PopulateExpressionTree(menu);
			InitLocalizedStrings();
			ExpressionTreeEdit.Text = filterText;
		}

		public void SetEditFocus()
		{
			ExpressionTreeEdit.Focus();
			// Selecting all lets the next keystroke replace the placeholder or the previous
			// filter.
			ExpressionTreeEdit.SelectAll();
		}

		public void SetPopup(Popup popup)
		{
			this.popup = popup;
			ExpressionTree.SetPopup(popup);
		}

		private void ExpressionTreeEdit_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
            var textBox = sender as TextBox;
            textBox?.SelectAll();
		}

        private void ExpressionTreeEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            textBox?.SelectAll();
        }

		private void ExpressionTreeEdit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            var textBox = sender as TextBox;
            // The first click on an unfocused box is marked handled and only focuses it.
            // GotKeyboardFocus then selects all the text, and the click does not place a caret
            // that would undo that selection.
            if (textBox != null && !textBox.IsKeyboardFocusWithin)
			{
				e.Handled = true;
                textBox.Focus();
			}
		}

		/**
		 * Refresh the expression tree view based on a new menu
		 * 
		 **/
		public void RefreshMenu()
		{
			// RunAndWait returns the answer to the command. If the answer has no Menu, the tree
			// and text stay as they are.
			var ans = mainWindow.CommandManager.RunAndWait(command);
			if (ans.Menu != null)
				InitExpressionFilterView(ans.Menu);
		}

		/**
		 * Send text and icon for context menu
		 * 
		 **/
		public void InitContextMenuAction(string text, string icon)
		{
			ExpressionTree.InitContextMenuAction(text, icon);
		}
	}
}
