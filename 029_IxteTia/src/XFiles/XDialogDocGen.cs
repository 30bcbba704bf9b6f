/*
 * Wraps a dialog so that each widget operation both changes the dialog and is recorded as a named
 * command. Each override calls the XDialog implementation through base and also hands a lambda to
 * X.Player.Execute. That lambda builds an XDocGenCommand named after the operation, attaches the
 * operation's arguments with CommunicationUtil.AddObjectArguments, and runs it through
 * X.MainWindow.CommandManager. Most overrides call base first, so the lambda can capture results
 * such as setCombo's addedItem; clickPushButton, setRadio and setToggleButton hand over the lambda
 * before calling base. The form editor overrides only forward to base and build no command.
 */
using Rennetor.Command;
using IxteTia.Bridge;
using System;
using System.Windows.Controls;

namespace IxteTia.XFiles
{
    /// <summary>
    /// Every recording override follows one pattern: the command name is the string literal, and
    /// the arguments are added in the same order as the method's parameters. A new override should
    /// keep both the literal and the argument order in step with its own signature.
    /// </summary>
    public class XDialogDocGen : XDialog
    {
        /// <summary>
        /// Builds the dialog around an existing Grid; all setup happens in the XDialog constructor.
        /// </summary>
        public XDialogDocGen(Grid grid, X x) : base(grid, x)
        {

        }
        /// <summary>
        /// Builds the dialog from a tag string; all setup happens in the XDialog constructor.
        /// </summary>
        public XDialogDocGen(String tag, X x) : base(tag, x)
        {

        }

