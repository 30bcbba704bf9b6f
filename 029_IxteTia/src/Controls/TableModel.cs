/*
 * Keeps the row and cell models behind a table view and its popup copy: it builds them from full
 * server content, applies deltas that add or remove rows, columns and cells, and hands out WPF
 * bindings whose paths index into each row's cells. ColumnInfo, each row's Data and the columns of
 * TableGrid and PopupTable stay aligned by index, so column changes touch all of them together. A
 * cell edit travels from the cell through its row and CellChanged to TableCellChanged, which can
 * send a table change command. ApplyChanges mutes that path so server-driven changes are not
 * reported back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Rennetor.NData;
using IxteTia.Bridge;

namespace IxteTia.Controls
{
    public class TableModel : ITableCellEditable
    {
        /// <summary>
        /// Kind of cell a column holds; each value selects which cell model the content and delta
        /// builders create for that column.
        /// </summary>
        public enum ColumnType
        {
            TEXT,
            BOOLEAN,
            CHOICE,
            IMAGE
        };

        public delegate void TableCellChangedHandler(TableCellChangedEventArgs evt);
        public event TableCellChangedHandler TableCellChanged;

        /// <summary>
        /// Held weakly so the model does not keep the window alive; GetMainWindow returns null once
        /// the window is collected, and the builders that need it then do nothing.
        /// </summary>
        protected WeakReference<MainWindow> mainWindowWeak;

        /// <summary>
        /// While true, cell edits are not forwarded to TableCellChanged; ApplyChanges sets it for
        /// the length of a delta batch.
        /// </summary>
        public bool IsMute { set; get; }
        public ObservableCollection<TableRowModel> Rows { get { return rows; } }
        /// <summary>
        /// One entry per column, in column order; entry j must match cell j of every row and column
        /// j of both grids.
        /// </summary>
        public List<TableColumnInfo> ColumnInfo { get; private set; }

        /// <summary>
        /// Column types are fixed here with no icons; columns added later through AddColumns carry
        /// their icon names. Hooking RowsChanged before any row exists means every row ever added
        /// gets subscribed to CellChanged.
        /// </summary>
        public TableModel(MainWindow mainWindow, List<ColumnType> columnTypes, bool addCellChangedListener, string pathTag, string viewTag)
        {
            mainWindowWeak = new WeakReference<MainWindow>(mainWindow);
            ColumnInfo = new List<TableColumnInfo>();
            foreach (ColumnType columnType in columnTypes) {
                ColumnInfo.Add(new TableColumnInfo(columnType, null, null));
            }

            rows.CollectionChanged += RowsChanged;
            if (addCellChangedListener) {
                // With the listener on, each unmuted cell edit becomes a WidgetTableChangeCommand
                // run through the window's CommandManager. It carries pathTag, viewTag, the cell's
                // change type, and the row, column and new value. Nothing is sent once the window
                // is gone.
                TableCellChanged += (e) => {
                    var selectedCell = Rows.ElementAt(e.Row)
                                           .Data.ElementAt(e.Column);
                    var mainW = GetMainWindow();
                    if (mainW != null)
                        mainW.CommandManager.Run(new IxteTia.Bridge.WidgetTableChangeCommand(mainW, pathTag, viewTag,
                                                                                                   selectedCell.getDataChangeType(), e.Row,
                                                                                                   e.Column, e.NewValue));
                };
            }
        }

        //ITableCellEditable
        public bool IsEditable(int row, int column)
        {
            // Reads the flag of the cell at that column in that row; both indices must be in
            // range.
            return Rows[row].Data[column].IsEditable;
        }

        public System.Windows.Data.Binding GetBinding(int column)
        {
            // Paths are relative to a TableRowModel: GetBinding(2) yields "Data[2].Data", the
            // value of cell 2. Two-way mode writes edits back into the cell, which starts the
            // TableCellChanged path.
            return new System.Windows.Data.Binding("Data[" + column + "].Data") { Mode = System.Windows.Data.BindingMode.TwoWay };
        }

        public System.Windows.Data.Binding GetCheckedIconBinding(int column)
        {
            return new System.Windows.Data.Binding("Data[" + column + "].CheckedIcon") { Mode = System.Windows.Data.BindingMode.OneWay };
        }

        public System.Windows.Data.Binding GetUncheckedIconBinding(int column)
        {
            return new System.Windows.Data.Binding("Data[" + column + "].UncheckedIcon") { Mode = System.Windows.Data.BindingMode.OneWay };
        }

        public System.Windows.Data.Binding GetChoicesBinding(int column)
        {
            return new System.Windows.Data.Binding("Data[" + column + "].Choices") { Mode = System.Windows.Data.BindingMode.OneWay };
        }

        public string GetChoicesDescriptionPath()
        {
            // Display member path for the choice items bound through GetChoicesBinding.
            return "Description";
         }

        public System.Windows.Data.Binding GetChoicesSelectedItemBinding(int column)
        {
            // Two-way so picking an item writes the selection back into the cell model.
            return new System.Windows.Data.Binding("Data[" + column + "].SelectedChoice") { Mode = System.Windows.Data.BindingMode.TwoWay };
        }

        public System.Windows.Data.Binding GetImageBinding(int column)
        {

            return new System.Windows.Data.Binding("Data[" + column + "].Icon") { Mode = System.Windows.Data.BindingMode.OneWay };
        }

        public System.Windows.Data.Binding GetEditableBinding(int column)
        {
            return new System.Windows.Data.Binding("Data[" + column + "].IsEditable") { Mode = System.Windows.Data.BindingMode.TwoWay };
        }
        public System.Windows.Data.Binding GetForegroundBinding(int column)
        {
            return new System.Windows.Data.Binding("Data[" + column + "].Foreground") { Mode = System.Windows.Data.BindingMode.OneWay };
        }

        public System.Windows.Data.Binding GetToolTipBinding(int column)
        {
            return new System.Windows.Data.Binding("Data[" + column + "].ToolTip") { Mode = System.Windows.Data.BindingMode.OneWay };
        }

        /// <summary>
        /// Replaces all rows with the server content; nothing changes if the window is gone, since
        /// foreground brushes come from it. Data is indexed [row][column], and ColumnInfo must have
        /// an entry for every column of each row.
        /// </summary>
        public void SetTableContent(NTableContent nTableContent)
        {
            MainWindow mainWindow = GetMainWindow();
            if (mainWindow == null)
            {
                return;
            }

            // Clearing raises a Reset, which RowsChanged leaves alone; the rows added below are
            // numbered as they arrive.
            Rows.Clear();

            for (int i = 0; i < nTableContent.Data.Count; ++i)
            {
                TableRowModel rowModel = new TableRowModel();
                for (int j = 0; j < nTableContent.Data[i].Length; ++j)
                {
                    switch (ColumnInfo[j].ColumnType)
                    {
                        case ColumnType.CHOICE:
                            {
                                // Collects the choices for row i from every ChoiceData entry for
                                // column j; values and descriptions are paired by position, so
                                // entry k gives the k-th choice.
                                List<TableCellChoiceModel> choicesForAColumn = new List<TableCellChoiceModel>();
                                foreach (NTableChoiceColumn nTableChoiceColumn in nTableContent.ChoiceData)
                                {
                                    if (nTableChoiceColumn.Column == j)
                                    {
                                        List<string> values = nTableChoiceColumn.GetValues(i);
                                        List<string> descriptions = nTableChoiceColumn.GetDescriptions(i);
                                        for (int k = 0; k < values.Count; ++k)
                                        {
                                            choicesForAColumn.Add(new TableCellChoiceModel(this, descriptions[k], values[k]));
                                        }
                                    }
                                }
                                // Editable is indexed [column][row]; a column with fewer flags
                                // than rows falls back to its first flag, so Editable[j] = {true}
                                // makes every row of column j editable.
                                rowModel.Data.Add(
                                    new TableCellComboBoxModel(
                                        this,
                                        nTableContent.Data[i][j],
                                        nTableContent.Editable[j].Length > i ? nTableContent.Editable[j][i] : nTableContent.Editable[j][0],
                                        choicesForAColumn
                                    )
                                );
                            }
                            break;
                        case ColumnType.IMAGE:
                            {
                                // The literal text "null" means no image; any other value goes to
                                // WidgetUtil.GetImageSource.
                                rowModel.Data.Add(new TableCellImageModel(this, "null" != nTableContent.Data[i][j] ? WidgetUtil.GetImageSource(nTableContent.Data[i][j]) : null));
                            }
                            break;
                        case ColumnType.BOOLEAN:
                            {
                                // Checkbox cells take the column's icon names from ColumnInfo.
                                rowModel.Data.Add(
                                    new TableCellCheckBoxModel(
                                        this,
                                        nTableContent.Data[i][j],
                                        nTableContent.Editable[j].Length > i ? nTableContent.Editable[j][i] : nTableContent.Editable[j][0],
                                        ColumnInfo[j].CheckedIcon,
                                        ColumnInfo[j].UncheckedIcon
                                    )
                                );
                            }
                            break;
                        case ColumnType.TEXT:
                            {
                                rowModel.Data.Add(
                                    new TableCellTextModel(
                                        this,
                                        nTableContent.Data[i][j],
                                        nTableContent.Editable[j].Length > i ? nTableContent.Editable[j][i] : nTableContent.Editable[j][0]
                                    )
                                );
                            }
                            break;
                    }
                }

                Rows.Add(rowModel);
            }

            // Foreground and tooltip overrides are applied only after all rows exist, since each
            // one addresses a cell by row and column.
            foreach (NTableCellForeground nTableCellForeground in nTableContent.Foregrounds)
            {
                Rows.ElementAt(nTableCellForeground.Row).Data.ElementAt(nTableCellForeground.Column).Foreground = NWidgetToWpf.GetColorBrush(mainWindow, nTableCellForeground.Color);
            }

            foreach (NTableCellToolTip nTableCellToolTip in nTableContent.ToolTips)
            {
                Rows.ElementAt(nTableCellToolTip.Row).Data.ElementAt(nTableCellToolTip.Column).ToolTip = nTableCellToolTip.Text;
            }
        }

        /// <summary>
        /// Builds a read-only text grid from plain strings and ignores ColumnInfo; unlike the other
        /// overload it needs no window.
        /// </summary>
        public void SetTableContent(List<string[]> tableData)
        {
            Rows.Clear();

            foreach (string[] row in tableData)
            {
                TableRowModel rowModel = new TableRowModel();
                for (int i = 0; i < row.Length; ++i)
                {
                    rowModel.Data.Add(new TableCellTextModel(this, row[i], false));
                }
                Rows.Add(rowModel);
            }
        }

        /// <summary>
        /// Applies each delta in order with IsMute set, so changes made for the server do not come
        /// back as cell-change commands; the finally block clears the flag even if a delta throws.
        /// Added columns are always appended first.
        /// </summary>
        public void ApplyChanges(Table table, List<NTableDelta> nTableDeltas)
        {
            IsMute = true;
            try
            {
                foreach (NTableDelta nTableDelta in nTableDeltas)
                {
                    AddColumns(table, nTableDelta);
                    // A delta with full content removes columns before rebuilding every row, so
                    // ColumnInfo already has the new layout when cells are built from it.
                    if (nTableDelta.Content != null)
                    {
                        RemoveColumns(table, nTableDelta);
                        SetTableContent(nTableDelta.Content);
                    }
                    else
                    {
                        // Otherwise rows are added and cells updated while column indices still
                        // follow the layout before removal; RemoveColumns then drops the removed
                        // columns from every row, new ones included.
                        UpdateRowsAndCells(nTableDelta);
                        RemoveColumns(table, nTableDelta);
                    }
                    // NOSELECT leaves the selection alone; a row index of zero or more selects
                    // that row model at the given column, and any other negative value clears the
                    // row selection.
                    if (nTableDelta.Row != NTableDelta.NOSELECT)
                    {
                        if (nTableDelta.Row >= 0)
                        {
                            table.SetSelection(Rows.ElementAt(nTableDelta.Row), nTableDelta.Column);
                        }
                        else
                        {
                            //Table line deletion deselection
                            table.SetSelection(null, nTableDelta.Column);
                        }
                    }
                    // Headers are set on both TableGrid and PopupTable so the two views keep the
                    // same titles.
                    foreach (NTableHeader nTableHeader in nTableDelta.Headers)
                    {
                        table.TableGrid.Columns[nTableHeader.Column].Header = nTableHeader.Header;
                        table.PopupTable.Columns[nTableHeader.Column].Header = nTableHeader.Header;
                    }
                }
            }
            finally
            {
                IsMute = false;
            }
        }

        //NTableDelta
        private void RemoveColumns(Table table, NTableDelta nTableDelta)
        {
            // Grid columns bind to cells by a fixed index (see GetBinding). So every grid column
            // from the lowest removed index to the end is dropped, and the surviving later columns
            // are rebuilt from MovedColumns. Example: with 5 columns and RemovedColumns {1}, grid
            // columns 1 to 4 go, ColumnInfo[1] and cell 1 of every row go, and the moved columns
            // are re-added at grid indices 1, 2 and 3.
            MainWindow mainWindow = GetMainWindow();
            if (mainWindow == null)
            {
                return;
            }
            if (nTableDelta.RemovedColumns != null)
            {
                // Starting at int.MaxValue makes the first index the minimum; with an empty list
                // the grid loop removes nothing.
                int minRemovedColumn = int.MaxValue;
                foreach (int removedColumn in nTableDelta.RemovedColumns)
                {
                    minRemovedColumn = Math.Min(minRemovedColumn, removedColumn);
                }

                while (table.TableGrid.Columns.Count > minRemovedColumn)
                {
                    table.TableGrid.Columns.RemoveAt(minRemovedColumn);
                    table.PopupTable.Columns.RemoveAt(minRemovedColumn);
                }
                // Each index is applied against the list left by the previous removals, taking it
                // out of ColumnInfo and out of every row's cells.
                foreach (int removedColumn in nTableDelta.RemovedColumns)
                {
                    ColumnInfo.RemoveAt(removedColumn);
                    foreach (TableRowModel row in Rows)
                    {
                        row.Data.RemoveAt(removedColumn);
                    }
                }

                //Indexes of columns with changed choices need update
                foreach(NTableColumn movedColumn in nTableDelta.MovedColumns) 
                {
                    // Each moved column is appended at the current end of TableGrid, so they are
                    // rebuilt in the order listed; PopupTable gets the same index.
                    int columnIndex = table.TableGrid.Columns.Count;
                    NWidgetToWpf.AddATableColumn(mainWindow, movedColumn, columnIndex, table, table.TableGrid, this);
                    NWidgetToWpf.AddATableColumn(mainWindow, movedColumn, columnIndex, table, table.PopupTable, this);
                }

            }
        }

        //NTableDelta
        private void AddColumns(Table table, NTableDelta nTableDelta)
        {
            // Appends each added column at index ColumnInfo.Count in both grids and in ColumnInfo.
            // When AddedColumnData has an entry at the same position, one cell per existing row is
            // appended from that entry's per-row data. Does nothing without the window.
            MainWindow mainWindow = GetMainWindow();
            if (mainWindow == null)
            {
                return;
            }

            int addedColumnDataIndex = 0;
            foreach (NTableColumn nTableColumn in nTableDelta.AddedColumns)
            {
                int columnIndex = ColumnInfo.Count;
                NWidgetToWpf.AddATableColumn(mainWindow, nTableColumn, columnIndex, table, table.TableGrid, this);
                NWidgetToWpf.AddATableColumn(mainWindow, nTableColumn, columnIndex, table, table.PopupTable, this);

                ColumnInfo.Add(new TableColumnInfo(GetColumnType(nTableColumn), nTableColumn.CheckedIcon, nTableColumn.UncheckedIcon));

                // AddedColumnData is paired with AddedColumns by position: the second added column
                // takes AddedColumnData[1].
                if (nTableDelta.AddedColumnData.Count > addedColumnDataIndex)
                {
                    NTableRowOrColumn newColumnData = nTableDelta.AddedColumnData[addedColumnDataIndex];
                    int rowIndex = 0;
                    foreach (TableRowModel rowModel in Rows)
                    {
                        switch (ColumnInfo[columnIndex].ColumnType)
                        {
                            case ColumnType.CHOICE:
                                {
                                    List<TableCellChoiceModel> choicesForAColumn = new List<TableCellChoiceModel>();
                                    // Choices come from ChoiceData entries whose Column equals the
                                    // new column's index, taken for the current row by rowIndex.
                                    foreach (NTableChoiceColumn nTableChoiceColumn in nTableDelta.ChoiceData)
                                    {
                                        if (nTableChoiceColumn.Column == columnIndex)
                                        {
                                            List<string> values = nTableChoiceColumn.GetValues(rowIndex);
                                            List<string> descriptions = nTableChoiceColumn.GetDescriptions(rowIndex);
                                            for (int j = 0; j < values.Count; ++j)
                                            {
                                                choicesForAColumn.Add(new TableCellChoiceModel(this, descriptions[j], values[j]));
                                            }
                                        }
                                    }

                                    // Here Editable is a per-row array for the new column; a
                                    // single flag applies to every row.
                                    rowModel.Data.Add(
                                        new TableCellComboBoxModel(this, newColumnData.Data[rowIndex], newColumnData.Editable.Length > rowIndex ? newColumnData.Editable[rowIndex] : newColumnData.Editable[0], choicesForAColumn)
                                    );
                                }
                                break;
                            case ColumnType.BOOLEAN:
                                {
                                        rowModel.Data.Add(
                                        new TableCellCheckBoxModel(
                                            this,
                                           newColumnData.Data[rowIndex],
                                           newColumnData.Editable.Length > rowIndex ? newColumnData.Editable[rowIndex] : newColumnData.Editable[0],
                                           ColumnInfo[columnIndex].CheckedIcon,
                                           ColumnInfo[columnIndex].UncheckedIcon
                                        )
                                    );
                                }
                                break;
                            case ColumnType.IMAGE:
                                {
                                    rowModel.Data.Add(new TableCellImageModel(this, "null" != newColumnData.Data[rowIndex] ? WidgetUtil.GetImageSource(newColumnData.Data[rowIndex]) : null));
                                }
                                break;
                            case ColumnType.TEXT:
                                {
                                        rowModel.Data.Add(
                                        new TableCellTextModel(
                                            this,
                                            newColumnData.Data[rowIndex],
                                            newColumnData.Editable.Length > rowIndex ? newColumnData.Editable[rowIndex] : newColumnData.Editable[0]
                                        )
                                    );
                                }
                                break;
                        }
                        ++rowIndex;
                    }

                    // Overrides are applied once every row has its new cell, since they address
                    // cells by row and column.
                    foreach (NTableCellForeground nTableCellForeground in newColumnData.Foregrounds)
                    {
                        Rows.ElementAt(nTableCellForeground.Row).Data.ElementAt(nTableCellForeground.Column).Foreground = NWidgetToWpf.GetColorBrush(mainWindow, nTableCellForeground.Color);
                    }
                    foreach (NTableCellToolTip nTableCellToolTip in newColumnData.ToolTips)
                    {
                        Rows.ElementAt(nTableCellToolTip.Row).Data.ElementAt(nTableCellToolTip.Column).ToolTip = nTableCellToolTip.Text;
                    }
                }

                ++addedColumnDataIndex;
            }
        }

        /// <summary>
        /// Appends new rows, applies cell updates, then removes rows, in that order, so updates and
        /// removals count rows after the new ones are appended. Does nothing without the window.
        /// </summary>
        private void UpdateRowsAndCells(NTableDelta nTableDelta)
        {
            MainWindow mainWindow = GetMainWindow();
            if (mainWindow == null)
            {
                return;
            }

            foreach (NTableRowOrColumn newRow in nTableDelta.AddedRows)
            {
                TableRowModel rowModel = new TableRowModel();
                for (int i = 0; i < ColumnInfo.Count; ++i)
                {
                    switch (ColumnInfo[i].ColumnType)
                    {
                        case ColumnType.CHOICE:
                            {
                                List<TableCellChoiceModel> choicesForAColumn = new List<TableCellChoiceModel>();
                                List<string> values = null;
                                List<string> descriptions = null;
                                // Only the first Choices entry for column i is used; without one
                                // the combo box gets an empty choice list.
                                foreach (NTableColumnChoices columnChoices in newRow.Choices)
                                {
                                    if (columnChoices.Column == i)
                                    {
                                        values = columnChoices.Values;
                                        descriptions = columnChoices.Descriptions;
                                        for (int j = 0; j < values.Count; ++j)
                                        {
                                            choicesForAColumn.Add(new TableCellChoiceModel(this, descriptions[j], values[j]));
                                        }
                                        break;
                                    }
                                }

                                // Editable is indexed by column here; a row with fewer flags than
                                // columns falls back to its first flag.
                                rowModel.Data.Add(
                                    new TableCellComboBoxModel(this, newRow.Data[i], newRow.Editable.Length > i ? newRow.Editable[i] : newRow.Editable[0], choicesForAColumn)
                                );
                            }
                            break;
                        case ColumnType.BOOLEAN:
                            {
                                rowModel.Data.Add(
                                    new TableCellCheckBoxModel(
                                        this,
                                        newRow.Data[i],
                                        newRow.Editable.Length > i ? newRow.Editable[i] : newRow.Editable[0],
                                        ColumnInfo[i].CheckedIcon,
                                        ColumnInfo[i].UncheckedIcon
                                    )
                                );

                            }
                            break;
                        case ColumnType.IMAGE:
                            {
                                rowModel.Data.Add(new TableCellImageModel(this, "null" != newRow.Data[i] ? WidgetUtil.GetImageSource(newRow.Data[i]) : null));
                            }
                            break;
                        case ColumnType.TEXT:
                            {
                                rowModel.Data.Add(
                                    new TableCellTextModel(
                                        this,
                                        newRow.Data[i],
                                        newRow.Editable.Length > i ? newRow.Editable[i] : newRow.Editable[0]
                                    )
                                );
                            }
                            break;
                    }
                }

                // Overrides go onto the row model before it joins Rows, so they address only a
                // column.
                foreach (NTableCellForeground nTableCellForeground in newRow.Foregrounds)
                {
                    rowModel.Data.ElementAt(nTableCellForeground.Column).Foreground = NWidgetToWpf.GetColorBrush(mainWindow, nTableCellForeground.Color);
                }
                foreach (NTableCellToolTip nTableCellToolTip in newRow.ToolTips)
                {
                    rowModel.Data.ElementAt(nTableCellToolTip.Column).ToolTip = nTableCellToolTip.Text;
                }

                Rows.Add(rowModel);
            }
            // Each update is handed to the addressed cell's own ApplyChanges.
            foreach (NTableCellUpdate newCellUpdate in nTableDelta.CellUpdates)
            {
                Rows.ElementAt(newCellUpdate.Row).Data.ElementAt(newCellUpdate.Col).ApplyChanges(newCellUpdate);
            }
            if (nTableDelta.RemovedRows != null)
            {
                // Rows are removed in list order, each index counted against the rows left by
                // earlier removals; every removal triggers RowsChanged to renumber the rows after
                // it.
                foreach (int removedRow in nTableDelta.RemovedRows)
                {
                    Rows.RemoveAt(removedRow);
                }
            }
        }

        /// <summary>
        /// Keeps each row's RowIndex equal to its position, because TableRowModel puts RowIndex
        /// into every cell-change event; only rows from the lowest affected index onward are
        /// renumbered.
        /// </summary>
        private void RowsChanged(object sender, NotifyCollectionChangedEventArgs evt)
        {
            switch (evt.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        int min = Rows.Count;

                        for (int i = 0; i < evt.NewItems.Count; i++)
                        {
                            TableRowModel t = evt.NewItems[i] as TableRowModel;
                            // Example: inserting one row at index 2 into 5 rows gives min 2, so
                            // rows 2 to 5 get RowIndex 2 to 5. Each new row is also hooked to
                            // CellChanged.
                            min = Math.Min(min, evt.NewStartingIndex + i);

                            t.TableCellChanged += CellChanged;
                        }

                        for (int i = min; i < Rows.Count; i++)
                        {
                            Rows[i].RowIndex = i;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        int min = Rows.Count;

                        for (int i = 0; i < evt.OldItems.Count; i++)
                        {
                            TableRowModel t = evt.OldItems[i] as TableRowModel;
                            // Removed rows still carry their old RowIndex, which marks where
                            // renumbering starts: removing row 1 of 4 renumbers the remaining rows
                            // at positions 1 and 2.
                            min = Math.Min(min, t.RowIndex);
                        }

                        for (int i = min; i < Rows.Count; i++)
                        {
                            Rows[i].RowIndex = i;
                        }
                    }
                    break;
            }
        }

        private void CellChanged(TableCellChangedEventArgs evt)
        {
            // Muted while ApplyChanges runs; copying the event into a local before the null check
            // keeps a handler removed in between from being called as null.
            if (IsMute) {
                return;
            }
            var handler = TableCellChanged;
            if (handler != null) {
                handler(evt);
            }
        }

        /// <summary>
        /// Maps a server column type to the local kind; any other value throws.
        /// </summary>
        public static ColumnType GetColumnType(NTableColumn nTableColumn)
        {
            switch (nTableColumn.DataType())
            {
                case NTableColumn.Type.BOOLEAN:
                    return ColumnType.BOOLEAN;
                case NTableColumn.Type.CHOICE:
                    return ColumnType.CHOICE;
                case NTableColumn.Type.IMAGE:
                    return ColumnType.IMAGE;
                case NTableColumn.Type.TEXT:
                    return ColumnType.TEXT;
            }
            throw new Exception("Unknown column type.");
        }

        internal Brush GetColorBrush(NColor nColor)
        {
            return NWidgetToWpf.GetColorBrush(GetMainWindow(), nColor);
        }

        /// <summary>
        /// Returns null once the window has been collected.
        /// </summary>
        private MainWindow GetMainWindow()
        {
            MainWindow mainWindow;
            mainWindowWeak.TryGetTarget(out mainWindow);
            return mainWindow;
        }

        /// <summary>
        /// Backing store for Rows; RowsChanged is attached to it in the constructor.
        /// </summary>
        private ObservableCollection<TableRowModel> rows = new ObservableCollection<TableRowModel>();
    }

}
