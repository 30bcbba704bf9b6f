/*
 * Holds one table row's cells and turns changes to a cell's Data property into a TableCellChanged
 * event. The event carries the row's RowIndex, the cell's ColumnIndex and the new value. Adding
 * cells to Data subscribes the row to each cell's PropertyChanged and renumbers ColumnIndex.
 * TableModel sets RowIndex and listens to the row's event.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxteTia.Controls
{
    public class TableRowModel
    {
        public event TableModel.TableCellChangedHandler TableCellChanged;
        public ObservableCollection<TableCellModel> Data { get { return data; } }
        /// <summary>
        /// Set by TableModel's RowsChanged to the row's position in Rows.
        /// </summary>
        public int RowIndex { set; get; }
        private ObservableCollection<TableCellModel> data = new ObservableCollection<TableCellModel>();

        public TableRowModel()
        {
            data.CollectionChanged += CellAdded;
        }

        /// <summary>
        /// Subscribes each new cell to PropertyChanged and keeps every cell's ColumnIndex equal to
        /// its position, renumbering only from the lowest affected index. Removed cells still carry
        /// their old ColumnIndex, which marks that start: removing cell 1 of 4 renumbers the
        /// remaining cells 1 and 2.
        /// </summary>
        private void CellAdded(object sender, NotifyCollectionChangedEventArgs evt)
        {
            switch (evt.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        int min = Data.Count;

                        for (int i = 0; i < evt.NewItems.Count; i++)
                        {
                            TableCellModel t = evt.NewItems[i] as TableCellModel;
                            min = System.Math.Min(min, evt.NewStartingIndex + i);

                            t.PropertyChanged += new PropertyChangedEventHandler(CellChanged);
                        }

                        for (int i = min; i < Data.Count; i++)
                        {
                            Data[i].ColumnIndex = i;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        int min = Data.Count;

                        for (int i = 0; i < evt.OldItems.Count; i++)
                        {
                            TableCellModel t = evt.OldItems[i] as TableCellModel;
                            min = System.Math.Min(min, t.ColumnIndex);
                            t.PropertyChanged -= new PropertyChangedEventHandler(CellChanged);
                        }

                        for (int i = min; i < Data.Count; i++)
                        {
                            Data[i].ColumnIndex = i;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The sender is read as a TableCellDataModel for its ColumnIndex and Data; only changes of
        /// the Data property become events, and other property changes are ignored.
        /// </summary>
        private void CellChanged(object sender, PropertyChangedEventArgs evt)
        {
            TableCellDataModel cell = sender as TableCellDataModel;
            TableCellChangedEventArgs cellChangedEventArgs;

            switch (evt.PropertyName)
            {
                case "Data":
                    {
                        cellChangedEventArgs = new TableCellChangedEventArgs(RowIndex, cell.ColumnIndex, cell.Data);
                        TableCellChanged?.Invoke(cellChangedEventArgs);
                    }
                    break;
            }
        }
    }
}
