using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rennetor.NData;
using IxteTia.Bridge;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using IxteTia;
using System.Windows.Media;
using System.Threading;
using Rennetor.Command;
using IxteTia.Controls;

namespace IxteTia.XFiles{
	public class XDialogUtil{
        /**
         * returns true if and only if the dialog contains a widget with the given tag.
        */
		public static bool hasControl(XDialog xDlg, String widgetTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                output = xDlg.HasControl(widgetTag);
            });
            return output;
        }

        /**
         * returns true if the other widget is enabled.
        */
		public static bool isEnabled(XDialog xDlg, String widgetTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                Control control = xDlg.GetControl(widgetTag);
                output = control.IsEnabled;
            });
            return output;
        }

        /**
         * returns true if and only if the widget is selected. Valid with check boxes only.
        */
		public static bool isSelected(XDialog xDlg, String widgetTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                Control control = xDlg.GetControl(widgetTag);
                if (control is CheckBox)
                {
                    CheckBox cb = (CheckBox) control;
                    output = cb.IsChecked.Value;
                }
                else if (control is RadioButton)
                {
                    RadioButton rb = (RadioButton)control;
                    output = rb.IsChecked.Value;
                }
                else if (control is ToggleButton)
                {
                    ToggleButton tb = (ToggleButton)control;
                    output = tb.IsChecked.Value;
                }
                else if (control is CheckBorderPanel)
                {
                    CheckBorderPanel pane = (CheckBorderPanel)control;
                    output = pane.IsCheckBoxChecked.Value;
                }
                else
                {
                    throw new Exception("No check box, radio button, toggle button, or check border panel with the tag '" + widgetTag + "' in dialog '" + xDlg.GetTag() + "'.");
                }
            });
            return output;
        }

        /**
         * returns true if and only if the widget is editable or selectable. Valid with labels, text fields, and combo boxes.
        */
		public static bool isEditable(XDialog xDlg, String widgetTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                Control control = xDlg.GetControl(widgetTag);
                if (control is TextBox)
                {
                    TextBox tb = control as TextBox;
                    output = !tb.IsReadOnly;
                }
                else if (control is TextArea)
                {
                    TextArea ta = control as TextArea;
                    output = !ta.TextAreaBox.IsReadOnly;
                }
                else if (control is ComboBox)
                {
                    ComboBox cb = control as ComboBox;
                    output = cb.IsEditable;
                }
                else
                {
                    output = false;
                }
            });
            return output;
        }

        /**
         * returns true if and only if the given window manager toolbar button is in the checked/pressed state. Returns false if the button is in the unchecked/unpressed state.
        */
		public static bool isSelected(XDialog xDlg, String context, String toolbarTag, String menutag, String actionTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                IxteTia.Controls.ToolBarButton tbtn = xDlg.GetToolbarButton(context, toolbarTag, menutag, actionTag);
                output = tbtn.IsChecked.Value;
            });
            return output;
        }

        /**
         * returns true if and only if the given window manager toolbar button is enabled.
        */
		public static bool isEnabled(XDialog xDlg, String context, String toolbarTag, String menutag, String actionTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                IxteTia.Controls.ToolBarButton tbtn = xDlg.GetToolbarButton(context, toolbarTag, menutag, actionTag);

                output = tbtn.IsEnabled;
            });
            return output;
        }

        /**
         * returns the text on a button.
        */
		public static String getButtonText(XDialog xDlg, String buttonTag){
            String output = "";
            xDlg.X.Player.Execute(() =>
            {
                Button btn = (Button) xDlg.GetControl(buttonTag);
                output = (String)btn.Content;
            });
            return output;
        }

        /**
         * returns an array of the values of the choices (stored in DataFormId s) of the given combo box.
        */
		public static String[] getComboItems(XDialog xDlg, String widgetTag){
            List<String> items = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ComboBox cb = (ComboBox) xDlg.GetControl(widgetTag);
                foreach (ComboBoxItem item in cb.Items)
                {
                    items.Add((String) item.Tag);
                }
            });
            return items.ToArray();
        }

        /**
         * returns an array of the texts of the choices (stored in DataFormId s) of the given combo box.
        */
		public static String[] getComboItemsText(XDialog xDlg, String widgetTag){
            List<String> items = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ComboBox cb = (ComboBox) xDlg.GetControl(widgetTag);
                foreach (ComboBoxItem item in cb.Items)
                {
                    items.Add((String) item.Content);
                }
            });
            return items.ToArray();
        }

        /**
         * returns the zero-based index of the selected value stored in the combo box.
        */
		public static int getComboSelectedIndex(XDialog xDlg, String widgetTag){
            int output = -1;
            xDlg.X.Player.Execute(() =>
            {
                ComboBox cb = (ComboBox) xDlg.GetControl(widgetTag);
                output = cb.SelectedIndex;
            });
            return output;
        }

        /**
         * returns the value (stored in the DataFormId) of the currently selected choice in the combo box.
        */
		public static String getComboSelectedItem(XDialog xDlg, String widgetTag){
            String output = "";
            xDlg.X.Player.Execute(() =>
            {
                ComboBox cb = (ComboBox) xDlg.GetControl(widgetTag);
                output = (String) ((ComboBoxItem)cb.SelectedItem).Tag;
            });
            return output;
        }

        /**
         * returns the text of the currently selected choice in the combo box.
        */
        public static String getComboSelectedText(XDialog xDlg, String widgetTag){
            String output = "";
            xDlg.X.Player.Execute(() =>
            {
                ComboBox cb = (ComboBox) xDlg.GetControl(widgetTag);
                output = (String) ((ComboBoxItem) cb.SelectedItem).Content;
            });
            return output;
        }

        /**
         * returns an array of the values (stored in the DataFormIds) of the items in the list (a list of list
         * box items widget).
        */
		public static String[] getListItems(XDialog xDlg, String widgetTag){
            List<String> items = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ListBox lbox = (ListBox) xDlg.GetControl(widgetTag);
                foreach (ListBoxItem item in lbox.Items)
                {
                    items.Add((String) item.Tag);
                }
            });
            return items.ToArray();
        }

        /**
         * returns an array of the descriptions of the items in the list (a list of list box widget).
        */
		public static String[] getListDescriptions(XDialog xDlg, String widgetTag){
            List<String> items = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ListBox lbox = (ListBox) xDlg.GetControl(widgetTag);
                foreach (ListBoxItem item in lbox.Items)
                {
                    items.Add((String) item.Content);
                }
            });
            return items.ToArray();
        }

        /**
         * returns an array of the zero-based indices of the selected items in the given list, or -1 if no item
         * is selected.
        */
		public static int[] getSelectedListIndices(XDialog xDlg, String widgetTag){
            List<int> selectedIndices = new List<int>();
            xDlg.X.Player.Execute(() =>
            {
                ListBox lbox = (ListBox) xDlg.GetControl(widgetTag);
                IList selected = lbox.SelectedItems;
                int selectedIndex = lbox.SelectedIndex;
                int size = lbox.Items.Count;

                if (lbox.SelectionMode.Equals(SelectionMode.Single) || selectedIndex < 0)
                {
                    selectedIndices.Add(selectedIndex);
                }
                else
                {
                    for (int i = 0; i < size; i++)
                    {
                        object item = lbox.Items.GetItemAt(i);
                        if (selected.Contains(item))
                        {
                            selectedIndices.Add(i);
                        }
                    }
                }
            });
            return selectedIndices.ToArray();
        }

        /**
         * returns an array of the descriptions of the selected items in the given list.
        */
		public static String[] getListSelectedDescriptions(XDialog xDlg, String widgetTag){
            List<String> items = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ListBox lbox = (ListBox) xDlg.GetControl(widgetTag);
                foreach (ListBoxItem item in lbox.SelectedItems)
                {
                    items.Add((String) item.Content);
                }                
            });
            return items.ToArray();
        }

        /**
         * returns a list of the values (stored in the DataFormIds) of the top-level items of the tree table
         * with the given tag.
        */
		public static String[] getTreeNodes(XDialog xDlg, String treeTag){
            List<String> nodeList = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ObservableCollection<TreeViewItemModel> children = xDlg.GetMultiTreeViewModel(treeTag).Children;
                foreach (TreeViewItemModel model in children)
                {
                    nodeList.Add(model.Tag);
                }
            });
            return nodeList.ToArray();
        }
        
        /**
         * returns the leaves (not nodes of the tree, but actual leaves with no children) of the given tree with
         * the given entry tag node.
        */
		public static String[] getLeafTreeNodes(XDialog xDlg, String treeTag, String nodeTag){
            List<String> leafTags = new List<string>();
            getLeafTreeNodes(xDlg, treeTag, nodeTag, leafTags);
            return leafTags.ToArray();
        }

        private static void getLeafTreeNodes(XDialog xDlg, String treeTag, String nodeTag, List<String> leafTags)
        {
            List<TreeViewItemModel> children = getTreeNodeChildren(xDlg, treeTag, nodeTag);
            if (children.Count == 0)
            {
                leafTags.Add(nodeTag);
            }
            else
            {
                foreach (TreeViewItemModel node in children)
                {
                    getLeafTreeNodes(xDlg, treeTag, node.Tag, leafTags);
                }
            }
        }

        /**
         * returns an array of the tags of the child nodes of the node with the given tag in the given tree.
        */
		public static String[] getChildNodes(XDialog xDlg, String treeTag, String nodeTag){
            List<String> nodeTags = new List<string>();
            List<TreeViewItemModel> nodes = getTreeNodeChildren(xDlg, treeTag, nodeTag);
            foreach (TreeViewItemModel node in nodes)
            {
                nodeTags.Add(node.Tag);
            }
            return nodeTags.ToArray();
        }

        /**
         * Utility: returns the models of the child nodes of the node with the given tag in the given tree.
         * Expands the node if it is currently closed.
        */
		private static List<TreeViewItemModel> getTreeNodeChildren(XDialog xDlg, String treeTag, String nodeTag){
            xDlg.X.Player.Execute(() =>
            {
                xDlg.GetMultiTreeViewModel(treeTag).GetTreeNode(nodeTag).IsExpanded = true; 
            });
            List<TreeViewItemModel> nodeList = new List<TreeViewItemModel>();
            bool loaded = false;
            while (!loaded)
            {
                xDlg.X.Player.Execute(() =>
                {
                    ObservableCollection<TreeViewItemModel> children = xDlg.GetMultiTreeViewModel(treeTag).GetTreeNode(nodeTag).Children;
                    loaded = !(children.Count == 1 && "DUMMY".Equals(children[0].Tag));
                    if (loaded)
                    {
                        foreach (TreeViewItemModel model in children)
                        {
                            nodeList.Add(model);
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                });
            }
            return nodeList;
        }

        /**
         * returns an array of the descriptions of the child nodes of the node with the given tag in the given tree.
        */
		public static String[] getTreeNodeDescriptions(XDialog xDlg, String treeTag, String nodeTag){
            List<String> nodeList = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ObservableCollection<TreeViewItemModel> children = xDlg.GetMultiTreeViewModel(treeTag).GetTreeNode(nodeTag).Children;
                foreach (TreeViewItemModel model in children)
                {
                    nodeList.Add(model.MainLabel);
                }
            });
            return nodeList.ToArray();
        }

        /**
         * returns an array of the descriptions of the top-level nodes in the tree with the given tag.
        */
		public static String[] getTreeRootNodeDescriptions(XDialog xDlg, String treeTag){
            List<String> nodeList = new List<String>();
            xDlg.X.Player.Execute(() =>
            {
                ObservableCollection<TreeViewItemModel> children = xDlg.GetMultiTreeViewModel(treeTag).Children;
                foreach (TreeViewItemModel model in children)
                {
                    nodeList.Add(model.MainLabel);
                }
            });
            return nodeList.ToArray();
        }

        /**
         * returns the current value of the given slider.
        */
		public static int getSliderValue(XDialog xDlg, String widgetTag){
            int output = -1;
            xDlg.X.Player.Execute(() =>
            {
                System.Windows.Controls.Slider slider = (System.Windows.Controls.Slider)  xDlg.GetControl(widgetTag);
                output = (int)  slider.Value;
            });
            return output;
        }

        /**
         * returns the maximum value (as set on the dialog (doesn't include values set in the svxdlg file))
         * of the given slider.
        */
		public static int getSliderMaxValue(XDialog xDlg, String sliderTag){
            int output = -1;
            xDlg.X.Player.Execute(() =>
            {
                System.Windows.Controls.Slider slider = (System.Windows.Controls.Slider)  xDlg.GetControl(sliderTag);
                output = (int)  slider.Maximum;
            });
            return output;
        }

        /**
         * returns the minimum value (as set on the dialog (doesn't include values set in the svxdlg file))
         * of the given slider.
        */
		public static int getSliderMinValue(XDialog xDlg, String sliderTag){
            int output = -1;
            xDlg.X.Player.Execute(() =>
            {
                System.Windows.Controls.Slider slider = (System.Windows.Controls.Slider)  xDlg.GetControl(sliderTag);
                output = (int)  slider.Minimum;
            });
            return output;
        }

        /**
         * returns the text contained in the given text field or label widget.
         * This method is also valid with combo boxes - it returns the contents of the edit field of a combo
         * box widget, which for non-editable combo boxes (most of them) is the title for the combo box, not
         * the selected value.
        */
		public static String getText(XDialog xDlg, String widgetTag){
            String output = "";
            xDlg.X.Player.Execute(() =>
            {
                Control control = xDlg.GetControl(widgetTag);
                output = control is ComboBox ? ((ComboBox) control).Text : ((TextBox) control).Text;
            });
            return output;
        }

        /**
         * returns the text contained in the given IxteTia text area widget.
        */
		public static String getTextAreaText(XDialog xdlg, String areaName){
            String output = "";
            xdlg.X.Player.Execute(() =>
            {
                TextArea ta = (TextArea)  xdlg.GetControl(areaName);
                output = ta.TextAreaBox.Text;
            });
            return output;
        }

        /**
         * returns the text contained in the given IxteTia code area widget.
        */
		public static String getCodeAreaText(XDialog xdlg, String areaName){
            String output = "";
            xdlg.X.Player.Execute(() =>
            {
                ICodeArea ta = (ICodeArea)  xdlg.GetControl(areaName);
                output = ta.TestGetContent();
            });
            return output;
        }

        /**
         * returns the selected ranges ([[from line, from col, to line, to col], ...]) for the given code area
         * element.
        */
		public static int[] getCodeAreaSelection(XDialog xdlg, String areaName){
            int[] output = null;
            xdlg.X.Player.Execute(() =>
            {
                ICodeArea ca = (ICodeArea)  xdlg.GetControl(areaName);
                output = ca.TestGetSelection();
            });
            return output;
        }

        /**
         * returns the line numbers of lines that have breakpoints in the given code area element.
        */
		public static int[] getCodeAreaBreakpoints(XDialog xdlg, String areaName){
            int[] output = null;
            xdlg.X.Player.Execute(() =>
            {
                ICodeArea ca = (ICodeArea) xdlg.GetControl(areaName);
                output = ca.TestGetBreakpoints();
            });
            return output;
        }

        /**
         * returns the error markers on the code element with the given tag.
        */
		public static int[][] getCodeAreaErrorMarkers(XDialog xdlg, String areaName){
            int[][] output = null;
            xdlg.X.Player.Execute(() =>
            {
                ICodeArea ca = (ICodeArea) xdlg.GetControl(areaName);
                output = ca.TestGetErrors();
            });
            return output;
        }

        /**
         * sends the given XData command to the UI backend and returns the resulting ModelData object.
        */
		private static NModelData getXData(XDataCommand command, X x){
            CommandAnswer answer = null;
            x.Player.Execute(() =>
                {
                    answer = x.MainWindow.CommandManager.RunAndWait(command);
                });
            return answer.TestData.ModelData;
        }

        /**
         * returns the value of the text contained in the given text field or label widget as a double.
        */
		public static double getDouble(XDialog xDlg, String widgetTag){
            return Double.Parse(XDialogUtil.getText(xDlg, widgetTag));
        }

        /**
         * return the current value of the given checkbox as either "on" or "off"
        */
		public static String getCheckboxValue(XDialog xDlg, String widgetTag)
        {
            String output = "";
            xDlg.X.Player.Execute(() =>
            {
                CheckBox cb = (CheckBox) xDlg.GetControl(widgetTag);
                output = cb.IsChecked.Value ? "on" : "off";
            });
            return output;
        }

        /**
         * returns the text contained in the given text label widget.
        */
		public static String getLabelText(XDialog xDlg, String widgetTag){
            String output = "";
            xDlg.X.Player.Execute(() =>
            {
                TextBlock tb = xDlg.GetLabelTextBlock(widgetTag);
                output = tb.Text;
            });
            return output;
        }

        /**
         * returns the data contained in the given results table. The table data is returned as an
         * array of arrays of Strings.
        */
		public static String[][] getDisplayTableData(XDialog xDlg, String widgetTag){
            return getTableData(xDlg, widgetTag);
        }

        /**
         * returns the headers of the given table as an array of Strings.
        */
		public static String[] getDisplayTableHeaders(XDialog xDlg, String widgetTag){
            return getTableHeaders(xDlg, widgetTag);

        }

        public static Boolean[][] getDisplayTableWarnings(X x, String tableTag)
        {
            XDialog xdlg = x.dialog("results_table");
            x.refreshMenuInLocalToolbar("results_table", "settingstoolbar.toolbar_tables");
            x.windowAction("results_table", tableTag);
            Object outData = null;
            xdlg.X.Player.Execute(() =>
            {
                TableModel model = xdlg.GetTableModel(tableTag);
                List<TableColumnInfo> columns = model.ColumnInfo;                
                int columnCount = columns.Count();
                int rowCount = model.Rows.Count();
                Boolean[][] output = new Boolean[rowCount][];
                if (columnCount * rowCount > 0){
                    List<TableRowModel> rows = model.Rows.ToList();
                    for (int i = 0; i < rowCount; i++)
                    {
                        output[i] = new Boolean[columnCount];
                        for (int j = 0; j < columnCount; j++)
                        {
                            var foreground = (rows.ElementAt(i).Data.ElementAt(j).Foreground) as SolidColorBrush;
                            if (foreground != null && foreground.Color.R == 198 && foreground.Color.G == 146 && foreground.Color.B == 0)
                            {
                                output[i][j] = true;
                            }
                            else
                            {
                                output[i][j] = false;
                            }
                        }
                    }
                }
                outData = output;
            });
            return (Boolean[][])outData;
        }

        public static String[][] getTableData(XDialog xDlg, String widgetTag){
            Object outData = null;
            xDlg.X.Player.Execute(() =>
                {
                    TableModel model = xDlg.GetTableModel(widgetTag);
                    List<TableColumnInfo> columns = model.ColumnInfo;                
                    int columnCount = columns.Count();
                    int rowCount = model.Rows.Count();
                    String[][] output = new String[rowCount][];
                    if (columnCount * rowCount > 0){
                        // if there is anything in the table
                        List<TableRowModel> rows = model.Rows.ToList();
                        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
                        {
                            List<TableCellModel> cells = rows.ElementAt(rowIndex).Data.ToList();
                            List<String> row = new List<string>();
                            for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                            {
                                switch (columns.ElementAt(columnIndex).ColumnType)
                                {
                                    case TableModel.ColumnType.IMAGE:
                                        row.Add(null);
                                        break;
                                    case TableModel.ColumnType.BOOLEAN:
                                        if ("True".Equals(((TableCellDataModel)cells.ElementAt(columnIndex)).Data))
                                        {
                                            row.Add("on");
                                        }
                                        else
                                        {
                                            row.Add("off");
                                        }
                                        break;
                                    case TableModel.ColumnType.CHOICE:
                                    default:
                                        row.Add(((TableCellDataModel)cells.ElementAt(columnIndex)).Data);
                                        break;
                                }
                            }
                            output[rowIndex] = row.ToArray();
                        }                    
                    }
                    outData = output;
                });
            return (String[][])outData;
        }

        /**
         * returns the headers of the given table as an array of Strings.
        */
		public static String[] getTableHeaders(XDialog xDlg, String widgetTag){
            List<String> headerList = new List<string>();
            xDlg.X.Player.Execute(() =>
            {
                TableModel model = xDlg.GetTableModel(widgetTag);
                TableDataGrid tdg = ((Table)xDlg.GetControl(widgetTag)).TableGrid;

                int columnCount = tdg.Columns.Count;
                for (int i = 0; i < columnCount; i++)
                {
                    headerList.Add((String)tdg.Columns[i].Header);
                }
            });
            return headerList.ToArray();
        }

        /**
        * Returns the headers of the given table as an array of Strings.
        * Note..This method must be used when calling the get table headers method in a non-dialogbox dialog
        */
        public static String[] getTableHeaders(X x, String tag)
        {
            x.refreshMenuInLocalToolbar("results_table", "settingstoolbar.toolbar_tables");
            x.windowAction("results_table", tag);
            XDialog xdlg = x.dialog("results_table");
            return getDisplayTableHeaders(xdlg, tag);
        }

        public static int getTableColumnSortState(XDialog xDlg, String tableTag)
        {
            int output = 0;
            xDlg.X.Player.Execute(() =>
            {
                Table tableWidget = (Table)xDlg.GetControl(tableTag);
                output = tableWidget.TableGrid.SortedColumn;
            });
            return output;
        }
    
        public static int getDisplayTableColumnSortState(XDialog xDlg, String tableTag)
        {
            int output = 0;
            xDlg.X.Player.Execute(() =>
            {
                // It seems like the table widget has to be initialized at least once before the sortstate is set properly
                if ("results_table".Equals(xDlg.GetTag()))
                {
                    xDlg.X.refreshMenuInLocalToolbar("results_table", "settingstoolbar.toolbar_tables");
                    xDlg.X.windowAction("results_table", tableTag);
                }
                Table tableWidget = (Table)xDlg.GetControl(tableTag);
                output = tableWidget.TableGrid.SortedColumn;
            });
            return output;
        }

        /**
         * returns the two-dimensional array of doubles represented by the data in the given table. If the
         * table data contains evaluation results, this method parses the jdoubles appropriately and includes
         * them in the return value.
        */
		public static double[][] getTableRealData(X x, String tag){
            x.refreshMenuInLocalToolbar("results_table", "settingstoolbar.toolbar_tables");
            x.windowAction("results_table", tag);
            XDialog xdlg = x.dialog("results_table");
            String[][] data = getDisplayTableData(xdlg, tag);
            return XParseUtil.evalMatrix(x, data, tag);
        }

        /**
         * returns the two-dimensional array of Complex s represented by the data in the given table. If the
         * table data contains evaluation results, this method parses the Complex s appropriately and includes
         * them in the return value.
        */
		public static Rennetor.Util.Complex[][] getTableComplexData(X x, String tag){
            x.refreshMenuInLocalToolbar("results_table", "settingstoolbar.toolbar_tables");
            x.windowAction("results_table", tag);
            XDialog xdlg = x.dialog("results_table");
            String[][] data = getDisplayTableData(xdlg, tag);
            return XParseUtil.evalComplexMatrix(x, data);
        }

        /**
         * returns true if the given tree contains a node with the given tag.
        */
		public static bool containsNode(XDialog xDlg, String treeTag, String nodeTag){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                output = xDlg.GetMultiTreeViewModel(treeTag).HasTreeNode(nodeTag);
            });
            return output;
        }

        /**
         * returns the info string on the given equation label widget.
        */
		public static String getEquationLabelText(XDialog xdlg, String labelTag){
            String output = null;
            xdlg.X.Player.Execute(() =>
            {
                output = xdlg.GetEquationLabel(labelTag).Equation;
            });
            return output;
        }

        /**
         * returns the data strings of the selected objects in the given tree.
        */
		public static String[] getTreeSelection(XDialog xDlg, String treeTag){
            String[] output = null;
            xDlg.X.Player.Execute(() =>
            {
                output = xDlg.GetMultiTreeViewModel(treeTag).GetSelectionObjects();
            });
            return output;
        }

        /**
         * returns an array of the tags of the form sections / card panels contained in the given form.
         * If the form contains card panels, this method will return the tags of the actually visible card panel.
        */
        public static String[] getFormSectionTags(XDialog xDlg, String formTag)
        {
            String[] output = null;
            
            xDlg.X.Player.Execute(() =>
            {
                StackPanel panel = xDlg.GetStackPanel(formTag);
                IEnumerable<Section> sections = panel.Children.OfType<Section>();
                //now set size to number of sections in this panel
                output = new String[sections.Count()];
                int i=0;
                //iterate through the sections and record each one's tag
                foreach (Section section in sections)
                {
                    output[i++] = section.Tag is String ? section.Tag as String : section.Tag is WidgetPath ? (section.Tag as WidgetPath).WidgetTag : "";
                }
            });
            return output;
        }

        /**
         * returns the tag of the currently visible card in the given tabbed pane.
        */
		public static String getSelectedTab(XDialog xDlg, String tabbedPaneTag)
        {
            String output = null;
            xDlg.X.Player.Execute(() =>
            {
                if (xDlg.HasControl(tabbedPaneTag + "internal_list_box"))
                {
                    ListBox alterternativeUensNames = (ListBox)xDlg.GetControl(tabbedPaneTag + "internal_list_box");
                    output = (String)((ListBoxItem)alterternativeUensNames.SelectedItem).Tag;
                }
                else if (xDlg.HasControl(tabbedPaneTag + "_internal_tab_widget"))
                {
                    TabPane tabWidget = (TabPane)xDlg.GetControl(tabbedPaneTag + "_internal_tab_widget");
                    output = ((WidgetPath)((TabItem)tabWidget.SelectedItem).Tag).WidgetTag;
                }
                else if (xDlg.HasControl(tabbedPaneTag))
                {
                    TabPane tabWidget = (TabPane)xDlg.GetControl(tabbedPaneTag);
                    output = ((WidgetPath)((TabItem)tabWidget.SelectedItem).Tag).WidgetTag;
                }
                else
                {
                    throw new ArgumentException("Failed to find tabbed pane with tag '" + tabbedPaneTag + "'.");
                }
            });
            return output;
        }

        /**
         * returns the currently selected rows in the model builder form editor, sorted in ascending order.
        */
        public static int[] formEditorGetGridRowSelection(XDialog xDlg)
        {
            int[] row = new int[0];
            xDlg.X.Player.Execute(() =>
            {
                HashSet<int> resultSet = xDlg.GetFormEditorManager().TableLayoutManager.SelectedRows;
                row = resultSet.ToArray();
                Array.Sort(row);
            });
            return row;
        }

        /**
         * returns the currently selected columns in the model builder form editor, sorted in ascending order.
        */
        public static int[] formEditorGetGridColumnSelection(XDialog xDlg)
        {
            int[] column = new int[0];
            xDlg.X.Player.Execute(() =>
            {
                HashSet<int> resultSet = xDlg.GetFormEditorManager().TableLayoutManager.SelectedColumns;
                column = resultSet.ToArray();
                Array.Sort(column);
            });
            return column;
        }

        /**
         * returns the currently selected cells in the model builder form editor, sorted by row and then by column.
        */
        public static int[][] formEditorGetGridCellSelection(XDialog xDlg)
        {
            int[][] output = null;
            xDlg.X.Player.Execute(() =>
                {
                    output = (from v in xDlg.GetFormEditorManager().TableLayoutManager.SelectedCells
                            select new int[] { v.Key, v.Value }).ToArray();
                });
            Comparison<int[]> comp = (x, y) =>
                ((x[0] > y[0]) ? 1 : ((y[0] > x[0]) ? -1 : ((x[1] > y[1]) ? 1 : ((x[1] < y[1]) ? -1 : 0))));
            Array.Sort(output, comp);
            return output;
        }

        /**
         * Returns the current width of the given dialog box, in pixels. If the dialog box is a floating
         * window, the returned value is the width of the floating window (including the title bar).
        */
		public static int getDialogBoxWidth(XDialog xDlg){
            int output = 0;
            xDlg.X.Player.Execute(() =>
            {
                output = (int) xDlg.X.MainWindow.DialogViewManager.Windows[xDlg.X.MainWindow.DialogViewManager.DialogWindowStack.Peek()].ActualWidth;
            });
            return output;
        }

        /**
         * Returns the current height of the given dialog box, in pixels. If the dialog box is a floating
         * window, the returned value is the height of the floating window (including the title bar).
        */
		public static int getDialogBoxHeight(XDialog xDlg){
            int output = 0;
            xDlg.X.Player.Execute(() =>
            {
                output = (int) xDlg.X.MainWindow.DialogViewManager.Windows[xDlg.X.MainWindow.DialogViewManager.DialogWindowStack.Peek()].ActualHeight;
            });
            return output;
        }

        /**
         * Returns the resizability of the given dialog box.
        */
		public static bool isDialogBoxResizable(XDialog xDlg){
            bool output = false;
            xDlg.X.Player.Execute(() =>
            {
                output = xDlg.X.MainWindow.DialogViewManager.Windows[xDlg.X.MainWindow.DialogViewManager.DialogWindowStack.Peek()].ResizeMode == ResizeMode.CanResize;
            });
            return output;
        }
    }
}