        /// <summary>
        /// Applies the border-panel check through base first, then records the panel tag and the
        /// new state.
        /// </summary>
        public override void setCheckBorderPanel(string checkPanelTag, bool state)
        {
            base.setCheckBorderPanel(checkPanelTag, state);

            // Every command in this class is created with X.MainWindow and true, so the literal
            // name and the arguments are all that separate one recorded operation from another.
            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setCheckBorderPanel", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, checkPanelTag, state);
                X.MainWindow.CommandManager.Run(cmd);
            });

        }

        /// <summary>
        /// The colour travels as four separate ints after the tag, in r, g, b, a order. For
        /// example, selectColor("c", 255, 0, 0, 255) produces a "selectColor" command whose
        /// arguments are "c", 255, 0, 0, 255.
        /// </summary>
        public override void selectColor(string widgetTag, int r, int g, int b, int a)
        {
            base.selectColor(widgetTag, r, g, b, a);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "selectColor", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, r, g, b, a);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Unlike most overrides, the lambda goes to X.Player.Execute before base.clickPushButton
        /// runs. Moving base above the Execute call would change which of the two happens first.
        /// </summary>
        public override void clickPushButton(string widgetTag)
        {
            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "clickPushButton", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag);
                X.MainWindow.CommandManager.Run(cmd);
            });

            base.clickPushButton(widgetTag);
        }

        /// <summary>
        /// The base check is applied for every tag. Only the recording step is conditional.
        /// </summary>
        public override void setCheck(string widgetTag, bool state)
        {
            base.setCheck(widgetTag, state);

            X.Player.Execute(() =>
            {
                // Tags ending in "_extra_selector_check_box" are changed but not recorded. For
                // example, "size_extra_selector_check_box" produces no command, while "size_check"
                // produces a "setCheck" command with its state.
                if(!widgetTag.EndsWith("_extra_selector_check_box"))
                {
                    XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setCheck", true);
                    Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, state);
                    X.MainWindow.CommandManager.Run(cmd);
                }
            });
        }

        /// <summary>
        /// Returns the value from base.setCombo unchanged, so callers see the same result as with a
        /// plain XDialog.
        /// </summary>
        public override bool setCombo(string widgetTag, string value)
        {
           // base must run first because addedItem is both captured by the lambda and returned.
           // The recorded command therefore carries the tag, the value and this flag, in that
           // order.
           bool addedItem = base.setCombo(widgetTag, value);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setCombo", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, value, addedItem);
                X.MainWindow.CommandManager.Run(cmd);
            });

            return addedItem;
        }

        /// <summary>
        /// Sets the editable text of a combo through base, then records the tag and the text.
        /// </summary>
        public override void setComboText(string widgetTag, string value)
        {
            base.setComboText(widgetTag, value);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setComboText", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, value);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Records the index exactly as passed to base, after base has applied it.
        /// </summary>
        public override void setComboIndex(string widgetTag, int index)
        {
            base.setComboIndex(widgetTag, index);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setComboIndex", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, index);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Like clickPushButton, the lambda goes to X.Player.Execute before base.setRadio is
        /// called. Only the tag is recorded, because selecting a radio needs no value.
        /// </summary>
        public override void setRadio(string widgetTag)
        {
            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setRadio", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag);
                X.MainWindow.CommandManager.Run(cmd);
            });
            base.setRadio(widgetTag);
        }

        /// <summary>
        /// Sets a text field through base, then records the tag and the value.
        /// </summary>
        public override void setText(string widgetTag, string value)
        {
            base.setText(widgetTag, value);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setText", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, value);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Same pattern as setText, recorded under the separate name "setTextArea".
        /// </summary>
        public override void setTextArea(string widgetTag, string value)
        {
            base.setTextArea(widgetTag, value);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setTextArea", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, value);
                X.MainWindow.CommandManager.Run(cmd);
            });

        }

        /// <summary>
        /// Same pattern as setText, recorded under "setCodeArea" with the text argument.
        /// </summary>
        public override void setCodeArea(string widgetTag, string text)
        {
            base.setCodeArea(widgetTag, text);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setCodeArea", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, text);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }


        /// <summary>
        /// The lambda goes to X.Player.Execute before base.setToggleButton runs. The state is
        /// recorded as passed in, not read back from the widget.
        /// </summary>
        public override void setToggleButton(string widgetTag, bool state)
        {
            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setToggleButton", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, state);
                X.MainWindow.CommandManager.Run(cmd);
            });

            base.setToggleButton(widgetTag, state);
        }

        /// <summary>
        /// Addresses a table cell by row and column index. The command carries four arguments: tag,
        /// row, column, value.
        /// </summary>
        public override void setTableValue(string widgetTag, int rowIndex, int colIndex, string value)
        {
            base.setTableValue(widgetTag, rowIndex, colIndex, value);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setTableValue", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, rowIndex, colIndex, value);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Addresses the row by matching name in column nameColIndex. It shares the name
        /// "setTableValue" with the index overload, so the recorded forms differ only in argument
        /// count (five here against four) and types.
        /// </summary>
        public override void setTableValue(string widgetTag, string name, int nameColIndex, int colIndex, string value)
        {
            base.setTableValue(widgetTag, name, nameColIndex, colIndex, value);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setTableValue", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, name, nameColIndex, colIndex, value);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Selects a table row through base, then records the tag and the row index.
        /// </summary>
        public override void selectTableRow(string widgetTag, int rowIndex)
        {
            base.selectTableRow(widgetTag, rowIndex);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "selectTableRow", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, rowIndex);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Applies the header click through base, then records the table tag and the column index.
        /// </summary>
        public override void clickTableColumnHeader(string tableTag, int colIndex)
        {
            base.clickTableColumnHeader(tableTag, colIndex);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "clickTableColumnHeader", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, tableTag, colIndex);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Same as clickTableColumnHeader, but recorded under the separate name
        /// "clickDisplayTableColumnHeader".
        /// </summary>
        public override void clickDisplayTableColumnHeader(string tableTag, int colIndex)
        {
            base.clickDisplayTableColumnHeader(tableTag, colIndex);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "clickDisplayTableColumnHeader", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, tableTag, colIndex);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Single-value form. All three setSelected overloads record under the same name, so only
        /// the second argument's type (string, string[] or int[]) tells them apart.
        /// </summary>
        public override void setSelected(string listTag, string value)
        {
            base.setSelected(listTag, value);


            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setSelected", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, listTag, value);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Multi-value form. The values array is passed to base and then to AddObjectArguments as
        /// given.
        /// </summary>
        public override void setSelected(string listTag, string[] values)
        {
            base.setSelected(listTag, values);


            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setSelected", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, listTag, values);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Index form. The indices array is passed to base and then recorded as given.
        /// </summary>
        public override void setSelected(string listTag, int[] indices)
        {
            base.setSelected(listTag, indices);


            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setSelected", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, listTag, indices);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Moves the slider through base, then records the slider name and the new value.
        /// </summary>
        public override void setSliderValue(string sliderName, int newValue)
        {
            base.setSliderValue(sliderName, newValue);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setSliderValue", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, sliderName, newValue);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Records the form tag, the section tag and the expanded flag, in that order.
        /// </summary>
        public override void setFormSectionExpanded(string formTag, string sectionTag, bool expanded)
        {
            base.setFormSectionExpanded(formTag, sectionTag, expanded);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "setFormSectionExpanded", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, formTag, sectionTag, expanded);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Wraps the single node in a one-element array and calls the array overload. Because that
        /// overload is virtual, calls always reach the override below, so exactly one "treeSelect"
        /// command is recorded, always in array form. For example, treeSelect("t", "n") records "t"
        /// and {"n"}.
        /// </summary>
        public override void treeSelect(string widgetTag, string nodeTag)
        {
            treeSelect(widgetTag, new string[] { nodeTag }); 
        }
        /// <summary>
        /// Selects the nodes through base, then records the tag and the nodeTags array.
        /// </summary>
        public override void treeSelect(string widgetTag, string[] nodeTags)
        {
            base.treeSelect(widgetTag, nodeTags);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "treeSelect", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, nodeTags);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Expands the given path through base, then records the tag and the path array.
        /// </summary>
        public override void treeExpandPath(string widgetTag, string[] path)
        {
            base.treeExpandPath(widgetTag, path);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "treeExpandPath", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, path);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Deletes the node at the path through base, then records the tag and the path array.
        /// </summary>
        public override void treeDeleteNode(string widgetTag, string[] path)
        {
            base.treeDeleteNode(widgetTag, path);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "treeDeleteNode", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, path);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Only the tag is recorded, because expanding the whole tree takes no further input.
        /// </summary>
        public override void treeExpandAll(string widgetTag)
        {
            base.treeExpandAll(widgetTag);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "treeExpandAll", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Shows the tab through base, then records the tabbed-pane tag and the tab tag.
        /// </summary>
        public override void showTab(string tabbedPaneTag, string tabTag)
        {
            base.showTab(tabbedPaneTag, tabTag);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "showTab", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, tabbedPaneTag, tabTag);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Refreshes the section menu through base, then records the section tag and the menu tag.
        /// </summary>
        public override void sectionMenuRefresh(string sectionTag, string menuTag)
        {
            base.sectionMenuRefresh(sectionTag, menuTag);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "sectionMenuRefresh", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, sectionTag, menuTag);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Runs the section action through base, then records the section tag and the action name.
        /// </summary>
        public override void sectionAction(string sectionTag, string actionName)
        {
            base.sectionAction(sectionTag, actionName);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "sectionAction", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, sectionTag, actionName);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Refreshes the widget menu through base, then records the widget tag and the menu tag.
        /// </summary>
        public override void widgetMenuRefresh(string widgetTag, string menuTag)
        {
            base.widgetMenuRefresh(widgetTag, menuTag);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "widgetMenuRefresh", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, menuTag);
                X.MainWindow.CommandManager.Run(cmd);
            });
        }

        /// <summary>
        /// Runs the widget action through base, then records the widget tag and the action name.
        /// </summary>
        public override void widgetAction(string widgetTag, string actionName)
        {
            base.widgetAction(widgetTag, actionName);

            X.Player.Execute(() =>
            {
                XDocGenCommand cmd = new XDocGenCommand(X.MainWindow, "widgetAction", true);
                Communication.Util.CommunicationUtil.AddObjectArguments(cmd, widgetTag, actionName);
                X.MainWindow.CommandManager.Run(cmd);

            });
        }

        #region Form Editor related
        /// <summary>
        /// None of the form editor overrides in this region build an XDocGenCommand. Each simply
        /// forwards to base, so grid selection, sizing, moving and margin changes go unrecorded.
        /// </summary>
        public override void formEditorSelectGridRow(int row)
        {
            base.formEditorSelectGridRow(row);
        }

        public override void formEditorSelectGridColumn(int column)
        {
            base.formEditorSelectGridColumn(column);
        }

        public override void formEditorSelectGridCells(int[][] cells)
        {
            base.formEditorSelectGridCells(cells);
        }

        public override void formEditorSelectGridTable()
        {
            base.formEditorSelectGridTable();
        }

        public override void formEditorClearGridSelection()
        {
            base.formEditorClearGridSelection();
        }

        /// <summary>
        /// Forwards the row and its fixed height to base unchanged.
        /// </summary>
        public override void formEditorFixedRowHeight(int row, int height)
        {
            base.formEditorFixedRowHeight(row, height);
        }

        public override void formEditorFixedColumnWidth(int column, int width)
        {
            base.formEditorFixedColumnWidth(column, width);
        }

        /// <summary>
        /// Widgets in the form editor are addressed by entityPath strings rather than widget tags.
        /// </summary>
        public override void formEditorWidgetHeight(string entityPath, int height)
        {
            base.formEditorWidgetHeight(entityPath, height);
        }

        public override void formEditorWidgetWidth(string entityPath, int width)
        {
            base.formEditorWidgetWidth(entityPath, width);
        }

        public override void formEditorGridTableHeight(int height)
        {
            base.formEditorGridTableHeight(height);
        }

        public override void formEditorGridTableWidth(int width)
        {
            base.formEditorGridTableWidth(width);
        }

        public override void formEditorMoveToCell(string entityPath, int row, int column)
        {
            base.formEditorMoveToCell(entityPath, row, column);
        }

        /// <summary>
        /// Forwards the left and top position for the widget to base as given.
        /// </summary>
        public override void formEditorMoveWidget(string entityPath, int left, int top)
        {
            base.formEditorMoveWidget(entityPath, left, top);
        }

        /// <summary>
        /// Takes a delta rather than an absolute size and passes it straight to base.
        /// </summary>
        public override void formEditorResizeWidth(int delta)
        {
            base.formEditorResizeWidth(delta);
        }

        public override void formEditorResizeHeight(int delta)
        {
            base.formEditorResizeHeight(delta);
        }

        /// <summary>
        /// Both flags go to base unchanged, so how select and clear combine is decided there.
        /// </summary>
        public override void formEditorSelectWidget(string entityPath, bool select, bool clear)
        {
            base.formEditorSelectWidget(entityPath, select, clear);
        }

        /// <summary>
        /// The params array goes to base as one array, so base receives the same paths whether the
        /// caller listed them inline or passed an array.
        /// </summary>
        public override void formEditorSelectWidgets(params string[] entityPaths)
        {
            base.formEditorSelectWidgets(entityPaths);
        }

        public override void formEditorAltClick(string entityPath)
        {
            base.formEditorAltClick(entityPath);
        }

        /// <summary>
        /// Forwards the Ctrl+Alt click on the entity to base, with nothing recorded.
        /// </summary>
        public override void formEditorCtrlAltClick(string entityPath)
        {
            base.formEditorCtrlAltClick(entityPath);
        }

        public override void formEditorHorizontalMargin(int margin)
        {
            base.formEditorHorizontalMargin(margin);
        }

        /// <summary>
        /// Passes the vertical margin to base as given.
        /// </summary>
        public override void formEditorVerticalMargin(int margin)
        {
            base.formEditorVerticalMargin(margin);
        }
        #endregion
    }
}
