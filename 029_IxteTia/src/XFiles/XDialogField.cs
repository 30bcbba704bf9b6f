/*
 * Drives one dialog or view of the running application for UI tests. The tag-based constructor
 * works out which view grid to use and activates it, and the widget methods then find widgets by
 * tag beneath that grid. Most setters change a widget's state and then report the change by
 * running a WidgetChangeCommand through the main window's command manager. Form editor methods act
 * on the FormEditorManager of the panel that is the grid's first child, and most of them record
 * the edit with a form editor command. Almost all widget access runs inside delegates passed to
 * X.Player.Execute, and results come back through locals the delegate sets.
 */
using System;

namespace IxteTia.XFiles
{
	using Rennetor.Command;
	using Rennetor.NData;
	using Rennetor.Util;
	using IxteTia;
	using IxteTia.Bridge;
	using IxteTia.Controls;
	using IxteTia.ControlsImpl;
	using IxteTia.FormEditor;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;

    /// <summary>
    /// Class providing the base for callback functionality
    /// </summary>
    public partial class XDialog
    {
        /// <summary>
        /// Wraps a grid that is already known and activates no view; viewTag stays empty, so
        /// action, menu and tree-expand commands issued later carry an empty view tag.
        /// </summary>
        public XDialog(System.Windows.Controls.Grid grid, X x)
        {
            this.grid = grid;
            this.X = x;
        }

        public XDialog(string tag, X x)
        {
            // A request for "settings", or for the settings view shown last, is redirected: the
            // view is looked up under the id "settings", while viewTag keeps the actual last
            // settings tag.
            bool isActivating = (tag == "settings") || (tag == x.MainWindow.ViewManager.LatestShownSettingsViewTag);
            this.X = x;
            viewTag = isActivating ? x.MainWindow.ViewManager.LatestShownSettingsViewTag : tag;
            string viewid = isActivating ? "settings" : tag;
            this.grid = x.MainWindow.ViewManager.GetView(viewid);
            // The fallback runs when no grid exists for the id, or when a non-settings view is
            // neither a visible desktop view nor an open non-modal dialog; a settings request with
            // a grid skips these visibility checks.
            if (this.grid == null || (!isActivating && !IsVisibleDesktopView(viewid) && !IsOpenNonmodalDialog(viewid)))
            {
                // First fallback is the view that contains the tag; a null container leaves the
                // grid from the first lookup in place.
                viewid = x.MainWindow.ViewManager.GetContainer(tag);
                if (viewid != null)
                {
                    this.grid = x.MainWindow.ViewManager.GetView(viewid);
                }
                // Second fallback maps a tag naming the dialog currently shown to the shared
                // "dialog" view; a null id counts as not visible, so this also applies when no
                // container was found.
                if (!IsVisibleDesktopView(viewid) && tag == x.MainWindow.DialogViewManager.GetCurrentDialogViewTag())
                {
                    viewid = "dialog";
                    this.grid = x.MainWindow.ViewManager.GetView(viewid);
                }
                // Only the fallback path has to end with a visible grid; otherwise the constructor
                // throws and no view is activated.
                if (!IsVisibleGrid(this.grid))
                {
                    throw new Exception("No dialog named or with container named '" + tag + "' was found.");
                }
            }

            // The resolved id is activated, not the original tag, so "settings", "dialog" or a
            // container id may be shown here.
            x.MainWindow.MainView.ActivateView(viewid, Rennetor.Util.ViewUtil.ShowViewOperation.DISPLAY, null);
        }

        private static bool IsVisibleGrid(Grid grid)
        {
            return grid != null && grid.IsVisible;
        }

        private bool IsVisibleDesktopView(string viewID)
        {
            // A null id occurs when GetContainer finds no container, and it counts as not visible.
            if (ReferenceEquals(viewID, null))
            {
                return false;
            }
            // A view of any type other than DesktopView counts as not visible.
            DesktopView desktopView = this.X.MainWindow.MainView.GetView(viewID) as DesktopView;
            return desktopView != null && desktopView.IsViewVisible();
        }

        private bool IsOpenNonmodalDialog(string id)
        {
            if (!ReferenceEquals(id, null))
            {
                // Only ids that start with "nonmodaldialog#" and the id "documentationview" can
                // count as open non-modal dialogs.
                if (id.StartsWith("nonmodaldialog#") || id == "documentationview")
                {
                    if (this.X.MainWindow.DialogViewManager.NonModalWindows.ContainsKey(id))
                    {
                        // The NonModalWindows entry is a key into the Windows collection, and the
                        // dialog counts as open only while that window is visible.
                        var window = this.X.MainWindow.DialogViewManager.Windows[this.X.MainWindow.DialogViewManager.NonModalWindows[id]];
                        return window.IsVisible;
                    }
                }
            }
            return false;
        }

        public string GetTag()
        {
            // After a fallback this is the name of the container or of the "dialog" view, not the
            // requested tag.
            return this.grid.Name;
        }

        public Control GetControl(string tag)
        {
            // Searches the visual tree below the grid; a node that exists but is not a Control is
            // reported the same way as a missing one.
            var control = WidgetUtil.FindVisualNode(grid, tag, false) as Control;
            if (control == null)
            {
                throw new Exception("Found no widget with tag '" + tag + "' in panel '" + this.grid.Name + "'.");
            }
            return control;
        }

        public ToolBarButton GetToolbarButton(string context, string toolbarTag, string menutag, string actionTag)
        {
            // The button tag joins the four parts with no separator, e.g. "main", "tb", "file",
            // "open" gives "maintbfileopen"; the search uses the logical tree, not the visual one.
            string toolbtnTag = context + toolbarTag + menutag + actionTag;
            ToolBarButton tbb = WidgetUtil.FindLogicalNode(grid, toolbtnTag) as ToolBarButton;
            if (tbb == null)
            {
                throw new Exception("Found no toolbar with tag '" + toolbtnTag + "' in panel '" + this.grid.Name + "'.");
            }
            return tbb;
        }

        public bool HasControl(string tag)
        {
            // Unlike GetControl, a missing tag never throws here; a node that is found but not
            // visible also yields false.
            bool hasControl = false;
            this.X.Player.Execute(() =>
            {
                FrameworkElement node = WidgetUtil.FindVisualNode(grid, tag, false);
                hasControl = (node != null) && (node.IsVisible);
            });
            return hasControl;
        }

