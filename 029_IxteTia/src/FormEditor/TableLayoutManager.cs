using Rennetor.Command;
using Rennetor.NData;
using IxteTia.Bridge;
using IxteTia.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IxteTia.FormEditor
{
	// manages the table used to position widgets in the GUI builder and decorations around it
	public class TableLayoutManager : IMarginPanel
	{
		// main window
		public MainWindow MainWindow { get; private set; }

		// form editor manager
		private FormEditorManager formEditorManager;

		private HashSet<KeyValuePair<int, int>> selectedCells = new HashSet<KeyValuePair<int,int>>();	// selected cells

		// last selected cell and the corners of the last rectangle selection
		private KeyValuePair<int, int>? lastSelectedCell;
		private KeyValuePair<int, int>[] lastRectangleCorners;

		// scroller hosting the table
		private ScrollViewer tableLayoutScroller;

		// spacing fillers
		private Grid[] tableColumnFillers;
		private Grid[] tableRowFillers;

		// decorations
		private GridTableAdorner tableAdorner;
		private GridMarginAdorner gridMarginAdorner;
		private GridColumnHeaderAdorner[] columnHeaderAdorners;
		private GridResizeColumnAdorner[] resizeColumnAdorners;
		private GridColumnAdorner[] columnAdorners;
		private GridRowHeaderAdorner[] rowHeaderAdorners;
		private GridResizeRowAdorner[] resizeRowAdorners;
		private GridRowAdorner[] rowAdorners;
		private GridCellAdorner[,] cellAdorners;

		// span matrices
		private int[,] rowSpan;
		private int[,] columnSpan;

		// widget being moved
		private FrameworkElement movedWidget;
		private TranslateTransform moveTransform;

		// start of span selections
		private int rowSpanStart;
		private int colSpanStart;

		// indices of the selected columns and rows
		// (a selected column may have 0 rows or at most 1 row; a selected row may have 0 columns or at most 1 column)
		public HashSet<int> SelectedColumns { get; private set; }
		public HashSet<int> SelectedRows { get; private set; }

		// number of rows and columns
		private int NRows	   { get { return LayoutGrid.RowDefinitions.Count;    } }
		private int NColumns { get { return LayoutGrid.ColumnDefinitions.Count; } }

		// check if at least one column has star width - cannot be false if currently grid mode
		public bool IsHorizontallyResizable // shared - mode specific
		{
			get
			{
				bool cannotHorizontalResize = false;
				foreach (ColumnDefinition col in LayoutGrid.ColumnDefinitions)
				{
					cannotHorizontalResize |= col.Width.IsStar;
				}
				return cannotHorizontalResize;
			}
		}

		// check if at least one row has star height - cannot be false if currently grid mode
		public bool IsVerticallyResizable // shared - mode specific
		{
			get
			{
				bool cannotVerticalResize = false;
				foreach (RowDefinition row in LayoutGrid.RowDefinitions)
				{
					cannotVerticalResize |= row.Height.IsStar;
				}
				return cannotVerticalResize;
			}
		}

		// gap between the custom decoration panel and the grid content
		private int hMarg = 0; // value meaningful only in grid mode
		public int HorizontalMargin
		{
			get { return hMarg; }

			set
			{
				hMarg = value;
				if (formEditorManager.TableHorizontalMarginAdorner != null)
				{
					formEditorManager.TableHorizontalMarginAdorner.InvalidateVisual();
				}
				if (LayoutGrid != null)
				{
					LayoutGrid.Margin = new Thickness(hMarg, LayoutGrid.Margin.Top, LayoutGrid.Margin.Right, LayoutGrid.Margin.Bottom);
				}
			}
		}
		private int vMarg = 0; // value meaningful only in grid mode
		public int VerticalMargin
		{
			get { return vMarg; }

			set
			{
				vMarg = value;
				if (formEditorManager.TableVerticalMarginAdorner != null)
				{
					formEditorManager.TableVerticalMarginAdorner.InvalidateVisual();
				}
				if (LayoutGrid != null)
				{
					LayoutGrid.Margin = new Thickness(LayoutGrid.Margin.Left, vMarg, LayoutGrid.Margin.Right, LayoutGrid.Margin.Bottom);
				}
			}
		}

		// currently selected cells
		public KeyValuePair<int, int>[] SelectedCells
		{
			get
			{
				return selectedCells.ToArray();
			}
		}

		// the table panel that serves as the parent of the layout grid
		public Grid TableLayoutPanel { get; private set; } // shared - column mode replacement clears other mode

		// the layout grid in which the GUI corresponding to the widgets tree is built
		public Grid LayoutGrid { get; private set; } // grid mode specific



		// mouse-related parameters
		private Point startPos { get; set; }
		public bool IsMovingWidget { get; set; }
		public bool MuteCellSelection { get; set; }



		// whether the grid has been initialized and the decorations have been added
		public bool IsInitialized { get; private set; }

		private System.Windows.Media.Brush mainFormBg;
		public System.Windows.Media.Brush MainFormBg
		{
			get { return mainFormBg; }
			set
			{
				mainFormBg = value;
				if (bgGrid != null)
				{
					if (value != null)
					{
						bgGrid.Background = value;
					}
					else
					{
						bgGrid.ClearValue(Panel.BackgroundProperty);
					}
				}
			}
		}

		SizeChangedEventHandler bgResizeAction;

		public DragScrollSupport DragScroll { get; set; } // shared - column mode replacement clears other mode

		// grid panel
		private Grid bgGrid;



		// widgets left to load on adding
		private int unloadedWidgets = 0;
		private int unloadedTabControls = 0;
		private int unloadedTabControlsOnReplace = 0;

		internal List<string> WidgetsToScrollTo { get; set; } // shared - column mode replacement clears other mode
		internal int UnloadedWidgetsToScrollTo { get; set; } // shared - column mode replacement clears other mode

		public bool InheritsColumns { get; private set; }

		//---------------------------------------------
		// CONSTRUCTOR
		//---------------------------------------------

		// constructor
		public TableLayoutManager(MainWindow mainWindow, NFormEditor nFormEditor, FormEditorManager formEditorManager, ScrollViewer tableLayoutScroller, bool inheritsColumns)
		{
			DragScroll = new DragScrollSupport(tableLayoutScroller, 20.0);
			InheritsColumns = inheritsColumns;

			// selected columns and rows
			SelectedColumns = new HashSet<int>();
			foreach (int selCol in nFormEditor.SelectedColumns)
			{
				SelectedColumns.Add(selCol);
			}
			SelectedRows = new HashSet<int>();
			foreach (int selRow in nFormEditor.SelectedRows)
			{
				SelectedRows.Add(selRow);
			}
			SelectedRows.UnionWith(nFormEditor.SelectedRows);

			// span matrices
			int numRows = nFormEditor.Rows.Count,
				numCols = nFormEditor.Columns.Count;
			rowSpan = new int[numRows, numCols];
			columnSpan = new int[numRows, numCols];
			for (int row = 0; row < numRows; row++)
			{
				for (int col = 0; col < numCols; col++)
				{
					rowSpan[row, col] = nFormEditor.RowSpanMatrix[row][col];
					columnSpan[row, col] = nFormEditor.ColumnSpanMatrix[row][col];
				}
			}

			// cells and widgets to scroll to
			foreach (int[] selectedCell in nFormEditor.SelectedCells)
			{
				selectedCells.Add(new KeyValuePair<int, int>(selectedCell[0], selectedCell[1]));
			}
			if (nFormEditor.ScrollToWidgets.Count > 0)
			{
				WidgetsToScrollTo = new List<string>(nFormEditor.ScrollToWidgets);
				UnloadedWidgetsToScrollTo = WidgetsToScrollTo.Count;
			}

			// child NPanels as NWidgets managed by the form editor
			NFormEditorWidget cont = nFormEditor.Container;  // root container
			foreach (NFormEditorWidget childWidget in cont.Children)
			{
				FormEditorWidget editorWidget = new FormEditorNDataWidget(childWidget, mainWindow, true);
				formEditorManager.FormWidget.Widgets.Add(childWidget.EntityPath, editorWidget);

				double childWidgetXPos = 0.0;
				double childWidgetYPos = 0.0;
				if (childWidget.Xpos >= 0)
					childWidgetXPos = childWidget.Xpos;
				if (childWidget.Ypos >= 0)
					childWidgetYPos = childWidget.Ypos;
				FrameworkElement childWidgetWidget = editorWidget.Widget;
				Canvas.SetLeft(childWidgetWidget, childWidgetXPos + 20.0);
				Canvas.SetTop(childWidgetWidget, childWidgetYPos + 20.0);
				formEditorManager.FormWidget.Canvas.Children.Add(childWidgetWidget);
			}

			this.MainWindow = mainWindow;
			this.formEditorManager = formEditorManager;

			this.tableLayoutScroller = tableLayoutScroller;
			this.tableLayoutScroller.ContextMenu = new ContextMenu();

			// the panel hosted by the scroller
			TableLayoutPanel = (Grid)tableLayoutScroller.Content;
			Grid.SetIsSharedSizeScope(TableLayoutPanel, true);

			this.tableLayoutScroller.Visibility = Visibility.Collapsed;
			TableLayoutPanel.IsVisibleChanged += tableLayoutPanel_IsVisibleChanged;

			this.tableLayoutScroller.PreviewMouseLeftButtonDown += tableLayoutScroller_MouseDown;
			this.tableLayoutScroller.MouseMove += tableLayoutScroller_MouseMove;
			this.tableLayoutScroller.PreviewMouseLeftButtonUp += tableLayoutScroller_MouseLeftButtonUp;

			this.tableLayoutScroller.PreviewMouseRightButtonDown += tableLayoutScroller_MouseDown;
			TableLayoutPanel.ContextMenuOpening += TableLayoutPanel_ContextMenuOpening;

			this.tableLayoutScroller.ScrollChanged += tableLayoutScroller_ScrollChanged;
		}

		public void SetBgBrushResizeAction(Action<double, double> resizeAction)
		{
			SizeChangedEventHandler oldHandler = bgResizeAction;
			if (resizeAction != null)
			{
				if (bgGrid != null)
				{
					resizeAction(bgGrid.ActualWidth, bgGrid.ActualHeight);
				}
				bgResizeAction = (object s, SizeChangedEventArgs e) =>
				{
					resizeAction(bgGrid.ActualWidth, bgGrid.ActualHeight);
				};
			}
			else
			{
				bgResizeAction = null;
			}
			if (bgGrid != null)
			{
				if (oldHandler != null)
					bgGrid.SizeChanged -= oldHandler;
				if (bgResizeAction != null)
					bgGrid.SizeChanged += bgResizeAction;
			}
		}

		// this is called only once for standard tables since canvases cannot be scrolled
		private void tableLayoutScroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e.VerticalChange != 0.0 || e.HorizontalChange != 0.0)
			{
				delayedAdornerRefresh();
			}
		}

		private async Task<bool> delayedAdornerRefresh()
		{
			await Task.Delay(1);
			refreshAdorners();
			return true;
		}

		internal void TableLayoutPanel_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			ContextMenuOpening(this.tableLayoutScroller.ContextMenu, e);
		}

		internal void ContextMenuOpening(ContextMenu contextMenu, ContextMenuEventArgs e)
		{
			var cmdResponse = MainWindow.CommandManager.RunAndWait(new GetContextMenuCommand(MainWindow));
			if (cmdResponse.Menu != null)
			{
				// create context menu and show it
				var menuHasItems = WidgetUtil.GetContextMenu(MainWindow, contextMenu, cmdResponse.Menu, null);
				contextMenu.Visibility = Visibility.Visible;
				contextMenu.IsOpen = menuHasItems;
				e.Handled = true;
			}
		}

		// the mouse has been pressed on the layout scroller (mouse down)
		private void tableLayoutScroller_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// check for mouse click on scrollbar
			object source = e.OriginalSource;
			if (source is System.Windows.Shapes.Rectangle && ((System.Windows.Shapes.Rectangle)source).Parent == null ||
				source is Microsoft.Windows.Themes.ScrollChrome)
				return;

			Point origin = e.GetPosition(LayoutGrid);
			if (origin.X < -50 - HorizontalMargin || origin.X > LayoutGrid.ActualWidth + 20 ||
				origin.Y < -30 - VerticalMargin || origin.Y > LayoutGrid.ActualHeight + 20   )
			{
				MainWindow.TriggerFocusLost();
				ClearAllSelections();
			}
		}

		private void tableLayoutPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (tableLayoutScroller.IsVisible)
			{
				Init();
				SetGridVisible(true);
			}
		}

		internal void Dispose()
		{
			TableLayoutPanel.IsVisibleChanged -= tableLayoutPanel_IsVisibleChanged;

			// background events
			tableLayoutScroller.PreviewMouseLeftButtonDown -= tableLayoutScroller_MouseDown;
			tableLayoutScroller.MouseMove -= tableLayoutScroller_MouseMove;
			tableLayoutScroller.PreviewMouseLeftButtonUp -= tableLayoutScroller_MouseLeftButtonUp;

			tableLayoutScroller.PreviewMouseRightButtonDown -= tableLayoutScroller_MouseDown;
			tableLayoutScroller.ScrollChanged -= tableLayoutScroller_ScrollChanged;
			TableLayoutPanel.ContextMenuOpening -= TableLayoutPanel_ContextMenuOpening;
		}

		// initialization
		private void Init() // needs to be grid mode specific
		{
			if (!IsInitialized)
			{
				// add grid with widgets
				TableLayoutPanel.Children.Clear();
				LayoutGrid = CreateTableGrid();
				bgGrid = CreateBgGrid(LayoutGrid);
				TableLayoutPanel.Children.Add(bgGrid);

				// add grid decorations
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(TableLayoutPanel);
				if (formEditorManager.TableHorizontalMarginAdorner != null)
				{
					layer.Remove(formEditorManager.TableHorizontalMarginAdorner);
				}
				if (formEditorManager.TableVerticalMarginAdorner != null)
				{
					layer.Remove(formEditorManager.TableVerticalMarginAdorner);
				}
				formEditorManager.TableHorizontalMarginAdorner = new TableMarginAdorner(TableLayoutPanel, this, true);
				formEditorManager.TableVerticalMarginAdorner = new TableMarginAdorner(TableLayoutPanel, this, false);
				layer.Add(formEditorManager.TableHorizontalMarginAdorner);
				layer.Add(formEditorManager.TableVerticalMarginAdorner);
				AddTableDecorations();

				// refresh adorners on first display to meet alignment constraints
				if (formEditorManager.FormWidget.Canvas.Children.Count == 0)
				{
					EventHandler eh = null;
					eh = (object s, EventArgs e) =>
					{
						LayoutGrid.LayoutUpdated -= eh;
						delayedAdornerRefresh();
					};
					LayoutGrid.LayoutUpdated += eh;
				}
			}

			// set margins
			LayoutGrid.Margin = new Thickness(HorizontalMargin, VerticalMargin, 0, 0); // value meaningful only in grid mode

			// set grid spacing fillers
			UpdateFillerSize();

			// select cells and widgets, as well as rows and columns
			MuteCellSelection = true;
			try
			{
				KeyValuePair<int, int>[] sCells = selectedCells.ToArray();
				foreach (KeyValuePair<int, int> selectedCell in selectedCells)
				{
					AddSelectCell(selectedCell.Key, selectedCell.Value);
				}
				foreach (int columnSelected in SelectedColumns)
				{
					columnAdorners[columnSelected].SetActive(true);
				}
				foreach (int rowSelected in SelectedRows)
				{
					rowAdorners[rowSelected].SetActive(true);
				}
			}
			finally
			{
				MuteCellSelection = false;
			}

			IsInitialized = true;
		}

		// create background grid (space that contains the layout grid)
		private Grid CreateBgGrid(Grid layoutGrid)
		{
			Grid grid = new Grid();
			grid.Children.Add(layoutGrid);
			grid.Margin = new Thickness(TableLayoutConstants.LayoutLeftMargin, TableLayoutConstants.LayoutTopMargin,
											100, 100);
			grid.Background = MainFormBg;
			if (bgResizeAction != null)
			{
				grid.SizeChanged += bgResizeAction;
			}
			return grid;
		}

		// create layout grid (space that contains the widgets)
		private Grid CreateTableGrid()
		{
			// need this in advance
			List<FormEditorWidget> allControls = new List<FormEditorWidget>();
			FormEditorForm formEditorForm = formEditorManager.FormWidget;
			Canvas formPanel = formEditorForm.Canvas;

			foreach (FrameworkElement child in formPanel.Children)
			{
				// isolate the top-level widget in case we overwrite the editor reference
				FormEditorWidget widgetTopLevel = FormEditorPanel.GetEditorWidget(child);
				allControls.Add(widgetTopLevel);
			}

			Grid widgetGrid = new Grid();

			// create rows
			bool grabExtraHeight = false;
			RowDefinition row;
			foreach (GridLength rowLength in formEditorForm.GridInfo.RowLengths)
			{
				row = new RowDefinition() { Height = rowLength };
				if (row.Height.IsAbsolute)
					row.MaxHeight = row.Height.Value;
				widgetGrid.RowDefinitions.Add(row);

				grabExtraHeight |= rowLength.IsStar;
			}

			// create columns
			bool grabExtraWidth = false;
			ColumnDefinition column;
			foreach (GridLength columnLength in formEditorForm.GridInfo.ColumnLengths)
			{
				column = new ColumnDefinition() { Width = columnLength };
				if (column.Width.IsAbsolute)
					column.MaxWidth = column.Width.Value;
				widgetGrid.ColumnDefinitions.Add(column);

				grabExtraWidth |= columnLength.IsStar;
			}

			// columns covered by a widget on the first row
			bool[] estimatedColumnsWidth = new bool[formEditorForm.GridInfo.ColumnLengths.Length];
			double estimatedWidth = 0;

			unloadedWidgets = formPanel.Children.Count;
			unloadedTabControls = 0;

			// add widgets to the UIGrid from top to bottom so that REINITIALIZED commands come in correct order
			for (int i = formPanel.Children.Count - 1; i >= 0; i--)
			{
				FrameworkElement child = (FrameworkElement)formPanel.Children[i];
				FormEditorWidget editorWidget = FormEditorPanel.GetEditorWidget(child);

				setWidgetAttributes(editorWidget, child, widgetGrid, formPanel);
				// scrolling to new widgets
				if (WidgetsToScrollTo != null && WidgetsToScrollTo.Contains(editorWidget.EntityPath))
				{
					child.Loaded += widget_LoadedWhenScollingToNew;
				}
				// update the grid's size restriction if preloaded tabcontrols are added
				child.Loaded += widget_LoadedOnAddAll;
				IEnumerable<PreloadedTabControl> childTabControls = WidgetUtil.GetAllChildrenOfType<PreloadedTabControl>(child);
				unloadedWidgets += childTabControls.Count();
				unloadedTabControls += childTabControls.Count();
				foreach (PreloadedTabControl tc in childTabControls)
				{
					tc.PreLoaded += widget_LoadedOnAddAll;
				}

				// estimating the grid's width
				if (editorWidget.LayoutInfo.Row == 0)
				{
					estimatedWidth += child.IsLoaded ? child.ActualWidth : child.Width;
					estimatedColumnsWidth[editorWidget.LayoutInfo.Column] = true;
				}
			}

			// uncovered columns get the default width
			foreach (bool coveredColumn in estimatedColumnsWidth)
			{
				if (!coveredColumn)
					estimatedWidth += TableLayoutConstants.defaultColumnWidth;
			}

			if (formEditorForm.GridInfo.Height >= 0)
			{
				if (grabExtraHeight)
					widgetGrid.Height = formEditorForm.GridInfo.Height;
			}

			if (grabExtraWidth)
			{
				if (formEditorForm.GridInfo.Width >= 0)
				{
					widgetGrid.Width = formEditorForm.GridInfo.Width;
				}
				else
				{
					widgetGrid.Width = estimatedWidth + widgetGrid.ColumnDefinitions.Count * 10;
				}
			}
			return widgetGrid;
		}

		// set row and column attributes
		private void setWidgetAttributes(FormEditorWidget editorWidget, FrameworkElement child, Grid grid, Canvas formPanel)
		{
			if (formPanel != null)
				formPanel.Children.Remove(child);
			grid.Children.Add(child);

			child.HorizontalAlignment = editorWidget.LayoutInfo.HAlign;
			if (child.HorizontalAlignment == HorizontalAlignment.Stretch)
				child.Width = Double.NaN;
			child.VerticalAlignment = editorWidget.LayoutInfo.VAlign;
			if (child.VerticalAlignment == VerticalAlignment.Stretch)
				child.Height = Double.NaN;
			Grid.SetRow(child, editorWidget.LayoutInfo.Row);
			Grid.SetColumn(child, editorWidget.LayoutInfo.Column);
			Grid.SetRowSpan(child, editorWidget.LayoutInfo.RowSpan);
			Grid.SetColumnSpan(child, editorWidget.LayoutInfo.ColumnSpan);
			child.Margin = TableLayoutConstants.WidgetMargin;
		}

		// add adorners for the decorations
		private void AddTableDecorations()
		{
			int numRows = NRows, numColumns = NColumns;

			// content decorations
			columnHeaderAdorners = new GridColumnHeaderAdorner[numColumns];
			resizeColumnAdorners = new GridResizeColumnAdorner[numColumns];
			columnAdorners = new GridColumnAdorner[numColumns];
			rowHeaderAdorners = new GridRowHeaderAdorner[numRows];
			resizeRowAdorners = new GridResizeRowAdorner[numRows];
			rowAdorners = new GridRowAdorner[numRows];
			cellAdorners = new GridCellAdorner[numRows, numColumns];
			Grid gtd = AddDecorationPanel(0, 0, numRows, numColumns);
			AdornerLayer layer = AdornerLayer.GetAdornerLayer(gtd);
			tableAdorner = new GridTableAdorner(gtd, this);
			layer.Add(tableAdorner);
			gridMarginAdorner = new GridMarginAdorner(gtd, this);
			layer.Add(gridMarginAdorner);

			// add adorners spanning the entire length for columns (from the second row down) and rows (from the second column to the right)
			tableRowFillers = new Grid[numRows];
			tableColumnFillers = new Grid[numColumns];

			for (int row = 0; row < numRows; row++)
			{
				for (int column = 0; column < numColumns; column++)
				{
					Grid gcd = AddDecorationPanel(row, column, 1, 1);

					if (row == 0)
					{
						Grid fillerColumn = new Grid();
						fillerColumn.Opacity = 0.0;
						LayoutGrid.Children.Add(fillerColumn);

						fillerColumn.Width = TableLayoutConstants.defaultColumnWidth;
						Grid.SetRow(fillerColumn, row);
						Grid.SetColumn(fillerColumn, column);

						tableColumnFillers[column] = fillerColumn;

						GridLength gtl = LayoutGrid.ColumnDefinitions[column].Width;
						string gtlType = gtl.ToString().ToLower();

						// column header decorations
						GridColumnHeaderAdorner columnHeaderAdorner = new GridColumnHeaderAdorner(gcd, column, this, gtlType);
						layer.Add(columnHeaderAdorner);
						columnHeaderAdorners[column] = columnHeaderAdorner;

						Grid colGtd = AddDecorationPanel(0, column, numRows, 1);
						AdornerLayer colLayer = AdornerLayer.GetAdornerLayer(colGtd);
						GridColumnAdorner gca = new GridColumnAdorner(colGtd, this, column);
						colLayer.Add(gca);
						columnAdorners[column] = gca;

						GridResizeColumnAdorner resizeColumnAdorner = new GridResizeColumnAdorner(gcd, column, this, gtlType);
						layer.Add(resizeColumnAdorner);
						resizeColumnAdorners[column] = resizeColumnAdorner;
					}

					if (column == 0)
					{
						Grid fillerRow = new Grid();
						fillerRow.Opacity = 0.0;
						LayoutGrid.Children.Add(fillerRow);

						fillerRow.Height = TableLayoutConstants.defaultRowHeight;
						Grid.SetRow(fillerRow, row);
						Grid.SetColumn(fillerRow, column);

						tableRowFillers[row] = fillerRow;
						string gtlType = LayoutGrid.RowDefinitions[row].Height.ToString().ToLower();

						// row header decorations
						GridRowHeaderAdorner rowHeaderAdorner = new GridRowHeaderAdorner(gcd, row, this, gtlType);
						layer.Add(rowHeaderAdorner);
						rowHeaderAdorners[row] = rowHeaderAdorner;

						Grid rowGtd = AddDecorationPanel(row, 0, 1, numColumns);
						AdornerLayer rowLayer = AdornerLayer.GetAdornerLayer(rowGtd);
						GridRowAdorner gra = new GridRowAdorner(rowGtd, this, row);
						rowLayer.Add(gra);
						rowAdorners[row] = gra;

						GridResizeRowAdorner resizeRowAdorner = new GridResizeRowAdorner(gcd, row, this, gtlType);
						layer.Add(resizeRowAdorner);
						resizeRowAdorners[row] = resizeRowAdorner;
					}

					if (rowSpan[row, column] > 0)
					{
						// cell decorations
						Grid gcd2 = AddDecorationPanel(row, column, rowSpan[row, column], columnSpan[row, column]);
						layer = AdornerLayer.GetAdornerLayer(gcd2);
						GridCellAdorner gcl = new GridCellAdorner(gcd2, row, column, this);
						layer.Add(gcl);
						cellAdorners[row, column] = gcl;
					}
				}
			}

			EnsureGridIsLargeEnough();
		}

		// set width and height of the layout grid to ensure everything fits in the table
		internal void EnsureGridIsLargeEnough()
		{
			// in a <row>, when all <column> elements are 'auto' or 'fixed' typed, the row content can overlap
			if (!IsHorizontallyResizable)
			{
				LayoutGrid.Width = Double.NaN;
			}
			else if (LayoutGrid.Width != Double.NaN && LayoutGrid.Width < LayoutGrid.ActualWidth)
			{
				LayoutGrid.Width = LayoutGrid.ActualWidth;
			}

			// in a <column>, when all <row> elements are 'auto' or 'fixed' typed, the column content can overlap
			if (!IsVerticallyResizable)
			{
				LayoutGrid.Height = Double.NaN;
			}
			else if (LayoutGrid.Height != Double.NaN && LayoutGrid.Height < LayoutGrid.ActualHeight)
			{
				LayoutGrid.Height = LayoutGrid.ActualHeight;
			}
		}

		// update the decoration panel size based on the grid size
		internal void UpdateFillerSize()
		{
			bool[] usedRows    = new bool[NRows];
			bool[] usedColumns = new bool[NColumns];

			// mark as used the ones covered by at least one widget
			foreach (FrameworkElement child in LayoutGrid.Children)
			{
				if (FormEditorPanel.GetEditorWidget(child) != null) // FormEditorWidget
				{
					int row     = Grid.GetRow(child),
						column  = Grid.GetColumn(child),
						rowSpan = Grid.GetRowSpan(child),
						colSpan = Grid.GetColumnSpan(child);

					for (int i = row;    i < row    + rowSpan; i++)
						usedRows[i] = true;
					for (int i = column; i < column + colSpan; i++)
						usedColumns[i] = true;
				}
			}

			// use full or empty spacing depending on usage
			for (int i = 0; i < usedRows.Length; i++)
				tableRowFillers[i].Height = usedRows[i] ? TableLayoutConstants.minimumRowHeight : TableLayoutConstants.defaultRowHeight;

			for (int i = 0; i < usedColumns.Length; i++)
				tableColumnFillers[i].Width = usedColumns[i] ? TableLayoutConstants.minimumColumnWidth : TableLayoutConstants.defaultColumnWidth;
		}

		// add a panel used for some of the decorations
		private Grid AddDecorationPanel(int row, int col, int rowSpan, int colSpan)
		{
			Grid decorationPanel = new Grid();

			Grid.SetRow(decorationPanel, row);
			Grid.SetColumn(decorationPanel, col);
			Grid.SetRowSpan(decorationPanel, rowSpan);
			Grid.SetColumnSpan(decorationPanel, colSpan);

			LayoutGrid.Children.Add(decorationPanel);

			decorationPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
			decorationPanel.VerticalAlignment = VerticalAlignment.Stretch;
			decorationPanel.Opacity = 0.0;

			return decorationPanel;
		}

		// cell margins setters that also trigger a redraw
		public void ChangeHorizontalMargin(int length)
		{
			HorizontalMargin += length;
		}

		public void ChangeVerticalMargin(int length)
		{
			VerticalMargin += length;
		}

		//---------------------------------------------
		// WIDGET TABLE METHODS
		//---------------------------------------------

		// gets the mouse position, taking the margins into consideration so that cases that span the margins don't result in negative indices
		public Point GetMousePosition(MouseEventArgs e)
		{
			Point mousePos = e.GetPosition(TableLayoutPanel);
			mousePos.X -= TableLayoutConstants.LayoutLeftMargin;
			mousePos.Y -= TableLayoutConstants.LayoutTopMargin;
			return mousePos;
		}

		// whether the mouse is on a selected column
		public bool IsMouseOnSelectedColumn(MouseEventArgs e)
		{
			if (SelectedColumns.Count == 0)
				return false;

			bool isMouseOnColumn = false;
			foreach (int column in SelectedColumns)
			{
				GridColumnAdorner gca = columnAdorners[column];
				Point columnEventPos = e.GetPosition(gca);
				if (columnEventPos.X >= 0                    && columnEventPos.Y >= -VerticalMargin &&
				    columnEventPos.X <= gca.ActualWidth      && columnEventPos.Y <= gca.ActualHeight)
				{
					isMouseOnColumn = true;
					break;
				}
			}
			return isMouseOnColumn;
		}

		// whether the mouse is on a selected row
		public bool IsMouseOnSelectedRow(MouseEventArgs e)
		{
			if (SelectedRows.Count == 0)
				return false;

			bool isMouseOnRow = false;
			foreach (int row in SelectedRows)
			{
				GridRowAdorner gra = rowAdorners[row];
				Point rowEventPos = e.GetPosition(gra);
				if (rowEventPos.X >= -HorizontalMargin && rowEventPos.Y >= 0                   &&
					rowEventPos.X <= gra.ActualWidth   && rowEventPos.Y <= gra.ActualHeight)
				{
					isMouseOnRow = true;
					break;
				}
			}
			return isMouseOnRow;
		}

		public FrameworkElement GetControl(int row, int column)
		{
			foreach (FrameworkElement child in LayoutGrid.Children)
			{
				if (Grid.GetRow(child) == row && Grid.GetColumn(child) == column && FormEditorPanel.GetEditorWidget(child) != null)
				{
					return child;
				}
			}
			return null;
		}

		// turns grid elements on and off (decorations, inner adorners)
		public void SetGridVisible(bool visible)
		{
			tableAdorner.SetActive(visible);
			gridMarginAdorner.SetActive(visible);

			foreach (GridColumnHeaderAdorner columnHeaderAdorner in columnHeaderAdorners)
			{
				columnHeaderAdorner.SetActive(visible);
			}
			foreach (GridResizeColumnAdorner resizeColumnAdorner in resizeColumnAdorners)
			{
				resizeColumnAdorner.SetActive(visible);
			}
			foreach (GridRowHeaderAdorner rowHeaderAdorner in rowHeaderAdorners)
			{
				rowHeaderAdorner.SetActive(visible);
			}
			foreach (GridResizeRowAdorner resizeRowAdorner in resizeRowAdorners)
			{
				resizeRowAdorner.SetActive(visible);
			}
			foreach (GridCellAdorner cellAdorner in cellAdorners)
			{
				if (cellAdorner != null)
				{
					cellAdorner.SetCellAdorningActive(visible);
					if (visible == false)
					{
						cellAdorner.SetWidgetAdorningActive(false);
					}
				}
			}

			if (visible == false)
			{
				foreach (GridRowAdorner rowAdorner in rowAdorners)
				{
					rowAdorner.SetActive(false);
				}
				foreach (GridColumnAdorner columnAdorner in columnAdorners)
				{
					columnAdorner.SetActive(false);
				}
			}
		}

		// any (non)selected cell row or column in grid mode
		public bool IsRowSelected() // column redefinition refers to cell rows
									// this is hidden behind button so doesn't have to be actually available in column mode
		{
			return SelectedRows.Count > 0;
		}

		// all the rows of the currently selected cells, or the rows of all the cells on the row/column if row or column is selected instead of cells
		private List<int> GetSelectedCellRows() // column redefinition refers to cell columns
		{
			List<int> selectedCellRows = new List<int>();
			if (selectedCells.Count > 0) // mixed cells only allowed when copying
			{
				return selectedCells.Select(v => v.Key).ToList();
			}

			if (SelectedRows.Count > 0)
			{
				foreach (int row in SelectedRows)
				{
					for (int col = 0; col < NColumns; col++)
					{
						selectedCellRows.Add(row);
					}
				}
			}
			else if (SelectedColumns.Count > 0)
			{
				for (int col = 0; col < SelectedColumns.Count; col++) // don't support mixed row/column selection - handled in context menu instead
				{
					for (int row = 0; row < NRows; row++)
					{
						selectedCellRows.Add(row);
					}
				}
			}

			return selectedCellRows;
		}

		// all the columns of the currently selected cells, or the columns of all the cells on the row/column if row or column is selected instead of cells
		private List<int> GetSelectedCellColumns() // column redefinition refers to cell rows
		{
			List<int> selectedCellCols = new List<int>();
			if (selectedCells.Count > 0) // mixed cells only allowed when copying
			{
				return selectedCells.Select(v => v.Value).ToList();
			}

			if (SelectedRows.Count > 0)
			{
				for (int row = 0; row < SelectedRows.Count; row++) // don't support mixed row/column selection - handled in context menu instead
				{
					for (int col = 0; col < NColumns; col++)
					{
						selectedCellCols.Add(col);
					}
				}
			}
			else if (SelectedColumns.Count > 0)
			{
				foreach (int column in SelectedColumns)
				{
					for (int row = 0; row < NRows; row++)
					{
						selectedCellCols.Add(column);
					}
				}
			}

			return selectedCellCols;
		}

		public void SetGridWidth(double width)
		{
			// adjust on layout updated and make sure sum of column widths don't exceed the grid width
			double columnsWidth = 0;
			foreach (ColumnDefinition col in LayoutGrid.ColumnDefinitions)
			{
				if (!col.Width.IsStar)
				{
					columnsWidth += col.ActualWidth;
				}
			}
			columnsWidth = Math.Max(columnsWidth, 10.0);
			LayoutGrid.Width = Math.Max(columnsWidth, width);
		}

		public void SetGridHeight(double height)
		{
			// adjust on layout updated and make sure sum of row heights don't exceed the grid height
			double rowsHeight = 0;
			foreach (RowDefinition row in LayoutGrid.RowDefinitions)
			{
				if (!row.Height.IsStar)
				{
					rowsHeight += row.ActualHeight;
				}
			}
			rowsHeight = Math.Max(rowsHeight, 10.0);
			LayoutGrid.Height = Math.Max(rowsHeight, height);
		}

		public void SetColumnWidth(int column, double width)
		{
			if (width >= 0)
			{
				LayoutGrid.ColumnDefinitions[column].Width = new GridLength(width);
				LayoutGrid.ColumnDefinitions[column].MaxWidth = width;

				// fix grid width to the current width
				LayoutGrid.Width = LayoutGrid.ActualWidth;
			}
		}

		public void SetRowHeight(int row, double height)
		{
			if (height >= 0)
			{
				LayoutGrid.RowDefinitions[row].Height = new GridLength(height);
				LayoutGrid.RowDefinitions[row].MaxHeight = height;

				// fix grid height to the current height
				LayoutGrid.Height = LayoutGrid.ActualHeight;
			}
		}

		// triggered by a click on the table decoration
		public void SelectTable()
		{
			MainWindow.TriggerFocusLost();
			ClearAllSelections();
			LayoutGrid.InvalidateVisual();
			tableAdorner.SetSelected(true);

			MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.TABLE, 0));
		}

		// span selects rows from the start one
		public void SpanSelectRowsTo(int endRow)
		{
			MainWindow.TriggerFocusLost();

			// keep the row selection
			ClearAllSelections(false, true, false);

			// ensure no unavailable row/column is selected
			if (rowSpanStart > rowAdorners.Length - 1)
			{
				rowSpanStart = rowAdorners.Length - 1;
			}

			int minRow = rowSpanStart < endRow ? rowSpanStart : endRow;
			int maxRow = rowSpanStart < endRow ? endRow : rowSpanStart;
			for (int rowtype = 0; rowtype < rowAdorners.Length; rowtype++)
			{
				if (rowtype >= minRow && rowtype <= maxRow)
				{
					if (!SelectedRows.Contains(rowtype))
					{
						SelectedRows.Add(rowtype);
						rowAdorners[rowtype].SetActive(true);

						MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.ADDROW, rowtype));
					}
				}
				else
				{
					if (SelectedRows.Contains(rowtype))
					{
						SelectedRows.Remove(rowtype);
						rowAdorners[rowtype].SetActive(false);

						MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.REMOVEROW, rowtype));
					}
				}
			}
		}

		// span selects columns from the start one
		public void SpanSelectColumnsTo(int endColumn)
		{
			MainWindow.TriggerFocusLost();

			// keep the column selection
			ClearAllSelections(false, false, true);

			// ensure no unavailable row/column is selected
			if (colSpanStart > columnAdorners.Length - 1)
			{
				colSpanStart = columnAdorners.Length - 1;
			}

			int minCol = colSpanStart < endColumn ? colSpanStart : endColumn;
			int maxCol = colSpanStart < endColumn ? endColumn : colSpanStart;
			for (int coltype = 0; coltype < columnAdorners.Length; coltype++)
			{
				if (coltype >= minCol && coltype <= maxCol)
				{
					if (!SelectedColumns.Contains(coltype))
					{
						SelectedColumns.Add(coltype);
						columnAdorners[coltype].SetActive(true);

						MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.ADDCOLUMN, coltype));
					}
				}
				else
				{
					if (SelectedColumns.Contains(coltype))
					{
						SelectedColumns.Remove(coltype);
						columnAdorners[coltype].SetActive(false);

						MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.REMOVECOLUMN, coltype));
					}
				}
			}
		}

		// toggles the selection of a specific column without clearing other column selections
		public void ToggleColumnSelected(int column)
		{
			colSpanStart = column;
			MainWindow.TriggerFocusLost();
			ClearAllSelections(false, false, true);

			if (column >= 0)
			{
				if (SelectedColumns.Contains(column))
				{
					SelectedColumns.Remove(column);
					columnAdorners[column].SetActive(false);

					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.REMOVECOLUMN, column));
				}
				else
				{
					SelectedColumns.Add(column);
					columnAdorners[column].SetActive(true);

					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.ADDCOLUMN, column));
				}
			}
		}

		// toggles the selection of a specific row without clearing other row selections
		public void ToggleRowSelected(int row)
		{
			rowSpanStart = row;
			MainWindow.TriggerFocusLost();
			ClearAllSelections(false, true, false);

			if (row >= 0)
			{
				if (SelectedRows.Contains(row))
				{
					SelectedRows.Remove(row);
					rowAdorners[row].SetActive(false);

					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.REMOVEROW, row));
				}
				else
				{
					SelectedRows.Add(row);
					rowAdorners[row].SetActive(true);

					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.ADDROW, row));
				}
			}
		}

		// single column selection (grid and index decorations)
		public void SelectColumn(int column)
		{
			colSpanStart = column;
			MainWindow.TriggerFocusLost();
			ClearAllSelections();

			if (column >= 0)
			{
				SelectedColumns.Clear();
				SelectedColumns.Add(column);
				columnAdorners[column].SetActive(true);
			}

			MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.COLUMN, column));
		}

		// single row selection (grid and index decorations)
		public void SelectRow(int row)
		{
			rowSpanStart = row;
			MainWindow.TriggerFocusLost();
			ClearAllSelections();

			if (row >= 0)
			{
				SelectedRows.Clear();
				SelectedRows.Add(row);
				rowAdorners[row].SetActive(true);
			}

			MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.ROW, row));
		}

		// gets the cell adorner where the widget is contained
		private GridCellAdorner getCellAdorner(FrameworkElement gridElem)
		{
			return cellAdorners[Grid.GetRow(gridElem), Grid.GetColumn(gridElem)];
		}

		// starts the dragging of the cell in the table
		public void StartMovingWidget(FrameworkElement widget, MouseEventArgs e)
		{
			IsMovingWidget = true;
			startPos = e.GetPosition(TableLayoutPanel);

			TransformGroup tg = new TransformGroup();
			moveTransform = new TranslateTransform();
			tg.Children.Add(moveTransform);
			widget.RenderTransform = tg;

			movedWidget = widget;
			Panel.SetZIndex(movedWidget, 1);

			GridCellAdorner movedCell = getCellAdorner(widget);
			movedCell.SetWidgetAdorningActive(false);

			DragScroll.Start(100.0);
			TableLayoutPanel.CaptureMouse();
			movedCell.IsBeingMoved = true;

			MainWindow.BlockKeyboardShortcuts = true;
		}

		// the mouse is moved on the layout scroller
		private void tableLayoutScroller_MouseMove(object sender, MouseEventArgs e)
		{
			// move the widget around as the mouse gets dragged
			if (IsMovingWidget)
			{
				DragWidget(e);
			}
		}

		// the mouse has been released on the layout scroller (mouse up)
		private void tableLayoutScroller_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (IsMovingWidget)
			{
				TableLayoutPanel.ReleaseMouseCapture();
				DragScroll.Stop();
				MoveToSelectedCell();
				IsMovingWidget = false;
			}
		}

		// drags the widget to a new location
		public void DragWidget(MouseEventArgs e)
		{
			Point newPos = e.GetPosition(TableLayoutPanel);
			moveTransform.X = newPos.X - startPos.X;
			moveTransform.Y = newPos.Y - startPos.Y;

			bool isOnCell = false;

			GridCellAdorner[,] cells = cellAdorners;
			foreach (GridCellAdorner cell in cells)
			{
				if (cell != null)
				{
					Point cellMousePos = e.GetPosition(cell);
					if (cellMousePos.X > 0 && cellMousePos.Y > 0 && cellMousePos.X < cell.ActualWidth && cellMousePos.Y < cell.ActualHeight)
					{
						isOnCell = true;
						if (!cell.IsSelected)
						{
							HighlightCell(cell.Row, cell.Column);
						}
					}
				}
			}

			if (!isOnCell)
			{
				ClearAllSelections();
			}

			ScrollOnMouseDrag(e);
		}

		// scroll the table based on the current mouse position during drag
		internal void ScrollOnMouseDrag(MouseEventArgs e)
		{
			DragScroll.ScrollOnMouseDrag(e);
		}

		// the mouse has been released and the selected cell should change accordingly
		public void MoveToSelectedCell()
		{
			MainWindow.BlockKeyboardShortcuts = false;

			// reset the drag transform of the moved element
			movedWidget.RenderTransform = null;
			Panel.SetZIndex(movedWidget, 0);

			// if there has been a range selection (dragging) disregard it and consider the last cell
			if (selectedCells.Count == 1)
			{
				int row = selectedCells.First().Key, column = selectedCells.First().Value;
				MoveToCell(movedWidget, row, column);
			}
			else
			{
				// move back to the initial region
				SelectCell(Grid.GetRow(movedWidget), Grid.GetColumn(movedWidget));
				delayedAdornerRefresh();
			}

			// reset widget controls
			GridCellAdorner movedCell = getCellAdorner(movedWidget);
			movedCell.SetWidgetAdorningActive(true);
			movedCell.IsBeingMoved = false;
		}

		// moves a widget to the specified cell
		public void MoveToCell(FrameworkElement widget, int row, int column)
		{
			int oldRow    = Grid.GetRow(widget);
			int oldColumn = Grid.GetColumn(widget);

			// same cell
			if (row == oldRow && column == oldColumn)
			{
				SelectCell(row, column);
				cellAdorners[row, column].IsBeingMoved = false;
				delayedAdornerRefresh();
				return;
			}

			// change target control position
			cellAdorners[oldRow, oldColumn].IsBeingMoved = false;
			FrameworkElement targetControl = GetControl(row, column);
			if (targetControl != null)
			{
				Grid.SetRow(targetControl,    oldRow);
				Grid.SetColumn(targetControl, oldColumn);
				Grid.SetRowSpan(targetControl,    rowSpan[oldRow, oldColumn]);
				Grid.SetColumnSpan(targetControl, columnSpan[oldRow, oldColumn]);
			}

			// move the widget to the new location
			LayoutUpdatedAfterMove aafterMove = new LayoutUpdatedAfterMove(this, widget, row, column);
			LayoutGrid.LayoutUpdated += aafterMove.layoutGrid_LayoutUpdatedAfterMove;
			Grid.SetRow(widget,    row);
			Grid.SetColumn(widget, column);
			Grid.SetRowSpan(widget,    rowSpan[row, column]);
			Grid.SetColumnSpan(widget, columnSpan[row, column]);
		}

		private class LayoutUpdatedAfterMove
		{
			private TableLayoutManager tableLayoutManager;
			private FrameworkElement widget;
			private int row;
			private int column;

			public LayoutUpdatedAfterMove(TableLayoutManager tableLayoutManager, FrameworkElement widget, int row, int column) // needs to be grid mode specific
			{
				this.tableLayoutManager = tableLayoutManager;
				this.widget = widget;
				this.row = row;
				this.column = column;
			}

			internal void layoutGrid_LayoutUpdatedAfterMove(object sender, EventArgs e)
			{
				tableLayoutManager.LayoutGrid.LayoutUpdated -= layoutGrid_LayoutUpdatedAfterMove;

				// update row backgrounds
				tableLayoutManager.UpdateFillerSize();

				// update layout grid
				tableLayoutManager.EnsureGridIsLargeEnough();
				tableLayoutManager.delayedAdornerRefresh();

				// update (optional parameters: whether leaving grid mode and whether to add to undo)
				tableLayoutManager.UpdateViewModelFromGrid(false, true);

				// highlight target cell
				tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(tableLayoutManager.MainWindow, tableLayoutManager.getViewID(), FormEditorGridSelectCommand.Select.SETCELL, row, column));

				// resume widget adorning (in command)
				tableLayoutManager.MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(tableLayoutManager.MainWindow,
					tableLayoutManager.getViewID(), FormEditorPanel.GetEditorWidget(widget).EntityPath, row, column));
			}
		}

		// highlights a cell
		public void HighlightCell(int row, int column)
		{
			bool origMuteCellSelection = MuteCellSelection;
			MuteCellSelection = true;
			try
			{
				ClearAllSelections(false, false, false);
			}
			finally
			{
				MuteCellSelection = origMuteCellSelection;
			}

			var key = new KeyValuePair<int, int>(row, column);
			selectedCells.Add(key);
			lastSelectedCell = key;
			lastRectangleCorners = null;

			cellAdorners[row, column].SetSelected(true);
		}

		// select a cell, a widget in a cell, and notify the command manager about the change
		public void SelectWidgetInCell(int row, int column)
		{
			if (!MuteCellSelection)
			{
				MainWindow.TriggerFocusLost();
			}

			bool origMuteCellSelection = MuteCellSelection;
			MuteCellSelection = true;
			try
			{
				ClearAllSelections();
			}
			finally
			{
				MuteCellSelection = origMuteCellSelection;
			}

			// cell adorner
			var key = new KeyValuePair<int, int>(row, column);
			selectedCells.Add(key);
			lastSelectedCell = key;
			lastRectangleCorners = null;

			// command
			if (!MuteCellSelection)
			{
				MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.SETCELL, row, column));
			}

			// widget adorner
			FrameworkElement widget = GetControl(row, column);
			if (widget != null)
			{
				getCellAdorner(widget).SetWidgetAdorningActive(true);
			}

			AddSelectCell(row, column);
		}

		// whether a cell is selected
		public bool IsCellSelected(int row, int column)
		{
			return selectedCells.Contains(new KeyValuePair<int, int>(row, column));
		}

		// select a cell in a grid and notify the command manager about the change
		public void SelectCell(int row, int column)
		{
			if (!MuteCellSelection)
			{
				MainWindow.TriggerFocusLost();
			}

			bool origMuteCellSelection = MuteCellSelection;
			MuteCellSelection = true;
			try
			{
				ClearAllSelections();
				AddSelectCell(row, column);
			}
			finally
			{
				MuteCellSelection = origMuteCellSelection;
			}

			// command
			if (!MuteCellSelection)
			{
				MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.SETCELL, row, column));
			}
		}

		// selects a cell and adds it to the list of selected cells
		public void AddSelectCell(int row, int column)
		{
			if (row >= NRows || column >= NColumns)
				return;

			if (!MuteCellSelection)
			{
				MainWindow.TriggerFocusLost();
			}

			var key = new KeyValuePair<int, int>(row, column);
			selectedCells.Add(key);
			if (selectedCells.Count > 1)
			{
				foreach (var s in selectedCells)
				{
					cellAdorners[s.Key, s.Value].SetWidgetAdorningActive(false);
				}
			}
			lastSelectedCell = key;
			lastRectangleCorners = null;

			cellAdorners[row, column].SetSelected(true);
			bool origMuteCellSelection = MuteCellSelection;
			MuteCellSelection = true;
			try
			{
				ClearRowColumnSelection();
			}
			finally
			{
				MuteCellSelection = origMuteCellSelection;
			}

			if (!MuteCellSelection)
			{
				MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.ADDCELL, row, column));
			}
		}

		// removes the selection from a cell adorner
		public void RemoveSelectCell(int row, int column)
		{
			// remove from the list of selected cells
			var key = new KeyValuePair<int, int>(row, column);
			selectedCells.Remove(key);
			if (key.Equals(lastSelectedCell))
			{
				if (selectedCells.Count > 0)
				{
					lastSelectedCell = selectedCells.First();
				}
				else
				{
					lastSelectedCell = null;
				}
			}

			// deselect adorner
			if (cellAdorners[row, column] != null)
			{
				cellAdorners[row, column].SetSelected(false);
				cellAdorners[row, column].SetWidgetAdorningActive(false);
			}

			if (!MuteCellSelection)
			{
				MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.REMOVECELL, row, column));
			}
		}

		// selects or deselects the cells within a rectangle, with the newly selected cell
		// the rectangle can be altered with subsequent calls by moving the column and row before another selection
		// the rectangle is reset when selecting a new cell. its (shared) corners are stored when the last cell of a rectangle is set
		public void RectangleSelectCell(int row, int column)
		{
			if (!lastSelectedCell.HasValue) // no cell selected yet
			{
				SelectCell(row, column);
				return;
			}

			if (!MuteCellSelection)
			{
				MainWindow.TriggerFocusLost();
			}
			List<KeyValuePair<int, int>> addCells    = new List<KeyValuePair<int, int>>(),
										 removeCells = new List<KeyValuePair<int, int>>();

			// add new inner cells
			int minRow = Math.Min(lastSelectedCell.Value.Key, row),
				maxRow = Math.Max(lastSelectedCell.Value.Key, row),
				minCol = Math.Min(lastSelectedCell.Value.Value, column),
				maxCol = Math.Max(lastSelectedCell.Value.Value, column);
			for (int r = minRow; r <= maxRow; r++)
			{
				for (int c = minCol; c <= maxCol; c++)
				{
					KeyValuePair<int, int> cellLocation = new KeyValuePair<int, int>(r, c);
					if (!selectedCells.Contains(cellLocation) && rowSpan[r, c] > 0 && columnSpan[r, c] > 0) // a cell can be selected or a widget can be grouped
					{
						selectedCells.Add(cellLocation);
						if (cellAdorners[r, c] != null)
						{
							cellAdorners[r, c].SetSelected(true);
						}
						addCells.Add(cellLocation);
					}
				}
			}

			// remove cells on inner rectangle perimeter outside of the new perimeter based on the last two pairs of (shared) corners, if last cell is the same as the last one
			if (lastRectangleCorners != null && lastRectangleCorners[0].Equals(lastSelectedCell))
			{
				int minRowOld = Math.Min(lastRectangleCorners[0].Key,   lastRectangleCorners[1].Key),
					maxRowOld = Math.Max(lastRectangleCorners[0].Key,   lastRectangleCorners[1].Key),
					minColOld = Math.Min(lastRectangleCorners[0].Value, lastRectangleCorners[1].Value),
					maxColOld = Math.Max(lastRectangleCorners[0].Value, lastRectangleCorners[1].Value);
				for (int r = Math.Min(minRowOld, minRow); r <= Math.Max(maxRowOld, maxRow); r++)
				{
					for (int c = Math.Min(minColOld, minCol); c <= Math.Max(maxColOld, maxCol); c++)
					{
						if (r < minRow || r > maxRow || c < minCol || c > maxCol)
						{
							KeyValuePair<int, int> cellLocation = new KeyValuePair<int, int>(r, c);
							if (selectedCells.Contains(cellLocation))
							{
								selectedCells.Remove(cellLocation);
								if (cellAdorners[r, c] != null)
								{
									cellAdorners[r, c].SetSelected(false);
								}
								removeCells.Add(cellLocation);
							}
						}
					}
				}
			}

			// deselect any distracting widget adorner born as a result, and update shared rectangle corners
			if (selectedCells.Count > 1)
			{
				foreach (KeyValuePair<int, int> kv in selectedCells)
					cellAdorners[kv.Key, kv.Value].SetWidgetAdorningActive(false);
			}
			lastRectangleCorners = new KeyValuePair<int, int>[] { lastSelectedCell.Value, new KeyValuePair<int, int>(row, column) };

			// notify command manager of new cell selections and of removed cell selections
			if (!MuteCellSelection)
			{
				MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(),
														addCells.Select(  v => new int[2] { v.Key, v.Value }).ToArray(),
														removeCells.Select(v => new int[2] { v.Key, v.Value }).ToArray()));
			}
		}

		// clears cell selections both on the server side and on the client side
		public void ClearAllSelections()
		{
			ClearAllSelections(false, false, false);
		}

		public void ClearAllSelections(bool keepWidgetSelection, bool keepRowSelection, bool keepColumnSelection)
		{
			ClearRowColumnSelection(keepRowSelection, keepColumnSelection, false);

			selectedCells.Clear();
			lastSelectedCell = null;
			lastRectangleCorners = null;
			tableAdorner.SetSelected(false);
			for (int i = 0; i < NRows; i++)
			{
				for (int j = 0; j < NColumns; j++)
				{
					if (cellAdorners[i, j] != null)
					{
						cellAdorners[i, j].SetSelected(false);
						if (!keepWidgetSelection)
						{
							cellAdorners[i, j].SetWidgetAdorningActive(false);
						}
					}
				}
			}
			if (!MuteCellSelection)
			{
				if (keepRowSelection)
				{
					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.CLEAR_KEEPROW, 0));
				}
				else if (keepColumnSelection)
				{
					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.CLEAR_KEEPCOL, 0));
				}
				else
				{
					MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.CLEAR, 0));
				}
			}
		}

		public void ClearRowColumnSelection()
		{
			ClearRowColumnSelection(false, false, true);
		}

		public void ClearRowColumnSelection(bool keepRowSelection, bool keepColumnSelection, bool sendUpdate)
		{
			if (SelectedRows.Count == 0 && SelectedColumns.Count == 0)
				return;

			if (!keepColumnSelection)
			{
				SelectedColumns.Clear();
				foreach (GridColumnAdorner columnAdorner in columnAdorners)
				{
					columnAdorner.SetActive(false);
				}
			}
			if (!keepRowSelection)
			{
				SelectedRows.Clear();
				foreach (GridRowAdorner rowAdorner in rowAdorners)
				{
					rowAdorner.SetActive(false);
				}
			}
			if (sendUpdate && !MuteCellSelection)
			{
				MainWindow.CommandManager.Run(new FormEditorGridSelectCommand(MainWindow, getViewID(), FormEditorGridSelectCommand.Select.CLEARROWCOL, 0));
			}
		}

		// set column type
		public string SetColumnType(int column, string type) // column redefinition refers to cell columns
		{
			ColumnDefinition useColumn = LayoutGrid.ColumnDefinitions[column];
			if (type.Equals("*"))
			{
				useColumn.Width = new GridLength(1.0, GridUnitType.Star);
			}

			else if (type.Equals("auto"))
			{
				useColumn.Width = new GridLength(1.0, GridUnitType.Auto);

			}
			else if (type.Equals("fixed"))
			{
				int columnWidth = (int)columnAdorners[column].ActualWidth;
				type = Convert.ToString(columnWidth);
				useColumn.Width = new GridLength(Convert.ToDouble(type));
			}
			else
			{
				try
				{
					// else we assume the string is a number format
					useColumn.Width = new GridLength(Convert.ToDouble(type));
				}
				catch (Exception)
				{
					// nothing
				}
			}
			columnHeaderAdorners[column].SetColumnType(type);

			return type;
		}

		public string SetRowType(int row, string type) // column redefinition refers to cell rows
		{
			RowDefinition useRow = LayoutGrid.RowDefinitions[row];
			if (type.Equals("*"))
			{
				useRow.Height = new GridLength(1.0, GridUnitType.Star);
			}

			else if (type.Equals("auto"))
			{
				useRow.Height = new GridLength(1.0, GridUnitType.Auto);
			}
			else if (type.Equals("fixed"))
			{
				int rowWidth = (int)rowAdorners[row].ActualHeight;
				type = Convert.ToString(rowWidth);
				useRow.Height = new GridLength(Convert.ToDouble(type));

			}
			else
			{
				try
				{
					// else we assume the string is a number format
					useRow.Height = new GridLength(Convert.ToDouble(type));
				}
				catch (Exception)
				{
					// nothing
				}
			}
			rowHeaderAdorners[row].SetRowType(type);

			return type;
		}

		//---------------------------------------------
		// RESPONSES FROM COMMANDS SENT TO THE SERVER
		//---------------------------------------------

		// add widget and optionally register an extra handler for when it has loaded
		public void AddWidget(NFormEditorWidget nWidget, RoutedEventHandler loadedHandler)
		{
			FormEditorWidget editorWidget = new FormEditorNDataWidget(nWidget, MainWindow, true);
			formEditorManager.FormWidget.Widgets.Add(nWidget.EntityPath, editorWidget);

			FrameworkElement widget = editorWidget.Widget;

			// assign the table position attributes
			setWidgetAttributes(editorWidget, widget, LayoutGrid, null);

			widget.Loaded += new RoutedEventHandler(widget_LoadedOnAdd);
			if (loadedHandler != null)
				widget.Loaded += loadedHandler;

			UpdateViewModelFromGrid();
		}

		// update after added to layout grid
		private void widget_LoadedOnAdd(object sender, RoutedEventArgs e)
		{
			// update layout grid
			EnsureGridIsLargeEnough();
			refreshAdorners();

			// the first time the layout needs to know about the new widget for margins to be set
			UpdateViewModelFromGrid();

			((FrameworkElement)sender).Loaded -= widget_LoadedOnAdd;
		}

		// update after added to layout grid
		internal void widget_LoadedWhenScollingToNew(object sender, RoutedEventArgs evt)
		{
			((FrameworkElement)sender).Loaded -= widget_LoadedWhenScollingToNew;

			// scroll to widget(s) once all of them have loaded
			UnloadedWidgetsToScrollTo--;
			if (UnloadedWidgetsToScrollTo == 0 && WidgetsToScrollTo != null && WidgetsToScrollTo.Count > 0)
			{
				scrollToWidgets(WidgetsToScrollTo);
				WidgetsToScrollTo = null;
			}
		}

		// after the grid has finished updating it is safe to get the size
		private void layoutGridUpdated_OnWidgetChange(object sender, EventArgs e)
		{
			LayoutGrid.LayoutUpdated -= layoutGridUpdated_OnWidgetChange;
			UpdateViewModelFromGrid();
			refreshAdorners();
		}

		private void widget_LoadedOnAddAll(PreloadedTabControl tc)
		{
			tc.PreLoaded -= widget_LoadedOnAddAll;
			unloadedTabControls--;
			if (unloadedTabControls == 0)
			{
				// check grid width after LayoutGrid has had time to update
				LayoutGrid.LayoutUpdated += layoutGridUpdated_OnWidgetChange;
			}
			widget_LoadedOnAddAll(tc, null);
		}
		private void widget_LoadedOnAddAll(object sender, RoutedEventArgs e)
		{
			((FrameworkElement)sender).Loaded -= widget_LoadedOnAddAll;
			unloadedWidgets--;

			if (unloadedWidgets == 0)
			{
				UpdateViewModelFromGrid();
				refreshAdorners();
			}
		}

		// refresh the adorners, for example when the grid gets larger
		private void refreshAdorners()
		{
			// vertical ones
			foreach (Adorner rowHeaderAdorner in rowHeaderAdorners)
			{
				rowHeaderAdorner.InvalidateMeasure();
				rowHeaderAdorner.InvalidateArrange();
				rowHeaderAdorner.InvalidateVisual();
			}
			foreach (Adorner rowAdorner in rowAdorners)
			{
				rowAdorner.InvalidateMeasure();
				rowAdorner.InvalidateArrange();
				rowAdorner.InvalidateVisual();
			}
			foreach (Adorner resizeRowAdorner in resizeRowAdorners)
			{
				resizeRowAdorner.InvalidateMeasure();
				resizeRowAdorner.InvalidateArrange();
				resizeRowAdorner.InvalidateVisual();
			}

			// horizontal ones
			foreach (Adorner columnHeaderAdorner in columnHeaderAdorners)
			{
				columnHeaderAdorner.InvalidateMeasure();
				columnHeaderAdorner.InvalidateArrange();
				columnHeaderAdorner.InvalidateVisual();
			}
			foreach (Adorner columnAdorner in columnAdorners)
			{
				columnAdorner.InvalidateMeasure();
				columnAdorner.InvalidateArrange();
				columnAdorner.InvalidateVisual();
			}
			foreach (Adorner resizeColumnAdorner in resizeColumnAdorners)
			{
				resizeColumnAdorner.InvalidateMeasure();
				resizeColumnAdorner.InvalidateArrange();
				resizeColumnAdorner.InvalidateVisual();
			}

			// other adorners
			foreach (Adorner cellAdorner in cellAdorners)
			{
				if (cellAdorner != null)
				{
					cellAdorner.InvalidateMeasure();
					cellAdorner.InvalidateArrange();
					cellAdorner.InvalidateVisual();
				}
			}
		}

		internal void ReplaceAdorners()
		{
			// row adorners (with borders outside)
			for (int i = 0; i < rowHeaderAdorners.Length; i++)
			{
				UIElement decoratedControl = rowHeaderAdorners[i].AdornedElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
				bool isActive = rowHeaderAdorners[i].IsActive;
				int row = rowHeaderAdorners[i].Row;
				string rowType = rowHeaderAdorners[i].RowType;

				layer.Remove(rowHeaderAdorners[i]);
				rowHeaderAdorners[i] = new GridRowHeaderAdorner(decoratedControl, row, this, rowType);
				layer.Add(rowHeaderAdorners[i]);

				rowHeaderAdorners[i].SetActive(isActive);
			}
			for (int i = 0; i < rowAdorners.Length; i++)
			{
				UIElement decoratedControl = rowAdorners[i].AdornedElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
				bool isActive = rowAdorners[i].IsActive;

				layer.Remove(rowAdorners[i]);
				rowAdorners[i] = new GridRowAdorner(decoratedControl, this, i);
				layer.Add(rowAdorners[i]);

				rowAdorners[i].SetActive(isActive);
			}
			for (int i = 0; i < resizeRowAdorners.Length; i++)
			{
				UIElement decoratedControl = resizeRowAdorners[i].AdornedElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
				bool isActive = resizeRowAdorners[i].IsActive;
				int row = resizeRowAdorners[i].Row;
				string rowType = resizeRowAdorners[i].RowType;

				layer.Remove(resizeRowAdorners[i]);
				resizeRowAdorners[i] = new GridResizeRowAdorner(decoratedControl, row, this, rowType);
				layer.Add(resizeRowAdorners[i]);

				resizeRowAdorners[i].SetActive(isActive);
			}

			// column adornes (with borders outside)
			for (int i = 0; i < columnHeaderAdorners.Length; i++)
			{
				UIElement decoratedControl = columnHeaderAdorners[i].AdornedElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
				bool isActive = columnHeaderAdorners[i].IsActive;
				int column = columnHeaderAdorners[i].Column;
				string columnType = columnHeaderAdorners[i].ColumnType;

				layer.Remove(columnHeaderAdorners[i]);
				columnHeaderAdorners[i] = new GridColumnHeaderAdorner(decoratedControl, column, this, columnType);
				layer.Add(columnHeaderAdorners[i]);

				columnHeaderAdorners[i].SetActive(isActive);
			}
			for (int i = 0; i < columnAdorners.Length; i++)
			{
				UIElement decoratedControl = columnAdorners[i].AdornedElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
				bool isActive = columnAdorners[i].IsActive;

				layer.Remove(columnAdorners[i]);
				columnAdorners[i] = new GridColumnAdorner(decoratedControl, this, i);
				layer.Add(columnAdorners[i]);

				columnAdorners[i].SetActive(isActive);
			}
			for (int i = 0; i < resizeColumnAdorners.Length; i++)
			{
				UIElement decoratedControl = resizeColumnAdorners[i].AdornedElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
				bool isActive = resizeColumnAdorners[i].IsActive;
				int column = resizeColumnAdorners[i].Column;
				string columnType = resizeColumnAdorners[i].ColumnType;

				layer.Remove(resizeColumnAdorners[i]);
				resizeColumnAdorners[i] = new GridResizeColumnAdorner(decoratedControl, column, this, columnType);
				layer.Add(resizeColumnAdorners[i]);

				resizeColumnAdorners[i].SetActive(isActive);
			}

			// cell inner adorners and widget adorners
			for (int i = 0; i < cellAdorners.GetLength(0); i++)
			{
				for (int j = 0; j < cellAdorners.GetLength(1); j++)
				{
					if (cellAdorners[i, j] != null)
					{
						UIElement decoratedControl = cellAdorners[i, j].AdornedElement;
						AdornerLayer layer = AdornerLayer.GetAdornerLayer(decoratedControl);
						bool isSelected = cellAdorners[i, j].IsSelected;
						bool isCellAdorningActive = cellAdorners[i, j].IsCellAdorningActive;
						bool isWidgetAdorningActive = cellAdorners[i, j].IsWidgetAdorningActive;
						int row = cellAdorners[i, j].Row;
						int column = cellAdorners[i, j].Column;

						layer.Remove(cellAdorners[i, j]);
						cellAdorners[i, j] = new GridCellAdorner(decoratedControl, row, column, this);
						layer.Add(cellAdorners[i, j]);

						cellAdorners[i, j].SetSelected(isSelected);
						cellAdorners[i, j].SetWidgetAdorningActive(isWidgetAdorningActive);
						cellAdorners[i, j].SetCellAdorningActive(isCellAdorningActive);
					}
				}
			}
		}

		// scrolls so that the given widgets become visible
		private void scrollToWidgets(IEnumerable<string> widgetsToScrollTo)
		{
			// update offsets
			ScrollViewer scroller = tableLayoutScroller;
			double minLeft = Double.MaxValue, minTop = Double.MaxValue, maxRight = 0, maxBottom = 0;
			foreach (string widgetName in widgetsToScrollTo)
			{
				if (formEditorManager.FormWidget.Widgets.ContainsKey(widgetName))
				{
					FrameworkElement widgetWidget = formEditorManager.FormWidget.Widgets[widgetName].Widget;
					Point relPos = widgetWidget.TranslatePoint(new Point(0, 0), LayoutGrid);
					double left = HorizontalMargin + relPos.X, top = VerticalMargin + relPos.Y;

					minLeft = Math.Min(minLeft, left);
					minTop = Math.Min(minTop, top);
					maxRight = Math.Max(maxRight, left + widgetWidget.ActualWidth);
					maxBottom = Math.Max(maxBottom, top + widgetWidget.ActualHeight);
				}
			}

			// scroll to offsets
			if (scroller.VerticalOffset > minTop)
			{
				scroller.ScrollToVerticalOffset(minTop);
			}
			else if (scroller.VerticalOffset + scroller.ActualHeight < maxBottom)
			{
				scroller.ScrollToVerticalOffset(Math.Max(minTop, maxBottom - scroller.ActualHeight));
			}
			if (scroller.HorizontalOffset > minLeft)
			{
				scroller.ScrollToHorizontalOffset(minLeft);
			}
			else if (scroller.HorizontalOffset + scroller.ActualWidth < maxRight)
			{
				scroller.ScrollToHorizontalOffset(Math.Max(minLeft, maxRight - scroller.ActualWidth));
			}
		}

		// remove widget now
		public void RemoveWidget(FrameworkElement control)
		{
			LayoutGrid.Children.Remove(control);
			control.Unloaded += (s, e) =>
			{
				refreshAdorners();
				UpdateViewModelFromGrid();
			};
		}

		// remove widget and add its replacement
		public void ReplaceWidget(FormEditorWidget oldEditorWidget, NFormEditorWidget newWidget)
		{
			FrameworkElement oldWidget = oldEditorWidget.Widget;
			LayoutGrid.Children.Remove(oldWidget);

			FormEditorWidget editorWidget = new FormEditorNDataWidget(newWidget, MainWindow, true);
			formEditorManager.FormWidget.Widgets.Add(newWidget.EntityPath, editorWidget);

			FrameworkElement widget = editorWidget.Widget;
			setWidgetAttributes(editorWidget, widget, LayoutGrid, null);

			WidgetLoadedOnReplace wlor = new WidgetLoadedOnReplace(this, editorWidget);
			editorWidget.Widget.Loaded += wlor.widget_LoadedOnReplace;
		}

		private class WidgetLoadedOnReplace
		{
			private TableLayoutManager layoutManager;
			private FormEditorWidget editorWidget;
			internal WidgetLoadedOnReplace(TableLayoutManager layoutManager, FormEditorWidget editorWidget)
			{
				this.layoutManager = layoutManager;
				this.editorWidget = editorWidget;
			}
			internal void widget_LoadedOnReplace(object sender, RoutedEventArgs e)
			{
				editorWidget.Widget.Loaded -= widget_LoadedOnReplace;

				// update layout grid
				layoutManager.EnsureGridIsLargeEnough();
				layoutManager.UpdateViewModelFromGrid();

				GridCellAdorner gcd = layoutManager.cellAdorners[Grid.GetRow(editorWidget.Widget), Grid.GetColumn(editorWidget.Widget)];
				gcd.InvalidateVisual();

				// update the grid again once the preloaded tab controls in the new widget have loaded
				IEnumerable<PreloadedTabControl> tcs = WidgetUtil.GetAllChildrenOfType<PreloadedTabControl>(editorWidget.Widget);
				layoutManager.unloadedTabControlsOnReplace = 0;
				foreach (PreloadedTabControl tc in tcs)
				{
					if (!tc.IsPreloaded)
					{
						layoutManager.unloadedTabControlsOnReplace++;
						tc.PreLoaded += layoutManager.tabControl_PreloadedOnReplace;
					}
				}
			}
		}
		private void tabControl_PreloadedOnReplace(PreloadedTabControl tabControl)
		{
			unloadedTabControlsOnReplace--;
			if (unloadedTabControlsOnReplace == 0)
			{
				LayoutGrid.LayoutUpdated += layoutGridUpdated_OnWidgetChange;
			}
		}

		// updates the widget ordering in the viewmodel
		internal void UpdateViewModelFromGrid() // may be needed in column mode
		{
			UpdateViewModelFromGrid(false, false, null, null);
		}

		// updates the widget ordering in the viewmodel if the grid mode is active
		internal void UpdateViewModelFromGrid(bool leavingGridMode, bool addToUndo, string resizedWidgetHorizontally = null, string resizedWidgetVertically = null) // needs to be grid mode specific
		{
			List<FormEditorWidget> allControls = new List<FormEditorWidget>();
			foreach (UIElement child in LayoutGrid.Children)
			{
				// isolate the top-level widget in case we overwrite the editor reference
				FormEditorWidget widgetTopLevel = FormEditorPanel.GetEditorWidget(child);
				if (widgetTopLevel != null)
				{
					allControls.Add(widgetTopLevel);
				}
			}

			MainWindow.CommandManager.Run(new FormEditorGridChangeCommand(MainWindow, getViewID(), LayoutGrid, allControls, HorizontalMargin, VerticalMargin,
																			leavingGridMode, addToUndo, resizedWidgetHorizontally, resizedWidgetVertically));
		}

		// helper to get the view ID everywhere in the class
		internal string getViewID()
		{
			return formEditorManager.EditorPanel.ViewID; // needs to be grid mode specific
		}
	}
}
