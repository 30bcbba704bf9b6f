/*
 * Turns a tree of NWidget descriptions into WPF elements and wires user interaction back to the
 * command system. AddWidgetToPanel checks the widget's runtime type and calls the matching Add*
 * builder. Container builders such as MakeGridPanel, MakeFixedPanel, AddForm, AddCardPanel and
 * AddTabbedPane call back into it for their children. Every builder it reaches ends in addToGrid,
 * which applies tooltip, context menu, enabled and visible state, style, colours, fonts and
 * alignment, attaches key, mouse and focus listeners, sets the name and WidgetPath tag, and then
 * positions the element and adds it to its parent. Event handlers read that WidgetPath when they
 * fire, do nothing while it is muted, and otherwise send WidgetChangeCommand or related commands
 * through mainWindow.CommandManager. The instance fields viewTag, viewContainer, forDialogBox and
 * AddListeners shape every element built, and AddForm switches the allowSharedGroupSize field
 * around each section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Util;
using MineLia;
using IxteTia.Bridge;
using IxteTia.ControlsImpl;
using IxteTia.TextRenderer;
using IxteTia.Util;
using CsCustom;
using Xceed.Wpf.Toolkit;

namespace IxteTia.Controls
{
    /// <summary>
    /// Holds the per-view state every builder uses. The main window supplies resources, looked up
    /// by key through MainView, and the CommandManager. viewTag is written into the WidgetPath of
    /// each element tagged by addToGrid. AddListeners decides whether command-sending handlers are
    /// attached at all.
    /// </summary>
    public class NWidgetToWpf
    {
        /// <summary>
        /// Main window that builders and handlers reach through: resource lookup on MainView,
        /// CommandManager for every command sent, the code editor model, ModelBuilder, and the
        /// fields that track the last text field touched by the mouse.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// View identifier stored in each WidgetPath created here and sent with commands as
        /// ViewTag. The toolbar click handlers in setAction read this field when the click happens.
        /// </summary>
        public string viewTag;
        /// <summary>
        /// Kind of container the view lives in. CreateSection compares it with "fullwindow" to pick
        /// an expander style, and toolbar menu buttons pass it to GetContextMenuCommand.
        /// </summary>
        public string viewContainer;
        /// <summary>
        /// True when building the content of a dialog box. Text and password fields then get a
        /// fallback minimum width, and AddTableColumns computes a table width even for fill policy
        /// VERTICAL or BOTH.
        /// </summary>
        private bool forDialogBox;

        /// <summary>
        /// When false, the builders create and configure controls but attach none of the handlers
        /// that send commands, so the elements show widget state without reporting user changes.
        /// AddTable also passes the flag to TableModel. The constructor sets it to true.
        /// </summary>
        public bool AddListeners { get; set; }

        /// <summary>
        /// Supplies the canvas cache that lets AddCanvas3d reuse one Canvas3D per view tag and
        /// widget name across rebuilds. When it is null, adding a 3D canvas throws.
        /// </summary>
        private ICanvasCacheContainer canvasCacheContainer;

        /// <summary>
        /// Stores the collaborators as given. Listeners start out on and can be turned off through
        /// AddListeners before building.
        /// </summary>
        public NWidgetToWpf(MainWindow mainWindow, ICanvasCacheContainer canvasCacheContainer, string viewContainer, string viewTag, bool forDialogBox)
        {
            this.mainWindow = mainWindow;
            this.canvasCacheContainer = canvasCacheContainer;
            this.viewContainer = viewContainer;
            this.viewTag = viewTag;
            this.forDialogBox = forDialogBox;
            AddListeners = true;
        }

        public MainWindow GetMainWindow()
        {
            return mainWindow;
        }

        /// <summary>
        /// Builds the widgets in list order. Each child places itself from its own layout info, so
        /// the list order fixes the order of children in panel but not their grid cells.
        /// </summary>
        public void AddWidgetsToPanel(Panel panel, List<NWidget> widgets)
        {
            foreach (NWidget widget in widgets)
            {
                AddWidgetToPanel(panel, widget);
            }
        }
        
        /// <summary>
        /// Native call that the web browser airspace sizer uses to clip the hosted browser window
        /// to a region.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        private static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

        /// <summary>
        /// Creates the rectangular GDI region passed to SetWindowRgn. Its coordinates are relative
        /// to the browser window's top-left corner.
        /// </summary>
        [DllImport("GDI32.DLL")]
        private static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);

        /// <summary>
        /// Builds one widget and adds it to panel. The return value is whatever the builder
        /// reports, which is sometimes an inner element rather than the wrapper that was added, as
        /// with titled grid panels. The if-chain is tested in order, so a derived type has to be
        /// listed before its base type or the base branch catches it. Widgets not meant for the GUI
        /// and types not listed return null and add nothing.
        /// </summary>
        public FrameworkElement AddWidgetToPanel(Panel panel, NWidget widget)
        {
            // Widgets meant for another target are skipped entirely. Callers such as AddCard treat
            // the null result as nothing added.
            if (!widget.IsTargetGUI())
            {
                return null;
            }
            FrameworkElement result;
            if (widget is NCardPanel)
            {
                result = AddCardPanel(panel, widget);
            }
            else if (widget is NCheckBorderPanel)
            {
                result = AddCheckBorderPanel(panel, widget);
            }
            else if (widget is NCheckBox)
            {
                result = AddCheckBox(panel, widget);
            }
            else if (widget is NColorSelector)
            {
                result = AddColorCombo(panel, widget);
            }
            else if (widget is NComboBox)
            {
                result = AddComboBox(panel, widget);
            }
            else if (widget is NDisplayTable)
            {
                result = AddDisplayTable(panel, widget);
            }
            else if (widget is NDivider)
            {
                result = AddDivider(panel, widget);
            }
            else if (widget is NGridPanel)
            {
                result = AddGridPanel(panel, (NGridPanel) widget);
            }
            else if (widget is NFixedPanel)
            {
                // Has to come before container
                result = AddFixedPanel(panel, (NFixedPanel) widget);
            }
            else if (widget is NPaintPanel)
            {
                // Has to come before container
                result = AddPaintPanel(panel, (NPaintPanel) widget);
            }
            else if (widget is NContainer)
            {
                result = AddContainer(panel, widget);
            }
            else if (widget is NLabel)
            {
                result = AddLabel(panel, widget);
            }
            else if (widget is NHTMLLabel)
            {
                result = AddHTMLLabel(panel, widget);
            }
            else if (widget is NEquationLabel)
            {
                result = AddEquationLabel(panel, widget);
            }
            else if (widget is NFiller)
            {
                result = AddFiller(panel, widget);
            }
            else if (widget is NListBox)
            {
                result = AddListBox(panel, widget);
            }
            else if (widget is NPushButton)
            {
                result = AddPushButton(panel, widget);
            }
            else if (widget is NRadioButton)
            {
                result = AddRadioButton(panel, widget);
            }
            else if (widget is NStyledTextArea)
            {
                result = AddStyledTextArea(panel, widget);
            }
            else if (widget is NTabbedPane)
            {
                result = AddTabbedPane(panel, widget);
            }
            else if (widget is NTextArea)
            {
                result = AddTextArea(panel, widget);
            }
            else if (widget is NMethodCodeArea)
            {
                result = AddMethodCodeArea(panel, (NMethodCodeArea) widget);
            }
            else if (widget is NCodeArea)
            {
                result = AddCodeArea(panel, (NCodeArea)widget);
            }
            else if (widget is NTextField)
            {
                result = AddTextField(panel, widget);
            }
            else if (widget is NForm)
            {
                result = AddForm(panel, widget);
            }
            else if (widget is NSlider)
            {
                result = AddSlider(panel, widget);
            }
            else if (widget is NProgressBar)
            {
                result = AddProgressBar(panel, widget);
            }
            else if (widget is NTable)
            {
                result = AddTable(panel, widget);
            }
            else if (widget is NToggleButton)
            {
                result = AddToggleButton(panel, widget);
            }
            else if (widget is NToolBar)
            {
                result = AddToolBar(panel, widget);
            }
            else if (widget is NTree)
            {
                result = AddTree(panel, widget, false);
            }
            else if (widget is NModelTree)
            {
                result = AddModelTree(panel, widget);
            }
            else if (widget is NWebBrowser)
            {
                result = AddWebBrowser(panel, widget);
            }
            // Native Widgets
            else if (widget is NCanvas3d)
            {
                result = AddCanvas3d(panel, (NCanvas3d) widget);
            }
            else if (widget is NHyperlink)
            {
                result = AddHyperlink(panel, widget);
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Adds a Canvas3D for the widget, reusing the cached instance for this view tag and widget
        /// name so the 3D scene survives a rebuild of the surrounding layout. The canvas is
        /// returned, while the Grid wrapper around it goes into panel and gets the tag, tooltip,
        /// style and position from addToGrid.
        /// </summary>
        private FrameworkElement AddCanvas3d(Panel panel, NCanvas3d nCanvas)
        {
            if (canvasCacheContainer == null)
            {
                throw new Exception("No desktop view to add the canvas to.");
            }
            string widgetName = WidgetUtil.GetWidgetName(nCanvas.PathTag);
            // The cache key is the pair (viewTag, widget name from PathTag). On a miss a new
            // canvas is created and registered under that key.
            Canvas3D canvas = canvasCacheContainer.GetCanvasCache().GetCanvas(viewTag, widgetName) as Canvas3D;
            if (canvas == null)
            {
                canvas = new Canvas3D();
                canvasCacheContainer.GetCanvasCache().AddCanvas(viewTag, widgetName, canvas);
            }
            else
            {
                // A cached canvas still sits in the wrapper Grid from the previous build. WPF
                // allows an element only one parent, so that grid is emptied before the canvas
                // goes into a new one.
                Grid grid = canvas.Parent as Grid;
                if (grid != null)
                {
                    grid.Children.Clear();
                }
            }

            // A fresh wrapper per build takes the addToGrid settings, so the cached canvas itself
            // does not collect styles, handlers or grid positions from earlier builds.
            Grid gridWrapper = new Grid();
            gridWrapper.Children.Add(canvas);

            addToGrid(panel, gridWrapper, nCanvas);

            // The axis comes from the widget on each build. ApplyTemplate makes the control create
            // its template parts now instead of waiting for the first layout pass.
            canvas.TargetAxis = nCanvas.TargetAxis;
            canvas.ApplyTemplate();

            return canvas;
        }

        /// <summary>
        /// The PaintPanel receives the whole widget description and is placed like any other leaf
        /// control.
        /// </summary>
        private FrameworkElement AddPaintPanel(Panel panel, NPaintPanel nPaintPanel)
        {
            PaintPanel paintPanel = new PaintPanel(nPaintPanel);
            addToGrid(panel, paintPanel, nPaintPanel);
            return paintPanel;
        }

        /// <summary>
        /// Wraps the grid from MakeGridPanel according to Title. Null adds it bare, an empty string
        /// puts it in an UntitledBorderPanel, and any other text uses a BorderPanel with that text
        /// as its label. The method returns the inner grid, or its ScrollViewer, and never the
        /// border, so code that needs the tagged element has to look at panel's children.
        /// </summary>
        public FrameworkElement AddGridPanel(Panel panel, NGridPanel nGrid)
        {
            FrameworkElement gridPanel = MakeGridPanel(nGrid);

            if (nGrid.Title == null)
            {
                addToGrid(panel, gridPanel, nGrid);
            }
            else if (nGrid.Title.Length == 0)
            {
                UntitledBorderPanel borderPanel = new UntitledBorderPanel();
                borderPanel.PanelBorder.Child = gridPanel;
                addToGrid(panel, borderPanel, nGrid);
            }
            else
            {
                BorderPanel borderPanel = new BorderPanel();
                borderPanel.LabelContent = nGrid.Title;

                borderPanel.PanelContent = gridPanel;
                // Only the border label takes the widget foreground here; addToGrid applies the
                // remaining appearance to the border panel itself.
                if (nGrid.Foreground != null)
                {
                    borderPanel.BorderLabel.Foreground = this.GetColorBrush(nGrid.Foreground);
                }

                // MakeGridPanel already put the requested size on the inner element. For a titled
                // panel the size moves to the border, and NaN resets the inner size to automatic
                // so it fills. Example: Width 300 gives a 300-wide border whose grid takes
                // whatever the label and frame leave.
                if (nGrid.Width >= 0)
                {
                    // Make grid panel filling the whole (restricted) area of the border panel.
                    gridPanel.Width = double.NaN;
                    borderPanel.Width = nGrid.Width;
                }
                if (nGrid.Height >= 0)
                {
                    // Make grid panel filling the whole (restricted) area of the border panel.
                    gridPanel.Height = double.NaN;
                    borderPanel.Height = nGrid.Height;
                }
                addToGrid(panel, borderPanel, nGrid);
            }
            return gridPanel;
        }

        /// <summary>
        /// Uses the same three-way Title wrapping as AddGridPanel for the canvas-based panel from
        /// MakeFixedPanel. It returns the unwrapped panel or its ScrollViewer.
        /// </summary>
        public FrameworkElement AddFixedPanel(Panel panel, NFixedPanel nPanel)
        {
            FrameworkElement fixedPanel = MakeFixedPanel(nPanel);
            

            if (nPanel.Title == null)
            {
                addToGrid(panel, fixedPanel, nPanel);
            }
            else if (nPanel.Title.Length == 0)
            {
                UntitledBorderPanel borderPanel = new UntitledBorderPanel();
                borderPanel.PanelBorder.Child = fixedPanel;
                addToGrid(panel, borderPanel, nPanel);
            }
            else
            {
                BorderPanel borderPanel = new BorderPanel();
                borderPanel.LabelContent = nPanel.Title;

                borderPanel.PanelContent = fixedPanel;
                if (nPanel.Foreground != null)
                {
                    borderPanel.BorderLabel.Foreground = this.GetColorBrush(nPanel.Foreground);
                }

                if (nPanel.Width >= 0)
                {
                    // Make fixed panel filling the whole (restricted) area of the border panel.
                    fixedPanel.Width = double.NaN;
                    borderPanel.Width = nPanel.Width;
                }
                if (nPanel.Height >= 0)
                {
                    // Make fixed panel filling the whole (restricted) area of the border panel.
                    fixedPanel.Height = double.NaN;
                    borderPanel.Height = nPanel.Height;
                }
                addToGrid(panel, borderPanel, nPanel);
            }
            return fixedPanel;
          
        }

        /// <summary>
        /// Builds a FixedPanelCanvas whose children are placed by absolute coordinates (see
        /// positionToPanel), optionally inside a ScrollViewer. The ScrollViewer is returned when
        /// one was created, otherwise the canvas, and the size and collapsed visibility go on that
        /// returned element.
        /// </summary>
        public FrameworkElement MakeFixedPanel(NFixedPanel nFixedPanel)
        {
            FixedPanelCanvas fixedPanelCanvas = new FixedPanelCanvas();
                FrameworkElement returnPanel = fixedPanelCanvas;

                // As a shared-size scope, the panel confines SharedSizeGroup matching to grids
                // inside it.
                Grid.SetIsSharedSizeScope(fixedPanelCanvas, nFixedPanel.IsSharedSizeScope); 
                
                fixedPanelCanvas.MarginBottom = nFixedPanel.MarginBottom;
                fixedPanelCanvas.MarginLeft = nFixedPanel.MarginLeft;
                fixedPanelCanvas.MarginRight = nFixedPanel.MarginRight;
                fixedPanelCanvas.MarginTop = nFixedPanel.MarginTop;
                // Clipping keeps absolutely positioned children that reach past the panel's edges
                // from drawing over neighbouring elements.
                fixedPanelCanvas.ClipToBounds = true;

                fixedPanelCanvas.Name = WidgetUtil.GetWidgetName(nFixedPanel.PathTag); 

                ScrollViewer scrollViewer = null;
                // Each axis scrolls automatically when requested and is Disabled otherwise. On a
                // Disabled axis the content is measured with the viewport's size instead of
                // unlimited space.
                if (nFixedPanel.HorizontallyScrollable || nFixedPanel.VerticallyScrollable)
                {
                    scrollViewer = new ScrollViewer();
                    scrollViewer.Content = fixedPanelCanvas;
                    scrollViewer.HorizontalScrollBarVisibility = (nFixedPanel.HorizontallyScrollable
                        ? ScrollBarVisibility.Auto
                        : ScrollBarVisibility.Disabled);
                    scrollViewer.VerticalScrollBarVisibility = (nFixedPanel.VerticallyScrollable
                        ? ScrollBarVisibility.Auto
                        : ScrollBarVisibility.Disabled);
                    returnPanel = scrollViewer;
                }


                // Negative dimensions mean unspecified. With scrolling the fixed size goes on the
                // viewer, so the viewport is fixed while the canvas inside can be larger.
                if (nFixedPanel.Height >= 0)
                {
                    if (scrollViewer != null)
                    {
                        scrollViewer.Height = nFixedPanel.Height;
                    }
                    else
                    {
                        fixedPanelCanvas.Height = nFixedPanel.Height;
                    }
                }
                if (nFixedPanel.Width >= 0)
                {
                    if (scrollViewer != null)
                    {
                        scrollViewer.Width = nFixedPanel.Width;
                    }
                    else
                    {
                        fixedPanelCanvas.Width = nFixedPanel.Width;
                    }
                }

                // Children are added after the panel is configured. They pass through
                // AddWidgetToPanel and position themselves from their FixedLayoutInfo.
                AddWidgetsToPanel(fixedPanelCanvas, nFixedPanel.Children);

                // Collapsing is applied to the returned outer element. addToGrid checks IsVisible
                // again on whatever wrapper it finally receives.
                if (!nFixedPanel.IsVisible)
                {
                    returnPanel.Visibility = Visibility.Collapsed;
                }
                return returnPanel;
           
        }

        /// <summary>
        /// Builds a WPF Grid for any container. Rows and columns come from NRows and NColumns, and
        /// children are added recursively. An NGridPanel also gets scrolling, default margins, a
        /// fixed size and per-column or per-row fixed sizes. The ScrollViewer is returned when
        /// scrolling is on, otherwise the grid. The allowSharedGroupSize field, which AddForm
        /// switches for each section, is read here.
        /// </summary>
        public FrameworkElement MakeGridPanel(NContainer nGrid)
        {
            Grid grid = new Grid();
            FrameworkElement returnPanel = grid;
            Grid.SetIsSharedSizeScope(grid, nGrid.IsSharedSizeScope);

            grid.Name = WidgetUtil.GetWidgetName(nGrid.PathTag);
            // A static debug switch shared by all instances. It only affects grids built after it
            // is set.
            grid.ShowGridLines = NWidgetToWpf.ShowGridLines;

            if (nGrid is NGridPanel)
            {
                NGridPanel nGridPanel = nGrid as NGridPanel;
                ScrollViewer scrollViewer = null;
                if (nGridPanel.HorizontallyScrollable || nGridPanel.VerticallyScrollable)
                {
                    scrollViewer = new ScrollViewer();
                    scrollViewer.Content = grid;
                    scrollViewer.HorizontalScrollBarVisibility = (nGridPanel.HorizontallyScrollable
                        ? ScrollBarVisibility.Auto
                        : ScrollBarVisibility.Disabled);
                    scrollViewer.VerticalScrollBarVisibility = (nGridPanel.VerticallyScrollable
                        ? ScrollBarVisibility.Auto
                        : ScrollBarVisibility.Disabled);
                    returnPanel = scrollViewer;

                    if (nGridPanel.ShrinkBeforeShowingScrollbars)
                    {
                        ShrinkingScrollViewerHelper.MakeScrollViewerShrinking(scrollViewer, grid);
                    }
                }

                // FindResource throws when GridStyle is missing from the main view's resources,
                // unlike the TryFindResource calls used elsewhere.
                if (nGridPanel.DefaultMargins)
                {
                    grid.Style = (Style)mainWindow.MainView.FindResource("GridStyle");
                }

                if (nGridPanel.Height >= 0)
                {
                    if (scrollViewer != null)
                    {
                        scrollViewer.Height = nGridPanel.Height;
                    }
                    else
                    {
                        grid.Height = nGridPanel.Height;
                    }
                }
                if (nGridPanel.Width >= 0)
                {
                    if (scrollViewer != null)
                    {
                        scrollViewer.Width = nGridPanel.Width;
                    }
                    else
                    {
                        grid.Width = nGridPanel.Width;
                    }
                }
            }

            // Column sizing order: a fixed width wins (only NGridPanel has them, and a negative
            // value means none), then a grow flag gives a star column that shares leftover space,
            // and otherwise the column is Auto. GrowColumns needs at least NColumns entries.
            for (int i = 0; i < nGrid.NColumns; i++)
            {
                ColumnDefinition def = new ColumnDefinition();
                int fw;
                if (nGrid is NGridPanel && (fw = ((NGridPanel)nGrid).GetFixedWidth(i)) >= 0)
                {
                    def.Width = new GridLength(fw);
                    def.MaxWidth = fw;
                }
                else if (nGrid.GrowColumns[i])
                {
                    def.Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    def.Width = GridLength.Auto;
                    NGridPanel nGridPanel = nGrid as NGridPanel;
                    // Auto columns of a grid panel that has a layout group join a shared size
                    // group named from the group plus the column index, so grids in the same size
                    // scope line up column by column. Example: column 1 gets the suffix _1. The
                    // last column is never grouped, and no column is grouped while AddForm has
                    // switched allowSharedGroupSize off for the current section.
                    if (nGridPanel != null && nGridPanel.LayoutGroup != null && i < nGrid.NColumns-1 && allowSharedGroupSize)
                    {
                        def.SharedSizeGroup = WidgetUtil.GetWidgetName(nGridPanel.LayoutGroup) + "_" + i;
                    }
                }

                grid.ColumnDefinitions.Add(def);
            }

            // Rows use the same fixed, then grow, then Auto order as columns.
            for (int i = 0; i < nGrid.NRows; i++)
            {
                RowDefinition def = new RowDefinition();
                int fw;
                if (nGrid is NGridPanel && (fw = ((NGridPanel) nGrid).GetFixedHeight(i)) >= 0)
                {
                    def.Height = new GridLength(fw);
                    def.MaxHeight = fw;
                }
                else if (nGrid.GrowRows[i])
                {
                    def.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    def.Height = GridLength.Auto;
                    // Unless the panel sizes its grid explicitly, an Auto row becomes a star row
                    // when any child whose row span covers it has fill policy HORIZONTAL or BOTH.
                    // addToGrid stretches such children vertically, and the row gives them the
                    // space. Example: a child at Row 1 with RowSpan 2 and policy BOTH turns rows 1
                    // and 2 into star rows.
                    if (!(nGrid is NGridPanel) || !((NGridPanel) nGrid).ExplicitGridSizing)
                    {
                        foreach (NWidget id in nGrid.Children)
                        {
                            if (i >= id.LayoutInfo.Row && i < (id.LayoutInfo.Row + id.LayoutInfo.RowSpan))
                            {
                                if (NLayoutInfo.SizePolicy.HORIZONTAL == id.LayoutInfo.FillPolicy() ||
                                    NLayoutInfo.SizePolicy.BOTH == id.LayoutInfo.FillPolicy())
                                {
                                    def.Height = new GridLength(1, GridUnitType.Star);
                                    break;
                                }
                            }
                        }
                    }
                }
                grid.RowDefinitions.Add(def);
            }

            // Children are added only after all definitions exist, because their Row and Column
            // values index into those definitions.
            AddWidgetsToPanel(grid, nGrid.Children);

            if (!nGrid.IsVisible)
            {
                returnPanel.Visibility = Visibility.Collapsed;
            }
            return returnPanel;
        }

        /// <summary>
        /// Builds a titled frame with a check box, whose content is a grid built from this widget's
        /// own children. The grid goes in directly as PanelContent without passing through
        /// addToGrid, so only the frame is tagged, styled and positioned.
        /// </summary>
        public FrameworkElement AddCheckBorderPanel(Panel panel, NWidget widget)
        {
            NCheckBorderPanel nCheckBorderPanel = (NCheckBorderPanel)widget;

            CheckBorderPanel checkPanel = new CheckBorderPanel();
            checkPanel.CheckBoxContent = nCheckBorderPanel.Title;
            checkPanel.IsCheckBoxChecked = nCheckBorderPanel.IsChecked;
            checkPanel.PanelContent = MakeGridPanel(nCheckBorderPanel);

            if (AddListeners)
            {
                // Checked and Unchecked fire on any change of IsCheckBoxChecked, including changes
                // made from code. While the path is muted they send nothing; otherwise the state
                // goes out as the text of the bool, "True" or "False".
                checkPanel.BorderCheckBox.Checked += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath)checkPanel.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }
                    mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.CHECKBORDERPANEL, "" + checkPanel.IsCheckBoxChecked));
                };
                checkPanel.BorderCheckBox.Unchecked += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath)checkPanel.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }
                    mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.CHECKBORDERPANEL, "" + checkPanel.IsCheckBoxChecked));
                };
            }

            addToGrid(panel, checkPanel, widget);
            return checkPanel;
        }

        /// <summary>
        /// Builds a form: an optional FormToolBar followed by one Section per NSection, stacked
        /// vertically and optionally inside a ScrollViewer. The returned element is the one that
        /// was added, which is the ScrollViewer when there is one.
        /// </summary>
        public FrameworkElement AddForm(Panel panel, NWidget widget)
        {
            NForm nForm = (NForm)widget;

            StackPanel stackPanel = new StackPanel();
            FrameworkElement result = stackPanel;

            stackPanel.VerticalAlignment = VerticalAlignment.Stretch;
            stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            
            // A width other than -1 is applied only for fill policy NONE or HORIZONTAL, so for
            // VERTICAL or BOTH the stack keeps stretching. Height is the mirror case and needs
            // NONE or VERTICAL.
            if (nForm.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    stackPanel.Width = nForm.Width;
                }
            }
            if (nForm.Height != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.VERTICAL == widget.LayoutInfo.FillPolicy()) {
                    stackPanel.Height = nForm.Height;
                }
            }
            // The toolbar gets its own WidgetPath from the form's tags, and FillToolbar reads the
            // path tag from it when building action buttons.
            if (nForm.ToolBar != null)
            {
                FormToolBar toolBar = new FormToolBar();
                toolBar.Tag = new WidgetPath(viewTag, nForm.Tag, nForm.PathTag);
                toolBar.Title.Text = nForm.Title;
                FillToolbar(toolBar.Toolbar, nForm.ToolBar);
                stackPanel.Children.Add(toolBar);
            }

            // A form with exactly one section whose text is blank (whitespace, but not null) drops
            // that section's header. Example: a single section with text " " skips the header,
            // while one with null text keeps the header style, although CreateSection still
            // collapses the empty head row.
            bool singleEmptySection = nForm.Sections.Count == 1 &&
                (nForm.Sections[0].Text != null && nForm.Sections[0].Text.Trim().Length == 0);
            foreach (NSection nSection in nForm.Sections)
            {
                // The field acts as a hidden parameter to the MakeGridPanel calls made while this
                // section is built. The finally restores the default true even if building throws,
                // so later grids outside forms are unaffected. A nested form also resets it to
                // true once its own sections are done.
                allowSharedGroupSize = nSection.UseSharedGroupSize;
                try
                {
                    // With HideAllEmptyExpanders, every section with null or blank text loses its
                    // header. Otherwise only the single-blank-section case does.
                    bool skipHeader = singleEmptySection || (nForm.HideAllEmptyExpanders &&
                        (nSection.Text == null || nSection.Text.Trim().Length == 0));
                    Section section = CreateSection(nSection, nForm.PathTag, stackPanel, skipHeader);
                    if (!skipHeader)
                    {
                        // The form's foreground and font go to each section label that is shown.
                        // Backgrounds are left out for these labels.
                        setAppearance(section.SectionLabel, nForm, false);
                    }
                    stackPanel.Children.Add(section);
                }
                finally
                {
                    allowSharedGroupSize = true;
                }
            }

            // The ScrollViewer wraps the stack after all sections are built, so addToGrid tags,
            // styles and positions the viewer rather than the stack.
            if (nForm.HorizontallyScrollable || nForm.VerticallyScrollable)
            {
                result = new ScrollViewer
                {
                    HorizontalScrollBarVisibility = (nForm.HorizontallyScrollable
                        ? ScrollBarVisibility.Auto
                        : ScrollBarVisibility.Disabled),
                    VerticalScrollBarVisibility = (nForm.VerticallyScrollable
                        ? ScrollBarVisibility.Auto
                        : ScrollBarVisibility.Disabled),
                    Content = stackPanel
                };
            }
            
            addToGrid(panel, result, nForm);

            // This runs after addToGrid. Without a ScrollViewer the stack is the element addToGrid
            // named from the path tag, and this line overwrites that name.
            stackPanel.Name = "wpf_form_panel";
            return result;
        }

        /// <summary>
        /// Builds one Section expander. Its style depends on whether the section can collapse and
        /// whether the header is skipped. The label shows nSection.Text, an optional toolbar is
        /// attached, and the section's single Panel widget is built into SectionGrid. The
        /// WidgetPath uses the section tag as both tag and path tag, and expand or collapse events
        /// go through SectionExpandEventHandler with the form tag and the panel's tag.
        /// </summary>
        public Section CreateSection(NSection nSection, string formTag, StackPanel stackPanel, bool skipHeader)
        {
            Section section = new Section(stackPanel, mainWindow);
            
            section.Name = WidgetUtil.GetWidgetName(nSection.Tag);
            section.Tag = new WidgetPath(viewTag, nSection.Tag, nSection.Tag);
            ((WidgetPath) section.Tag).SectionCollapsable = nSection.Collapsible;

            // Non-collapsible sections use NoHeaderExpander when the header is skipped,
            // FullNonCollapsableExpander inside a "fullwindow" container, and
            // NonCollapsableExpander otherwise. Collapsible sections only change style when the
            // header is skipped. TryFindResource gives null for a missing key, which leaves the
            // default expander style.
            if (!nSection.Collapsible)
            {
                Style style;
                if (skipHeader)
                {
                    style = (Style) mainWindow.MainView.TryFindResource("NoHeaderExpander");
                }
                else if ("fullwindow".Equals(viewContainer))
                {
                    style = (Style) mainWindow.MainView.TryFindResource("FullNonCollapsableExpander");
                }
                else
                {
                    style = (Style) mainWindow.MainView.TryFindResource("NonCollapsableExpander");
                }
                section.SectionExpander.Style = style;
            }
            else if (skipHeader)
            {
                Style style = (Style)mainWindow.MainView.TryFindResource("NoHeaderExpander");
                section.SectionExpander.Style = style;
            }
            // The starting expansion comes from the model for every style, including the
            // non-collapsible ones.
            section.SectionExpander.IsExpanded = nSection.Expanded;

            if (nSection.Text != null && nSection.Text.Length > 0)
            {
                section.SectionLabel.Text = nSection.Text;
            }
            else
            {
                // Null or empty text hides the head row while the content stays visible.
                section.SectionHead.Visibility = Visibility.Collapsed;
            }

            if (nSection.ToolBar != null)
            {
                SimpleToolBar toolBar = MakeToolBar(nSection.ToolBar, nSection.ToolBar.Tag, Orientation.Horizontal);
                section.SetToolBar(toolBar);
            }


            // The panel goes through AddWidgetToPanel, so it can be any widget type, and it takes
            // its position inside SectionGrid from its own layout info.
            AddWidgetToPanel(section.SectionGrid, nSection.Panel);

            // The handler is created even with listeners off, but it is subscribed only when
            // AddListeners is true.
            SectionExpandEventHandler handler = new SectionExpandEventHandler(formTag, nSection.Panel.Tag, mainWindow, section);

            if (AddListeners)
            {
                section.SectionExpander.Expanded += handler.HandleExpanded;
                section.SectionExpander.Collapsed += handler.HandleCollapsed;
            }

            return section;
        }

        /// <summary>
        /// Plain containers become a bare grid from MakeGridPanel, without the title wrapping that
        /// NGridPanel gets.
        /// </summary>
        public FrameworkElement AddContainer(Panel panel, NWidget widget)
        {
            NContainer nContainer = (NContainer)widget;
            FrameworkElement result = MakeGridPanel(nContainer);
            addToGrid(panel, result, widget);
            return result;
        }

        /// <summary>
        /// Text labels become a TextBlock, and labels whose Text is null become a Label holding an
        /// icon. For text, an explicit font is applied in full. Without a font at most one of bold,
        /// italic or monospace is applied, in that order of priority, so a bold italic label
        /// without a font shows only bold.
        /// </summary>
        public FrameworkElement AddLabel(Panel panel, NWidget widget)
        {
            NLabel nLabel = (NLabel)widget;
            if (nLabel.Text != null)
            {
                TextBlock label = new TextBlock();
                // Text labels take a fixed size only when they fill in neither direction. A value
                // of -1 leaves that axis automatic.
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE) {
                    if (nLabel.Width != -1) {
                        label.Width = nLabel.Width;
                    }
                    if (nLabel.Height != -1) {
                        label.Height = nLabel.Height;
                    }
                }
                label.Text = nLabel.Text;
                // "systemfont" keeps the inherited family and a size of 0 or less keeps the
                // inherited size, while weight, style and any decorations come from the font.
                if (nLabel.Font != null)
                {
                    CsFont csfont = new CsFont(nLabel.Font);
                    if (!"systemfont".Equals(nLabel.Font.Name))
                    {
                        label.FontFamily = csfont.GetFontFamily();
                    }

                    if (nLabel.Font.Size > 0)
                    {
                        label.FontSize = csfont.Size;
                    }

                    label.FontWeight = csfont.getFontWeight();
                    label.FontStyle = csfont.getFontStyle();

                    TextDecorationCollection decorations = csfont.getTextDecorations();
                    if (decorations != null)
                    {
                        label.TextDecorations = decorations;
                    }
                }
                else if (nLabel.isBold())
                {
                    label.FontWeight = FontWeights.Bold;
                }
                else if (nLabel.isItalic())
                {
                    label.FontStyle = FontStyles.Italic;
                }
                else if (nLabel.isMonoSpace())
                {
                    label.FontFamily = new System.Windows.Media.FontFamily("Courier New");
                }
                addToGrid(panel, label, widget);
                return label;
            }
            else
            {
                // The icon label's image goes either into a stretched background brush or into an
                // Image element as content.
                Label label = new Label();
                BitmapSource icon = WidgetUtil.GetImageSource(nLabel.Icon);
                if (nLabel.StretchIcon)
                {
                    // StretchIcon fills the label from the top-left corner and crops whatever
                    // overflows, and the label content stays empty.
                    label.Background = new ImageBrush(icon)
                    {
                        Stretch = System.Windows.Media.Stretch.UniformToFill,
                        AlignmentX = System.Windows.Media.AlignmentX.Left,
                        AlignmentY = System.Windows.Media.AlignmentY.Top,
                    };
                    label.Content = null;
                }
                else
                {
                    Image iconImage = new Image();
                    if (icon != null)
                    {
                        // Sizing from PixelWidth and PixelHeight ignores the bitmap's DPI
                        // metadata, so a 32×32-pixel icon takes 32×32 layout units.
                        iconImage.Width = icon.PixelWidth;
                        iconImage.Height = icon.PixelHeight;
                    }
                    iconImage.Source = icon;
                    label.Content = iconImage;
                }
                if (nLabel.NoPaddingAroundIcon) {
                    label.Padding = new Thickness(0.0);
                }
                // Icon labels take a width for fill NONE or HORIZONTAL and a height for NONE or
                // VERTICAL, unlike text labels, which need NONE for either one.
                if (nLabel.Width != -1) {
                    if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                        widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.HORIZONTAL) {
                        label.Width = nLabel.Width;
                    }
                }
                if (nLabel.Height != -1) {
                    if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                        widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.VERTICAL) {
                        label.Height = nLabel.Height;
                    }
                }
                addToGrid(panel, label, widget);
                return label;
            }
        }

        /// <summary>
        /// A hyperlink inside a TextBlock that hands link.Url to the shell when clicked. It sends
        /// no command, so AddListeners has no effect on it.
        /// </summary>
        public FrameworkElement AddHyperlink(Panel panel, NWidget widget)
        {
            NHyperlink link = (NHyperlink) widget;

            TextBlock block = new TextBlock();

            System.Windows.Documents.Hyperlink hyperlink =
                new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(link.Text));
            hyperlink.Click += delegate(object s, RoutedEventArgs e)
            {
                try
                {
                    // Process.Start passes the URL to the system's default handler. A
                    // Win32Exception, raised for example when no handler is registered, is caught
                    // and the click then does nothing.
                    System.Diagnostics.Process.Start(link.Url);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            };
            block.Inlines.Add(hyperlink);
            // Every change of the block's IsEnabled is copied to the hyperlink, including the
            // disabling that addToGrid applies later to disabled widgets.
            block.IsEnabledChanged += delegate(object s, DependencyPropertyChangedEventArgs e)
            {
                hyperlink.IsEnabled = block.IsEnabled;
            };

            addToGrid(panel, block, widget);
            return block;
        }

        /// <summary>
        /// With no format runs the plain Text is shown. Otherwise HtmlUtil converts the runs into
        /// WPF inlines, and a centre flag in its result centres the whole block.
        /// </summary>
        public FrameworkElement AddHTMLLabel(Panel panel, NWidget widget)
        {
            NHTMLLabel nLabel = (NHTMLLabel)widget;
            TextBlock htmlLabel = new TextBlock();
            if (nLabel.HtmlTextFormats.Count == 0)
            {
                htmlLabel.Text = nLabel.Text;
            }
            else
            {
                HTMLTextBlockData data = HtmlUtil.HTMLTextFormatToWPFInlineElements(mainWindow, nLabel.HtmlTextFormats);
                htmlLabel.Inlines.Clear();
                htmlLabel.Inlines.AddRange(data.InLines);
                if (data.IsCenter)
                {
                    htmlLabel.TextAlignment = TextAlignment.Center;
                }
            }

            // A fixed size applies only when the label fills in neither direction.
            if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE) {
                if (nLabel.Width != -1) {
                    htmlLabel.Width = nLabel.Width;
                }
                if (nLabel.Height != -1) {
                    htmlLabel.Height = nLabel.Height;
                }
            }
            addToGrid(panel, htmlLabel, widget);
            return htmlLabel;
        }

        /// <summary>
        /// Renders an equation with a colour and font resolved from the widget, falling back to
        /// WidgetUtil.DefaultFont and black. Building is timed with a TimerGroup, and the timing is
        /// written to the timer log after the element is added.
        /// </summary>
        public FrameworkElement AddEquationLabel(Panel panel, NWidget widget)
        {
            TimerGroup tGroup = new TimerGroup("EquationLabel");
            NEquationLabel nLabel = (NEquationLabel)widget;
            CsFont font = WidgetUtil.DefaultFont;
            Color color = System.Windows.Media.Colors.Black;

            if (nLabel.Font != null)
            {
                font = new CsFont(nLabel.Font);
                // "systemfont" and a negative size are replaced with the default font's values, so
                // EquationLabel gets a concrete family and, when none was given, a size.
                if (font.Name.Equals("systemfont"))
                {
                    font.Name = WidgetUtil.DefaultFont.Name;
                }

                if (font.Size < 0)
                {
                    font.Size = WidgetUtil.DefaultFont.Size;
                }
            }
            if (nLabel.Foreground != null)
            {
                color = GetColor(nLabel.Foreground);
            }

            EquationLabel result = new EquationLabel(nLabel.Equation, color, font, nLabel.IsLoggingEnabled,
                    nLabel.Wysiwyg, nLabel.LatexEncoding, nLabel.VisualizeError);
            if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE) {
                if (nLabel.Width != -1) {
                    result.Width = nLabel.Width;
                }
                if (nLabel.Height != -1) {
                    result.Height = nLabel.Height;
                }
            }
            // When neither dimension is given, the equation is drawn at its natural size
            // (Stretch.None) instead of being scaled to the cell.
            if (nLabel.Width == -1 && nLabel.Height == -1)
            {
                result.Stretch = System.Windows.Media.Stretch.None;
            }
            addToGrid(panel, result, widget);
            tGroup.Stop();
            TimerUtil.GetInstance().UpdateLog(tGroup);
            return result;
        }

        /// <summary>
        /// Size follows the rule used by other leaf widgets: width for fill NONE or HORIZONTAL,
        /// height for NONE or VERTICAL.
        /// </summary>
        public FrameworkElement AddFiller(Panel panel, NWidget widget) {
            // Note that we do not need, nor want, anything else than just a grid placeholder filling the gap in the layout.
            NFiller nFiller = (NFiller)widget;
            Grid nothing = new Grid();
            if (nFiller.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    nothing.Width = nFiller.Width;
                }
            }
            if (nFiller.Height != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.VERTICAL == widget.LayoutInfo.FillPolicy()) {
                    nothing.Height = nFiller.Height;
                }
            }
            // The filler is fully transparent but still takes its place in layout.
            nothing.Opacity = 0;
            addToGrid(panel, nothing, widget);
            return nothing;
        }

        /// <summary>
        /// A Grid that holds all cards at the positions from their own layout info and shows only
        /// the current one. AddCard can be called again later on the same grid to replace cards by
        /// tag.
        /// </summary>
        public FrameworkElement AddCardPanel(Panel panel, NWidget nPanel)
        {
            NCardPanel nCardPanel = (NCardPanel)nPanel;

            Grid cardPanel = new Grid();

            if (nCardPanel.CardTags.Count() > 0) {
                AddCard(cardPanel, nCardPanel);
            }
            addToGrid(panel, cardPanel, nPanel);
            return cardPanel;
        }

        /// <summary>
        /// For each card tag, this removes an existing child whose WidgetPath has the same CardTag,
        /// builds the new card, sets its visibility and writes the card tag into its WidgetPath.
        /// Cards and CardTags are parallel lists read at the same index. A card that produces no
        /// element is skipped after its old version has been removed.
        /// </summary>
        public void AddCard(Panel grid, NCardPanel cardPanel)
        {
            for (int i = 0; i < cardPanel.CardTags.Count(); i++)
            {
                // Remove an old card if it is there
                for (int c1 = 0; c1 < grid.Children.Count; c1++)
                {
                    // At most one match is removed per tag. The loop stops there because RemoveAt
                    // shifts the indices of the children after it.
                    FrameworkElement fe1 = (grid.Children[c1] as FrameworkElement);
                    if (fe1 != null && fe1.Tag is WidgetPath)
                    {
                        if (((WidgetPath)fe1.Tag).CardTag.Equals(cardPanel.CardTags[i]))
                        {
                            grid.Children.RemoveAt(c1);
                            break;
                        }
                    }
                }

                NWidget card = cardPanel.Cards[i];
                FrameworkElement cardElement;
                // Grid panel cards skip AddGridPanel's title wrapping and are added bare.
                if (card is NGridPanel)
                {
                    cardElement = MakeGridPanel(card as NGridPanel);
                    addToGrid(grid, cardElement, card);
                }
                else
                {
                    cardElement = AddWidgetToPanel(grid, card);
                    if (cardElement == null)
                    {
                        continue;
                    }
                    // Some builders return an inner element without a WidgetPath tag; a titled
                    // fixed panel, for example, returns its canvas while the border around it got
                    // the tag. The last child just added to grid, which is that wrapper, is used
                    // instead.
                    if (!(cardElement.Tag is WidgetPath))
                    {
                        cardElement = grid.Children[grid.Children.Count - 1] as FrameworkElement;
                    }
                }

                // Hide the card if not visible
                if (cardPanel.CurrentCardTag != null && cardPanel.CurrentCardTag.Equals(cardPanel.CardTags[i]))
                {
                    cardElement.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden rather than Collapsed keeps inactive cards in layout, so the card
                    // grid takes the size of its largest card and does not change size when the
                    // current card changes. CardPackToVisible is true for PackStyle 0.
                    cardElement.Visibility = Visibility.Hidden;
                }

                ((WidgetPath) cardElement.Tag).CardPackToVisible = cardPanel.PackStyle == 0;
                ((WidgetPath) cardElement.Tag).CardTag = cardPanel.CardTags[i];
            }
        }

        /// <summary>
        /// A check box that reports the user's clicks with its new state.
        /// </summary>
        public FrameworkElement AddCheckBox(Panel panel, NWidget widget)
        {
            NCheckBox nCheckBox = (NCheckBox)widget;

            CheckBox checkBox = new CheckBox();
            checkBox.Content = nCheckBox.Text;
            checkBox.IsChecked = nCheckBox.Selected;
            checkBox.VerticalAlignment = VerticalAlignment.Center;

            if (AddListeners)
            {
                // Click fires for user toggling, not for IsChecked set from code, so later
                // programmatic updates send nothing. The value sent is the text of IsChecked:
                // "True", "False", or an empty string for an indeterminate null.
                checkBox.Click += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) checkBox.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    WidgetChangeCommand command = new WidgetChangeCommand(mainWindow,
                        path.PathTag,
                        path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.CHECKBOX,
                        "" + checkBox.IsChecked);
                    mainWindow.CommandManager.Run(command);
                };
            }

            addToGrid(panel, checkBox, widget);
            return checkBox;
        }

        /// <summary>
        /// A radio button grouped by the widget's own path tag. The big-button style adds a large
        /// icon and a computed width.
        /// </summary>
        public FrameworkElement AddRadioButton(Panel panel, NWidget widget)
        {
            NRadioButton nRadioButton = (NRadioButton)widget;

            RadioButton radioButton = new RadioButton();
            // WPF treats radio buttons with equal GroupName under the same root as one group, so
            // only buttons that share this path tag exclude each other.
            radioButton.GroupName = widget.PathTag;
            radioButton.Content = nRadioButton.Text;
            radioButton.IsChecked = nRadioButton.Selected;
            radioButton.VerticalAlignment = VerticalAlignment.Center;
            if (nRadioButton.BigButton)
            {
                Style bigButtonStyle = (Style) mainWindow.MainView.TryFindResource("BigButtonStyle");
                radioButton.Style = bigButtonStyle;

                if (nRadioButton.Icon != null)
                {
                    radioButton.SetValue(AttachedProperties.IconProperty,
                        WidgetUtil.GetLargeImageSource(nRadioButton.Icon));
                }

                // The width lets the label break into two balanced lines. A non-positive result
                // leaves the width from the style.
                double width = CalcuateBigButtonWidth(nRadioButton.Text, radioButton.MinWidth, radioButton.FontFamily,
                    radioButton.FontStyle, radioButton.FontWeight, radioButton.FontSize, radioButton.FontStretch,
                    radioButton.FlowDirection);
                if (width > 0)
                {
                    radioButton.Width = width;
                }
            }
            if (AddListeners)
            {
                // Only the newly checked button reports, and it always sends "True". The button
                // that loses its check raises Unchecked, which has no handler here.
                radioButton.Checked += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) radioButton.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    WidgetChangeCommand command = new WidgetChangeCommand(mainWindow,
                        path.PathTag,
                        path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.RADIO,
                        "True");
                    mainWindow.CommandManager.Run(command);
                };
            }

            // The BigButton flag can be written only after addToGrid, because that is where the
            // WidgetPath tag is created.
            addToGrid(panel, radioButton, widget);
            ((WidgetPath) radioButton.Tag).BigButton = nRadioButton.BigButton;
            return radioButton;
        }

        /// <summary>
        /// Finds a width that lets a big button's label break into two roughly equal lines. The
        /// text is cut at spaces, or a single word with exactly one hyphen is cut after that
        /// hyphen. Each part is measured in the button's font, and the first part at which the
        /// running width passes half the total marks the break. Two candidate breaks, before and
        /// after that part, are compared by how far their lines exceed minWidth. The result adds a
        /// 10-unit margin and is never below minWidth; -1 comes back only if no break is found.
        /// </summary>
        public double CalcuateBigButtonWidth(String text, double minWidth, FontFamily fontFamily, FontStyle fontStyle,
            FontWeight fontWeight, double fontSize, FontStretch fontStretch, FlowDirection flowDirection)
        {
            double betterWidth = -1;

            String[] textParts = text.Split(' ');
            bool addHyphen = false;
            // Example: "Auto-fit" splits into "Auto-" and "fit" and no trailing space is measured.
            // "Auto-fit-all" has two hyphens and stays one part.
            if (textParts.Length == 1 && textParts[0].Count(f => f == '-') == 1)
            {
                textParts = textParts[0].Split('-');
                textParts[0] += '-';
                addHyphen = true;
            }

            List<double> widthParts = new List<double>();
            double totalWidth = 0;
            foreach (String part in textParts)
            {
                Typeface typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);
                FormattedText formattedText = new FormattedText(part + (addHyphen ? "" : " "),
                    CultureInfo.CurrentCulture,
                    flowDirection,
                    typeface,
                    fontSize,
                    System.Windows.Media.Brushes.Black);
                widthParts.Add(formattedText.WidthIncludingTrailingWhitespace);
                totalWidth += formattedText.WidthIncludingTrailingWhitespace;
            }

            // Example: parts of width 40, 30 and 50 (total 120) give running sums 40 and 70. Since
            // 70 > 60, the break falls at the second part.
            double partialWidth = 0;
            foreach (double part in widthParts)
            {
                partialWidth += part;
                if (partialWidth > totalWidth/2)
                {
                    double uniformLeft = Math.Max(partialWidth + 10, minWidth);
                    double uniformRight = Math.Max(totalWidth - partialWidth + 10, minWidth);
                    double uniformWidth = Math.Abs(minWidth - uniformLeft) + Math.Abs(minWidth - uniformRight);

                    double naturalLeft = Math.Max(partialWidth - part + 10, minWidth);
                    double naturalRight = Math.Max(totalWidth + part - partialWidth + 10, minWidth);
                    double naturalWidth = Math.Abs(minWidth - naturalLeft) + Math.Abs(minWidth - naturalRight);

                    if (uniformWidth < naturalWidth)
                    {
                        betterWidth = uniformLeft;
                    }
                    else
                    {
                        betterWidth = naturalRight;
                    }
                    break;
                }
            }

            return betterWidth;
        }

        /// <summary>
        /// Builds a push button and then picks one of three results. With ShowExpressionTreeFilter
        /// an ExpressionTreeFilterView is added and returned instead of the button. With
        /// ShowExpressionTree the button is attached to an ExpressionTreePopup, which is what gets
        /// added. Otherwise the button itself is added with a click handler that sends a command.
        /// Content and style depend on BigButton, Icon, AttachedLabelText and StyleTag.
        /// </summary>
        public FrameworkElement AddPushButton(Panel panel, NWidget widget)
        {
            NPushButton nButton = (NPushButton)widget;

            Button button = new Button();
            string buttonType = nButton.Type;
            if (buttonType != null)
            {
                // "DEFAULT" makes Enter activate the button and "CANCEL" makes Escape activate it.
                // Any other type, or null, leaves both off.
                switch (buttonType)
                {
                    case "DEFAULT":
                        button.IsDefault = true;
                        break;
                    case "CANCEL":
                        button.IsCancel = true;
                        break;
                }
            }

            if (nButton.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    button.Width = nButton.Width;
                }
            }

            // The built-in styles apply only when no StyleTag is set; otherwise addToGrid applies
            // the tagged style. FindResource throws when the key is missing.
            if (nButton.StyleTag == null)
            {
                button.Style = nButton.BigButton
                    ? (Style) mainWindow.MainView.FindResource("BigButtonStyle")
                    : (Style) mainWindow.MainView.FindResource("TextButton");
            }

            bool hasText = false;
            // Content choice: AttachedLabelText shows the text plus a large icon through the
            // attached property, and a button without an icon shows only its text. A small button
            // with an icon shows just the image, plus a chevron when it has a context menu, with
            // the IconButton style. A big button with an icon shows both text and large icon.
            // hasText records whether text is shown, for the width calculation below.
            if (nButton.AttachedLabelText)
            {
                button.Content = nButton.Text;
                button.SetValue(AttachedProperties.IconProperty, WidgetUtil.GetLargeImageSource(nButton.Icon));
                hasText = true;
            }
            else if (nButton.Icon == null)
            {
                button.Content = nButton.Text;
                hasText = true;
            }
            else
            {
                if (!nButton.BigButton)
                {
                    if (widget.HasContextMenu)
                    {
                        StackPanel stack = new StackPanel();
                        stack.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        stack.Children.Add(WidgetUtil.GetDisablableImage(nButton.Icon));
                        stack.Children.Add(WidgetUtil.GetDisablableImage("chevron_center.png"));
                        button.Content = stack;
                    }
                    else
                    {
                        button.Content = WidgetUtil.GetDisablableImage(nButton.Icon);
                    }
                    if (nButton.StyleTag == null)
                    {
                        button.Style = (Style) mainWindow.MainView.FindResource("IconButton");
                    }
                }
                else {
                    button.Content = nButton.Text;
                    button.SetValue(AttachedProperties.IconProperty, 
                        WidgetUtil.GetLargeImageSource(nButton.Icon));
                    hasText = true;
                }
            }

            // The two-line width is computed only for big buttons that show text and have no
            // explicit width.
            if (nButton.BigButton)
            {
                if (hasText && nButton.Width == -1)
                {
                    double width = CalcuateBigButtonWidth(nButton.Text, button.MinWidth, button.FontFamily, button.FontStyle,
                    button.FontWeight, button.FontSize, button.FontStretch, button.FlowDirection);
                    if (width > 0)
                    {
                        button.Width = width;
                    }
                }
            }

            // HasContextMenu is cleared before addToGrid, so no ordinary context menu is attached;
            // the filter view gets its menu itself through the GetContextMenuCommand. It is added
            // under the path tag with the suffix _exprfilterview.
            if (nButton.ShowExpressionTreeFilter)
            {
                widget.HasContextMenu = false;
                Rennetor.Command.BridgeCommand command = new GetContextMenuCommand(mainWindow, widget.PathTag, null,
                    this.viewTag);
                ExpressionTreeFilterView treeFilter = new ExpressionTreeFilterView(this, mainWindow, command);
                treeFilter.FilterMatchesAnySubstring = nButton.FilterMatchAnySubstring;
                treeFilter.RefreshMenu();
                treeFilter.InitContextMenuAction(nButton.Text, nButton.Icon);

                addToGrid(panel, treeFilter, widget, widget.Tag + "_exprfilterview",
                    widget.PathTag + "_exprfilterview");
                return treeFilter;
            }

            // The popup is what goes through addToGrid, with the suffix _exprpopup, so the button
            // gets its name and WidgetPath here by hand. The popup hosts the button through
            // AttachButton.
            if (nButton.ShowExpressionTree)
            {
                widget.HasContextMenu = false;
                ExpressionTreePopup exprTreePopup = new ExpressionTreePopup(this);
                exprTreePopup.AttachButton(button);
                exprTreePopup.TreePopup.Height = 300;

                if (AddListeners)
                {
                    Rennetor.Command.BridgeCommand command = new GetContextMenuCommand(mainWindow, nButton.PathTag, null,
                        viewTag);
                    button.Click += delegate(object s, RoutedEventArgs e)
                    {
                        // One command object is reused for every click. The answer is awaited
                        // through RunAndWait, and the tree is shown only when the answer carries a
                        // menu.
                        CommandAnswer answer = mainWindow.CommandManager.RunAndWait(command);
                        if (answer.Menu != null)
                        {
                            exprTreePopup.ShowExpressionTreePopup(answer.Menu);
                        }
                    };
                }

                button.Name = WidgetUtil.GetWidgetName(widget.PathTag);
                button.Tag = new WidgetPath(viewTag, widget.Tag, widget.PathTag);
                ((WidgetPath) button.Tag).BigButton = nButton.BigButton;

                addToGrid(panel, exprTreePopup, widget, widget.Tag + "_exprpopup", widget.PathTag + "_exprpopup");
                return exprTreePopup;
            }

            // Cancel buttons get no click handler, so pressing one sends nothing from here.
            if (!button.IsCancel && AddListeners)
            {
                button.Click += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) button.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    // Taking focus first makes a focused text field raise LostFocus, and the text
                    // field handlers in this class send its pending edit before this button's
                    // command runs.
                    button.Focus();

                    // A cancel-progress button sends a ProgressCommand instead of reporting the
                    // click.
                    if (nButton.IsCancelCsProgressButton)
                    {
                        mainWindow.CommandManager.Run(new ProgressCommand(mainWindow, true, -1, false));
                    }
                    else
                    {
                        mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                            WidgetChangeCommand.ChangeWidgetType.PUSHBUTTON,
                            "True"));
                    }
                };
            }
            addToGrid(panel, button, widget);
            ((WidgetPath) button.Tag).BigButton = nButton.BigButton;
            return button;
        }

        /// <summary>
        /// A toggle button that reports its IsChecked state on Click. Big buttons get the big style
        /// (unless a StyleTag is set), an optional large icon and the computed two-line width.
        /// Small buttons with an icon replace their text with the image.
        /// </summary>
        public FrameworkElement AddToggleButton(Panel panel, NWidget widget)
        {
            NToggleButton nButton = (NToggleButton)widget;

            ToggleButton button = new ToggleButton
            {
                Content = nButton.Text,
                IsChecked = nButton.Selected
            };

            if (nButton.BigButton)
            {
                if (nButton.StyleTag == null)
                {
                    Style style = (Style)mainWindow.MainView.TryFindResource("BigButtonStyle");
                    button.Style = style;
                }
                if (nButton.Icon != null)
                {
                    button.SetValue(AttachedProperties.IconProperty, 
                        WidgetUtil.GetLargeImageSource(nButton.Icon));
                }
                double width = CalcuateBigButtonWidth(nButton.Text, button.MinWidth, button.FontFamily, button.FontStyle,
                    button.FontWeight, button.FontSize, button.FontStretch, button.FlowDirection);
                if (width > 0)
                {
                    button.Width = width;
                }
            }
            else
            {
                if (nButton.Icon != null)
                {
                    button.Content = WidgetUtil.GetDisablableImage(nButton.Icon);
                }
            }

            if (AddListeners)
            {
                // The value sent is the text of IsChecked after the click, for example "True" when
                // the button has just been pressed in.
                button.Click += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) button.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    WidgetChangeCommand command = new WidgetChangeCommand(mainWindow,
                        path.PathTag,
                        path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.TOGGLEBUTTON,
                        "" + button.IsChecked);
                    mainWindow.CommandManager.Run(command);
                };
            }

            addToGrid(panel, button, widget);
            ((WidgetPath) button.Tag).BigButton = nButton.BigButton;
            return button;
        }

        /// <summary>
        /// Builds a combo box whose items are named from the values, tagged with the raw value and
        /// showing the description. Selection changes are reported on SelectionChanged. Editable
        /// boxes also report typed text when the inner text box loses focus, provided it differs
        /// from the text it had when focus arrived.
        /// </summary>
        public FrameworkElement AddComboBox(Panel panel, NWidget widget)
        {
            NComboBox nBox = (NComboBox)widget;

            ComboBox comboBox = new ComboBox();
            if (nBox.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.HORIZONTAL) {
                    comboBox.Width = nBox.Width;
                }
            }
            comboBox.Name = WidgetUtil.GetWidgetName(widget.PathTag);
            comboBox.IsEditable = nBox.IsEditable;
            // Text search is turned off for editable boxes, so typing does not move the selection
            // to a matching item.
            if (comboBox.IsEditable) {
                comboBox.IsTextSearchEnabled = false;
            }

            List<string> descriptions = nBox.Descriptions;
            List<string> values = nBox.Values;
            setComboItems(comboBox, values, descriptions);
            // Items are matched by Name, which GetComboItemName derives from the value, so the
            // selected model value is converted the same way before it is set.
            comboBox.SelectedValuePath = "Name";
            comboBox.SelectedValue = WidgetUtil.GetComboItemName(nBox.Selected, comboBox);
            // An editable box can hold text that is none of the items. That text is then shown as
            // typed text with no selection.
            if (comboBox.IsEditable && comboBox.SelectedValue == null) {
                comboBox.Text = nBox.Selected;
            }

            if (AddListeners) {
                comboBox.SelectionChanged += delegate(object s, SelectionChangedEventArgs e) {
                    WidgetPath path = (WidgetPath) comboBox.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }
                    // The value sent is the selected item's raw value from its Tag, or, for an
                    // editable box with no selected item, the current text, or else an empty
                    // string.
                    ComboBoxItem selected = (s as ComboBox).SelectedItem as ComboBoxItem;
                    String val = "";
                    if (selected != null)
                    {
                        val = selected.Tag as String;
                    }
                    else if (comboBox.IsEditable && comboBox.Text != null)
                    {
                        val = comboBox.Text;
                    }
                    WidgetChangeCommand command = new WidgetChangeCommand(mainWindow,
                        path.PathTag,
                        path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.COMBOBOX,
                        val);
                    mainWindow.CommandManager.Run(command);
                };

                if (nBox.IsEditable) {
                    // Focus events bubble up from inner parts. Only those whose source is the
                    // editable TextBox are handled, and they store the text at focus time in the
                    // OldValue attached property.
                    comboBox.GotFocus += delegate (object s, RoutedEventArgs e) {
                        ComboBox box = s as ComboBox;
                        if (box == null || box != comboBox || !(e.OriginalSource is TextBox))
                        {
                            return;
                        }
                        comboBox.SetValue(AttachedProperties.OldValueProperty, comboBox.Text);
                    };
                    // Typed text is reported only when it differs from the value stored when focus
                    // arrived.
                    comboBox.LostFocus += delegate (object s, RoutedEventArgs e) {
                        ComboBox box = s as ComboBox;
                        if (box == null || box != comboBox || !(e.OriginalSource is TextBox))
                        {
                            return;
                        }
                        WidgetPath path = (WidgetPath)comboBox.Tag;
                        if (path.IsMute)
                        {
                            return;
                        }
                        string newValue = comboBox.Text;
                        string oldValue = comboBox.GetValue(AttachedProperties.OldValueProperty) as string;
                        if (newValue != oldValue)
                        {
                            WidgetChangeCommand command = new WidgetChangeCommand(mainWindow,
                                path.PathTag,
                                path.ViewTag,
                                WidgetChangeCommand.ChangeWidgetType.COMBOBOX,
                                newValue);
                            mainWindow.CommandManager.Run(command);
                        }
                    };
                }
            }

            addToGrid(panel, comboBox, widget);
            return comboBox;
        }

        /// <summary>
        /// Builds an Xceed ColorPicker. Its basic colours come from the widget, and its custom
        /// colours are one list shared by every picker (CustomColorListHolder). A change is sent as
        /// an R, G, B, A int array. Picks that match a palette colour are sent at once, and other
        /// changes are sent after a 300 ms pause. Whenever the sender runs while the popup is
        /// closed, the picker is reset to the last colour that was sent.
        /// </summary>
        public FrameworkElement AddColorCombo(Panel panel, NWidget widget)
        {
            NColorSelector nCombo = (NColorSelector)widget;

            ColorPicker comboBox = new ColorPicker();

            comboBox.SelectedColor = GetColor(nCombo.Selected);

            comboBox.AvailableColorsHeader = FlLocale.getString("Basic_colors", true);
            var availableColors = new System.Collections.ObjectModel.ObservableCollection<Xceed.Wpf.Toolkit.ColorItem>();
            foreach (Rennetor.NData.NColor color in nCombo.Colors)
            {
                availableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(GetColor(color), null));
            }
            comboBox.AvailableColors = availableColors;
            comboBox.ShowAvailableColors = true;

            // The custom section is shown only while the shared list has entries. The collection
            // handler below keeps this current as the list changes.
            comboBox.ShowStandardColors = CustomColorListHolder.INSTANCE.ColorList.Count > 0;
            comboBox.StandardColors = CustomColorListHolder.INSTANCE.ColorList;
            comboBox.StandardColorsHeader = FlLocale.getString("Custom_colors", true);


            var customChangedHandler = new System.Collections.Specialized.NotifyCollectionChangedEventHandler((s2, e2) => {
                comboBox.ShowStandardColors = CustomColorListHolder.INSTANCE.ColorList.Count > 0;
            });
            var addToCustomListener = new RoutedEventHandler((s2, e2) => {
                CustomColorListHolder.INSTANCE.AddToColorList(new ColorItem(comboBox.SelectedColor, null));
            });

            // The following listeners are removed in unloaded to avoid memory leaks
            // when all components using the palette have been removed.
            comboBox.Unloaded += delegate (object s, RoutedEventArgs e) {
                CustomColorListHolder.INSTANCE.ColorList.CollectionChanged -= customChangedHandler;
                Button addButton = comboBox.Template.FindName("_addToCustomButton", comboBox) as Button;
                if (addButton != null)
                {
                    addButton.Click -= addToCustomListener;
                }
            };

            // Template parts exist only once the template has been applied, so the add button and
            // the colour-mode toggle are looked up on Loaded, and missing parts are skipped.
            // Loaded and Unloaded can run more than once, each pair adding and removing the same
            // handlers.
            comboBox.Loaded += delegate (object s, RoutedEventArgs e) {
                CustomColorListHolder.INSTANCE.ColorList.CollectionChanged += customChangedHandler;

                Button addButton = comboBox.Template.FindName("_addToCustomButton", comboBox) as Button;
                if (addButton != null)
                {
                    addButton.Content = FlLocale.getString("Add_to_custom_colors");
                    addButton.Click += addToCustomListener;
                }

                ToggleButton showPaletteButton = comboBox.Template.FindName("_colorMode", comboBox) as ToggleButton;
                if (showPaletteButton != null)
                {
                    showPaletteButton.Content = FlLocale.getString("Define_custom_colors") + " >>";
                    showPaletteButton.Checked += delegate (object s2, RoutedEventArgs e2) {
                        showPaletteButton.Content = "<< " + FlLocale.getString("Show_color_palette_only");
                    };
                    showPaletteButton.Unchecked += delegate (object s2, RoutedEventArgs e2) {
                        showPaletteButton.Content = FlLocale.getString("Define_custom_colors") + " >>";
                    };
                }
            };

            if (AddListeners)
            {
                // State shared by the closures below. communicatorStarted keeps more than one
                // delayed send from being scheduled at a time, latestColor is the newest pick, and
                // latestValid is the last colour actually sent.
                bool communicatorStarted = false;
                var latestColor = comboBox.SelectedColor;
                var latestValid = comboBox.SelectedColor;

                // Runs on the UI thread. While the popup is open it sends latestColor and records
                // it as sent. When the popup has closed it resets SelectedColor to latestValid
                // instead. Either way it clears the scheduling flag.
                Action delayedCommunicator = delegate
                {
                    if (comboBox.IsOpen)
                    {
                        WidgetPath path = (WidgetPath) comboBox.Tag;
                        if (!path.IsMute)
                        {
                            var code = latestColor;
                            Rennetor.Command.BridgeCommand command = new WidgetChangeCommand(mainWindow, path.PathTag,
                                path.ViewTag, WidgetChangeCommand.ChangeWidgetType.COLOR,
                                new int[] {code.R, code.G, code.B, code.A});

                            // The array order is R, G, B, A.
                            mainWindow.CommandManager.RunAndWait(command);
                            latestValid = code;
                        }
                    }
                    else
                    {
                        comboBox.SelectedColor = latestValid;
                    }
                    communicatorStarted = false;
                };

                comboBox.SelectedColorChanged += delegate (object s, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e) {
                    WidgetPath path = (WidgetPath) comboBox.Tag;
                    if (!path.IsMute)
                    {
                        latestColor = e.NewValue;

                        // We do not want to start a thread for communication if the color
                        // event where from the scrollbars in the color selector or similar.
                        bool isValueFromEasyColor =
                            comboBox.AvailableColors.FirstOrDefault(c => c.Color == latestColor) != null;
                        bool isValueFromStandardColors =
                            comboBox.StandardColors.FirstOrDefault(c => c.Color == latestColor) != null;

                        // Palette membership is checked by colour value, so a drag in the colour
                        // canvas that lands exactly on a palette colour is also sent at once.
                        if (isValueFromEasyColor || isValueFromStandardColors)
                        {
                            delayedCommunicator();
                        }
                        else
                        {
                            if (!communicatorStarted)
                            {
                                // This should make sure that the communicator is started after the selected
                                // color has been chosen, not while the user is selecting the color (e.g. double clicks).
                                var uiContext = TaskScheduler.FromCurrentSynchronizationContext();
                                // The continuation runs on the captured UI context, so
                                // delayedCommunicator can use the picker. Changes made within the
                                // 300 ms only update latestColor and go out together. Example:
                                // changes at 0, 100 and 200 ms schedule one send at about 300 ms
                                // carrying the third colour.
                                Task.Delay(300)
                                    .ContinueWith(_ => delayedCommunicator(),
                                        uiContext);
                                communicatorStarted = true;
                            }
                        }
                    }
                };
            }

            addToGrid(panel, comboBox, nCombo);
            return comboBox;
        }

        /// <summary>
        /// Works in two modes (&amp;&amp; binds before ||). When values is null, or empty while
        /// descriptions is not, only the Content of the existing items is replaced, and the counts
        /// must match or an ArgumentException is thrown. Otherwise the items are rebuilt from
        /// values and descriptions, which needs at least as many descriptions as values. The
        /// previous SelectedValue is then set again, which reselects the item with the same name if
        /// it still exists.
        /// </summary>
        public static void setComboItems(ComboBox comboBox, List<String> values, List<string> descriptions)
        {
            if (values == null || values.Count() == 0 && descriptions.Count() != 0)
            {
                // Assume only the values are set.
                if (descriptions.Count() != comboBox.Items.Count)
                {
                    throw new ArgumentException("Different number of items and descriptions");
                }

                for (int i = 0; i < descriptions.Count(); i++)
                {
                    ComboBoxItem item = (comboBox.Items[i] as ComboBoxItem);
                    item.Content = descriptions[i];
                }
            }
            else
            {
                string oldSelection = (string)comboBox.SelectedValue;
                comboBox.Items.Clear();
                for (int i = 0; i < values.Count; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Name = WidgetUtil.GetComboItemName(values[i], comboBox);
                    item.Tag = values[i];
                    item.Content = descriptions[i];
                    comboBox.Items.Add(item);
                }
                comboBox.SelectedValue = oldSelection;
            }
        }

        /// <summary>
        /// Vertical dividers use the VerticalDivider control when a size applies or
        /// ForceVerticalUserControl is set, and a styled Divider otherwise. Horizontal dividers are
        /// a Divider showing optional text, with Size used as the width. A Size of -1 means
        /// unspecified.
        /// </summary>
        public FrameworkElement AddDivider(Panel panel, NWidget widget)
        {
            NDivider nDivider = (NDivider)widget;
            FrameworkElement divider;
            if (nDivider.IsVertical)
            {
                if (nDivider.Size != -1 &&
                    (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE ||
                     NLayoutInfo.SizePolicy.VERTICAL == widget.LayoutInfo.FillPolicy()))
                {
                    divider = new VerticalDivider {Height = nDivider.Size};
                }
                else if (nDivider.ForceVerticalUserControl)
                {
                    divider = new VerticalDivider();
                }
                else
                {
                    divider = new Divider
                    {Style = (Style) mainWindow.MainView.TryFindResource("VerticalDividerStyle")};
                }
            }
            else
            {
                Divider hDivider = new Divider();
                hDivider.Text = nDivider.Text;
                if (nDivider.Size != -1)
                {
                    if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE ||
                        NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy())
                    {
                        hDivider.Width = nDivider.Size;
                    }
                }
                divider = hDivider;
            }

            addToGrid(panel, divider, widget);
            return divider;
        }

        /// <summary>
        /// A list box whose items are named from the values and tagged with the raw value. The
        /// model's Selected holds item indices. Changes are reported as the raw values of the added
        /// and removed items, and each list is sent only when it is not empty.
        /// </summary>
        public FrameworkElement AddListBox(Panel panel, NWidget widget)
        {
            NListBox nListBox = (NListBox)widget;

            ListBox listBox = new ListBox();
            listBox.Name = WidgetUtil.GetWidgetName(widget.PathTag);
            if (nListBox.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    listBox.Width = nListBox.Width;
                }
            }
            if (nListBox.Height != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.VERTICAL == widget.LayoutInfo.FillPolicy()) {
                    listBox.Height = nListBox.Height;
                }
            }
            
            if (nListBox.MinHeight >= 0)
            {
                listBox.MinHeight = nListBox.MinHeight;
            }

            List<string> descriptions = nListBox.Descriptions;
            List<string> values = nListBox.Values;
            setListItems(listBox, values, descriptions);

            listBox.SelectedValuePath = "Name";

            // Modes other than Single and Extended leave the WPF default, which is Single.
            switch (nListBox.getSelectionMode())
            {
                case NListBox.ListSelectionMode.Single:
                    listBox.SelectionMode = SelectionMode.Single;
                    break;
                case NListBox.ListSelectionMode.Extended:
                    listBox.SelectionMode = SelectionMode.Extended;
                    break;
            }

            if (listBox.SelectionMode == SelectionMode.Single)
            {
                if (nListBox.Selected.Count() > 0)
                {
                    listBox.SelectedIndex = nListBox.Selected[0];
                }
            }
            else
            {
                // Extended mode selects every listed index. GetItemAt throws for an index outside
                // the items.
                foreach (int i in nListBox.Selected)
                {
                    listBox.SelectedItems.Add(listBox.Items.GetItemAt(i));
                }
            }

            if (AddListeners)
            {
                // The values come from each item's Tag. Example: moving from item "a" to "b" in
                // single mode sends Added ["b"] and Removed ["a"].
                listBox.SelectionChanged += delegate(object s, SelectionChangedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) listBox.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    List<string> addedIndices = new List<string>();
                    foreach (ListBoxItem added in e.AddedItems)
                    {
                        addedIndices.Add((string) added.Tag);
                    }
                    List<string> removedIndices = new List<string>();
                    foreach (ListBoxItem removed in e.RemovedItems)
                    {
                        removedIndices.Add((string) removed.Tag);
                    }
                    WidgetChangeCommand command = new WidgetChangeCommand(mainWindow,
                        path.PathTag,
                        path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.LISTBOX);
                    if (addedIndices.Count() > 0)
                    {
                        command.AddParameter("Added", addedIndices.ToArray());
                    }
                    if (removedIndices.Count() > 0)
                    {
                        command.AddParameter("Removed", removedIndices.ToArray());
                    }
                    mainWindow.CommandManager.Run(command);
                };
            }

            addToGrid(panel, listBox, widget);
            return listBox;
        }

        /// <summary>
        /// Uses the same two modes as setComboItems, but the rebuild branch does not restore a
        /// previous selection.
        /// </summary>
        public static void setListItems(ListBox listBox, List<string> values, List<string> descriptions)
        {
            if (values == null || values.Count() == 0 && descriptions.Count() != 0)
            {
                // Assume only the values are set.
                if (descriptions.Count() != listBox.Items.Count)
                {
                    throw new ArgumentException("Different number of items and descriptions");
                }

                for (int i = 0; i < descriptions.Count(); i++)
                {
                    ListBoxItem item = (listBox.Items[i] as ListBoxItem);
                    item.Content = descriptions[i];
                }
            }
            else
            {
                listBox.Items.Clear();
                for (int i = 0; i < values.Count; i++)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Name = WidgetUtil.GetListItemName(values[i], listBox);
                    item.Tag = values[i];
                    item.Content = descriptions[i];
                    listBox.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// An integer slider. Ticks sit at every whole value strictly between MinValue and MaxValue
        /// and snapping is on, so the thumb rests on whole values. Each change is sent through
        /// RunAndWait.
        /// </summary>
        public FrameworkElement AddSlider(Panel panel, NWidget widget)
        {
            NSlider nSlider = (NSlider)widget;

            Slider slider = new Slider();

            if (nSlider.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    slider.Width = nSlider.Width;
                }
            }
            slider.Orientation = (nSlider.Orientation == "VERTICAL") ? System.Windows.Controls.Orientation.Vertical : System.Windows.Controls.Orientation.Horizontal;
            slider.Minimum = nSlider.MinValue;
            slider.Maximum = nSlider.MaxValue;
            slider.Value = nSlider.Value;
            DoubleCollection ticks = new DoubleCollection();
            // Example: MinValue 0 and MaxValue 5 give ticks 1 to 4; the two ends are the slider's
            // Minimum and Maximum.
            for (int i = nSlider.MinValue + 1; i < nSlider.MaxValue; i++)
            {
                ticks.Add(i);
            }
            slider.Ticks = ticks;
            slider.TickPlacement = TickPlacement.Both;
            slider.IsSnapToTickEnabled = true;
            // The page step is a tenth of the range by integer division, and at least 1. Example:
            // a range of 25 gives 2, and a range of 7 gives 1.
            slider.LargeChange = Math.Max(1, (nSlider.MaxValue - nSlider.MinValue)/10);

            if (AddListeners)
            {
                slider.ValueChanged += delegate(object s, RoutedPropertyChangedEventArgs<double> e)
                {
                    WidgetPath path = (WidgetPath) slider.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    // Value was set before this handler was attached, so the starting value is not
                    // sent back. Later changes send Math.Round of the value as text.
                    mainWindow.CommandManager.RunAndWait(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.SLIDER,
                        Math.Round(slider.Value).ToString()));
                };
            }

            addToGrid(panel, slider, widget);
            return slider;
        }


        /// <summary>
        /// A progress bar fixed at 15 units across its short side; for a vertical bar this width
        /// replaces any width set above. With a non-negative CsProgressLevel a main-window listener
        /// for that level drives the value instead of the model's Value. The range is 0 to 100.
        /// </summary>
        public FrameworkElement AddProgressBar(Panel panel, NWidget widget)
        {
            NProgressBar nProgressBar = (NProgressBar)widget;

            ProgressBar prog = new ProgressBar();
            if (nProgressBar.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    prog.Width = nProgressBar.Width;
                }
            }

            if (nProgressBar.Orientation == "VERTICAL")
            {
                prog.Orientation = System.Windows.Controls.Orientation.Vertical;
                prog.Width = 15;
            }
            else
            {
                prog.Orientation = System.Windows.Controls.Orientation.Horizontal;
                prog.Height = 15;
            }
            
            if (nProgressBar.CsProgressLevel >= 0)
            {
                prog.Value = 0;
                mainWindow.AddCsProglevelListener(prog, nProgressBar.CsProgressLevel, nProgressBar.CsProgressLabelTag);
            }
            else
            {
                prog.Value = nProgressBar.Value;
            }
            prog.Maximum = 100; // Java default

            addToGrid(panel, prog, widget);
            return prog;
        }

        /// <summary>
        /// Builds a TabPane, or a PreloadedTabControl, with one TabItem per NTab. It selects the
        /// tab whose tag equals Selected and reports user tab changes with the newly selected tab's
        /// path tag. The pane is a shared-size scope, so tabs that ask for shared sizes are sized
        /// together.
        /// </summary>
        public FrameworkElement AddTabbedPane(Panel panel, NWidget widget)
        {
            NTabbedPane nTab = (NTabbedPane)widget;

            TabPane tabPane = nTab.Preload ? new PreloadedTabControl() : new TabPane();
            Grid.SetIsSharedSizeScope(tabPane, true);
            if (nTab.Width != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy()) {
                    tabPane.Width = nTab.Width;
                }
            }
            if (nTab.Height != -1) {
                if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                    NLayoutInfo.SizePolicy.VERTICAL == widget.LayoutInfo.FillPolicy()) {
                    tabPane.Height = nTab.Height;
                }
            }

            // Each tab header gets the widget's foreground and font. addToGrid skips appearance
            // for TabControl elements, so it is applied to the headers here.
            foreach (NTab nSubTab in nTab.Tabs)
            {
                TabItem tabItem = AddTabToTabbedPane(tabPane, nSubTab, nTab.PathTag);
                setAppearance(tabItem.Header as TextBlock, widget, false);
                
            }

            // When several tabs carry the same tag, the last one wins. The selection is set before
            // any listener exists, so it sends nothing.
            for (int i = 0; i < nTab.Tabs.Count; i++)
            {
                
                if (nTab.Tabs[i].Tag == nTab.Selected)
                {
                    tabPane.SelectedIndex = i;
                }
            }

            if (AddListeners)
            {
                tabPane.SelectionChanged += delegate(object s, SelectionChangedEventArgs e)
                {
                    // This is to avoid bubbling and comboboxes calling us.
                    if (e.OriginalSource == tabPane)
                    {
                        SelectionChangedEventArgs ev = e;
                        try
                        {
                            // A change is sent unless the pane is SemiBlocked; a change marked
                            // ProcessingChangeFromServer is sent even then. A blocked change is
                            // undone by reselecting the tab that was just deselected, and
                            // ResetSemiBlocked marks that undo so the SelectionChanged it raises
                            // is neither sent nor undone again.
                            if (!tabPane.SemiBlocked || tabPane.ProcessingChangeFromServer) // Enables us programmatically to move the selection.
                            {
                                WidgetPath path = (WidgetPath) tabPane.Tag;
                                if (!path.IsMute)
                                {
                                    if (e.AddedItems.Count > 0)
                                    {
                                        TabItem selTab = e.AddedItems[0] as TabItem;
                                        if (selTab != null)
                                        {
                                            WidgetPath pathNew = (WidgetPath) selTab.Tag;
                                            mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow,
                                                path.PathTag,
                                                path.ViewTag,
                                                WidgetChangeCommand.ChangeWidgetType.TABBEDPANE,
                                                pathNew.PathTag));
                                        }
                                    }
                                }
                            }
                            else if (!tabPane.ResetSemiBlocked)
                            {
                                tabPane.ResetSemiBlocked = true;
                                try
                                {
                                    tabPane.SelectedItem = ev.RemovedItems[0];
                                }
                                finally
                                {
                                    tabPane.ResetSemiBlocked = false;
                                }
                            }
                        }
                        finally
                        {
                            // The server flag covers exactly one selection event and is cleared
                            // even if sending throws.
                            tabPane.ProcessingChangeFromServer = false;
                        }
                    }
                };
            }

            addToGrid(panel, tabPane, widget);

            // Preloading runs after addToGrid, once the pane has its tag and its parent.
            if (nTab.Preload)
            {
                ((PreloadedTabControl) tabPane).PreloadTabs();
            }
            return tabPane;
        }

        /// <summary>
        /// Public entry for adding a tab later. The shared size group is named from the pane's own
        /// path tag, read from its WidgetPath, just as AddTabbedPane passes it.
        /// </summary>
        public FrameworkElement AddTabToTabbedPane(TabPane tabPane, NTab nTab)
        {
            return AddTabToTabbedPane(tabPane, nTab, ((WidgetPath) tabPane.Tag).PathTag);
        }

        /// <summary>
        /// Builds one TabItem with a TextBlock header and a Grid holding the tab's content widget.
        /// When the tab asks for a shared vertical or horizontal size, the grid gets one row or
        /// column in a shared size group named from the pane's path tag plus _row or _column.
        /// Within the pane's size scope every such tab then takes the size of the largest one, and
        /// switching tabs does not resize the pane.
        /// </summary>
        TabItem AddTabToTabbedPane(TabPane tabPane, NTab nTab, String sharedSizeGroup)
        {
            TabItem tabItem = new TabItem();
            tabItem.Name = WidgetUtil.GetWidgetName(nTab.Tag);
            tabItem.Tag = new WidgetPath(viewTag, nTab.Tag, nTab.Tag);

            TextBlock label = new TextBlock();
            label.Margin = new Thickness(0);
            label.Text = nTab.Title;
            tabItem.Header = label;

            Grid panel = new Grid();

            string widgetName = WidgetUtil.GetWidgetName(sharedSizeGroup);
            if (nTab.SharedVerticalGroupSize)
            {
                panel.RowDefinitions.Add(new RowDefinition
                                             {
                                                 SharedSizeGroup = widgetName + "_row"
                                             });
            }
            if (nTab.SharedHorizontalGroupSize)
            {
                panel.ColumnDefinitions.Add(new ColumnDefinition
                                                {
                                                    SharedSizeGroup = widgetName + "_column"
                                                });
            }

            List<NWidget> widgets = new List<NWidget>();
            widgets.Add(nTab.Content);
            AddWidgetsToPanel(panel, widgets);
            tabItem.Content = panel;
            tabPane.Items.Add(tabItem);
            return tabItem;
        }

        /// <summary>
        /// Builds a read-only Table of text columns from the display table model. Rows listed in
        /// Selected are selected and per-cell foregrounds are applied. Selection changes send every
        /// currently selected row index, and header clicks send the clicked column.
        /// </summary>
        public FrameworkElement AddDisplayTable(Panel panel, NWidget widget)
        {
            NDisplayTable nDisplayTable = (NDisplayTable)widget;

            // Every column is TEXT, so only the number of headers matters here.
            List<TableModel.ColumnType> colTypes = new List<TableModel.ColumnType>();
            foreach (string header in nDisplayTable.ColumnHeaders)
            {
                colTypes.Add(TableModel.ColumnType.TEXT);
            }
            TableModel tableData = new TableModel(mainWindow, colTypes, false, widget.PathTag, viewTag);
            tableData.SetTableContent(nDisplayTable.TableData);

            Table table = new Table(mainWindow, false, nDisplayTable.MultiSelect);

            // Set scrollbar policy to something that immitates the setting
            // for the native renderer
            table.TableGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            table.TableGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            
            table.IsResizerVisible = false;

            // Columns are appended after any the Table's grid already has.
            AddDisplayTableColumns(nDisplayTable.ColumnHeaders, nDisplayTable.DefaultColumnWidths, table, table.TableGrid, tableData);

            table.IsPopUpTableSupported = false;

            table.DataContext = tableData;

            // Selected holds row indices into tableData.Rows. Multi-select adds each one,
            // single-select uses the first, and an empty array clears the selection.
            if (nDisplayTable.MultiSelect)
            {
                table.TableGrid.SelectedItems.Clear();
                for (int i = 0; i < nDisplayTable.Selected.Length; i++)
                {
                    Object selectedRow = tableData.Rows[nDisplayTable.Selected[i]];
                    table.TableGrid.SelectedItems.Add(selectedRow);
                }
            }
            else
            {
                if (nDisplayTable.Selected.Length > 0)
                {
                    Object selectedRow = tableData.Rows[nDisplayTable.Selected[0]];
                    table.TableGrid.SelectedValue = selectedRow;
                }
                else
                {
                    table.TableGrid.SelectedValue = null;
                }
            }

            addToGrid(panel, table, widget);

            // The tag exists only after addToGrid. The handlers capture this WidgetPath instead of
            // reading Tag when they fire.
            WidgetPath widgetPath = (WidgetPath)table.Tag;

            if (AddListeners)
            {
                // Sends the whole current selection, not just what changed, as the RowIndex values
                // of the row models.
                table.TableGrid.SelectionChanged += delegate (object s, SelectionChangedEventArgs e)
                {
                    List<int> selected = new List<int>();
                    foreach (Object obj in table.TableGrid.SelectedItems)
                    {
                        selected.Add(((TableRowModel)obj).RowIndex);
                    }
                    mainWindow.CommandManager.Run(new WidgetDisplayTableChangeCommand(mainWindow,
                        widgetPath.PathTag,
                        widgetPath.ViewTag,
                        WidgetDisplayTableChangeCommand.ChangeType.SELECT,
                        selected, null, false));
                };

                table.TableColumnHeaderClicked += delegate (TableColumnHeaderClickEventArgs ce) {
                    mainWindow.CommandManager.Run(new WidgetDisplayTableChangeCommand(mainWindow,
                        widgetPath.PathTag,
                        widgetPath.ViewTag,
                        ce.Column));
                };
            }

            // Foregrounds address cells by row and column index into the model. ElementAt throws
            // for an index outside the data.
            foreach (NTableCellForeground nCellForeground in nDisplayTable.Foregrounds)
            {
                Brush brush = GetColorBrush(mainWindow, nCellForeground.Color);
                (tableData.Rows.ElementAt(nCellForeground.Row).Data.ElementAt(nCellForeground.Column)).Foreground
                    = brush;
            }

            table.HorizontalAlignment = HorizontalAlignment.Stretch;
            table.VerticalAlignment = VerticalAlignment.Stretch;
            return table;
        }

        /// <summary>
        /// Adds one text column per header after any existing grid columns. Columns auto-size
        /// unless defaultColumnWidths has exactly one width per header, in which case they take
        /// those widths and grow. Headers are shown when any header is non-empty or the grid
        /// already had columns with headers shown. A single NTableColumn object is reused and
        /// changed before each AddATableColumn call.
        /// </summary>
        public void AddDisplayTableColumns(List<string> columnHeaders, int[] defaultColumnWidths, Table table, DataGrid tableGrid, TableModel tableData)
        {
            NTableColumn col = new NTableColumn();
            col.DataTypeStr = "TEXT";
            col.Resizable = true;
            // Example: three headers with widths {80, 120, 60} give columns that share extra space
            // in the ratio 80:120:60. Widths of length two make all three columns auto-size.
            col.AutoSize = (defaultColumnWidths == null || defaultColumnWidths.Length != columnHeaders.Count);
            col.Grow = !col.AutoSize;
            int ccount = table.TableGrid.Columns.Count;
            bool haveHeaders = ccount > 0 && table.TableGrid.HeadersVisibility == DataGridHeadersVisibility.Column;
            for (int j = 0; j < columnHeaders.Count; j++)
            {
                if (columnHeaders[j] != null && columnHeaders[j].Length > 0)
                {
                    haveHeaders = true;
                    col.Header = columnHeaders[j];
                }
                else
                {
                    col.Header = "";
                }

                if (!col.AutoSize)
                {
                    col.Width = defaultColumnWidths[j];
                }
                else
                {
                    col.Width = 1; // Initial width
                }
                // Pads ColumnInfo so that index ccount + j exists. Example: ccount 0, j 3 and two
                // existing entries give i = 2, so two entries are added for a count of 4.
                for (int i = ccount + j - tableData.ColumnInfo.Count + 1; i > 0; i--)
                {
                    // Normally this shouldn't be needed, but just in case.
                    tableData.ColumnInfo.Add(new TableColumnInfo(TableModel.ColumnType.TEXT, null, null));
                }

                AddATableColumn(mainWindow, col, ccount + j, table, tableGrid, tableData);
            }
            if (haveHeaders)
                tableGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            else
                tableGrid.HeadersVisibility = DataGridHeadersVisibility.None;

            tableGrid.Style = (Style)mainWindow.MainView.FindResource("TableDataGrid");
        }

        /// <summary>
        /// Builds an editable Table from NTable: column types, checkbox icons per column, content,
        /// scrolling, height, an optional popup table and sorting. When every column has a width
        /// and the fill policy allows it, the table width is their sum. Cell selection sends the
        /// first added cell's row and display column, or -1 and -1 when no cell was added, and
        /// header clicks send the column.
        /// </summary>
        public FrameworkElement AddTable(Panel panel, NWidget widget)
        {
            NTable nTable = (NTable)widget;

            List<TableModel.ColumnType> colTypes = new List<TableModel.ColumnType>();
            foreach (NTableColumn col in nTable.Columns)
            {
                colTypes.Add(TableModel.GetColumnType(col));
            }
            TableModel tableData = new TableModel(mainWindow, colTypes, AddListeners, widget.PathTag, viewTag);
            // ColumnInfo entries line up with the model's columns by index, so the icons are
            // copied before the content is set.
            for (int i = 0; i < nTable.Columns.Count; i++)
            {
                tableData.ColumnInfo[i].CheckedIcon = nTable.Columns[i].CheckedIcon;
                tableData.ColumnInfo[i].UncheckedIcon = nTable.Columns[i].UncheckedIcon;
            }
            tableData.SetTableContent(nTable.Content);

            Table table = new Table(mainWindow, true, false);

            // Without vertical scrolling the scrollbar is hidden. With it, a given height also
            // sets a minimum height of at most 60, and the resizer is shown unless it is
            // prohibited.
            if (!nTable.VerticalScroll)
            {
                table.TableGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else
            {
                if (nTable.Height >= 0) {
                    table.MinHeight = Math.Min(60, nTable.Height);
                }
                table.IsResizerVisible = !nTable.ProhibitResizer;
            }

            if (nTable.Height >= 0) {
                table.Height = nTable.Height;
            }

            // Example: columns 100 and 50 wide give 150, so the table is 152 wide, plus the system
            // scrollbar width when vertical scrolling is on.
            int width = AddTableColumns(nTable, table, table.TableGrid, tableData);
            if (width >= 0)
            {
                // Add two pixels that were excluded from the widht calculation.
                table.Width = width + 2 + (nTable.VerticalScroll ? SystemParameters.VerticalScrollBarWidth : 0);
            }

            // The popup table gets the same columns, built against its own grid and bound to the
            // same TableModel.
            if (nTable.PopUpWindow)
            {
                table.IsPopUpTableSupported = true;
                AddTableColumns(nTable, table, table.PopupTable, tableData);
            }

            table.DataContext = tableData;

            table.SetSortedColumn(nTable.ColumnSorting);

            addToGrid(panel, table, widget);

            WidgetPath widgetPath = (WidgetPath)table.Tag;

            if (AddListeners)
            {
                
                table.TableGrid.SelectedCellsChanged += delegate (object s, SelectedCellsChangedEventArgs e)
                {
                    int colPos = -1;
                    int rowPos = -1;
                    if (e.AddedCells.Count > 0)
                    {
                        // Must supply DisplayIndex because index does not take the order of columns into consideration
                        DataGridCellInfo cellInfo = e.AddedCells[0];
                        colPos = cellInfo.Column.DisplayIndex;
                        rowPos = ((TableRowModel)e.AddedCells[0].Item).RowIndex;
                    }
                    mainWindow.CommandManager.Run(new WidgetTableChangeCommand(mainWindow,
                        widgetPath.PathTag,
                        widgetPath.ViewTag,
                        WidgetTableChangeCommand.ChangeType.SELECT,
                        rowPos, colPos, null));
                };

                table.TableColumnHeaderClicked += delegate(TableColumnHeaderClickEventArgs ce) {
                    mainWindow.CommandManager.Run(new WidgetTableChangeCommand(mainWindow,
                        widgetPath.PathTag,
                        widgetPath.ViewTag,
                        ce.Column));
                };
            }
            return table;
        }

        /// <summary>
        /// Adds the model's columns to tableGrid and returns their total width. It returns -1 when
        /// the fill policy (outside dialogs) or a column with negative width rules out a fixed
        /// width; once -1, the width stays -1 for the remaining columns. Headers are shown when any
        /// column has a non-null header.
        /// </summary>
        int AddTableColumns(NTable nTable, Table table, DataGrid tableGrid, TableModel tableData)
        {
            int width = -1;
            if (nTable.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                NLayoutInfo.SizePolicy.HORIZONTAL == nTable.LayoutInfo.FillPolicy()) {
                width = 0;
            } else if (forDialogBox) {
                width = 0;
            }
            bool haveHeaders = false;

            for (int i = 0; i < nTable.Columns.Count; i++)
            {
                NTableColumn col = nTable.Columns[i];
                AddATableColumn(mainWindow, col, i, table, tableGrid, tableData);
                if (col.Header != null)
                {
                    haveHeaders = true;
                }
                if (width >= 0 && col.Width >= 0) {
                    width += col.Width;
                } else {
                    width = -1;
                }
            }

            if (haveHeaders)
                tableGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            else
                tableGrid.HeadersVisibility = DataGridHeadersVisibility.None;

            tableGrid.Style = (Style) mainWindow.MainView.FindResource("TableDataGrid");
            return width;
        }

        /// <summary>
        /// Creates one DataGrid column for index colIdx, with templates and styles bound to
        /// tableData. BOOLEAN becomes a checkbox template, IMAGE a 16-pixel image template, CHOICE
        /// a combo template, and any other type a text column. Alignment setters are then added to
        /// the cell style, and TEXT and CHOICE columns get resize and width rules. Every branch
        /// leaves col.CellStyle non-null, which the alignment step needs.
        /// </summary>
        public static void AddATableColumn(MainWindow mainWindow, NTableColumn nCol, int colIdx, Table table,
            DataGrid tableGrid, TableModel tableData)
        {
            DataGridColumn col = null;

            switch (nCol.DataType())
            {
                // Checkbox cells are not tab stops. A DataTrigger gives cells whose editable
                // binding is false the NonEditableTableCell background.
                case NTableColumn.Type.BOOLEAN:
                    col = new DataGridTemplateColumn();

                    Style checkboxCellStyle = new Style(typeof(DataGridCell));
                    Setter cellTabStopSetter = new Setter
                                               {
                                                   Property = Control.IsTabStopProperty,
                                                   Value = false
                                               };
                    checkboxCellStyle.Setters.Add(cellTabStopSetter);
                    col.CellStyle = checkboxCellStyle;

                    DataTrigger trigger = new DataTrigger
                                          {
                                              Binding = tableData.GetEditableBinding(colIdx), Value = false
                                          };
                    Setter backgoundSetter = new Setter
                                             {
                                                 Property = Control.BackgroundProperty,
                                                 Value = (Brush) mainWindow.MainView.FindResource("NonEditableTableCell"),
                                             };
                    trigger.Setters.Add(backgoundSetter);
                    checkboxCellStyle.Triggers.Add(trigger);

                    (col as DataGridTemplateColumn).CellTemplate = table.MakeCheckBoxColumnDataTemplate(tableData.GetBinding(colIdx), tableData.GetCheckedIconBinding(colIdx), tableData.GetUncheckedIconBinding(colIdx), tableData.GetEditableBinding(colIdx));
                    col.CanUserResize = false;
                    if (nCol.Width == 0 && !nCol.Resizable) // Call it hidden via a zero width.
                    {
                        col.Visibility = Visibility.Collapsed;
                    }
                    break;

                // Image columns are read-only and not resizable, and every cell gets the
                // non-editable background.
                case NTableColumn.Type.IMAGE:
                    col = new DataGridTemplateColumn();

                    Style imageCellStyle = new Style(typeof(DataGridCell));
                    cellTabStopSetter = new Setter
                                        {
                                            Property = Control.IsTabStopProperty,
                                            Value = false
                                        };
                    imageCellStyle.Setters.Add(cellTabStopSetter);
                    backgoundSetter = new Setter
                                                {
                                                    Property = Control.BackgroundProperty,
                                                    Value =
                                                        (Brush)
                                                            mainWindow.MainView.FindResource(
                                                                "NonEditableTableCell"),
                                                };
                    imageCellStyle.Setters.Add(backgoundSetter);
                    col.CellStyle = imageCellStyle;

                    col.CanUserResize = false;
                    col.IsReadOnly = true;
                    (col as DataGridTemplateColumn).CellTemplate = table.MakeImageColumnDataTemplate(
                        tableData.GetImageBinding(colIdx), 16);
                    if (nCol.Width == 0 && !nCol.Resizable) // Call it hidden via a zero width.
                    {
                        col.Visibility = Visibility.Collapsed;
                    }
                    break;

                // Choice cells bind the choices, description path, selected item, editability and
                // foreground of each row through the combo template.
                case NTableColumn.Type.CHOICE:
                    col = new DataGridTemplateColumn();

                    Style comboBoxCellStyle = new Style(typeof(DataGridCell));
                    cellTabStopSetter = new Setter
                                        {
                                            Property = Control.IsTabStopProperty,
                                            Value = false
                                        };
                    comboBoxCellStyle.Setters.Add(cellTabStopSetter);
                    col.CellStyle = comboBoxCellStyle;

                    (col as DataGridTemplateColumn).CellTemplate = table.MakeComboBoxColumnDataTemplate(
                        tableData.GetChoicesBinding(colIdx), tableData.GetChoicesDescriptionPath(),
                        tableData.GetChoicesSelectedItemBinding(colIdx), tableData.GetEditableBinding(colIdx),
                        tableData.GetForegroundBinding(colIdx));
                    break;

                // Text columns. In an editable table the cell style gives non-editable cells the
                // background and takes them out of the tab order, and binds foreground and
                // tooltip. The TextBlock shown outside editing does not wrap, trims with an
                // ellipsis, is centred vertically with 2 units of side padding, and has a
                // customized tooltip tied to colIdx. The editing TextBox binds foreground and
                // tooltip as well.
                default:
                    col = new DataGridTextColumn();
                    (col as DataGridTextColumn).Binding = tableData.GetBinding(colIdx);
                    if (table.Editable)
                    {
                        Style cellStyle = new Style(typeof(DataGridCell));
                        trigger = new DataTrigger
                                  {
                                      Binding = tableData.GetEditableBinding(colIdx), Value = false
                                  };
                        backgoundSetter = new Setter
                                          {
                                              Property = Control.BackgroundProperty,
                                              Value =
                                                  (Brush)
                                                      mainWindow.MainView.FindResource(
                                                          "NonEditableTableCell"),
                                          };
                        trigger.Setters.Add(backgoundSetter);
                        cellTabStopSetter = new Setter
                                            {
                                                Property = Control.IsTabStopProperty,
                                                Value = false
                                            };
                        trigger.Setters.Add(cellTabStopSetter);
                        cellStyle.Triggers.Add(trigger);
                        Setter forgSetter = new Setter
                                            {
                                                Property = Control.ForegroundProperty,
                                                Value = tableData.GetForegroundBinding(colIdx)
                                            };
                        cellStyle.Setters.Add(forgSetter);
                        Setter toolTipSetter = new Setter
                                               {
                                                   Property = FrameworkElement.ToolTipProperty,
                                                   Value = tableData.GetToolTipBinding(colIdx)
                                               };
                        cellStyle.Setters.Add(toolTipSetter);
                        col.CellStyle = cellStyle;
                        Style elementCellStyle = new Style(typeof(TextBlock));
                        Setter setter = new Setter
                                        {
                                            Property = TextBlock.TextWrappingProperty,
                                            Value = TextWrapping.NoWrap
                                        };
                        elementCellStyle.Setters.Add(setter);
                        setter = new Setter
                                 {
                                     Property = TextBlock.TextTrimmingProperty,
                                     Value = TextTrimming.CharacterEllipsis
                                 };
                        elementCellStyle.Setters.Add(setter);
                        toolTipSetter = new Setter
                                        {
                                            Property = FrameworkElement.ToolTipProperty,
                                            Value = tableData.GetToolTipBinding(colIdx)
                                        };
                        elementCellStyle.Setters.Add(toolTipSetter);
                        Setter vertAlignment = new Setter
                                               {
                                                   Property = FrameworkElement.VerticalAlignmentProperty,
                                                   Value = VerticalAlignment.Center
                                               };
                        elementCellStyle.Setters.Add(vertAlignment);
                        Setter padding = new Setter
                                         {
                                             Property = TextBlock.PaddingProperty,
                                             Value = new Thickness(2, 0, 2, 0)
                                         };
                        elementCellStyle.Setters.Add(padding);
                        setter = new Setter
                                 {
                                     Property = ToolTipBehavior.IsCustomizedProperty,
                                     Value = true
                                 };
                        elementCellStyle.Setters.Add(setter);
                        setter = new Setter
                                 {
                                     Property = ToolTipBehavior.TableColumnIndexProperty,
                                     Value = colIdx
                                 };
                        elementCellStyle.Setters.Add(setter);

                        (col as DataGridTextColumn).ElementStyle = elementCellStyle;
                        Style editElementCellStyle = new Style(typeof(TextBox));
                        forgSetter = new Setter
                                     {
                                         Property = Control.ForegroundProperty,
                                         Value = tableData.GetForegroundBinding(colIdx)
                                     };
                        editElementCellStyle.Setters.Add(forgSetter);
                        toolTipSetter = new Setter
                                        {
                                            Property = FrameworkElement.ToolTipProperty,
                                            Value = tableData.GetToolTipBinding(colIdx)
                                        };
                        editElementCellStyle.Setters.Add(toolTipSetter);
                        (col as DataGridTextColumn).EditingElementStyle = editElementCellStyle;
                    }
                    else
                    {
                        // Read-only tables in extended selection mode bind foreground and tooltip
                        // and use the same no-wrap, ellipsis display. Other read-only tables get
                        // an empty cell style, which the alignment setters below then fill.
                        if (tableGrid.SelectionMode == DataGridSelectionMode.Extended)
                        {
                            Style elementCellStyle = new Style(typeof(DataGridCell));
                            Setter forgSetter = new Setter
                                                {
                                                    Property = Control.ForegroundProperty,
                                                    Value = tableData.GetForegroundBinding(colIdx)
                                                };
                            elementCellStyle.Setters.Add(forgSetter);
                            Setter toolTipSetter = new Setter
                                                   {
                                                       Property = FrameworkElement.ToolTipProperty,
                                                       Value = tableData.GetToolTipBinding(colIdx)
                                                   };
                            elementCellStyle.Setters.Add(toolTipSetter);
                            col.CellStyle = elementCellStyle;
                            Style innerElementCellStyle = new Style(typeof(TextBlock));
                            Setter setter = new Setter
                                            {
                                                Property = TextBlock.TextWrappingProperty,
                                                Value = TextWrapping.NoWrap
                                            };
                            innerElementCellStyle.Setters.Add(setter);
                            setter = new Setter
                                     {
                                         Property = TextBlock.TextTrimmingProperty,
                                         Value = TextTrimming.CharacterEllipsis
                                     };
                            innerElementCellStyle.Setters.Add(setter);
                            toolTipSetter = new Setter
                                            {
                                                Property = FrameworkElement.ToolTipProperty,
                                                Value = tableData.GetToolTipBinding(colIdx)
                                            };
                            innerElementCellStyle.Setters.Add(toolTipSetter);
                            setter = new Setter
                                     {
                                         Property = ToolTipBehavior.IsCustomizedProperty,
                                         Value = true
                                     };
                            innerElementCellStyle.Setters.Add(setter);
                            (col as DataGridTextColumn).ElementStyle = innerElementCellStyle;
                        }
                        else
                        {
                            col.CellStyle = new Style(typeof(DataGridCell));
                        }
                    }
                    break;
            }
            col.Header = nCol.Header;

            HorizontalAlignment hAlignment;

            // TextAlignment code 2 centres the cell content and 3 aligns it right; any other value
            // aligns it left. The TextBlock alignment comes from TextAlignmentHelper for the same
            // code.
            TextAlignment textAlignment =
                TextAlignmentHelper.getAlignment(nCol.TextAlignment);
            if (nCol.TextAlignment == 2)
            {
                hAlignment = HorizontalAlignment.Center;
            }
            else if (nCol.TextAlignment == 3)
            {
                hAlignment = HorizontalAlignment.Right;
            }
            else
            {
                hAlignment = HorizontalAlignment.Left;
            }
            Setter hAlignmentSetter = new Setter
                                      {
                                          Property =
                                              Control.HorizontalContentAlignmentProperty,
                                          Value = hAlignment
                                      };
            Setter textAlignmentSetter = new Setter
                                         {
                                             Property = TextBlock.TextAlignmentProperty,
                                             Value = textAlignment
                                         };
            col.CellStyle.Setters.Add(hAlignmentSetter);
            col.CellStyle.Setters.Add(textAlignmentSetter);
            // Only TEXT and CHOICE columns get width rules. Without AutoSize the width also
            // becomes the minimum. Grow columns take a star share weighted by that width, so 100
            // and 50 split leftover space 2:1, and other columns take a fixed pixel width.
            switch (nCol.DataType())
            {
                case NTableColumn.Type.TEXT:
                case NTableColumn.Type.CHOICE:
                    col.CanUserResize = nCol.Resizable;
                    if (!nCol.AutoSize)
                    {
                        col.MinWidth = nCol.Width;

                        if (nCol.Grow)
                        {
                            col.Width = new DataGridLength(nCol.Width, DataGridLengthUnitType.Star);
                        }
                        else
                        {
                            col.Width = new DataGridLength(nCol.Width);
                            if (nCol.Width == 0 && !nCol.Resizable) // Call it hidden via a zero width.
                            {
                                col.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    break;
            }
            tableGrid.Columns.Add(col);
        }

        /// <summary>
        /// The editor comes from the main window's CodeEditorModel. The minimum height is a local
        /// value set after addToGrid, so a style from StyleTag cannot change it.
        /// </summary>
        public FrameworkElement AddCodeArea(Panel panel, NCodeArea nCodeArea)
        {
            FrameworkElement editor = mainWindow.CodeEditorModel.Create(nCodeArea);
            addToGrid(panel, editor, nCodeArea);
            editor.MinHeight = 400; // arbitrarily choosed
            return editor;
        }

        /// <summary>
        /// Same as AddCodeArea but without a minimum height.
        /// </summary>
        public FrameworkElement AddMethodCodeArea(Panel panel, NMethodCodeArea nCodeArea)
        {
            FrameworkElement editor = mainWindow.CodeEditorModel.Create(nCodeArea);
            addToGrid(panel, editor, nCodeArea);
            return editor;
        }

        /// <summary>
        /// Builds a TextArea around an inner TextBox with alignment, wrapping, one of bold, italic
        /// or monospace, read-only state, size by fill policy, scrollbars and a resizer. Editable
        /// areas send their text on LostFocus when it differs from PreviousValue. After addToGrid,
        /// colours and text decorations from the outer control are copied to the inner box.
        /// </summary>
        public FrameworkElement AddTextArea(Panel panel, NWidget widget)
        {
            NTextArea nTextArea = (NTextArea)widget;

            TextArea textArea = new TextArea();

            textArea.MaxCharacters = nTextArea.MaxCharacters;

            System.Windows.Controls.TextBox textBox = textArea.TextAreaBox;
            textBox.TextAlignment = TextAlignmentHelper.getAlignment(nTextArea.TextAlignment);

            
            bool wrapLines = nTextArea.LineWrap;
            textBox.TextWrapping = wrapLines ? TextWrapping.Wrap : TextWrapping.NoWrap;

            // Bold, italic and monospace exclude each other, in that order of priority.
            if (nTextArea.isBold())
            {
                textBox.FontWeight = FontWeights.Bold;
            }
            else if (nTextArea.isItalic())
            {
                textBox.FontStyle = FontStyles.Italic;
            }
            else if (nTextArea.isMonoSpace())
            {
                textBox.FontFamily = new FontFamily("Courier New");
            }

            // Read-only boxes show a caret, which allows keyboard selection, and undo is switched
            // off for them.
            textBox.IsReadOnly = !nTextArea.Editable;
            textBox.IsReadOnlyCaretVisible = textBox.IsReadOnly;

            if (!nTextArea.Editable)
            {
                textBox.IsUndoEnabled = false;
            }

            // Width goes on the outer TextArea for fill NONE or HORIZONTAL and Height for NONE or
            // VERTICAL. A fixed height also turns on automatic vertical scrolling, whatever
            // VerticalScroll says.
            if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.HORIZONTAL) {
                textArea.Width = nTextArea.Width;
            }

            if (widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.NONE || 
                widget.LayoutInfo.FillPolicy() == NLayoutInfo.SizePolicy.VERTICAL) {
                textArea.Height = nTextArea.Height;
                textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            } else {
                if (nTextArea.VerticalScroll)
                {
                    textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }

            if (nTextArea.HorizontalScroll)
            {
                textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            // Editable areas, and areas that ask for one, get the resizer. All others lose the box
            // border.
            if (nTextArea.Editable || nTextArea.ShowResizer)
            {
                textArea.IsResizerVisible = true;
            }
            else
            {
                textBox.BorderThickness = new Thickness(0);
            }

            // PreviousValue starts as the model text, so focusing and leaving without an edit
            // sends nothing.
            textArea.PreviousValue = nTextArea.Text;
            textArea.TextAreaBox.Text = nTextArea.Text;

            if (nTextArea.Editable && AddListeners)
            {
                textBox.LostFocus += delegate(object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) textArea.Tag;
                    String textValue = textArea.TextAreaBox.Text;
                    if (!path.IsMute && textArea.PreviousValue != textValue)
                    {
                        textArea.PreviousValue = textValue;
                        mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow,
                            path.PathTag,
                            path.ViewTag,
                            WidgetChangeCommand.ChangeWidgetType.TEXTAREA,
                            textValue));
                    }
                };
            }

            addToGrid(panel, textArea, widget);

            // Runs after addToGrid, where setAppearance may have set the outer control's colours.
            // The box's Tag records whether a background was copied ("ExplicitBg") or not
            // ("DefaultBg").
            if (textArea.Background != null)
            {
                textArea.TextAreaBox.Tag = "ExplicitBg";
                textArea.TextAreaBox.Background = textArea.Background;
            }

            else
            {
                textArea.TextAreaBox.Tag = "DefaultBg";
            }
            if (textArea.Foreground != null)
            {
                textArea.TextAreaBox.Foreground = textArea.Foreground;
            }

            // setAppearance does not apply decorations, so they are applied to the inner box here.
            if (nTextArea.Font != null)
            {
                CsFont csfont = new CsFont(widget.Font);
                TextDecorationCollection decorations = csfont.getTextDecorations();
                if (decorations != null)
                {
                    textArea.TextAreaBox.TextDecorations = decorations;
                }
            }
            return textArea;
        }

        /// <summary>
        /// Builds a StyledTextArea whose Text is bound to a TextModel. Editable areas get a height,
        /// automatic vertical scrolling and a resizer. Read-only areas lose the border and scroll
        /// vertically only when asked.
        /// </summary>
        public FrameworkElement AddStyledTextArea(Panel panel, NWidget widget)
        {
            NStyledTextArea nWidget = (NStyledTextArea)widget;

            StyledTextArea textArea = new StyledTextArea();
            System.Windows.Controls.RichTextBox textBox = textArea.TextAreaBox;
            textBox.IsReadOnly = !nWidget.Editable;

            if (nWidget.Editable)
            {
                textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                textArea.Height = nWidget.Height;
                textArea.IsResizerVisible = true;
            }
            else
            {
                textBox.BorderThickness = new Thickness(0);
                if (nWidget.VerticalScroll)
                {
                    textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                else
                {
                    textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
            }

            if (nWidget.HorizontalScroll)
            {
                textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            textArea.StyleContext = nWidget.StyleContext;
            // The binding targets the Text path of the DataContext, which is set to the TextModel
            // just below.
            textArea.SetBinding(StyledTextArea.TextProperty, "Text"); // Just updtated with optional notify changes.

            TextModel data = new TextModel(nWidget.Text);
            textArea.DataContext = data;

            if (AddListeners)
            {
                // Any property change on the model counts as a text change, and the value sent is
                // data.Text at that moment.
                data.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    WidgetPath path = (WidgetPath) textArea.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.TEXTAREA, data.Text));
                };
                addToGrid(panel, textArea, widget);
            }
            else
            {
                addToGrid(panel, textArea, widget);
            }

            return textArea;
        }

        /// <summary>
        /// Password fields use a PasswordBox and send the password text on every LostFocus, changed
        /// or not, unless the path is muted.
        /// </summary>
        private FrameworkElement AddPasswordTextField(Panel panel, NTextField nTextBox)
        {
            System.Windows.Controls.PasswordBox textBox = new System.Windows.Controls.PasswordBox();

            if (nTextBox.Width != -1 &&
                (NLayoutInfo.SizePolicy.NONE == nTextBox.LayoutInfo.FillPolicy() || 
                 NLayoutInfo.SizePolicy.HORIZONTAL == nTextBox.LayoutInfo.FillPolicy())) {
                textBox.Width = nTextBox.Width;
            } else if (forDialogBox) {
                /*
                 * If the Width is not defined, then we let the templateUI to
                 * decide the width of the text box. However in the case of
                 * forDialogBox, there is no templateUI to determine the width
                 * of the text box. Therefore we forcefully decide the width 10.
                 */
                textBox.MinWidth = nTextBox.Width >= 0 ? nTextBox.Width : 10;
                // After the first layout the width is capped at what the box got then, so long
                // input does not widen the dialog.
                textBox.Loaded += delegate(object s, RoutedEventArgs e) {
                    textBox.MaxWidth = textBox.ActualWidth;
                };
            }

            textBox.Password = nTextBox.Text;

            if (AddListeners)
            {
                textBox.LostFocus += delegate(object s, RoutedEventArgs e)
                {
                    String text = textBox.Password;
                    WidgetPath path = (WidgetPath) textBox.Tag;
                    if (path.IsMute)
                    {
                        return;
                    }

                    mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                        WidgetChangeCommand.ChangeWidgetType.TEXTFIELD, text));
                };
            }
            addToGrid(panel, textBox, nTextBox);
            return textBox;
        }

        /// <summary>
        /// Sends password fields to AddPasswordTextField. Other fields are a TextBox, or a
        /// ShortcutTextField for shortcut input, with precision display. Attached properties hold
        /// the full unformatted value, the precision format and whether precision is enabled; the
        /// box shows a shortened value while unfocused and the full value while focused. With
        /// expression completion the box is wrapped in an ExpressionCompletionBox, which is what
        /// gets added and returned.
        /// </summary>
        public FrameworkElement AddTextField(Panel panel, NWidget widget)
        {
            NTextField nTextBox = (NTextField)widget;

            if (nTextBox.Password)
            {
                return AddPasswordTextField(panel, nTextBox);
            }

            // Must not modify the ShortcutTextField, since we are using it elsewhere (in the preferences dialog).
            System.Windows.Controls.TextBox textBox;

            if (nTextBox.ShortcutInput)
            {
                textBox = new ShortcutTextField();
            }
            else
            {
                textBox = new System.Windows.Controls.TextBox();
            }

            textBox.TextAlignment = TextAlignmentHelper.getAlignment(nTextBox.TextAlignment);

            textBox.IsReadOnly = !nTextBox.IsEditable;
            if (nTextBox.Width != -1 &&
                (NLayoutInfo.SizePolicy.NONE == nTextBox.LayoutInfo.FillPolicy() || 
                 NLayoutInfo.SizePolicy.HORIZONTAL == nTextBox.LayoutInfo.FillPolicy())) {
                textBox.Width = nTextBox.Width;
            } else if (forDialogBox) {
                /*
                 * If the Width is not defined, then we let the templateUI to
                 * decide the width of the text box. However in the case of
                 * forDialogBox, there is no templateUI to determine the width
                 * of the text box. Therefore we forcefully decide the width 10.
                 */
                textBox.MinWidth = nTextBox.Width >= 0 ? nTextBox.Width : 10;
                // Same dialog width rule as in AddPasswordTextField.
                textBox.Loaded += delegate (object s, RoutedEventArgs e) {
                    textBox.MaxWidth = textBox.ActualWidth;
                };
            }
            textBox.Text = nTextBox.Text;
            // These attached properties carry the precision state that the focus and mouse
            // handlers below read and update.
            textBox.SetValue(AttachedProperties.UnformattedValueProperty,
                nTextBox.UnformattedText);
            textBox.SetValue(AttachedProperties.PrecisionFormatProperty,
                nTextBox.PrecisionFormat);
            textBox.SetValue(AttachedProperties.PrecisionEnabledProperty,
                nTextBox.PrecisionEnabled);

            if (AddListeners)
            {
                // Records which field the mouse went down in, so GotFocus can tell a click apart
                // from keyboard focus.
                textBox.PreviewMouseDown += delegate (object s, System.Windows.Input.MouseButtonEventArgs e)
                {
                    mainWindow.LastTextFieldMouseDown = WidgetUtil.GetWidgetFullPathTag(textBox);
                };

                // When precision applies, focus saves the shown short text and displays the full
                // unformatted value. The text now shown is stored as OldValue for LostFocus.
                textBox.GotFocus += delegate (object s, RoutedEventArgs e)
                {
                    WidgetPath path = (WidgetPath)textBox.Tag;
                    if ((bool)textBox.GetValue(AttachedProperties.PrecisionEnabledProperty) &&
                        ParseUtil.parsePrecisionFormat(nTextBox.PrecisionFormat) >= 0)
                    {
                        textBox.SetValue(AttachedProperties.ShortValueProperty,
                            textBox.Text);
                        textBox.Text = (string)textBox.GetValue(AttachedProperties.UnformattedValueProperty);
                    }
                    textBox.SetValue(AttachedProperties.OldValueProperty, textBox.Text);
                    // Keyboard focus selects all. Focus that comes from a mouse press in this same
                    // field keeps the caret where the user clicked.
                    if (WidgetUtil.GetWidgetFullPathTag(textBox) !=
                        mainWindow.LastTextFieldMouseDown)
                    {
                        // This select behaviour complies with that in the Java UI.
                        textBox.SelectAll();
                    }
                };

                // On the first mouse-up after entering a field (LastTextFieldMouseUp not yet this
                // field), the caret position from the click is mapped from the short text to the
                // full text. Later clicks in the same field are left alone until LostFocus clears
                // the marker.
                textBox.PreviewMouseUp += delegate(object s, System.Windows.Input.MouseButtonEventArgs e)
                {
                    mainWindow.LastTextFieldMouseDown = null;
                    String newID = WidgetUtil.GetWidgetFullPathTag(textBox);
                    if (!newID.Equals(mainWindow.LastTextFieldMouseUp))
                    {
                        mainWindow.LastTextFieldMouseUp = newID;
                        if ((bool)textBox.GetValue(AttachedProperties.PrecisionEnabledProperty) &&
                            ParseUtil.parsePrecisionFormat(nTextBox.PrecisionFormat) >= 0)
                        {
                            int selStart = textBox.SelectionStart;
                            int selLength = textBox.SelectionLength;
                            String startText = (string)textBox.GetValue(AttachedProperties.ShortValueProperty);
                            String currentText = textBox.Text;
                            if (startText != null)
                            {
                                // Example: short text "1.23" and full text "1.23456". A click
                                // after the last short character (selStart 4, no selection) moves
                                // the caret to 7, and a selection from 0 covering at least 4 but
                                // fewer than 7 characters becomes select-all.
                                if (selStart >= startText.Length && selLength == 0)
                                {
                                    textBox.SelectionStart = currentText.Length;
                                }
                                else if (selStart == 0 && selLength >= startText.Length && selLength < currentText.Length)
                                {
                                    textBox.SelectAll();
                                }
                            }
                        }
                    }
                };

                // Reformats a valid number to the precision, compares the result with OldValue and
                // sends the typed newValue. The typed value, not the formatted one, becomes the
                // new unformatted value.
                textBox.LostFocus += delegate(object s, RoutedEventArgs e)
                {
                    mainWindow.LastTextFieldMouseUp = null;
                    String oldValue = textBox.GetValue(AttachedProperties.OldValueProperty) as string;
                    string newValue = textBox.Text;
                    if ((bool)textBox.GetValue(AttachedProperties.PrecisionEnabledProperty))
                    {
                        int precision = ParseUtil.parsePrecisionFormat(nTextBox.PrecisionFormat);
                        double number;
                        // Double.TryParse uses the current culture, where a comma may be read as a
                        // group separator, so "1,5" could parse as 15. Text containing a comma is
                        // left as typed.
                        if (precision >= 0 && Double.TryParse(newValue, out number) && newValue.IndexOf(',') < 0)
                        {
                            // Only update if it is a valid floating point number
                            textBox.Text = ParseUtil.formatInputString(newValue, number, precision);
                        }
                    }
                    if (!textBox.Text.Equals(oldValue))
                    {
                        WidgetPath path = (WidgetPath) textBox.Tag;
                        if (path.IsMute)
                        {
                            return;
                        }
                        textBox.SetValue(AttachedProperties.UnformattedValueProperty, newValue);
                        mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                            WidgetChangeCommand.ChangeWidgetType.TEXTFIELD, newValue));
                    }
                    // The short-value marker is cleared once the change check is done; an early
                    // return for a muted path skips this.
                    textBox.SetValue(AttachedProperties.ShortValueProperty, null);
                };
            }

            // The completion box takes over keys and context menu, so both are cleared on the
            // widget before addToGrid. The TextBox gets its name and WidgetPath here because
            // addToGrid tags the wrapper under the _completion suffix.
            if (nTextBox.GetExpressionCompletionType() != NTextField.ExpressionCompletionType.NONE)
            {
                ExpressionCompletionBox completionBox = new ExpressionCompletionBox(this);
                widget.Keys = null;
                widget.HasContextMenu = false;
                textBox.Name = WidgetUtil.GetWidgetName(widget.PathTag);
                textBox.Tag = new WidgetPath(viewTag, widget.Tag, widget.PathTag);

                completionBox.AttachTextBox(textBox, nTextBox.PathTag, nTextBox.GetExpressionCompletionType());
                addToGrid(panel, completionBox, widget, widget.Tag + "_completion",
                    widget.PathTag + "_completion");

                return completionBox;
            }

            addToGrid(panel, textBox, widget);
            return textBox;
        }

        /// <summary>
        /// Builds a breadcrumb header outside the normal widget path: there is no addToGrid, and it
        /// goes straight into row 0, column 0 of panel. Every crumb except the last is a button
        /// that opens its index through GoToPaneCommand for the viewTag parameter, followed by a
        /// "&gt;" separator, and the last crumb is plain text. The text and the breadcrumb bar are
        /// collapsed when they have nothing to show.
        /// </summary>
        public FrameworkElement AddBreadcrumbHeader(Panel panel, NBreadcrumbHeader nBreadcrumbHeader, string viewTag)
        {
            bool hideText = true;
            bool hideBreadcrumbBar = true;
            BreadcrumbHeader breadcrumbHeader = new BreadcrumbHeader();

            if (nBreadcrumbHeader.Text != null)
            {
                hideText = false;
                breadcrumbHeader.Text.Content = nBreadcrumbHeader.Text;
            }

            if (nBreadcrumbHeader.ToolBar != null)
            {
                hideBreadcrumbBar = false;
                breadcrumbHeader.BreadcrumbBar.BackAndForths.Children.Add(
                    MakeToolBar(nBreadcrumbHeader.ToolBar, nBreadcrumbHeader.ToolBar.Tag, Orientation.Horizontal));
            }

            if (nBreadcrumbHeader.Breadcrumbs != null)
            {
                hideBreadcrumbBar = false;
                Style style = (Style) mainWindow.MainView.FindResource("BreadcrumbButtonStyle");

                for (int i = 0; i < nBreadcrumbHeader.Breadcrumbs.Length; i++)
                {
                    if (i < nBreadcrumbHeader.Breadcrumbs.Length - 1)
                    {
                        Button breadcrumb = new Button();
                        breadcrumb.Content = nBreadcrumbHeader.Breadcrumbs[i];
                        breadcrumb.VerticalAlignment = VerticalAlignment.Center;
                        breadcrumb.Style = style;
                        breadcrumb.Tag = i;
                        breadcrumb.Click += delegate(object s, RoutedEventArgs e)
                        {
                            // The crumb's index is kept in its Tag. Example: crumbs A, B and C
                            // give buttons A (0) and B (1) and the text C, and clicking B asks for
                            // pane 1.
                            mainWindow.CommandManager.RunAndWait(new GoToPaneCommand(mainWindow, viewTag,
                                (int) breadcrumb.Tag));
                        };
                        breadcrumbHeader.BreadcrumbBar.Breadcrumbs.Children.Add(breadcrumb);

                        TextBlock separator = new TextBlock();
                        separator.VerticalAlignment = VerticalAlignment.Center;
                        separator.Text = ">";
                        Style separatorStyle = (Style) mainWindow.MainView.FindResource("BreadcrumbSeparatorStyle");
                        separator.Style = separatorStyle;

                        breadcrumbHeader.BreadcrumbBar.Breadcrumbs.Children.Add(separator);
                    }
                    else
                    {
                        TextBlock breadcrumb = new TextBlock();
                        breadcrumb.Text = nBreadcrumbHeader.Breadcrumbs[i];
                        breadcrumb.VerticalAlignment = VerticalAlignment.Center;
                        breadcrumbHeader.BreadcrumbBar.Breadcrumbs.Children.Add(breadcrumb);
                    }
                }
            }

            if (hideText)
            {
                breadcrumbHeader.Text.Visibility = Visibility.Collapsed;
            }
            if (hideBreadcrumbBar)
            {
                breadcrumbHeader.BreadcrumbBar.Visibility = Visibility.Collapsed;
            }
            else
            {
                Style style = (Style) mainWindow.MainView.FindResource("BreadcrumbBarStyle");
                breadcrumbHeader.BreadcrumbBar.Style = style;
            }

            Grid.SetColumn(breadcrumbHeader, 0);
            Grid.SetColumnSpan(breadcrumbHeader, 1);
            Grid.SetRow(breadcrumbHeader, 0);
            Grid.SetRowSpan(breadcrumbHeader, 1);
            panel.Children.Add(breadcrumbHeader);
            return breadcrumbHeader;
        }

        /// <summary>
        /// Maps the model orientation to WPF, keeping horizontal for any other value, and builds
        /// the bar with MakeToolBar using the widget's path tag for its WidgetPath.
        /// </summary>
        public FrameworkElement AddToolBar(Panel panel, NWidget widget)
        {
            NToolBar toolBar = (NToolBar)widget;

            System.Windows.Controls.Orientation barOrientation = Orientation.Horizontal;
            switch (toolBar.getOrientation())
            {
                case NToolBar.ToolbarOrientation.Horizontal:
                    barOrientation = Orientation.Horizontal;
                    break;
                case NToolBar.ToolbarOrientation.Vertical:
                    barOrientation = Orientation.Vertical;
                    break;
            }

            SimpleToolBar returnToolBar = MakeToolBar(toolBar.Menu, widget.PathTag, barOrientation);

            addToGrid(panel, returnToolBar, widget);
            return returnToolBar;
        }

        /// <summary>
        /// Creates a SimpleToolBar named from the menu tag, with a WidgetPath whose path tag is
        /// toolbarPathTag, and fills it. The tag has to be set before FillToolbar, which reads the
        /// path tag from it.
        /// </summary>
        public SimpleToolBar MakeToolBar(NMenu nMenu, String toolbarPathTag, System.Windows.Controls.Orientation orientation)
        {
            SimpleToolBar toolBar = new SimpleToolBar();

            toolBar.Name = WidgetUtil.GetWidgetName(nMenu.Tag);
            toolBar.Tag = new WidgetPath(viewTag, nMenu.Tag, toolbarPathTag);
            toolBar.Orientation = orientation;

            FillToolbar(toolBar, nMenu);

            return toolBar;
        }

        /// <summary>
        /// Rebuilds the toolbar contents from nMenu and skips items not meant for the GUI. Actions
        /// become push, toggle, radio or arrow ToolBarButtons. Nested menus become menu buttons
        /// whose context menu or expression tree is fetched when opened. Separators are visible
        /// only while some button in the group before them is. Unknown item types throw
        /// NotImplementedException.
        /// </summary>
        public void FillToolbar(SimpleToolBar toolbar, NMenu nMenu)
        {
            string toolbarPathTag = nMenu.Tag;
            if (toolbar.Tag != null)
            {
                toolbarPathTag = (toolbar.Tag as WidgetPath).PathTag;
            }
            toolbar.ToolBarPanel.Children.Clear();
            // One MultiBinding collects the Visibility of the buttons added since the last
            // separator. A separator takes the current binding and a new one is started for the
            // next group. Example: [A, B, |, C] binds the separator to A and B, so it collapses
            // when both of them are collapsed.
            MultiBinding separatorBinding = CreateSeparatorBinding();

            foreach (NMenuItem menu in nMenu.Items)
            {
                if (!menu.IsTargetGUI())
                {
                    continue;
                }
                if (menu is NMenuSeparator)
                {
                    Separator separator = new Separator();
                    switch (toolbar.Orientation)
                    {
                        case System.Windows.Controls.Orientation.Horizontal:
                            separator.Style = (Style)mainWindow.MainView.FindResource("HorizontalSeparator");
                            break;
                        case System.Windows.Controls.Orientation.Vertical:
                            separator.Style = (Style)mainWindow.MainView.FindResource("VerticalSeparator");
                            break;
                    }
                    toolbar.Add(separator);
                    separator.SetBinding(UIElement.VisibilityProperty, separatorBinding);
                    separatorBinding = CreateSeparatorBinding();
                }
                else if (menu is NAction)
                {
                    NAction action = (NAction)menu;
                    ToolBarButton button = new ToolBarButton();
                    setAction(button, toolbarPathTag, action, menu, nMenu);
                    toolbar.Add(button);
                    AddMultiBinding(separatorBinding, button);
                }
                else if (menu is NMenuWithAction)
                {
                    NAction action = ((NMenuWithAction)menu).Action;
                    ToolBarButton button = new ToolBarButton();
                    setAction(button, toolbarPathTag, action, menu, nMenu);
                    toolbar.Add(button);
                    AddMultiBinding(separatorBinding, button);
                }
                else if (menu is NMenu)
                {
                    NMenu toolbarMenu = (NMenu)menu;
                    // The context-menu command is built once from the nested menu's settings and
                    // reused every time the button opens.
                    BridgeCommand command = new GetContextMenuCommand(mainWindow, toolbarMenu.Tag, viewContainer, viewTag,
                        toolbarMenu.ContextTag, toolbarMenu.Context, nMenu.Manager, toolbarMenu.FullName,
                        toolbarMenu.HasBlockingGet);

                    ToolBarButton button = new ToolBarButton();

                    // Expression-tree menus add the popup that hosts the button to the toolbar.
                    // Ordinary menus add the button with its own context menu, which is filled
                    // from the answer and opened only when GetContextMenu says so.
                    if (((NMenu)menu).ShowAsExpressionTree)
                    {
                        ExpressionTreePopup exprTreePopup = new ExpressionTreePopup(this);
                        exprTreePopup.AttachButton(button);

                        if (AddListeners)
                        {
                            button.OpenMenu += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                            {
                                WidgetPath buttonPath = (WidgetPath)button.Tag;
                                CommandAnswer answer = mainWindow.CommandManager.RunAndWait(command);
                                if (answer.Menu != null)
                                {
                                    exprTreePopup.ShowExpressionTreePopup(answer.Menu);
                                }
                            };
                        }
                        toolbar.Add(exprTreePopup);
                    }
                    else         
                    {
                        // show context menu for the toolbar button, not for the whole toolbar.
                        WidgetUtil.AddContextMenu(button);

                        if (AddListeners)
                        {
                            button.OpenMenu += delegate (object s, System.ComponentModel.PropertyChangedEventArgs e)
                            {
                                WidgetPath buttonPath = (WidgetPath)button.Tag;
                                CommandAnswer answer = mainWindow.CommandManager.RunAndWait(command);
                                if (answer.Menu != null)
                                {
                                    bool shouldOpen = WidgetUtil.GetContextMenu(mainWindow, button.ContextMenu, answer.Menu, buttonPath.ViewTag);
                                    button.ContextMenu.IsOpen = shouldOpen;
                                }
                            };
                        }
                        toolbar.Add(button);
                    }

                    button.ButtonType = ToolBarButton.Type.Menu;
                    button.Name = WidgetUtil.GetWidgetName(menu.Tag);
                    // Name and WidgetPath are assigned after the handlers are attached; the
                    // handlers read button.Tag only when they run.
                    button.Tag = new WidgetPath(viewTag, menu.Tag, menu.Tag);
                    button.Icon = WidgetUtil.GetImageSource(toolbarMenu.Icon);
                    if (toolbarMenu.Text != null)
                    {
                        WidgetUpdateManager.UpdateToolTip(button, toolbarMenu.Text);
                    }

                    AddMultiBinding(separatorBinding, button);
                }
                else
                {
                    // An item of another type stops the fill with an exception, leaving the
                    // toolbar partly built.
                    throw new NotImplementedException("Unknown menu type");
                }
            }
        }

        /// <summary>
        /// Adds the button's Visibility as one input of its group's separator binding.
        /// </summary>
        private static void AddMultiBinding(MultiBinding multiBinding, ToolBarButton button)
        {
            multiBinding.Bindings.Add(new Binding
                                      {
                                          Source = button,
                                          Path =
                                              new PropertyPath("Visibility", new object[0])
                                      });
        }

        MultiBinding CreateSeparatorBinding()
        {
            MultiBinding separatorBinding = new MultiBinding
                                            {
                                                Converter = new SeparatorVisibilityConverter()
                                            };
            return separatorBinding;
        }

        /// <summary>
        /// Returns Visible when any bound value is Visibility.Visible, and Collapsed otherwise,
        /// including for an empty group. Hidden buttons count as not visible.
        /// </summary>
        class SeparatorVisibilityConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                foreach (object value in values)
                {
                    if (value is Visibility)
                    {
                        Visibility vis = (Visibility) value;
                        if (vis == Visibility.Visible)
                        {
                            return Visibility.Visible;
                        }
                    }
                }
                return Visibility.Collapsed;
            }

            /// <summary>
            /// The binding is one-way, so nothing is ever pushed back to the buttons.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets up a toolbar button from an action: name, WidgetPath, enabled and focusable state,
        /// blocking method, button type, icon or text, tooltip, visibility and click handlers. A
        /// cancel-progress action gets a second click handler, so one click runs the action and
        /// then sends a ProgressCommand.
        /// </summary>
        public void setAction(ToolBarButton button, string buttonPathTag, NAction nAction, NMenuItem nMenuItem,
            NMenu nMenu)
        {
            button.Name = WidgetUtil.GetWidgetName(nAction, nMenu.FullName, nMenuItem);
            // A "widget" context, in any case, gives the button the toolbar's path tag as its
            // path. Other contexts use the menu item's own tag.
            button.Tag = new WidgetPath(viewTag, nMenuItem.Tag,
                "widget" == nAction.Context.ToLower() ? buttonPathTag : nMenuItem.Tag);
            button.IsEnabled = nAction.IsEnabled;
            button.Focusable = nAction.IsFocusable;

            AttachedProperties.SetWidgetBlockingMethod(button, WidgetUtil.GetActionWidgetBlockingMethod(nAction));

            switch (nAction.GetActionType())
            {
                case NAction.ActionType.ARROW:
                    button.ButtonType = ToolBarButton.Type.Arrow;
                    if (AddListeners)
                    {
                        // The arrow menu is requested on each open. ARROW actions have to come
                        // from NMenuWithAction items, because this handler casts nMenuItem to that
                        // type.
                        button.OpenMenu += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
                        {
                            WidgetPath buttonPath = (WidgetPath) button.Tag;
                            Rennetor.Command.BridgeCommand command = new GetContextMenuCommand(mainWindow, buttonPath.PathTag,
                                viewContainer, buttonPath.ViewTag, nAction.WidgetTag,
                                nAction.Context, nMenu.Manager, ((NMenuWithAction) nMenuItem).FullName, 
                                ((NMenuWithAction) nMenuItem).HasBlockingGet);
                            CommandAnswer answer = mainWindow.CommandManager.RunAndWait(command);
                            if (answer.Menu != null)
                            {
                                // show context menu for the toolbar button, not for the whole toolbar.
                                WidgetUtil.AddContextMenu(button);
                                WidgetUtil.GetContextMenu(mainWindow, button.ContextMenu, answer.Menu,
                                    buttonPath.ViewTag);
                            }
                        };
                    }

                    break;
                case NAction.ActionType.PUSH:
                    button.ButtonType = ToolBarButton.Type.Push;
                    break;
                case NAction.ActionType.TOGGLE:
                    button.ButtonType = ToolBarButton.Type.Toggle;
                    button.IsChecked = nAction.IsSelected;
                    break;
                case NAction.ActionType.RADIO:
                    button.ButtonType = ToolBarButton.Type.Radio;
                    button.IsChecked = nAction.IsSelected;
                    break;
            }

            // At this point we have to decide whether the button should display
            // the icon or the text.
            if (nAction.Icon != null)
            {
                button.Icon = WidgetUtil.GetImageSource(nAction.Icon);
                if (nAction.ForceText)
                {
                    button.Text = nAction.Text;
                }
                String accelText = null;
                // A non-empty AcceleratedTooltip is used as it is. Otherwise the action text gets
                // the accelerator in parentheses, so Text "Save" and description "Ctrl+S" give
                // "Save (Ctrl+S)". Only icon buttons get this tooltip; ForceText shows the text
                // beside the icon.
                if (nAction.AcceleratedTooltip != null && nAction.AcceleratedTooltip.Count() > 0)
                {
                    accelText = nAction.AcceleratedTooltip;
                }
                else
                {
                    accelText = nAction.Text;
                    if (nAction.AcceleratorDescription != null)
                    {
                        accelText += " (" + nAction.AcceleratorDescription + ")";
                    }
                }
                WidgetUpdateManager.UpdateToolTip(button, accelText);
            }
            else
            {
                button.Text = nAction.Text;
            }
            if (!nAction.IsVisible)
            {
                button.Visibility = Visibility.Collapsed;
            }

            if (AddListeners)
            {
                // viewTag is read from the field when the click happens, not from the button's
                // WidgetPath.
                button.Click += delegate(object s, RoutedEventArgs e)
                {
                    WidgetUtil.RunAction(mainWindow, nMenuItem.Tag, viewTag,
                        nAction.Context, nAction.WidgetTag, null, nAction.IsBlocking, WidgetUtil.GetArguments(mainWindow, nAction),
                        nAction.IsFocusable, false);
                };
            }
            if (nAction.IsCancelProgress && AddListeners)
            {
                button.Click += delegate(object s, RoutedEventArgs e)
                {
                    mainWindow.CommandManager.Run(new ProgressCommand(mainWindow, true, -1, false));
                };
            }
        }

        /// <summary>
        /// Ribbon version of setAction with the same naming, path, icon or text, tooltip and click
        /// handler rules, but with no blocking method and no button type.
        /// </summary>
        public void setAction(RibbonToolBarButton button, string buttonPathTag, NAction nAction, NMenuItem nMenuItem,
            NMenu nMenu)
        {
            button.Name = WidgetUtil.GetWidgetName(nAction, nMenu.FullName, nMenuItem);
            button.Tag = new WidgetPath(viewTag, nMenuItem.Tag,
                "widget" == nAction.Context.ToLower() ? buttonPathTag : nMenuItem.Tag);
            button.IsEnabled = nAction.IsEnabled;
            button.Focusable = nAction.IsFocusable;

            // At this point we have to decide whether the button should display
            // the icon or the text.
            if (nAction.Icon != null)
            {
                button.Icon = WidgetUtil.GetImageSource(nAction.Icon);
                if (nAction.ForceText)
                {
                    button.Text = nAction.Text;
                }
                String accelText = null;
                if (nAction.AcceleratedTooltip != null && nAction.AcceleratedTooltip.Count() > 0)
                {
                    accelText = nAction.AcceleratedTooltip;
                }
                else
                {
                    accelText = nAction.Text;
                    if (nAction.AcceleratorDescription != null)
                    {
                        accelText += " (" + nAction.AcceleratorDescription + ")";
                    }
                }
                WidgetUpdateManager.UpdateToolTip(button, accelText);
            }
            else
            {
                button.Text = nAction.Text;
            }
            if (!nAction.IsVisible)
            {
                button.Visibility = Visibility.Collapsed;
            }

            if (AddListeners)
            {
                button.Click += delegate (object s, RoutedEventArgs e)
                {
                    WidgetUtil.RunAction(mainWindow, nMenuItem.Tag, viewTag,
                        nAction.Context, nAction.WidgetTag, null, nAction.IsBlocking, WidgetUtil.GetArguments(mainWindow, nAction),
                        nAction.IsFocusable, false);
                };
            }
            if (nAction.IsCancelProgress && AddListeners)
            {
                button.Click += delegate (object s, RoutedEventArgs e)
                {
                    mainWindow.CommandManager.Run(new ProgressCommand(mainWindow, true, -1, false));
                };
            }
        }

        /// <summary>
        /// Builds a MultiTreeView filled by a MultiTreeViewModel from the model tree. Tree tables
        /// use their own item container style and stretch content horizontally, and
        /// ExtendedTreeItem picks the extended item template. clientOnlyTree is stored on the view.
        /// Context menus go through a handler with search support instead of the default one.
        /// </summary>
        public FrameworkElement AddTree(Panel panel, NWidget widget, bool clientOnlyTree)
        {
            NTree nTree = (NTree)widget;
            bool isTreeTable = nTree is NTreeTable;

            MultiTreeView tree = new MultiTreeView();

            switch (nTree.GetSelectionMode())
            {
                case NTree.TreeSelectionMode.Single:
                    tree.SelectionMode = MultiTreeView.SelMode.Single;
                    break;
                case NTree.TreeSelectionMode.Multiple:
                    tree.SelectionMode = MultiTreeView.SelMode.Multiple;
                    break;
            }

            if (nTree.Height != -1) {
                if (NLayoutInfo.SizePolicy.NONE == nTree.LayoutInfo.FillPolicy() || 
                    NLayoutInfo.SizePolicy.VERTICAL == nTree.LayoutInfo.FillPolicy()) {
                    tree.Height = nTree.Height;
                }
            }
            if (nTree.Width != -1) {
                if (NLayoutInfo.SizePolicy.NONE == nTree.LayoutInfo.FillPolicy() || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == nTree.LayoutInfo.FillPolicy()) {
                    tree.Width = nTree.Width;
                }
            }

            if (nTree.MinHeight >= 0)
            {
                tree.MinHeight = nTree.MinHeight;
            }

            tree.Style = (Style)mainWindow.MainView.FindResource("MultiTreeViewWithModelAndBase");

            tree.ItemTemplate = (DataTemplate)(nTree.ExtendedTreeItem
                ? mainWindow.MainView.FindResource("TreeViewExtendedItem")
                : mainWindow.MainView.FindResource("TreeViewWithIcons"));
            tree.ItemContainerStyle = (Style)(isTreeTable
                ? mainWindow.MainView.FindResource("TreeTableViewItemWithModel")
                : mainWindow.MainView.FindResource("MultiTreeViewItemWithModel"));
            tree.ClientOnlyTree = clientOnlyTree;
            if (isTreeTable)
            {
                tree.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            }

            // The model fills the tree before addToGrid, so the view already has its items when it
            // is positioned and given listeners.
            MultiTreeViewModel data = new MultiTreeViewModel(mainWindow, tree);
            data.BuildTree(nTree);
            addToGrid(panel, tree, widget,
                new ContextMenuHandlerWithSearch<MultiTreeViewItem>(mainWindow, tree));

            return tree;
        }

        /// <summary>
        /// Replaces the main window's ModelBuilder with one tied to this tree, so it feeds only the
        /// model tree built most recently.
        /// </summary>
        public FrameworkElement AddModelTree(Panel panel, NWidget widget)
        {
            ModelTree tree = new ModelTree();
            mainWindow.ModelBuilder = new ModelBuilder(mainWindow, tree.Tree);
            addToGrid(panel, tree, widget);
            return tree;
        }

        /// <summary>
        /// Builds a WebBrowser. Script errors are silenced after the first navigation unless the
        /// cs.silentbrowser property is off. Size follows fill policy, cookies are set, and content
        /// comes from Page (an HTML string), Location or UrlString, in that order of priority.
        /// JavaScript callbacks and optional navigation events follow, and with
        /// AllowWpfAirspaceHack a native clip region keeps the browser inside its visible area.
        /// </summary>
        public FrameworkElement AddWebBrowser(Panel panel, NWidget widget)
        {
            NWebBrowser nBrowser = (NWebBrowser)widget;

            WebBrowser browser = new WebBrowser();

            bool silencedBrowser = false;
            // The property defaults to "on", and any other value skips silencing. The flag limits
            // the silencing to the first Navigated event.
            if ("on" == SystemUtil.GetProperty("cs.silentbrowser", "on"))
            {
                browser.Navigated += delegate(object s, System.Windows.Navigation.NavigationEventArgs e)
                {
                    if (!silencedBrowser)
                    {
                        SuppressScriptErrorMessages(browser);
                        silencedBrowser = true; // Only needed on first document.  
                    }
                };
            }

            if (nBrowser.Width != -1) {
                if (NLayoutInfo.SizePolicy.NONE == nBrowser.LayoutInfo.FillPolicy() || 
                    NLayoutInfo.SizePolicy.HORIZONTAL == nBrowser.LayoutInfo.FillPolicy()) {
                     browser.Width = nBrowser.Width;
                }
            }
            if (nBrowser.Height != -1) {
                if (NLayoutInfo.SizePolicy.NONE == nBrowser.LayoutInfo.FillPolicy() || 
                    NLayoutInfo.SizePolicy.VERTICAL == nBrowser.LayoutInfo.FillPolicy()) {
                    browser.Height = nBrowser.Height;
                }
            }

            if (nBrowser.Cookie.Count > 0)
            {
                BrowserUtil.setCookie(browser, nBrowser.Cookie);
            }
            if (nBrowser.Page != null)
            {
                browser.NavigateToString(nBrowser.Page);
            }
            else if (nBrowser.Location != null)
            {
                BrowserUtil.NavigateToURI(browser, nBrowser.Location);
            }
            else if (nBrowser.UrlString != null)
            {
                browser.Navigate(nBrowser.UrlString);

            }

            // Each callback function is registered with the browser through BrowserUtil, in list
            // order.
            if (nBrowser.CallbackFunctions.Count > 0)
            {
                for (int i = 0; i < nBrowser.CallbackFunctions.Count; i++)
                {
                    BrowserUtil.RegisterCallbackFunction(mainWindow, browser,
                        nBrowser.CallbackFunctions.ElementAt(i));
                }
            }

            if (nBrowser.HasBrowserListener && AddListeners)
            {
                // Both events send the URI with an EventType and the Ignorable flag. Navigations
                // whose event carries no URI are not reported.
                browser.Navigating += delegate(object s, System.Windows.Navigation.NavigatingCancelEventArgs e)
                {
                    WidgetPath path = (WidgetPath) browser.Tag;
                    if (!path.IsMute && e.Uri != null)
                    {
                        WidgetChangeCommand command = new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                            WidgetChangeCommand.ChangeWidgetType.BROWSER, e.Uri.ToString());
                        command.AddParameter("EventType", "loadingstarted");
                        command.AddParameter("Ignorable", true);
                        mainWindow.CommandManager.Run(command);
                    }
                };
                browser.Navigated += delegate(object s, System.Windows.Navigation.NavigationEventArgs e)
                {
                    WidgetPath path = (WidgetPath) browser.Tag;
                    if (!path.IsMute && e.Uri != null)
                    {
                        WidgetChangeCommand command = new WidgetChangeCommand(mainWindow, path.PathTag, path.ViewTag,
                            WidgetChangeCommand.ChangeWidgetType.BROWSER, e.Uri.ToString());
                        command.AddParameter("EventType", "loadingfinished");
                        command.AddParameter("Ignorable", true);
                        mainWindow.CommandManager.Run(command);
                    }
                };
            }
            // The hosted browser is a native window drawn above all WPF content, so WPF clipping
            // does not reach it. This works out the visible rectangle and sets it as the window
            // region on load, and again on every resize of the parent window and every scroll of a
            // ScrollViewer ancestor.
            if (nBrowser.AllowWpfAirspaceHack)
            {
                browser.Loaded += delegate(object s, RoutedEventArgs e)
                {
                    // Margins of (10, 10, 50, 60) apply to ordinary windows. Ribbon windows
                    // replace them with values taken from the ribbon, toolbar, menu and status bar
                    // heights.
                    Thickness margin = new Thickness();
                    margin = new Thickness(10, 10, 50, 60);
                    Window parentWindow = Window.GetWindow(browser);
                    // Traverse up the parents looking for ScrollViewers
                    List<ScrollViewer> scrollParents = WidgetUtil.GetAllParentsOfType<ScrollViewer>(browser);

                    Action sizer = delegate
                    {
                        Rect bounds = new Rect(0, 0, 0, 0);
                        Window topWindow = WidgetUtil.GetParentWindow(browser);
                        if (topWindow == null)
                            return; // Not displayed
                        
                        // The top margin adds 5 to the stacked header heights when the ribbon is
                        // minimized, and 20 otherwise.
                        MainRibbonWindow ribbonWindow = topWindow as MainRibbonWindow;
                        if (ribbonWindow != null)
                        {
                            MainWindowView client = ribbonWindow.ActiveWindow;
                            margin.Left = 15;
                            margin.Right = 15;
                            margin.Top = client.Ribbon.ActualHeight + client.MenuToolbarGrid.ActualHeight +
                                         client.MainMenu.ActualHeight + (client.Ribbon.IsMinimized ? 5 : 20);
                            margin.Bottom = 10 + client.StatusBarGrid.ActualHeight;
                        }
                        // Calc the full bounds of the canvas based on the margins
                        bounds = new Rect(margin.Left, margin.Top, Math.Max(0, topWindow.ActualWidth - (margin.Left + margin.Right)), Math.Max(0, topWindow.ActualHeight - (margin.Top + margin.Bottom)));

                        // The visible area starts as the window minus its margins, never negative.
                        // It is then narrowed by each ScrollViewer ancestor's viewport, less 20
                        // units for each visible scrollbar, and finally by the browser's own
                        // bounds, all in window coordinates.
                        foreach (ScrollViewer scrollParent in scrollParents)
                        {
                            double verticalScrollthickness = 0;
                            double horizontalScrollthickness = 0;
                            if (scrollParent.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                            {
                                verticalScrollthickness = 20;
                            }
                            if (scrollParent.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                            {
                                horizontalScrollthickness = 20;
                            }

                            Rect scrollParentRect = scrollParent
                                .TransformToAncestor(topWindow)
                                .TransformBounds(new Rect(0, 0,
                                    Math.Max(0, scrollParent.ActualWidth - verticalScrollthickness),
                                    Math.Max(0, scrollParent.ActualHeight - horizontalScrollthickness)));
                            bounds.Intersect(scrollParentRect);
                        }

                        Rect browserBounds = browser.TransformToAncestor(topWindow).TransformBounds(
                            new Rect(0, 0, browser.ActualWidth, browser.ActualHeight));
                        bounds.Intersect(browserBounds);

                        IntPtr rectangle;
                        // The region is relative to the browser's top-left corner. Example: a
                        // browser at (100, 50) sized 400×300 with visible area (100, 120)–(500,
                        // 350) gets region (0, 70)–(400, 300), cutting off its top 70 units. An
                        // empty intersection gives a zero-size region, which hides the browser
                        // completely.
                        if (!bounds.IsEmpty)
                        {
                            rectangle = CreateRectRgn((int)(bounds.Left - browserBounds.Left),
                                (int)(bounds.Top - browserBounds.Top),
                                (int)(bounds.Right - browserBounds.Left), (int)(bounds.Bottom - browserBounds.Top));
                        }
                        else
                        {
                            rectangle = CreateRectRgn(0, 0, 0, 0);
                        }

                        // Passing true for bRedraw makes the new region take effect on screen
                        // immediately.
                        SetWindowRgn(browser.Handle, rectangle, true);
                    };

                    sizer();

                    // After the first call on load, the sizer runs again on every resize of the
                    // parent window and every scroll of an enclosing ScrollViewer.
                    SizeChangedEventHandler sizeh = delegate(object s2, SizeChangedEventArgs e2)
                    {
                        sizer();
                    };
                    ScrollChangedEventHandler scrollh = delegate(object s2, ScrollChangedEventArgs e2)
                    {
                        sizer();
                    };
                    if (parentWindow != null)
                    {
                        parentWindow.SizeChanged += sizeh;
                    }
                    foreach (ScrollViewer viewer in scrollParents)
                    {
                        viewer.ScrollChanged += scrollh;
                    }
                    // Unloaded removes the resize and scroll handlers and then unsubscribes
                    // itself. unlh is declared as null first so the delegate can refer to its own
                    // variable.
                    RoutedEventHandler unlh = null;
                    unlh = delegate(object su, RoutedEventArgs eu)
                    {
                        if (parentWindow != null)
                        {
                            parentWindow.SizeChanged -= sizeh;
                        }
                        foreach (ScrollViewer viewer in scrollParents)
                        {
                            viewer.ScrollChanged -= scrollh;
                        }
                        browser.Unloaded -= unlh;
                    };
                    browser.Unloaded += unlh;
                };

                addToGrid(panel, browser, widget);
            }
            else
            {
                addToGrid(panel, browser, widget);
            }

            return browser;
        }

        /// <summary>
        /// Sets the Silent property of the ActiveX browser object through reflection on a
        /// non-public field of WebBrowser, so script error dialogs are not shown. It returns
        /// quietly when the field or the object is missing, and ignores any exception from the
        /// property call.
        /// </summary>
        private void SuppressScriptErrorMessages(WebBrowser webBrowser)
        {
            // Obtain the AxHost.ActiveXInstance - the Open Document Object.
            FieldInfo browserInfo = typeof(WebBrowser).GetField(
                "_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (browserInfo == null)
            {
                return;
            }

            object comObj = browserInfo.GetValue(webBrowser);
            if (comObj == null)
            {
                return;
            }
            try
            {
                comObj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, comObj, new object[] {true});
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Shortcut that uses this instance's main window for resource lookup.
        /// </summary>
        public System.Windows.Media.Brush GetColorBrush(Rennetor.NData.NColor color)
        {
            return GetColorBrush(mainWindow, color);
        }

        /// <summary>
        /// Resolves an NColor. A Name is looked up as a resource, and FindResource throws when it
        /// is missing. A Type maps to a system colour brush, or null for types not handled.
        /// Otherwise a new SolidColorBrush is made from the ARGB components.
        /// </summary>
        public static System.Windows.Media.Brush GetColorBrush(MainWindow mainWindow, Rennetor.NData.NColor color)
        {
            if (color.Name != null)
            {
                return (Brush) mainWindow.MainView.FindResource(color.Name);
            }
            if (color.Type != null)
            {
                switch (color.SystemColorType())
                {
                    case NColor.SystemType.TEXT_FOREGROUND:
                        return SystemColors.ControlTextBrush;
                    case NColor.SystemType.TEXT_DISABLED_FOREGROUND:
                        {
                            return mainWindow.MainView.FindResource("TextDisabledForegroundColor") as Brush;
                        }
                    default:
                        return null;
                }
            }
            else
            {
                return new System.Windows.Media.SolidColorBrush(GetColor(color));
            }
        }

        /// <summary>
        /// Each component is cast to byte and is expected to lie between 0 and 255.
        /// </summary>
        public static System.Windows.Media.Color GetColor(Rennetor.NData.NColor color)
        {
            return System.Windows.Media.Color.FromArgb(
                (byte) color.Alpha,
                (byte) color.Red,
                (byte) color.Green,
                (byte) color.Blue
                );
        }

        /// <summary>
        /// Custom colour list shared by all colour pickers in the process, most recent colour
        /// first, holding at most MaxColors entries.
        /// </summary>
        private class CustomColorListHolder
        {
            public static CustomColorListHolder INSTANCE = new CustomColorListHolder();
            private const int MaxColors = 30;

            public ObservableCollection<ColorItem> ColorList = new ObservableCollection<ColorItem>();

            /// <summary>
            /// Removes entries of the same colour and every entry at index MaxColors - 1 or later,
            /// then inserts the item at the front, so the list ends with at most 30 entries.
            /// Example: adding a new colour to a full list of 30 drops the 30th entry and puts the
            /// new one first, and adding a colour that sits at index 5 moves it to the front.
            /// </summary>
            public void AddToColorList(ColorItem item)
            {
                int index = 0;
                while (index < ColorList.Count)
                {
                    ColorItem c = ColorList[index];
                    if (item.Color.Equals(c.Color) || index >= (MaxColors - 1))
                    {
                        ColorList.RemoveAt(index);
                    }
                    else
                    {
                        index++;
                    }
                }
                ColorList.Insert(0, item);
            }
        }

        ///////////////////////////////////////
        // Widget additional attribute helpers
        ///////////////////////////////////////

        // Enable this to debug grids and look at their size.

        public static bool ShowGridLines { get; set; }

        /// <summary>
        /// MakeGridPanel reads this to decide whether Auto columns join a shared size group.
        /// AddForm switches it for each section and sets it back to true afterwards.
        /// </summary>
        bool allowSharedGroupSize = true;

        /// <summary>
        /// Uses the widget's own tag and path tag and the default context menu handler.
        /// </summary>
        void addToGrid(Panel panel, FrameworkElement control, NWidget widget)
        {
            addToGrid(panel, control, widget, widget.Tag, widget.PathTag, null);
        }

        /// <summary>
        /// Variant for builders that add a wrapper under a suffixed tag such as _completion or
        /// _exprpopup, so the wrapper gets its own name and WidgetPath.
        /// </summary>
        void addToGrid(Panel panel, FrameworkElement control, NWidget widget, string tag, string pathTag)
        {
            addToGrid(panel, control, widget, tag, pathTag, null);
        }

        /// <summary>
        /// Variant for controls that bring their own context menu handler, as trees do.
        /// </summary>
        void addToGrid(Panel panel, FrameworkElement control, NWidget widget, ContextMenuHandler contextMenuHelper)
        {
            addToGrid(panel, control, widget, widget.Tag, widget.PathTag, contextMenuHelper);
        }

        /// <summary>
        /// The finishing step for built controls: tooltip, context menu, enabled and visible state,
        /// blocking method, style from StyleTag, colours and fonts, alignment from fill policy,
        /// key, mouse and focus listeners, name and WidgetPath tag, an optional selector check box,
        /// and finally position and insertion into panel. Handlers attached here use the tag
        /// parameters, while handlers attached by the builders read control.Tag, which this method
        /// sets.
        /// </summary>
        void addToGrid(Panel panel, FrameworkElement control, NWidget widget, string tag, string pathTag, ContextMenuHandler contextMenuHelper)
        {
            if (widget.ToolTip != null)
            {
                WidgetUpdateManager.UpdateToolTip(control, widget.ToolTip);
            }

            // Context menus are created only when listeners are on. The handler defaults to a
            // plain ContextMenuHandler for this control.
            if (widget.HasContextMenu && AddListeners)
            {
                WidgetUtil.AddContextMenu(control);
                if (contextMenuHelper == null)
                {
                    contextMenuHelper = new ContextMenuHandler(mainWindow, control);
                }
                control.ContextMenuOpening += new ContextMenuEventHandler(contextMenuHelper.WidgetContextMenuOpening);
            }

            if (!widget.IsEnabled)
            {
                control.IsEnabled = false;
                AttachedProperties.SetWidgetSetEnabledState(control, false);
            }

            if (!widget.IsVisible)
            {
                control.Visibility = Visibility.Collapsed;
            }

            AttachedProperties.SetWidgetBlockingMethod(control, WidgetUtil.GetWidgetBlockingMethod(widget));

            // A StyleTag whose resource is missing is ignored. For wrappers the style goes to the
            // inner element whose type it targets: the Grid or Canvas inside a ScrollViewer, or a
            // border panel's content, or the Grid or Canvas inside that content's ScrollViewer. A
            // ScrollViewer or border panel whose inner element matches no Grid or Canvas target
            // gets no style; any other control takes the style directly.
            if (control != null && widget.StyleTag != null) {
                Style style = (Style)mainWindow.MainView.TryFindResource(widget.StyleTag);
                if (style != null)
                {
                    if (control is ScrollViewer)
                    {
                        if (((ScrollViewer) control).Content is Grid && style.TargetType == typeof(Grid))
                        {
                            ((Grid) ((ScrollViewer) control).Content).Style = style;
                        }
                        else if (((ScrollViewer) control).Content is System.Windows.Controls.Canvas &&
                                 style.TargetType == typeof(System.Windows.Controls.Canvas))
                        {
                            ((System.Windows.Controls.Canvas) ((ScrollViewer) control).Content).Style = style;
                        }
                    }
                    else if (control is BorderPanel)
                    {
                        if (style.TargetType == typeof(Grid))
                        {
                            FrameworkElement elem = (FrameworkElement)((BorderPanel)control).PanelContent;
                            if (elem is ScrollViewer && ((ScrollViewer)elem).Content is Grid)
                            {
                                ((Grid)((ScrollViewer)elem).Content).Style = style;
                            }
                            else
                            {
                                elem.Style = style;
                            }
                        } else if (style.TargetType == typeof(System.Windows.Controls.Canvas))
                        {
                            FrameworkElement elem = (FrameworkElement)((BorderPanel)control).PanelContent;
                            if (elem is ScrollViewer && ((ScrollViewer)elem).Content is System.Windows.Controls.Canvas)
                            {
                                ((System.Windows.Controls.Canvas)((ScrollViewer)elem).Content).Style = style;
                            }
                            else
                            {
                                elem.Style = style;
                            }
                        }
                    }
                    else if (control is UntitledBorderPanel)
                    {
                        if (style.TargetType == typeof(Grid))
                        {
                            FrameworkElement elem = (FrameworkElement)((UntitledBorderPanel)control).PanelBorder.Child;
                            if (elem is ScrollViewer && ((ScrollViewer)elem).Content is Grid)
                            {
                                ((Grid)((ScrollViewer)elem).Content).Style = style;
                            }
                            else
                            {
                                elem.Style = style;
                            }
                        }
                        else if (style.TargetType == typeof(System.Windows.Controls.Canvas))
                        {
                            FrameworkElement elem = (FrameworkElement)((UntitledBorderPanel)control).PanelBorder.Child;
                            if (elem is ScrollViewer && ((ScrollViewer)elem).Content is System.Windows.Controls.Canvas)
                            {
                                ((System.Windows.Controls.Canvas)((ScrollViewer)elem).Content).Style = style;
                            }
                            else
                            {
                                elem.Style = style;
                            }
                        }
                    }
                    else
                    {
                        control.Style = style;
                    }
                }
            }

            // Tab controls skip appearance here; AddTabbedPane applies foreground and font to each
            // tab header instead.
            if (!(control is System.Windows.Controls.TabControl))
            {
                setAppearance(control, widget, true);
            }

            
            // Fill policy VERTICAL or BOTH stretches the control horizontally, and HORIZONTAL or
            // BOTH stretches it vertically. Otherwise the layout info's alignment is used, and an
            // alignment not listed keeps the control's default.
            if (NLayoutInfo.SizePolicy.VERTICAL == widget.LayoutInfo.FillPolicy() || 
                NLayoutInfo.SizePolicy.BOTH == widget.LayoutInfo.FillPolicy()) {
                control.HorizontalAlignment = HorizontalAlignment.Stretch;
            } else { // Alignment
                switch (widget.LayoutInfo.getHorizontalAlignment()) {
                    case NLayoutInfo.HorizontalAlignment.Left:
                        control.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case NLayoutInfo.HorizontalAlignment.Center:
                        control.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case NLayoutInfo.HorizontalAlignment.Right:
                        control.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                }
            }
            if (NLayoutInfo.SizePolicy.HORIZONTAL == widget.LayoutInfo.FillPolicy() || 
                NLayoutInfo.SizePolicy.BOTH == widget.LayoutInfo.FillPolicy()) {
                control.VerticalAlignment = VerticalAlignment.Stretch;
            } else { // Alignment
                switch (widget.LayoutInfo.getVerticalAlignment()) {
                    case NLayoutInfo.VerticalAlignment.Top:
                        control.VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case NLayoutInfo.VerticalAlignment.Center:
                        control.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    case NLayoutInfo.VerticalAlignment.Bottom:
                        control.VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                }
            }

            var textField = widget as NTextField;
            // Key listeners are attached when the widget lists keys or is a text field with a
            // trigger listener. For such text fields two fixed key codes are merged into the list,
            // and Union drops duplicates. The keys and consumed keys go to a KeyStrokeEventHandler
            // tagged with tag and viewTag.
            if (widget.Keys != null || textField != null && textField.HasTriggerListener)
            {
                if (AddListeners)
                {
                    var keys = widget.Keys ?? new int[] { };
                    if (textField != null && textField.HasTriggerListener)
                    {
                        keys = keys.Union(new int[] { 10, 162 }).ToArray();
                    }

                    KeyStrokeEventHandler keyHandler = new KeyStrokeEventHandler(
                        keys, widget.ConsumedKeys, tag, viewTag, mainWindow);
                    control.KeyDown += new System.Windows.Input.KeyEventHandler(keyHandler.HandleKeyDown);
                    control.KeyUp += new System.Windows.Input.KeyEventHandler(keyHandler.HandleKeyUp);
                }
            }

            // Each requested mouse event maps to one WPF event, and CLICKED is raised from
            // MouseUp. DOUBLECLICKED uses MultiTreeView's own DoubleClick event for trees and
            // MouseDoubleClick for other controls, and does nothing for elements that are not a
            // Control. An unknown name throws.
            if (widget.MouseEvents != null && AddListeners)
            {
                MouseEventHandler mouseHandler = new MouseEventHandler(tag, viewTag, mainWindow);
                foreach (string mouseEvent in widget.MouseEvents)
                {
                    switch (mouseEvent)
                    {
                        case "PRESSED":
                            control.MouseDown += new System.Windows.Input.MouseButtonEventHandler(mouseHandler.HandleMouseDown);
                            break;
                        case "RELEASED":
                            control.MouseUp += new System.Windows.Input.MouseButtonEventHandler(mouseHandler.HandleMouseUp);
                            break;
                        case "CLICKED":
                            control.MouseUp += new System.Windows.Input.MouseButtonEventHandler(mouseHandler.HandleMouseClick);
                            break;
                        case "DOUBLECLICKED":
                            Control tableControl = control as Control;
                            if (tableControl != null)
                            {
                                if (tableControl is MultiTreeView)
                                {
                                    (tableControl as MultiTreeView).DoubleClick += new System.Windows.RoutedEventHandler(mouseHandler.HandleMouseDoubleClick);
                                    break;
                                }
                                else
                                {
                                    tableControl.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(mouseHandler.HandleMouseDoubleClick);  
                                }  
                            }
                            break;
                        case "MOVED":
                            control.MouseMove += new System.Windows.Input.MouseEventHandler(mouseHandler.HandleMouseMove);
                            break;
                        case "WHEELMOVED":
                            control.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(mouseHandler.HandleMouseWheel);
                            break;
                        case "ENTER":
                            control.MouseEnter += new System.Windows.Input.MouseEventHandler(mouseHandler.HandleMouseEnter);
                            break;
                        case "EXIT":
                            control.MouseLeave += new System.Windows.Input.MouseEventHandler(mouseHandler.HandleMouseExit);
                            break;

                        default:
                            throw new Exception("Unknow mouse event type.");
                    }
                }
            }

            // Focus changes send a WidgetFocusCommand with the pathTag given here, so suffixed
            // wrappers report under their own path. GotFocus and LostFocus bubble, so focus moving
            // between children inside the control also sends these commands.
            if (widget.HasFocusListeners && AddListeners)
            {
                control.GotFocus += delegate (object s, RoutedEventArgs e) {
                    mainWindow.CommandManager.Run(new WidgetFocusCommand(mainWindow, pathTag,
                        viewTag, true));
                };
                control.LostFocus += delegate (object s, RoutedEventArgs e) {
                    mainWindow.CommandManager.Run(new WidgetFocusCommand(mainWindow, pathTag,
                            viewTag,
                            false));
                };
            }

            // Name and WidgetPath are set on the control itself even when the selector grid below
            // wraps it, so builders can read control.Tag after this call.
            control.Name = WidgetUtil.GetWidgetName(pathTag);
            control.Tag = new WidgetPath(viewTag, tag, pathTag);
            // ShowCheckSelect is a bit set. Bit 1 adds a selector check box in an Auto column to
            // the left of the control, and bit 2 makes it start checked, so 3 shows it checked, 1
            // unchecked and 2 not at all. The wrapper copies the control's visibility and
            // alignment and takes its place for positioning and insertion. The check box sends
            // CHECKBOX_SELECTOR for the original widget's path.
            if ((widget.ShowCheckSelect & 1) > 0) {
                Grid grid = new Grid();
                ColumnDefinition def = new ColumnDefinition();
                def.Width = new GridLength(1, GridUnitType.Auto);
                grid.ColumnDefinitions.Add(def);
                def = new ColumnDefinition();
                def.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(def);

                grid.Visibility = control.Visibility;
                grid.HorizontalAlignment = control.HorizontalAlignment;
                grid.VerticalAlignment = control.VerticalAlignment;

                CheckBox selectorCheckBox = new CheckBox();
                String selectorSuffix = "_extra_selector_check_box";
                selectorCheckBox.Name = WidgetUtil.GetWidgetName(pathTag + selectorSuffix);
                selectorCheckBox.Tag = new WidgetPath(viewTag, tag + selectorSuffix, pathTag + selectorSuffix);
                selectorCheckBox.IsChecked = ((widget.ShowCheckSelect & 2) > 0);
                selectorCheckBox.VerticalAlignment = VerticalAlignment.Center;

                Style style = (Style)mainWindow.MainView.TryFindResource("SelectorCheckBoxStyle");
                selectorCheckBox.Style = style;

                if (AddListeners)
                {
                    WidgetPath origPath = new WidgetPath(viewTag, widget.Tag, widget.PathTag);
                    selectorCheckBox.Click += delegate(object s, RoutedEventArgs e)
                    {
                        mainWindow.CommandManager.Run(new WidgetChangeCommand(mainWindow, origPath.PathTag,
                            origPath.ViewTag, WidgetChangeCommand.ChangeWidgetType.CHECKBOX_SELECTOR,
                            selectorCheckBox.IsChecked.ToString()));
                    };
                }

                Grid.SetRow(selectorCheckBox, 0);
                Grid.SetColumn(selectorCheckBox, 0);
                Grid.SetRowSpan(selectorCheckBox, 1);
                Grid.SetColumnSpan(selectorCheckBox, 1);
                grid.Children.Add(selectorCheckBox);
                Grid.SetRow(control, 0);
                Grid.SetColumn(control, 1);
                Grid.SetRowSpan(control, 1);
                Grid.SetColumnSpan(control, 1);
                grid.Children.Add(control);
                control = grid;
            }

            // Canvases place elements by fixed coordinates and z-index. Any other panel gets Grid
            // attached properties, which only a Grid acts on.
            if (panel is Canvas)
            {
                positionToPanel(panel as Canvas, control, widget);
            }
            else {
                positionToPanel(panel as Grid, control, widget);
            }
            panel.Children.Add(control);
        }

        /// <summary>
        /// Applies foreground, then optionally a background colour or background image, then the
        /// font. Foreground and font handle Control and TextBlock only, while a background colour
        /// also handles Panel. For containers with a background image the brush goes to the
        /// innermost panel or control, looking through border panels and a ScrollViewer, with the
        /// background colour passed along.
        /// </summary>
        void setAppearance(FrameworkElement control, NWidget widget, bool applyBackground)
        {
            if (widget.Foreground != null)
            {
                Control tableControl = control as Control;
                if (tableControl != null)
                {
                    tableControl.Foreground = GetColorBrush(widget.Foreground);
                }
                else if (control is TextBlock)
                {
                    (control as TextBlock).Foreground = GetColorBrush(widget.Foreground);
                }
            }
            if (applyBackground)
            {
                if (widget is NAbstractContainer && ((NAbstractContainer) widget).BgImage != null)
                {
                    FrameworkElement target = control;
                    if (target is BorderPanel)
                    {
                        target = (FrameworkElement) ((BorderPanel) control).PanelContent;
                    }
                    else if (target is UntitledBorderPanel)
                    {
                        target = (FrameworkElement) ((UntitledBorderPanel)control).PanelBorder.Child;
                    }
                    if (target is ScrollViewer)
                    {
                        target = (((ScrollViewer) target).Content as FrameworkElement);
                    }
                    if (target is Panel)
                    {
                        WidgetUtil.ApplyBgImageBrush((Panel) target, ((NAbstractContainer) widget).BgImage,
                            widget.Background != null ? GetColorBrush(widget.Background) : null,
                            ((NAbstractContainer) widget).GetBgImgHorizontalMode(),
                            ((NAbstractContainer) widget).GetBgImgVerticalMode());
                    }
                    else if (target is Control)
                    {
                        WidgetUtil.ApplyBgImageBrush(((Control) target), ((NAbstractContainer) widget).BgImage,
                            widget.Background != null ? GetColorBrush(widget.Background) : null,
                            ((NAbstractContainer) widget).GetBgImgHorizontalMode(),
                            ((NAbstractContainer) widget).GetBgImgVerticalMode());
                    }
                }
                else if (widget.Background != null)
                {
                    Control tableControl = control as Control;
                    if (tableControl != null)
                    {
                        tableControl.Background = GetColorBrush(widget.Background);
                    }
                    else if (control is TextBlock)
                    {
                        (control as TextBlock).Background = GetColorBrush(widget.Background);
                    }
                    else if (control is Panel)
                    {
                        (control as Panel).Background = GetColorBrush(widget.Background);
                    }
                }
            }

            // "systemfont" keeps the inherited family and a non-positive size keeps the inherited
            // size, while weight and style are always set from the font. Decorations are not
            // applied here.
            if (widget.Font != null)
            {
                Control tableControl = control as Control;
                if (tableControl != null)
                {
                    CsFont csfont = new CsFont(widget.Font);
                    if (!"systemfont".Equals(widget.Font.Name))
                    {
                        tableControl.FontFamily = csfont.GetFontFamily();
                    }
                    if (widget.Font.Size > 0)
                    {
                        tableControl.FontSize = csfont.Size;
                    }

                    tableControl.FontWeight = csfont.getFontWeight();
                    tableControl.FontStyle = csfont.getFontStyle();
                }
                else if (control is TextBlock)
                {
                    TextBlock label = (control as TextBlock);
                    CsFont csfont = new CsFont(widget.Font);
                    if (!"systemfont".Equals(widget.Font.Name))
                    {
                        label.FontFamily = csfont.GetFontFamily();
                    }
                    if (widget.Font.Size > 0)
                    {
                        label.FontSize = csfont.Size;
                    }
                    label.FontWeight = csfont.getFontWeight();
                    label.FontStyle = csfont.getFontStyle();
                }
            }
        }

        /// <summary>
        /// Places the control on a canvas at FixedLayoutInfo X and Y, with ZIndex setting which
        /// overlapping element is drawn on top.
        /// </summary>
        void positionToPanel(Canvas panel, FrameworkElement control, NWidget widget)
        {
            NFixedLayoutInfo info = widget.FixedLayoutInfo;
            Canvas.SetLeft(control, info.X);
            Canvas.SetTop(control, info.Y);
            Panel.SetZIndex(control, info.ZIndex);
        }

        /// <summary>
        /// Row, column and spans come from LayoutInfo. WPF rejects spans below 1, so the model must
        /// supply spans of at least 1.
        /// </summary>
        void positionToPanel(Grid panel, FrameworkElement control, NWidget widget)
        {
            Grid.SetRow(control, widget.LayoutInfo.Row);
            Grid.SetColumn(control, widget.LayoutInfo.Column);
            Grid.SetRowSpan(control, widget.LayoutInfo.RowSpan);
            Grid.SetColumnSpan(control, widget.LayoutInfo.ColumnSpan);
        }
    }
}