        public TableModel GetTableModel(string tableTag)
        {
            // The table's model is its DataContext; the casts throw if the control or its context
            // has another type.
            var table = (Table)GetControl(tableTag);
            return (TableModel)table.DataContext;
        }

        public System.Windows.Controls.StackPanel GetStackPanel(string tag)
        {
            // Accepts the stack panel itself, or a ScrollViewer whose Content is a StackPanel, so
            // a scrolled panel can be addressed by the scroll viewer's tag.
            var node = WidgetUtil.FindVisualNode(grid, tag, false);
            System.Windows.Controls.StackPanel panel = null;
            if (node is System.Windows.Controls.StackPanel)
            {
                panel = node as System.Windows.Controls.StackPanel;
            }
            else if (node is ScrollViewer && ((node as ScrollViewer).Content is System.Windows.Controls.StackPanel))
            {
                panel = (node as ScrollViewer).Content as System.Windows.Controls.StackPanel;
            }

            if (panel == null)
            {
                throw new Exception("Found no stack panel with tag '" + tag + "' in panel '" + this.grid.Name + "'.");
            }
            return panel;
        }

        public TextBlock GetLabelTextBlock(string tag)
        {
            // The direct cast means a node of another type raises a cast exception instead of the
            // tag message; only a missing node reaches the null check.
            TextBlock label = (TextBlock)WidgetUtil.FindVisualNode(grid, tag, false);
            if (label == null)
            {
                throw new Exception("Found no label with tag '" + tag + "' in panel '" + this.grid.Name + "'.");
            }
            return label;
        }

        public EquationLabel GetEquationLabel(string tag)
        {
            // With as, both a missing node and a node of another type lead to the message
            // exception.
            EquationLabel label = WidgetUtil.FindVisualNode(grid, tag, false) as EquationLabel;
            if (label == null)
            {
                throw new Exception("Found no label with tag '" + tag + "' in panel '" + this.grid.Name + "'.");
            }
            return label;
        }

        public AbstractMultiTreeViewModel GetMultiTreeViewModel(string treeTag)
        {
            var tree = (MultiTreeView)GetControl(treeTag);
            if (tree == null)
            {
                throw new Exception("Found no tree with tag '" + treeTag + "' in panel '" + this.grid.Name + "'.");
            }
            // The tree's view model is its DataContext, cast to the abstract base so that any
            // derived model is accepted.
            return (AbstractMultiTreeViewModel)tree.DataContext;
        }

        /**
         * Add documentation widget
         */
        public virtual void docImage(string filename)
        {
            // Builds a "dialogDocImage" data command carrying the figure path derived from
            // filename, and hands it to X.setXData.
            XDataCommand cdi = new XDataCommand(this.X.MainWindow, "dialogDocImage");
            cdi.AddParameter("FilePath", this.X.getXInfo().getDocFigFilePath(filename));
            // RecordOnly is true when the property "cs.tsavefigs" reads "false" in any letter case
            // or falls back to the default "false"; any other value, such as "true", makes it
            // false.
            cdi.AddParameter("RecordOnly", SystemUtil.GetProperty("cs.tsavefigs", "false").ToLowerInvariant().Equals("false"));
            this.X.setXData(cdi);
        }

        public virtual void setFocus(string widgetTag)
        {
            this.X.Player.Execute(() =>
            {
                // Lookup and focus run inside the same delegate, so a missing tag throws from
                // inside Execute.
                var widget = GetControl(widgetTag);
                widget.Focus();
            });
        }

        public virtual void setCheckBorderPanel(string checkPanelTag, bool state)
        {
            this.X.Player.Execute(() =>
            {
                // Only the check state of the CheckBorderPanel is set; unlike setCheck on a plain
                // check box, no change command is run.
                var checkPanel = (CheckBorderPanel)GetControl(checkPanelTag);
                checkPanel.IsCheckBoxChecked = state;
            });
        }

        public virtual void selectColor(string widgetTag, int r, int g, int b, int a)
        {
            this.X.Player.Execute(() =>
            {
                // Colour components are cast to byte and passed in the order alpha, red, green,
                // blue; the picker is opened before the colour is set.
                var widget = (Xceed.Wpf.Toolkit.ColorPicker)GetControl(widgetTag);
                widget.IsOpen = true;
                widget.SelectedColor = Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
            });
            // The half-second pause runs outside Execute, between opening the picker and closing
            // it in a second delegate.
            Thread.Sleep(500);
            this.X.Player.Execute(() =>
            {
                var widget = (Xceed.Wpf.Toolkit.ColorPicker)GetControl(widgetTag);
                widget.IsOpen = false;
            });
        }

