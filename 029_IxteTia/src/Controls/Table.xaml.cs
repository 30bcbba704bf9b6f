/*
 * Hosts a main data grid and a larger pop-up copy of it that shares the main grid's DataContext.
 * The constructor sets the selection mode and waits for each grid's Loaded event to hook up its
 * show/hide button, because those buttons come from the grid templates. Opening the pop-up copies
 * the main selection into it and then mirrors every later pop-up selection change back into the
 * main grid until the pop-up closes. Header clicks from either grid come back as a column index
 * through TableColumnHeaderClicked. SetSelection, InsertText and StartEditing act on the pop-up
 * while it is open and on the main grid otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IxteTia.Bridge;
using System.Windows.Data;

namespace IxteTia.Controls
{
	public partial class Table : UserControl
	{
		#region Member fields and declarations

		/// <summary>
		/// Defaults to false, which matches the Collapsed resizer in the markup; the change
		/// callback keeps the thumb's visibility in step with later values.
		/// </summary>
		public static readonly DependencyProperty IsResizerVisibleProperty =
			DependencyProperty.Register("IsResizerVisible", typeof(Boolean), typeof(Table), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ResizerVisibility_Changed)));

		public bool IsResizerVisible
		{
			get { return (bool)GetValue(IsResizerVisibleProperty); }
			set { SetValue(IsResizerVisibleProperty, value); }
		}

		/// <summary>
		/// SetSelection sends selection to the pop-up only when this is true and the pop-up is
		/// open; InsertText and StartEditing check only whether the pop-up is open.
		/// </summary>
		public static readonly DependencyProperty IsPopUpTableSupportedProperty =
			DependencyProperty.Register("IsPopUpTableSupported", typeof(Boolean), typeof(Table), new FrameworkPropertyMetadata(false));

		public bool IsPopUpTableSupported
		{
			get { return (bool)GetValue(IsPopUpTableSupportedProperty); }
			set { SetValue(IsPopUpTableSupportedProperty, value); }
		}

		/// <summary>
		/// The argument carries the zero-based position of the clicked column in the grid's Columns
		/// collection.
		/// </summary>
		public delegate void TableColumnHeaderClickHandler(TableColumnHeaderClickEventArgs evt);
		public event TableColumnHeaderClickHandler TableColumnHeaderClicked;

		/// <summary>
		/// Used only to cap the pop-up's first size to the main view's width and height.
		/// </summary>
		private readonly MainWindow mainWindow;

		/// <summary>
		/// The handlers are kept in fields so that the same delegate instance added in a Loaded
		/// handler can be removed again in PopupTable_Unloaded.
		/// </summary>
		private RoutedEventHandler ShowPopupButtonClickHandler;
		private RoutedEventHandler HidePopupButtonClickHandler;
		/// <summary>
		/// Set after the first opening, so the initial sizing runs once and later openings keep any
		/// size the user dragged to.
		/// </summary>
		private bool popupTableShown;
		#endregion
		#region Constructor

		/// <summary>
		/// A read-only table selects whole rows, and multiSelect turns on extended selection;
		/// Editable cannot change after construction.
		/// </summary>
		public Table(MainWindow mainWindow, bool editable, bool multiSelect)
		{
			InitializeComponent();
			this.mainWindow = mainWindow;
			this.Editable = editable;
			if (!editable)
			{
				this.TableGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
			}
			if (multiSelect)
			{
				this.TableGrid.SelectionMode = DataGridSelectionMode.Extended;
			}
			ShowPopupButtonClickHandler = new RoutedEventHandler(ShowPopupTableButton_Click);
			HidePopupButtonClickHandler = new RoutedEventHandler(HidePopupTableButton_Click);
			// The show/hide buttons exist only after the grid templates are applied, so they are
			// wired in Loaded rather than here.
			this.TableGrid.Loaded += TableGrid_Loaded;
			this.PopupTable.Loaded += PopupTable_Loaded;
			this.PopupTable.Unloaded += PopupTable_Unloaded;
		}

		private void PopupTable_Loaded(object sender, RoutedEventArgs e)
		{
			// On the pop-up copy, the button closes the pop-up.
			if (PopupTable.ShowHidePopupTable is Button popupButton)
			{
				popupButton.Click += HidePopupButtonClickHandler;
			}
		}

		private void TableGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// On the main grid, the same template button opens the pop-up.
			if (TableGrid.ShowHidePopupTable is Button popupButton)
			{
				popupButton.Click -= ShowPopupButtonClickHandler;
				popupButton.Click += ShowPopupButtonClickHandler;
			}
		}

		private void PopupTable_Unloaded(object sender, RoutedEventArgs e)
		{
			if (PopupTable.ShowHidePopupTable is Button popupButton)
			{
				popupButton.Click -= HidePopupButtonClickHandler;
			}
		}
		#endregion
		#region Properties

		public bool Editable { get; private set; }

		/// <summary>
		/// Source is always a Table, because the property is registered on Table.
		/// </summary>
		private static void ResizerVisibility_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var table = source as Table;
			if ((bool)e.NewValue)
			{
				table.Resizer.Visibility = Visibility.Visible;
			}
			else
			{
				table.Resizer.Visibility = Visibility.Collapsed;
			}
		}
		#endregion
		#region Public methods


		/// <summary>
		/// Builds the cell template in code with FrameworkElementFactory: a DisablableImage whose
		/// source comes from the given binding and whose width is fixed.
		/// </summary>
		public DataTemplate MakeImageColumnDataTemplate(Binding imageSourceBinding, double imageWidth)
		{
			DataTemplate dataTemplate = new DataTemplate();
			FrameworkElementFactory factory = new FrameworkElementFactory(typeof(DisablableImage));
			factory.SetBinding(DisablableImage.DisablableSourceProperty, imageSourceBinding);
			factory.SetValue(Image.WidthProperty, imageWidth);
			dataTemplate.VisualTree = factory;

			return dataTemplate;
		}

		/// <summary>
		/// Cell template for a check box drawn with icons; the check box is enabled only while
		/// isEditableBinding yields true.
		/// </summary>
		public DataTemplate MakeCheckBoxColumnDataTemplate(Binding isCheckedBinding, Binding checkedIconBinding,
			Binding uncheckedIconBinding, Binding isEditableBinding)
		{
			DataTemplate dataTemplate = new DataTemplate();
			FrameworkElementFactory factory = new FrameworkElementFactory(typeof(ImageCheckBox));
			factory.SetBinding(ImageCheckBox.IsCheckedProperty, isCheckedBinding);
			factory.SetBinding(ImageCheckBox.CheckedIconProperty, checkedIconBinding);
			factory.SetBinding(ImageCheckBox.UncheckedIconProperty, uncheckedIconBinding);
			factory.SetBinding(IsEnabledProperty, isEditableBinding);
			dataTemplate.VisualTree = factory;

			return dataTemplate;
		}

		/// <summary>
		/// The combo box lists the items from descriptionsBinding and shows each one's
		/// descriptionPath member as its text.
		/// </summary>
		public DataTemplate MakeComboBoxColumnDataTemplate(Binding descriptionsBinding, string descriptionPath, Binding selectedItemBinding, Binding isEditableBinding, Binding foregroundBinding)
		{
			DataTemplate dataTemplate = new DataTemplate();
			FrameworkElementFactory factory = new FrameworkElementFactory(typeof(ComboBox));
			factory.SetBinding(ComboBox.ItemsSourceProperty, descriptionsBinding);
			factory.SetValue(ComboBox.DisplayMemberPathProperty, descriptionPath);
			factory.SetBinding(Selector.SelectedItemProperty, selectedItemBinding);
			factory.SetBinding(IsEnabledProperty, isEditableBinding);
			factory.SetBinding(Control.ForegroundProperty, foregroundBinding);
			dataTemplate.VisualTree = factory;
			return dataTemplate;
		}

		/// <summary>
		/// The mute flag defaults to true.
		/// </summary>
		public void SetSelection(object rowModel, int column)
		{
			this.SetSelection(rowModel, column, true);
		}

		/// <summary>
		/// IsMute is set on the main grid even when the pop-up receives the selection, and finally
		/// always resets it to false, not to its earlier value, even if selecting throws.
		/// </summary>
		public void SetSelection(object rowModel, int column, bool isMute)
		{
			this.TableGrid.IsMute = isMute;
			try
			{
				if (this.IsPopUpTableSupported && this.PopupWindow.IsOpen)
				{
					this.SetSelection(this.PopupTable, rowModel, column);
				}
				else
				{
					this.SetSelection(this.TableGrid, rowModel, column);
				}
			}
			finally
			{
				this.TableGrid.IsMute = false;
			}
		}

		/// <summary>
		/// Replaces the selected text of the one selected text cell and puts the caret after the
		/// insert. For example, with "abcd", SelectionStart 1 and SelectionLength 2, inserting "X"
		/// gives "aXd" with the caret at 2. Nothing happens when no cell is selected, and more than
		/// one selected cell throws.
		/// </summary>
		public void InsertText(string text)
		{
			TableDataGrid tableGrid;
			if (this.PopupWindow.IsOpen)
			{
				tableGrid = this.PopupTable;
			}
			else
			{
				tableGrid = this.TableGrid;
			}

			IList<DataGridCellInfo> selectedCells = tableGrid.SelectedCells;
			if (selectedCells.Count == 0)
			{
				return; // No cell selected
			}
			else if (selectedCells.Count > 1)
			{
				throw new Exception("More than one cell selected.");
			}
			DataGridCellInfo selectedCell = selectedCells[0];
			int selectedColumnIndex = selectedCell.Column.DisplayIndex;

			// Rows that are not TableRowModel items are ignored.
			if (!(selectedCell.Item is TableRowModel tableRowModel))
			{
				return;
			}
			// The container is null when no row container has been generated for that index, and
			// then nothing is inserted.
			if (!(tableGrid.ItemContainerGenerator.ContainerFromIndex(tableRowModel.RowIndex) is DataGridRow rowData))
			{
				return; // No current row
			}
			// Columns is indexed by DisplayIndex, which relies on the display order matching the
			// collection order.
			TextBox textBox = tableGrid.Columns[selectedCell.Column.DisplayIndex].GetCellContent(rowData) as TextBox;
			// check if Model is type TableCellTextModel
			if (textBox == null && tableRowModel.Data[selectedCell.Column.DisplayIndex] is TableCellTextModel)
			{
				// A text cell that is not in edit mode has no TextBox, so editing is started first
				// and the content is looked up again.
				tableGrid.BeginEdit();
				textBox = tableGrid.Columns[selectedCell.Column.DisplayIndex].GetCellContent(rowData) as TextBox;
			}
			if (textBox != null)
			{
				// Focus comes before reading SelectionStart so that the caret position used
				// belongs to the editing box.
				textBox.Focus();

				int selectionStart = textBox.SelectionStart;
				string prevText = textBox.Text;
				prevText = prevText.Remove(selectionStart, textBox.SelectionLength);
				prevText = prevText.Insert(selectionStart, text);
				textBox.Text = prevText;
				textBox.SelectionStart = selectionStart + text.Length;
			}
		}
		#endregion
		#region Private methods

		/// <summary>
		/// A null row or a negative column clears the selection; otherwise the selection becomes
		/// exactly one cell. A column past the end of Columns throws from the indexer.
		/// </summary>
		private void SetSelection(TableDataGrid grid, object rowModel, int column)
		{
			if (rowModel == null || column < 0)
			{
				grid.SelectedCells.Clear();
			}
			else
			{
				var dataGridCellInfo = new DataGridCellInfo(rowModel, grid.Columns[column]);
				grid.SelectedCells.Clear();
				grid.SelectedCells.Add(dataGridCellInfo);
			}
		}

		/// <summary>
		/// The first opening sizes the copy: width is at most 850 and never wider than the main
		/// view. With the resizer shown, height is 1.7 times this control's height, capped by the
		/// main view, so 200 becomes 340.
		/// </summary>
		private void ShowPopupTable()
		{
			if (!popupTableShown)
			{
				this.PopupTable.DataContext = this.TableGrid.DataContext;
				this.PopupTable.Width = Math.Min(850, mainWindow.MainView.GetWidth());
				if (IsResizerVisible)
				{
					this.PopupTable.Height = Math.Min(this.ActualHeight * 1.7, mainWindow.MainView.GetHeight());
				}
				else
				{
					this.PopupTable.Height = this.ActualHeight;
				}
				popupTableShown = true;
			}
			else if (this.PopupTable.ActualHeight < this.ActualHeight) //  The table might have changed the height
			{
				this.PopupTable.Height = this.ActualHeight;
			}
			this.PopupTable.VerticalScrollBarVisibility = this.TableGrid.VerticalScrollBarVisibility;

			if (IsResizerVisible)
			{
				PopUpNSThumb.Visibility = Visibility.Visible;
				PopUpNWSEThumb.Visibility = Visibility.Visible;
			}
			else
			{
				PopUpNSThumb.Visibility = Visibility.Collapsed;
				PopUpNWSEThumb.Visibility = Visibility.Collapsed;
			}
			// With Bottom placement, an offset of minus this control's height lifts the pop-up so
			// it opens over the table instead of below it.
			this.PopupWindow.VerticalOffset = -this.ActualHeight;
			this.PopupWindow.IsOpen = true;
			// Column objects differ between the two grids, so each selected cell is mapped to the
			// pop-up column with the same DisplayIndex.
			this.PopupTable.SelectedCells.Clear();
			foreach (var info in this.TableGrid.SelectedCells)
			{
				var popupInfo = new DataGridCellInfo(info.Item, this.PopupTable.Columns[info.Column.DisplayIndex]);
				this.PopupTable.SelectedCells.Add(popupInfo);
			}
			// Subscribing after the copy keeps the initial copy from being mirrored back into the
			// main grid; PopupWindow_Closed removes the handler.
			this.PopupTable.SelectedCellsChanged += new SelectedCellsChangedEventHandler(PopupTable_SelectedCellsChanged);
		}

		#endregion
		#region Event handlers

		/// <summary>
		/// An unset or zero MinHeight falls back to 40. With a floor of 40, an actual height of 100 and
		/// a drag of -80 give 40, not 20.
		/// </summary>
		private void TableThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			double minHeight = double.IsNaN(MinHeight) || MinHeight == 0 ? 40 : MinHeight;
			this.Height = Math.Max(minHeight, this.ActualHeight + e.VerticalChange);
		}

		/// <summary>
		/// The thumb's cursor tells which size to change, and the corner thumb changes both.
		/// Neither size goes below the main grid's actual size.
		/// </summary>
		private void PopupThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			Thumb thumb = (Thumb)sender;
			if (thumb.Cursor == Cursors.SizeWE || thumb.Cursor == Cursors.SizeNWSE)
			{
				this.PopupTable.Width = Math.Max(this.TableGrid.ActualWidth, this.PopupTable.Width + e.HorizontalChange);
			}
			if (thumb.Cursor == Cursors.SizeNS || thumb.Cursor == Cursors.SizeNWSE)
			{
				this.PopupTable.Height = Math.Max(this.TableGrid.ActualHeight, this.PopupTable.Height + e.VerticalChange);
			}
		}

		private void ShowPopupTableButton_Click(object sender, RoutedEventArgs e)
		{
			ShowPopupTable();
		}

		private void HidePopupTableButton_Click(object sender, RoutedEventArgs e)
		{
			this.PopupWindow.IsOpen = false;
		}

		/// <summary>
		/// Removing a freshly created delegate works because delegates compare equal when their
		/// target and method match.
		/// </summary>
		private void PopupWindow_Closed(object sender, EventArgs e)
		{
			this.PopupTable.SelectedCellsChanged -= new SelectedCellsChangedEventHandler(PopupTable_SelectedCellsChanged);
		}

		/// <summary>
		/// Mirrors each added or removed pop-up cell into the main grid through the column with the
		/// same DisplayIndex. Cells without a column are skipped, and Contains keeps a cell from
		/// being added twice. IsUpdatingSelection stays true for the whole update and is reset even
		/// on failure.
		/// </summary>
		private void PopupTable_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			TableGrid.IsUpdatingSelection = true;
			try
			{
				foreach (var info in e.RemovedCells)
				{
					if (info.Column != null)
					{
						var removed = new DataGridCellInfo(info.Item, this.TableGrid.Columns[info.Column.DisplayIndex]);
						this.TableGrid.SelectedCells.Remove(removed);
					}
				}
				foreach (var info in e.AddedCells)
				{
					if (info.Column != null)
					{
						var added = new DataGridCellInfo(info.Item, this.TableGrid.Columns[info.Column.DisplayIndex]);
						if (!this.TableGrid.SelectedCells.Contains(added))
						{
							this.TableGrid.SelectedCells.Add(added);
						}
					}
				}
			}
			finally
			{
				TableGrid.IsUpdatingSelection = false;
			}
		}

		/// <summary>
		/// Clicks on the show/hide button, or from a source that is not a FrameworkElement, are
		/// marked handled and never reported. Both grids share this handler, so the index is looked
		/// up in the main grid first and then in the pop-up.
		/// </summary>
		private void ColumnHeader_Click(object sender, RoutedEventArgs e)
		{
			if (!(e.OriginalSource is FrameworkElement frameworkElement) || "PART_ShowHidePopupTable".Equals(frameworkElement.Name))
			{
				e.Handled = true;
				return;
			}

			if (sender is DataGridColumnHeader columnHeader && null != this.TableColumnHeaderClicked)
			{
				int columnIndex = TableGrid.Columns.IndexOf(columnHeader.Column);
				if (columnIndex == -1)
				{
					columnIndex = PopupTable.Columns.IndexOf(columnHeader.Column);
				}
				if (columnIndex != -1)
				{
					ClickTableColumnHeader(columnIndex);
				}
			}
		}
		#endregion
		#region Internal methods

		/// <summary>
		/// DataContext must be a TableModel and rowIndex a valid index into its Rows. Setting
		/// CurrentCell before BeginEdit chooses the cell that goes into edit mode.
		/// </summary>
		internal void StartEditing(int rowIndex, int columnIndex)
		{
			var tableModel = (TableModel)this.DataContext;
			TableDataGrid tableGrid;
			if (this.PopupWindow.IsOpen)
			{
				tableGrid = this.PopupTable;
			}
			else
			{
				tableGrid = this.TableGrid;
			}

			tableGrid.CurrentCell = new DataGridCellInfo(tableModel.Rows[rowIndex], tableGrid.Columns[columnIndex]);

			tableGrid.BeginEdit();
		}

		/// <summary>
		/// Sets the value on both grids so that they agree whether or not the pop-up is open.
		/// </summary>
		public void SetSortedColumn(int sortedColumn)
		{
			this.TableGrid.SortedColumn = sortedColumn;
			if (null != this.PopupTable)
			{
				this.PopupTable.SortedColumn = sortedColumn;
			}
		}

		/// <summary>
		/// The event is invoked without a null check, so a subscriber must exist;
		/// ColumnHeader_Click checks for one before it calls this.
		/// </summary>
		internal void ClickTableColumnHeader(int columnIndex)
		{
			this.TableColumnHeaderClicked(new TableColumnHeaderClickEventArgs(columnIndex));
		}
		#endregion
	}
}
