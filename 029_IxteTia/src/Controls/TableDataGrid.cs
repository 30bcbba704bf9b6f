/*
 * Extends DataGrid with state and keyboard rules for table editing. Mouse clicks record the
 * display index of the clicked column and the row index of the current item. Before an edit
 * starts, the DataContext can veto it through ITableCellEditable. Selection-change notifications
 * can be dropped (IsMute) or collected while IsUpdatingSelection is true, then raised as one
 * combined event when it is set back to false. Enter switches between starting and committing an
 * edit, F2 is swallowed, and Tab while editing makes the next cell selected go straight into edit
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace IxteTia.Controls
{
    public class TableDataGrid : DataGrid
    {
        public const string PART_ShowHidePopupTable = "PART_ShowHidePopupTable";

        public static readonly DependencyProperty SortedColumnProperty =
            DependencyProperty.Register("SortedColumn", typeof(int), typeof(TableDataGrid), new FrameworkPropertyMetadata(0));

        public int SortedColumn
        {
            get { return (int)GetValue(SortedColumnProperty); }
            set
            {
                SetValue(SortedColumnProperty, value);
            }
        }

        /// <summary>
        /// Looked up by name on first read and cached. A null result is not cached, so later reads
        /// try again.
        /// </summary>
        public UIElement ShowHidePopupTable
        {
            get
            {
                if (this.showHidePopupTable == null)
                {
                    this.showHidePopupTable = WidgetUtil.GetChildControl(this, TableDataGrid.PART_ShowHidePopupTable) as UIElement;
                }
                return this.showHidePopupTable;
            }
        }

        public int SelectedColumn { get; private set;}
        public int SelectedRow { get; private set;}
        public bool IsInEditingMode { get; private set; }

        /// <summary>
        /// Setting true starts two empty collection lists. Setting false raises one event holding
        /// everything collected. The flag is cleared before the event is raised, so
        /// OnSelectedCellsChanged passes that event to the base class instead of collecting it
        /// again. Setting the current value again has no effect.
        /// </summary>
        public bool IsUpdatingSelection
        {
            get
            {
                return isUpdatingSelection;
            }
            set
            {
                if (isUpdatingSelection != value)
                {
                    isUpdatingSelection = value;
                    if (value)
                    {
                        addedSelection = new List<DataGridCellInfo>();
                        removedSelection = new List<DataGridCellInfo>();
                    }
                    else
                    {
                        SelectedCellsChangedEventArgs args = new SelectedCellsChangedEventArgs(addedSelection, removedSelection);
                        addedSelection = null;
                        removedSelection = null;

                        this.OnSelectedCellsChanged(args);
                    }
                }
            }
        }

        public bool IsMute { get; set; }

        /// <summary>
        /// After each measure pass, clears the grid's item binding group and the binding group of
        /// every generated row. Items without a generated row container return null and are
        /// skipped.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size s = base.MeasureOverride(availableSize);
            this.ItemBindingGroup = null;
            foreach (var item in Items)
            {
                DataGridRow r = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (r != null)
                {
                    r.BindingGroup = null;
                }
            }
            return s;
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            // When the DataContext does not implement ITableCellEditable, every cell is editable.
            // The check uses the row index and the column's display position.
            ITableCellEditable te = this.DataContext as ITableCellEditable;
            if (te != null && !te.IsEditable(e.Row.GetIndex(), e.Column.DisplayIndex)) { e.Cancel = true; }
            // Follows the final Cancel value, including a cancel set by handlers that ran in the
            // base call.
            this.IsInEditingMode = !e.Cancel;
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            this.IsInEditingMode = false;
        }

        private UIElement showHidePopupTable;
        private bool isUpdatingSelection;
        private List<DataGridCellInfo> addedSelection;
        private List<DataGridCellInfo> removedSelection;
        private bool enterEditOnNextCellChange;

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            try
            {
                // If we are mute, we are in a sitation where a view model wishes
                // to be set the determine table state. This situation is
                // for example when exporting a table to a string.

                if (IsMute)
                {
                    return;
                }

                // While collecting, nothing reaches the base class, so SelectedCellsChanged is not
                // raised until IsUpdatingSelection is set back to false.
                if (IsUpdatingSelection)
                {
                    addedSelection.AddRange(e.AddedCells);
                    removedSelection.AddRange(e.RemovedCells);
                }
                else
                {
                    base.OnSelectedCellsChanged(e);

                    // A Tab pressed during an edit sets this flag, and Tab then moves the
                    // selection, so the newly selected cell opens for editing.
                    if (enterEditOnNextCellChange
                        && !IsInEditingMode && e.AddedCells.Count > 0)
                    {
                        this.BeginEdit();
                    }
                }
            }
            finally
            {
                // Always make sure that we reset this...
                this.enterEditOnNextCellChange = false;
            }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest cell or column header.
        /// Clicks outside both leave SelectedColumn and SelectedRow unchanged.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            DependencyObject cell = (DependencyObject)e.OriginalSource;
            while (cell != null && !(cell is DataGridCell
                                     || cell is DataGridColumnHeader))
            {
                cell = System.Windows.Media.VisualTreeHelper.GetParent(cell);
            }

            if (cell == null)
            {
                return;
            }

            DataGridColumn column = null;
            if (cell is DataGridCell)
            {
                DataGridCell dataGridCell = cell as DataGridCell;
                column = dataGridCell.Column;
            }
            if (cell is DataGridColumnHeader)
            {
                DataGridColumnHeader dataGridColumnHeader = cell as DataGridColumnHeader;
                column = dataGridColumnHeader.Column;
            }

            if (column != null)
            {
                this.SelectedColumn = column.DisplayIndex;
            }
            else
            {
                this.SelectedColumn = -1;
            }

            if (this.CurrentItem != null)
            {
                this.SelectedRow = this.Items.IndexOf(this.CurrentItem);
            }
            else
            {
                this.SelectedRow = -1;
            }
        }

        /// <summary>
        /// Enter and F2 are marked handled and never reach the base class, so DataGrid's own
        /// handling of those keys does not run. Enter starts an edit, or commits it when already
        /// editing. Tab only sets the flag and then goes on to the base handler as usual.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab && IsInEditingMode)
            {
                enterEditOnNextCellChange = true;
            }

            //Handle Enter key
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                e.Handled = true;
                if (!IsInEditingMode)
                {
                    this.BeginEdit();
                }
                else
                {
                    this.CommitEdit();
                }
            }
            //Handle F2 key
            else if (e.Key == Key.F2)
            {
                e.Handled = true;
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }
        }
    }
}