        public virtual void clickPushButton(string widgetTag)
        {
            this.X.Player.Execute(() =>
            {
                var command = (Button)GetControl(widgetTag);
                // A cancel button closes its parent window directly instead of raising Click; any
                // other button gets a raised ButtonBase.ClickEvent, which runs its Click handlers.
                if (command.IsCancel)
                {
                    WidgetUtil.GetParentWindow(command).Close();
                }
                else
                {
                    command.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
            });
        }

        public virtual void setCheck(string widgetTag, bool state)
        {
            this.X.Player.Execute(() =>
            {
                var widget = GetControl(widgetTag);
                // A CheckBorderPanel only gets its property set; a plain check box also reports
                // the change through a WidgetChangeCommand.
                if (widget is CheckBorderPanel)
                {
                    var checkPanel = (CheckBorderPanel)widget;
                    checkPanel.IsCheckBoxChecked = state;
                }
                else
                {
                    var checkBox = (CheckBox)widget;
                    // The check box's Tag must hold a WidgetPath; its ViewTag is used only by the
                    // plain check box command in the else branch.
                    WidgetPath path = (WidgetPath)checkBox.Tag;
                    checkBox.IsChecked = state;
                    BridgeCommand command;
                    // An extra selector check box reports on behalf of the control it belongs to:
                    // "size_extra_selector_check_box" strips to "size", and that control's
                    // WidgetPath is sent with the CHECKBOX_SELECTOR type and "True" or "False".
                    if (widgetTag.EndsWith("_extra_selector_check_box"))
                    {
                        string controlName = widgetTag.Substring(0, widgetTag.Length - "_extra_selector_check_box".Length);
                        Control control = GetControl(controlName);
                        WidgetPath controlPath = control.Tag as WidgetPath;
                        command = new WidgetChangeCommand(this.X.MainWindow, controlPath.WidgetTag, controlPath.ViewTag,
                            WidgetChangeCommand.ChangeWidgetType.CHECKBOX_SELECTOR, checkBox.IsChecked.ToString());
                    }
                    else
                    {
                        command = new WidgetChangeCommand(this.X.MainWindow, widgetTag, path.ViewTag, WidgetChangeCommand.ChangeWidgetType.CHECKBOX, state.ToString());
                    }
                    // Every WidgetChangeCommand built in this class gets the "IsX" parameter set
                    // to true before it is run.
                    command.AddParameter("IsX", true);
                    this.X.MainWindow.CommandManager.Run(command);
                }
            });
        }

        public virtual bool setCombo(string widgetTag, string value)
        {
            // Returns true only when a new item had to be added; no change command is run for the
            // selection.
            bool addedItem = false;
            this.X.Player.Execute(() =>
            {
                var widget = (ComboBox)GetControl(widgetTag);
                bool foundValue = false;
                // Items are matched by their string Tag, not by displayed content; the first match
                // is selected.
                foreach (ComboBoxItem item in widget.Items)
                {
                    if (value == (string)item.Tag)
                    {
                        widget.SelectedItem = item;
                        foundValue = true;
                        break;
                    }
                }
                // An editable combo box without a match gets a new item, with the value as both
                // tag and content, and selects it; a non-editable box without a match throws
                // below.
                if (!foundValue && widget.IsEditable)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    // The new item's Name comes from WidgetUtil.GetComboItemName for this value
                    // and box.
                    item.Name = WidgetUtil.GetComboItemName(value, widget);
                    item.Tag = value;
                    item.Content = value;
                    widget.Items.Add(item);
                    widget.SelectedItem = item;
                    addedItem = true;
                    foundValue = true;
                }
                if (!foundValue)
                {
                    throw new Exception("The item '" + value + "' not found in the combo box '" + widgetTag + "'.");
                }
            });
            return addedItem;
        }

        public virtual void setComboText(string widgetTag, string value)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ComboBox)GetControl(widgetTag);
                WidgetPath path = (WidgetPath)widget.Tag;
                // Free text is written and the selection cleared, then the text is reported with a
                // COMBOBOX change command; the Tag must hold a WidgetPath.
                widget.Text = value;
                widget.SelectedItem = null;
                BridgeCommand command = new WidgetChangeCommand(this.X.MainWindow, widgetTag, path.ViewTag, WidgetChangeCommand.ChangeWidgetType.COMBOBOX, value);
                command.AddParameter("IsX", true);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setComboIndex(string widgetTag, int index)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ComboBox)GetControl(widgetTag);
                // The index is one-based: 1 selects the first item (SelectedIndex 0), and 0 gives
                // -1, which in WPF clears the selection.
                widget.SelectedIndex = index - 1;
            });
        }

        public virtual void setRadio(string widgetTag)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (RadioButton)GetControl(widgetTag);
                // Only IsChecked is set to true; WPF unchecks the other buttons of the same group,
                // and no change command is run.
                widget.IsChecked = true;
            });
        }

        public virtual void setText(string widgetTag, string value)
        {
            this.X.Player.Execute(() =>
            {
                var widget = GetControl(widgetTag);
                WidgetPath path = null;
                // PasswordBox has no Text property, so it is handled apart; any other control type
                // throws at the TextBox cast.
                if (widget is PasswordBox)
                {
                    var widgetText = (PasswordBox)widget;
                    widgetText.Password = value;
                    path = (WidgetPath)widgetText.Tag;
                }
                else
                {
                    var widgetText = (TextBox)widget;
                    widgetText.Text = value;
                    // When the box has focus, the attached OldValue property is also set to the
                    // new text.
                    if (widgetText.IsFocused)
                    {
                        widgetText.SetValue(AttachedProperties.OldValueProperty, widgetText.Text);
                    }
                    path = (WidgetPath)widgetText.Tag;
                }
                // The raw value is reported, whichever box type took it.
                BridgeCommand command = new WidgetChangeCommand(this.X.MainWindow, widgetTag, path.ViewTag, WidgetChangeCommand.ChangeWidgetType.TEXTFIELD, value);
                command.AddParameter("IsX", true);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setTextArea(string widgetTag, string value)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (TextArea)GetControl(widgetTag);
                // The inner text box and PreviousValue both get the value before the change is
                // reported.
                widget.TextAreaBox.Text = value;
                widget.PreviousValue = value;
                WidgetPath path = (WidgetPath)widget.Tag;
                WidgetChangeCommand command = new WidgetChangeCommand(this.X.MainWindow, widgetTag, path.ViewTag, WidgetChangeCommand.ChangeWidgetType.TEXTAREA, value);
                command.AddParameter("IsX", true);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setCodeArea(string widgetTag, string text)
        {
            this.X.Player.Execute(() =>
            {
                // Each code area method applies a test edit to the ICodeArea and then runs the
                // command the widget builds with GetTestCommand, so the edit also goes through the
                // command manager.
                var widget = (ICodeArea)GetControl(widgetTag);
                widget.TestSetContent(text);
                var command = widget.GetTestCommand(this.X.MainWindow);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void insertTextInCodeArea(string widgetTag, string text, int index)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ICodeArea)GetControl(widgetTag);
                // The index is passed unchanged to TestInsertText, so its base is the one that
                // method uses.
                widget.TestInsertText(text, index);
                var command = widget.GetTestCommand(this.X.MainWindow);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setBreakpointsInMethodEditor(string widgetTag, int[] rows)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ICodeArea)GetControl(widgetTag);
                // Row numbers go unchanged to TestSetBreakpoints, and the widget's test command
                // follows.
                widget.TestSetBreakpoints(rows);
                var command = widget.GetTestCommand(this.X.MainWindow);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }
        /// <summary>
        /// Deletes text in code area.
        /// </summary>
        /// <param name="widgetTag">the widget tag </param>
        /// <param name="index">index of the first character in the text to delete, counting start at one.</param>
        /// <param name="length">number of characters to remove.</param>
        public virtual void deleteTextInCodeArea(string widgetTag, int index, int length)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ICodeArea)GetControl(widgetTag);
                widget.TestDeleteText(index, length);
                var command = widget.GetTestCommand(this.X.MainWindow);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        /// <summary>
        /// Selects the text in the code area.
        /// </summary>
        /// <param name="widgetTag">the widget tag </param>
        /// <param name="index">index of the first character in the selection, counting start at one.</param>
        /// <param name="length">length of selection, number of characters.</param>
        public virtual void setSelectionInCodeArea(string widgetTag, int index, int length)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ICodeArea)GetControl(widgetTag);
                widget.TestSetSelection(index, length);
                var command = widget.GetTestCommand(this.X.MainWindow);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setToggleButton(string widgetTag, bool state)
        {
            this.X.Player.Execute(() =>
            {
                var widget = (ToggleButton)GetControl(widgetTag);
                widget.IsChecked = state;
                WidgetPath path = (WidgetPath)widget.Tag;
                // The command uses the WidgetTag stored in the button's WidgetPath, not the
                // widgetTag argument, and reports IsChecked after the assignment, so true is sent
                // as "True".
                BridgeCommand command = new WidgetChangeCommand(this.X.MainWindow, path.WidgetTag, path.ViewTag, WidgetChangeCommand.ChangeWidgetType.TOGGLEBUTTON, widget.IsChecked.ToString());
                command.AddParameter("IsX", true);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setTableValue(string widgetTag, int rowIndex, int colIndex, string value)
        {
            this.X.Player.Execute(() =>
            {
                var model = GetTableModel(widgetTag);
                // Row and column are one-based, e.g. (2, 3) addresses Rows[1].Data[2]. A cell the
                // model reports as not editable, or whose data is not a TableCellDataModel, is
                // left unchanged without error.
                if (model.IsEditable(rowIndex - 1, colIndex - 1))
                {
                    var data = model.Rows.ElementAt(rowIndex - 1).Data.ElementAt(colIndex - 1) as TableCellDataModel;
                    if (data != null)
                    {
                        var table = (Table)GetControl(widgetTag);
                        // The target cell is selected before its data is written.
                        table.SetSelection(model.Rows.ElementAt(rowIndex - 1), colIndex - 1, false);
                        // Check box cells turn "true" or "on" in any letter case into "True";
                        // every other value, e.g. "yes", becomes "False".
                        if (data is TableCellCheckBoxModel)
                        {
                            data.Data = ((value.ToLower() == "true") || ("on" == value.ToLower())).ToString();
                        }
                        else
                        {
                            data.Data = value;
                        }
                    }
                }
            });
        }

        public virtual void setTableValue(string widgetTag, string name, int nameColIndex, int colIndex, string value)
        {
            this.X.Player.Execute(() =>
            {
                var model = GetTableModel(widgetTag);
                // The row is found by name instead of index: the first row whose cell at the
                // one-based nameColIndex has Data equal to name. Without a match nothing changes.
                foreach (var row in model.Rows)
                {
                    var rowName = row.Data[nameColIndex-1] as TableCellDataModel;
                    if ((rowName != null) && name==rowName.Data)
                    {
                        var data = row.Data.ElementAt(colIndex - 1) as TableCellDataModel;
                        // A matched row whose target cell is not a data model ends the search
                        // without a change.
                        if (data == null)
                            break;
                        var table = (Table)GetControl(widgetTag);
                        table.SetSelection(row, colIndex - 1, false);
                        if (data is TableCellCheckBoxModel)
                        {
                            data.Data = ((value.ToLower() == "true") || ("on" == value.ToLower())).ToString();
                        }
                        else
                        {
                            data.Data = value;
                        }
                        break;
                    }
                }
            });
        }

        public virtual void selectTableRow(string widgetTag, int rowIndex)
        {
            this.X.Player.Execute(() =>
            {
                var table = (Table)GetControl(widgetTag);
                var model = GetTableModel(widgetTag);
                // Selects the one-based row by selecting its first column; an index past the end
                // makes ElementAt throw.
                table.SetSelection(model.Rows.ElementAt(rowIndex - 1), 0, false);
            });
        }

        public virtual void clickTableColumnHeader(string tableTag, int colIndex)
        {
            this.X.Player.Execute(() =>
            {
                var table = (Table)this.GetControl(tableTag);
                // The one-based column is passed zero-based; clickDisplayTableColumnHeader makes
                // the same call.
                table.ClickTableColumnHeader(colIndex - 1);
            });
        }

        public virtual void clickDisplayTableColumnHeader(string tableTag, int colIndex)
        {
            this.X.Player.Execute(() =>
            {
                var table = (Table)this.GetControl(tableTag);
                table.ClickTableColumnHeader(colIndex - 1);
            });
        }

        public virtual void setSelected(string listTag, string value)
        {
            // Wraps the value in a one-element array for the multi-value overload.
            setSelected(listTag, new string[] { value });
        }

        public virtual void setSelected(string listTag, string[] values)
        {
            this.X.Player.Execute(() =>
            {
                var list = (ListBox)GetControl(listTag);
                // The tags selected before the change are kept so that the added and removed tags
                // can be worked out afterwards.
                List<string> oldSelected = new List<string>();
                foreach (ListBoxItem item in list.SelectedItems)
                {
                    oldSelected.Add((string)item.Tag);
                }
                WidgetPath path = (WidgetPath)list.Tag;
                // IsMute stays set on the list's WidgetPath while items are selected in code, and
                // the finally block resets it even when an unknown value throws; the single
                // command below then reports the result.
                path.IsMute = true;
                try
                {
                    // A multi-select list is cleared first, so only the given values stay
                    // selected; a single-select list just has SelectedItem replaced, so with
                    // several values the last one found stays selected.
                    bool isSingle = list.SelectionMode == SelectionMode.Single;
                    if (!isSingle)
                    {
                        list.SelectedItems.Clear();
                    }
                    foreach (string value in values)
                    {
                        bool foundValue = false;
                        foreach (ListBoxItem item in list.Items)
                        {
                            if (value == (string)item.Tag)
                            {
                                if (isSingle)
                                {
                                    list.SelectedItem = item;
                                }
                                else
                                {
                                    list.SelectedItems.Add(item);
                                }
                                foundValue = true;
                                break;
                            }
                        }
                        // An unknown value throws after earlier values are already selected, and
                        // then no change command is run.
                        if (!foundValue)
                        {
                            throw new Exception("The item '" + value + "' not found in the list box '" + listTag + "'.");
                        }
                    }
                }
                finally
                {
                    path.IsMute = false;
                }


                Rennetor.Command.BridgeCommand command;
                command = new WidgetChangeCommand(this.X.MainWindow, path.WidgetTag, path.ViewTag, WidgetChangeCommand.ChangeWidgetType.LISTBOX);
                command.AddParameter("IsX", true);
                // Added and Removed are set differences of tags, e.g. old {a, b} and values {b, c}
                // give Added {c} and Removed {a}; an empty side is not added as a parameter.
                IEnumerable<string> added = values.Except(oldSelected);
                IEnumerable<string> removed = oldSelected.Except(values);
                if (added.Count() > 0)
                {
                    command.AddParameter("Added", added.ToArray());
                }
                if (removed.Count() > 0)
                {
                    command.AddParameter("Removed", removed.ToArray());
                }
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public virtual void setSelected(string listTag, int[] indices)
        {
            this.X.Player.Execute(() =>
            {
                var list = (ListBox)GetControl(listTag);
                // Indices are one-based and converted first, e.g. {1, 3} selects items 0 and 2;
                // the list is cleared beforehand, nothing is muted and no change command is run.
                int[] zeroBased = new int[indices.Length];
                for (int i = 0; i < indices.Length; i++)
                {
                    zeroBased[i] = indices[i] - 1;
                }
                list.SelectedItems.Clear();
                foreach (int index in zeroBased)
                {
                    list.SelectedItems.Add(list.Items.GetItemAt(index));
                }
            });
        }

        public virtual void setSliderValue(string sliderName, int newValue)
        {
            this.X.Player.Execute(() =>
            {
                var slider = (Slider)GetControl(sliderName);
                // The slider value is set directly, with WPF coercing it into the slider's range;
                // no change command is run.
                slider.Value = newValue;
            });
        }

        public virtual void setFormSectionExpanded(string formTag, string sectionTag, bool expanded)
        {
            this.X.Player.Execute(() =>
            {
                // The section control's tag is sectionTag plus "_section", e.g. "geometry" looks
                // up "geometry_section".
                var section = (Section)GetControl(sectionTag + "_section");
                section.SectionExpander.IsExpanded = expanded;
            });
        }

        public virtual void treeSelect(string widgetTag, string nodeTag)
        {
            // Wraps the node tag in a one-element array for the multi-node overload.
            treeSelect(widgetTag, new string[] { nodeTag });
        }

        public virtual void treeSelect(string widgetTag, string[] nodeTags)
        {
            // Only "material_tree" gets the wait below, keyed on the first node tag; other trees
            // are selected at once.
            if (widgetTag == "material_tree")
            {
                if (nodeTags.Length > 0)
                {
                    // The busy tag is the part of the first node tag before its first dot plus
                    // ".busynode", e.g. "mat1.steel" gives "mat1.busynode"; without a dot IndexOf
                    // returns -1, Math.Max makes the prefix empty and the tag is ".busynode".
                    string busyTag = nodeTags[0].Substring(0, Math.Max(0, nodeTags[0].IndexOf('.'))) + ".busynode";
                    bool ok = false;
                    int numTry = 0;
                    while (!ok)
                    {
                        bool hasBusy = false;
                        // Each check runs in its own Execute, so the sleeps happen between
                        // delegates and outside them.
                        this.X.Player.Execute(() =>
                        {
                            hasBusy = this.GetMultiTreeViewModel(widgetTag).HasTreeNode(busyTag);
                        });
                        if (hasBusy) // wait until the busy node disappears.
                        {
                            // This wait has no retry limit.
                            Thread.Sleep(100);
                        }
                        else
                        {
                            this.X.Player.Execute(() =>
                            {
                                ok = this.GetMultiTreeViewModel(widgetTag).HasTreeNode(nodeTags[0]);
                            });
                            // Up to 20 retries of 100 ms, about two seconds, wait for the first
                            // node to appear; if the busy node comes back meanwhile, the busy wait
                            // takes over again.
                            if (ok == false && numTry < 20)
                            {
                                ++numTry;
                                Thread.Sleep(100);
                            }
                            else
                            {
                                ok = true; // even if the target has not been found.
                            }
                        }
                    }
                }
            }
            this.X.Player.Execute(() =>
            {
                // All requested tags are selected in one call, whether or not the wait found the
                // first node.
                this.GetMultiTreeViewModel(widgetTag).SetSelection(new List<string>(nodeTags), false);
            });
        }

        public virtual void treeExpandPath(string widgetTag, string[] path)
        {
            // path[0] is skipped, and each later element is expanded in its own Execute in array
            // order; a null path or a path with one element does nothing.
            if (path != null && path.Length > 1)
            {
                for (int i = 1; i < path.Length; i++)
                {
                    this.X.Player.Execute(() =>
                    {
                        var model = GetMultiTreeViewModel(widgetTag);
                        model.GetTreeNode(path[i]).IsExpanded = true;
                    });
                }
            }
        }

        public virtual void treeCollapsePath(string widgetTag, string[] path)
        {
            if (path != null && path.Length > 1)
            {
                // Only the last element of the path is collapsed; its ancestors keep their state.
                this.X.Player.Execute(() =>
                {
                    var model = GetMultiTreeViewModel(widgetTag);
                    model.GetTreeNode(path[path.Length - 1]).IsExpanded = false;
                });
            }
        }

        public virtual void treeDeleteNode(string widgetTag, string[] path)
        {
            if (path != null && path.Length > 1)
            {
                for (int i = 1; i < path.Length; i++)
                {
                    this.X.Player.Execute(() =>
                    {
                        throw new NotImplementedException("'treeDeleteNode' not implemented.");
                    });
                }
            }
        }

        public virtual void treeExpandAll(string widgetTag)
        {
            this.X.Player.Execute(() =>
            {
                // Runs an EXPANDALL tree change for the widget with the constant value "DUMMY",
                // using this dialog's viewTag.
                BridgeCommand command = new WidgetTreeChangeCommand(this.X.MainWindow, widgetTag, viewTag, WidgetTreeChangeCommand.ChangeType.EXPANDALL, "DUMMY");
                command.AddParameter("IsX", true);
                this.X.MainWindow.CommandManager.Run(command);
            });
        }

        public bool treeIsEmpty(string treeName)
        {
            bool isEmpty = false;
            this.X.Player.Execute(() =>
            {
                var tree = (MultiTreeView)GetControl(treeName);
                // Counts only the model's top-level Children; the DataContext must be the concrete
                // MultiTreeViewModel, not only the abstract base.
                var model = (MultiTreeViewModel)tree.DataContext;
                isEmpty = (model.Children.Count == 0);
            });
            return isEmpty;
        }

        public bool treeContains(string treeName, string nodeTag)
        {
            bool treeContains = false;
            this.X.Player.Execute(() =>
            {
                // Any exception from the lookup, such as for a missing tree, leaves the result
                // false.
                try
                {
                    treeContains = this.GetMultiTreeViewModel(treeName).GetTreeNode(nodeTag) != null;
                }
                catch (Exception) { }
            });
            return treeContains;
        }

        public virtual void showTab(string tabbedPaneTag, string tabTag)
        {
            this.X.Player.Execute(() =>
            {
                // Three layouts are tried in order: a list box named tabbedPaneTag +
                // "internal_list_box" (no underscore before "internal"), a TabPane named
                // tabbedPaneTag + "_internal_tab_widget", then a TabPane named tabbedPaneTag
                // itself.
                if (HasControl(tabbedPaneTag + "internal_list_box"))
                {
                    var listBox = (ListBox)GetControl(tabbedPaneTag + "internal_list_box");
                    // The loops do not stop at a match, so the last matching item wins; no match
                    // leaves the selection unchanged without error.
                    foreach (ListBoxItem item in listBox.Items)
                    {
                        if (tabTag == (string)item.Tag)
                        {
                            listBox.SelectedItem = item;
                        }
                    }
                }
                else if (HasControl(tabbedPaneTag + "_internal_tab_widget"))
                {
                    var tabPane = (TabPane)GetControl(tabbedPaneTag + "_internal_tab_widget");
                    foreach (TabItem item in tabPane.Items)
                    {
                        // Tab items are matched on the WidgetTag of the WidgetPath in their Tag,
                        // while list box items are matched on their string Tag.
                        if (tabTag == ((WidgetPath)item.Tag).WidgetTag)
                        {
                            tabPane.SelectedItem = item;
                        }
                    }
                }
                else if (HasControl(tabbedPaneTag))
                {
                    var tabPane = (TabPane)GetControl(tabbedPaneTag);
                    foreach (TabItem item in tabPane.Items)
                    {
                        if (tabTag == ((WidgetPath)item.Tag).WidgetTag)
                        {
                            tabPane.SelectedItem = item;
                        }
                    }
                }
                else
                {
                    throw new System.ArgumentException("Failed to find tabbed pane with tag '" + tabbedPaneTag + "'.");
                }
            });
        }

        public virtual void sectionAction(string sectionTag, string actionName)
        {
            // A focus action on a section content panel is carried out by toggling the matching
            // focus button instead of running the action, e.g. "mesh_content_pnl" tries
            // "mesh_focus", "mesh_focus_entire", then "mesh_focus_global".
            if ("focus" == actionName || "post_selection_focus" == actionName)
            {
                if (sectionTag.EndsWith("_content_pnl"))
                {
                    string toolbarTag = sectionTag.Substring(0, sectionTag.Length - "_content_pnl".Length) + "_focus";
                    string[] focussuffix = new string[] { "", "_entire", "_global" };
                    foreach (var suffix in focussuffix)
                    {
                        if (XDialogUtil.hasControl(this, toolbarTag + suffix))
                        {
                            // The first button that exists is flipped from its current state
                            // through setToggleButton, which also runs its change command, and the
                            // method returns.
                            bool isSelected = XDialogUtil.isSelected(this, toolbarTag + suffix);
                            this.setToggleButton(toolbarTag + suffix, !isSelected);
                            return;
                        }
                    }
                }
            }
            // All other cases, including focus requests with no focus button, run the action on
            // the SECTION through WidgetUtil.RunAction with this dialog's viewTag.
            this.X.Player.Execute(() =>
            {
                WidgetUtil.RunAction(this.X.MainWindow, actionName, viewTag, "SECTION", sectionTag, null, true, null, true, true);
            });
        }

        public virtual void sectionMenuRefresh(string sectionTag, string menuTag)
        {
            this.X.Player.Execute(() =>
            {
                // The refresh command carries this dialog's viewTag, which is empty when the grid
                // constructor was used.
                this.X.MainWindow.CommandManager.Run(new XRefreshSectionMenuCommand(this.X.MainWindow, viewTag, sectionTag, menuTag));
            });
        }

        public virtual void widgetMenuRefresh(string widgetTag, string menuTag)
        {
            this.X.Player.Execute(() =>
            {
                this.X.MainWindow.CommandManager.Run(new XRefreshWidgetMenuCommand(this.X.MainWindow, viewTag, widgetTag, menuTag));
            });
        }

        public virtual void widgetAction(string widgetTag, string actionName)
        {
            // Uses the same focus-button shortcut as sectionAction, but only for "focus" on tags
            // ending in "_toolbar": "parts_toolbar" tries "parts_focus", then the "_list",
            // "_tree", "_grouplist" and "_virtual" variants.
            if ("focus" == actionName && widgetTag.EndsWith("_toolbar"))
            {
                string toolbarTag = widgetTag.Substring(0, widgetTag.Length - "_toolbar".Length) + "_focus";
                string[] focussuffix = new string[] { "", "_list", "_tree", "_grouplist", "_virtual" };
                foreach (var suffix in focussuffix)
                {
                    if (XDialogUtil.hasControl(this, toolbarTag + suffix))
                    {
                        bool isSelected = XDialogUtil.isSelected(this, toolbarTag + suffix);
                        this.setToggleButton(toolbarTag + suffix, !isSelected);
                        return;
                    }
                }
            }
            // Otherwise the action is run on the WIDGET through WidgetUtil.RunAction.
            this.X.Player.Execute(() =>
            {
                WidgetUtil.RunAction(this.X.MainWindow, actionName, viewTag, "WIDGET", widgetTag, null, true, null, true, true);
            });
        }

        public bool isWidgetActionEnabled(string widgetTag, string actionName)
        {
            bool isEnabled = false;
            this.X.Player.Execute(() =>
            {
                // RunAndWait returns the answer, and the result is false when the answer carries
                // no action.
                CommandAnswer answer = this.X.MainWindow.CommandManager.RunAndWait(new GetActionStateCommand(this.X.MainWindow, viewTag, widgetTag, actionName));
                isEnabled = (answer.Action != null) && answer.Action.IsEnabled;
            });
            return isEnabled;
        }

        public virtual void formEditorSelectGridRow(int row)
        {
            this.X.Player.Execute(() =>
            {
                this.GetFormEditorManager().TableLayoutManager.SelectRow(row);
            });
        }

        public virtual void formEditorSelectGridRow(int row, bool add)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                bool contains = editorManager.TableLayoutManager.SelectedRows.Contains(row);
                // The row is toggled only when its current state differs from add, so calling
                // again with the same flag changes nothing.
                if (contains != add)
                {
                    this.GetFormEditorManager().TableLayoutManager.ToggleRowSelected(row);
                }
            });
        }

        public virtual void formEditorSelectGridColumn(int column)
        {
            this.X.Player.Execute(() =>
            {
                this.GetFormEditorManager().TableLayoutManager.SelectColumn(column);
            });
        }

        public virtual void formEditorSelectGridColumn(int column, bool add)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                bool contains = editorManager.TableLayoutManager.SelectedColumns.Contains(column);
                // Same rule as the row overload, applied to columns.
                if (contains != add)
                {
                    this.GetFormEditorManager().TableLayoutManager.ToggleColumnSelected(column);
                }
            });
        }

        public virtual void formEditorSelectGridCells(int[][] cells)
        {
            this.X.Player.Execute(() =>
            {
                var lm = this.GetFormEditorManager().TableLayoutManager;
                // Each entry is a {row, column} pair; the first replaces the current selection and
                // the rest are added to it. An empty array leaves the selection untouched.
                if (cells.Length > 0)
                {
                    lm.SelectCell(cells[0][0], cells[0][1]);
                }
                for (int i = 1; i < cells.Length; i++)
                {
                    lm.AddSelectCell(cells[i][0], cells[i][1]);
                }
            });
        }

        public virtual void formEditorSelectGridTable()
        {
            this.X.Player.Execute(() =>
            {
                var lm = this.GetFormEditorManager().TableLayoutManager;
                lm.SelectTable();
            });
        }

        public virtual void formEditorClearGridSelection()
        {
            this.X.Player.Execute(() =>
            {
                this.GetFormEditorManager().TableLayoutManager.ClearAllSelections();
            });
        }

        public virtual void formEditorClearGridSelection(bool keepRows, bool keepCols)
        {
            this.X.Player.Execute(() =>
            {
                // Keeps selected rows or columns as requested; the first argument is false here.
                this.GetFormEditorManager().TableLayoutManager.ClearAllSelections(false, keepRows, keepCols);
            });
        }

        public virtual void formEditorFixedRowHeight(int row, int height)
        {
            this.X.Player.Execute(() =>
            {
                var lm = this.GetFormEditorManager().TableLayoutManager;
                // The row gets the height and a row type equal to the height as text, e.g. 40 and
                // "40", and then the view model is refreshed from the grid; no record command is
                // run.
                lm.SetRowHeight(row, height);
                lm.SetRowType(row, Convert.ToString(height));
                lm.UpdateViewModelFromGrid(false, true, null, null);
            });
        }

        public virtual void formEditorFixedColumnWidth(int column, int width)
        {
            this.X.Player.Execute(() =>
            {
                var lm = this.GetFormEditorManager().TableLayoutManager;
                // Same as the row case: 120 sets width 120 and column type "120".
                lm.SetColumnWidth(column, width);
                lm.SetColumnType(column, Convert.ToString(width));
                lm.UpdateViewModelFromGrid(false, true, null, null);
            });
        }

        public virtual void formEditorWidgetHeight(string entityPath, int height)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // The first Execute sizes the widget; the second looks it up again, refreshes the
                // view model for that entity and records the height.
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                widgetData.Widget.Height = height;
                // A Stretch vertical alignment becomes Top; any other alignment is kept.
                if (widgetData.Widget.VerticalAlignment == VerticalAlignment.Stretch)
                {
                    widgetData.Widget.VerticalAlignment = VerticalAlignment.Top;
                }
            });
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                // The entity path goes in the fourth argument of UpdateViewModelFromGrid for
                // heights and in the third for widths.
                editorManager.TableLayoutManager.UpdateViewModelFromGrid(false, true, null, entityPath);
                this.X.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(this.X.MainWindow, editorManager.TableLayoutManager.getViewID(), widgetData.EntityPath, height, FormEditorGridSelectCommand.Select.RECORD_WIDGET_HEIGHT));
            });
        }

        public virtual void formEditorWidgetWidth(string entityPath, int width)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                widgetData.Widget.Width = width;
                // Mirrors formEditorWidgetHeight for width: a Stretch horizontal alignment becomes
                // Left.
                if (widgetData.Widget.HorizontalAlignment == HorizontalAlignment.Stretch)
                {
                    widgetData.Widget.HorizontalAlignment = HorizontalAlignment.Left;
                }
            });
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                editorManager.TableLayoutManager.UpdateViewModelFromGrid(false, true, entityPath, null);
                this.X.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(this.X.MainWindow, editorManager.TableLayoutManager.getViewID(), widgetData.EntityPath, width, FormEditorGridSelectCommand.Select.RECORD_WIDGET_WIDTH));
            });
        }

        public virtual void formEditorGridTableHeight(int height)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // The grid height is set in one Execute, and it is refreshed and recorded in a
                // second.
                editorManager.TableLayoutManager.SetGridHeight(height);
            });
            this.X.Player.Execute(() =>
            {
                var lm = this.GetFormEditorManager().TableLayoutManager;
                lm.UpdateViewModelFromGrid();
                lm.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(this.X.MainWindow, lm.getViewID(), FormEditorGridSelectCommand.Select.RECORD_TABLE_HEIGHT, height));
            });
        }

        public virtual void formEditorGridTableWidth(int width)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // The grid width is set in one Execute, and it is refreshed and recorded in a
                // second.
                editorManager.TableLayoutManager.SetGridWidth(width);
            });
            this.X.Player.Execute(() =>
            {
                var lm = this.GetFormEditorManager().TableLayoutManager;
                lm.UpdateViewModelFromGrid();
                lm.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(this.X.MainWindow, lm.getViewID(), FormEditorGridSelectCommand.Select.RECORD_TABLE_WIDTH, width));
            });
        }

        public virtual void formEditorMoveToCell(string entityPath, int row, int column)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                // Moves the widget to the cell and highlights that cell; unlike the resize and
                // move methods, nothing is recorded.
                editorManager.TableLayoutManager.MoveToCell(widgetData.Widget, row, column);
                editorManager.TableLayoutManager.HighlightCell(row, column);
            });
        }

        public virtual void formEditorMoveWidget(string entityPath, int left, int top)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                // Both coordinates are shifted by 20 before the move, e.g. (10, 5) becomes (30,
                // 25); the move is then recorded for this single widget.
                editorManager.EditorPanel.MoveControl(widgetData.Widget, left + 20, top + 20);
                editorManager.EditorPanel.UpdateViewModel(false, false, true);
                var control = new SelectedControl() { EditorWidget = widgetData, Control = widgetData.Widget };
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, new List<SelectedControl> { control }, FormEditorSketchRecordCommand.Type.MOVE));
            });
        }

        public virtual void formEditorResizeWidth(int delta)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // Resizes the widgets currently selected: a negative delta uses the left-relative
                // mode and zero or a positive delta the right-relative one, e.g. -10 uses
                // RESIZE_LEFT_RELATIVE.
                editorManager.EditorPanel.ChangeWidthOfSelected(delta, delta < 0 ? ResizeType.RESIZE_LEFT_RELATIVE : ResizeType.RESIZE_RIGHT_RELATIVE);
            });
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // The second step refreshes the view model with flags true, false, true, where the
                // height variant uses false, true, true, and records the delta.
                editorManager.EditorPanel.UpdateViewModel(true, false, true);
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, delta, FormEditorSketchRecordCommand.Type.RESIZEWIDTH));
            });
        }

        public virtual void formEditorResizeHeight(int delta)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                editorManager.EditorPanel.ChangeHeightOfSelected(delta, delta < 0 ? ResizeType.RESIZE_TOP_RELATIVE : ResizeType.RESIZE_BOTTOM_RELATIVE);
            });
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // The view model refresh for height uses flags false, true, true before the delta
                // is recorded.
                editorManager.EditorPanel.UpdateViewModel(false, true, true);
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, delta, FormEditorSketchRecordCommand.Type.RESIZEHEIGHT));
            });
        }

        public virtual void formEditorSelectWidget(string entityPath, bool select, bool clear)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                {
                    throw new Exception("Found no form object with the path '" + entityPath + "'.");
                }
                var widgetData = editorManager.FormWidget.Widgets[entityPath];
                // clear goes in as the second SelectControl argument and select negated as the
                // third; the same flags are recorded with the widget.
                editorManager.EditorPanel.SelectControl(widgetData.Widget, clear, !select);
                editorManager.EditorPanel.UpdateViewModel();
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, widgetData, select, clear, FormEditorSketchRecordCommand.Type.SELECT));
            });
        }

        public virtual void formEditorSelectWidgets(params string[] entityPaths)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = this.GetFormEditorManager();
                // The selection is cleared and each widget is then added without clearing; an
                // unknown path throws after earlier widgets are already selected and before
                // anything is recorded.
                editorManager.EditorPanel.ClearSelected();
                var widgets = new List<FormEditorWidget>();
                foreach (var entityPath in entityPaths)
                {
                    if (!editorManager.FormWidget.Widgets.ContainsKey(entityPath))
                    {
                        throw new Exception("Found no form object with the path '" + entityPath + "'.");
                    }
                    var editorWidget = editorManager.FormWidget.Widgets[entityPath];
                    var widget = editorWidget.Widget;
                    widgets.Add(editorWidget);
                    editorManager.EditorPanel.SelectControl(widget, false, false);
                }
                editorManager.EditorPanel.UpdateViewModel();
                // All selected widgets are recorded together as one MULTISELECT.
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, widgets, FormEditorSketchRecordCommand.Type.MULTISELECT));
            });
        }

        public virtual void formEditorAltClick(string entityPath)
        {
            this.X.Player.Execute(() =>
            {
                // Runs the double-click command with only the first flag set;
                // formEditorCtrlAltClick sets the second flag too.
                this.X.MainWindow.CommandManager.Run(new FormEditorDoubleClickCommand(this.X.MainWindow, entityPath, true, false));
            });
        }

        public virtual void formEditorCtrlAltClick(string entityPath)
        {
            this.X.Player.Execute(() =>
            {
                this.X.MainWindow.CommandManager.Run(new FormEditorDoubleClickCommand(this.X.MainWindow, entityPath, true, true));
            });
        }

        public virtual void formEditorHorizontalMargin(int margin)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = GetFormEditorManager();
                // The requested margin is absolute, but the managers take a change, so the current
                // margin is subtracted, e.g. current 10 and margin 15 change it by 5. The table
                // layout or the free editor panel is used, depending on which one is shown.
                if (editorManager.IsShowingTableLayout)
                {
                    editorManager.TableLayoutManager.ChangeHorizontalMargin(margin - editorManager.TableLayoutManager.HorizontalMargin);
                    editorManager.TableLayoutManager.UpdateViewModelFromGrid();
                }
                else
                {
                    editorManager.EditorPanel.ChangeHorizontalMargin(margin - editorManager.EditorPanel.HorizontalMargin);
                    editorManager.EditorPanel.UpdateViewModel();
                }
                // The true argument marks a horizontal margin in the record command.
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, margin, true, FormEditorSketchRecordCommand.Type.MARGIN));
            });
        }

        public virtual void formEditorVerticalMargin(int margin)
        {
            this.X.Player.Execute(() =>
            {
                var editorManager = GetFormEditorManager();
                if (editorManager.IsShowingTableLayout)
                {
                    // As in formEditorHorizontalMargin, the absolute margin becomes a change from
                    // the current vertical margin.
                    editorManager.TableLayoutManager.ChangeVerticalMargin(margin - editorManager.TableLayoutManager.VerticalMargin);
                    editorManager.TableLayoutManager.UpdateViewModelFromGrid();
                }
                else
                {
                    editorManager.EditorPanel.ChangeVerticalMargin(margin - editorManager.EditorPanel.VerticalMargin);
                    editorManager.EditorPanel.UpdateViewModel();
                }
                // The false argument marks a vertical margin in the record command.
                this.X.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.X.MainWindow, margin, false, FormEditorSketchRecordCommand.Type.MARGIN));
            });
        }

        public FormEditorManager GetFormEditorManager()
        {
            // The form editor panel must be the grid's first child; any other first child leads to
            // the message exception.
            FormEditorPanel editorPanel = this.grid.Children[0] as FormEditorPanel;
            if (editorPanel == null)
            {
                throw new Exception("Found no editor panel in panel '" + this.grid.Name + "'.");
            }
            return editorPanel.EditorManager;
        }
    }
}
