/*
 * Hosts the form designer surface. It keeps a set of selected controls and lets the user drag,
 * resize, box-select and snap them on a canvas inside LayoutPanel. A dashed hint canvas behind
 * them shows the form's runtime size. Mouse handlers change positions and the selection, snapping
 * aligns moved edges with unselected controls and the sketch grid, and each finished gesture is
 * sent on as bridge commands through MainWindow.CommandManager. Calls rely on shared state: the
 * start positions captured when a control is selected, startPos captured on mouse down, and the
 * snap grids rebuilt from the unselected controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using Rennetor.Command;
using Rennetor.NData;
using IxteTia.ControlsImpl;
using IxteTia.FormEditor;
using IxteTia.Bridge;
using IxteTia.Controls;
using System.Windows.Shapes;
using Binding = System.Windows.Data.Binding;

namespace IxteTia
{
	/// <summary>
	/// Interaction logic for FormEditorPanel.xaml
	/// </summary>
	public partial class FormEditorPanel : ScrollViewer, IMarginPanel
	{
		/// <summary>
		/// Each entry keeps the control, its widget, and its position and size at the moment it was
		/// selected; drags and resizes are computed from those start values, not from the live
		/// layout.
		/// </summary>
		private HashSet<SelectedControl> selectedControls = new HashSet<SelectedControl>();
		/// <summary>
		/// Largest distance, in device-independent pixels, at which a moved or resized edge is
		/// pulled onto a snap position; GetXSnap and GetYSnap also use it as a sentinel to detect
		/// "no snap found".
		/// </summary>
		private const int snapTolerance = 6;
		/// <summary>
		/// Vertical gap used to offer a snap one row below the lowest control or one row above the
		/// topmost one.
		/// </summary>
		private const int rowSpacing = 10;
		/// <summary>
		/// Milliseconds between the mouse-down on a widget and the first move that actually drags
		/// it, measured against Environment.TickCount.
		/// </summary>
		private const int dragDelay = 100;
		private int hMarg = 0;
		private int vMarg = 0;
		private double runtimeFormHeight = 0;
		private double runtimeFormWidth = 0;
		/// <summary>
		/// Handler currently attached to formSizeCanvas.SizeChanged; kept so it can be detached
		/// when the action is replaced or the canvas is rebuilt.
		/// </summary>
		private SizeChangedEventHandler bgResizeHandler;
		/// <summary>
		/// Environment.TickCount taken at the last left mouse-down that started a drag.
		/// </summary>
		private int widgetClickTime;

		private AdornerLayer adornerLayer;
		private SnapAdorner snapAdorner;
		private SelectBoxAdorner selectBoxAdorner;
		private SketchRulerAdorner rulerAdorner;
		private MarginAdorner horizontalMarginAdorner;
		private MarginAdorner verticalMarginAdorner;

		/// <summary>
		/// Mouse position in LayoutPanel coordinates at the last press, used both as the drag
		/// origin and as the corner of a selection box.
		/// </summary>
		private Point startPos;
		/// <summary>
		/// Sent to the view model as the focused widget; cleared after a box selection.
		/// </summary>
		private FrameworkElement lastClickedControl = null;
		/// <summary>
		/// Edge and center positions of every unselected control, rebuilt by UpdateSnapGrid and
		/// searched by GetXSnap / GetYSnap.
		/// </summary>
		private List<SnapPosition> xSnapGrid = new List<SnapPosition>();
		private List<SnapPosition> ySnapGrid = new List<SnapPosition>();
		/// <summary>
		/// Smallest and largest top coordinate among unselected controls, used to decide when the
		/// row-spacing snaps apply.
		/// </summary>
		private double yMin, yMax;

		/// <summary>
		/// Attached property linking each control on the canvas to its FormEditorWidget, so mouse
		/// handlers can reach the widget from the sender.
		/// </summary>
		public static readonly DependencyProperty EditorWidgetProperty =
			DependencyProperty.RegisterAttached("EditorWidget",
				typeof(FormEditorWidget), typeof(FormEditorPanel));

		/// <summary>
		/// Get FormEditorWidget from attached property
		/// </summary>
		/// <param name="uiElement"></param>
		/// <returns></returns>
		public static FormEditorWidget GetEditorWidget(UIElement uiElement)
		{
			return (FormEditorWidget)uiElement.GetValue(EditorWidgetProperty);
		}

		/// <summary>
		/// Set FormEditorWidget to attached property
		/// </summary>
		/// <param name="uiElement"></param>
		/// <param name="value"></param>
		public static void SetEditorWidget(UIElement uiElement, FormEditorWidget value)
		{
			uiElement.SetValue(EditorWidgetProperty, value);
		}

		/// <summary>
		/// Gets or sets the EditorManager belonging to this panel
		/// </summary>
		public FormEditorManager EditorManager { get; set; }

		/// <summary>
		/// Left and right margin of the form; controls cannot be placed closer than 20 + this value
		/// to the left edge of LayoutPanel.
		/// </summary>
		public int HorizontalMargin
		{
			get { return hMarg; }
			set
			{
				hMarg = value;
				if (horizontalMarginAdorner != null)
				{
					// Repaint the margin adorner so its guide follows the new value.
					horizontalMarginAdorner.InvalidateVisual();
				}
			}
		}
		/// <summary>
		/// Top and bottom margin of the form, used in the same way as HorizontalMargin on the
		/// vertical axis.
		/// </summary>
		public int VerticalMargin
		{
			get { return vMarg; }
			set
			{
				vMarg = value;
				if (verticalMarginAdorner != null)
				{
					verticalMarginAdorner.InvalidateVisual();
				}
			}
		}

		/// <summary>
		/// Width of the runtime form hint; the setter keeps formSizeCanvas in step when it exists.
		/// </summary>
		public double RuntimeFormWidth
		{
			get => runtimeFormWidth;
			set
			{
				runtimeFormWidth = value;
				if (formSizeCanvas != null)
				{
					formSizeCanvas.Width = runtimeFormWidth;
				}
			}
		}

		public double RuntimeFormHeight
		{
			get => runtimeFormHeight;
			set
			{
				runtimeFormHeight = value;
				if (formSizeCanvas != null)
				{
					formSizeCanvas.Height = runtimeFormHeight;
				}
			}
		}

		/// <summary>
		/// When true, UpdateRuntimeFormSize and the margin changes leave RuntimeFormWidth and
		/// RuntimeFormHeight untouched.
		/// </summary>
		public bool IsRuntimeFormSizeManual { get; set; }

		public SketchGridManager SketchGridManager { get; private set; }

		public bool IsDragging { get; set; }

		public MainWindow MainWindow { get; private set;}

		public string ViewID { get; private set; }

		public DragScrollSupport DragScroll { get; set; }

		private Canvas formPanel;
		private Canvas formSizeCanvas; // Runtime size indicator

		private Brush mainFormBg;
		/// <summary>
		/// Background shown inside the runtime size hint; it is stored so addFormSizeHintsCanvas
		/// can reapply it to a rebuilt canvas.
		/// </summary>
		public Brush MainFormBg
		{
			get
			{
				return mainFormBg;
			}
			set
			{
				if (formSizeCanvas != null)
				{
					if (value != null)
					{
                        formSizeCanvas.Background = value;
                    }
					else
					{
						// A null brush removes the local value instead of setting a null
						// background.
						formSizeCanvas.ClearValue(BackgroundProperty);
					}
				}
				mainFormBg = value;
			}
		}

		/// <summary>
		/// Wires up size, visibility and load handlers; InitializeComponent must run first because
		/// LayoutPanel comes from the XAML.
		/// </summary>
		public FormEditorPanel(MainWindow mainWindow, string viewID)
		{
			this.MainWindow = mainWindow;
			this.ViewID = viewID;
			this.IsDragging = false;
			this.InitializeComponent();

			// Drag-scroll helper that scrolls this viewer while the mouse drags near its edges.
			this.DragScroll = new DragScrollSupport(this, 20);

			Loaded += BuilderPanel_Loaded;
			this.SizeChanged += FormEditorPanel_SizeChanged;
			this.LayoutPanel.IsVisibleChanged += LayoutPanel_IsVisibleChanged;

			this.SketchGridManager = new SketchGridManager(this);
			// Keeps the sketch grid aligned whenever the layout canvas changes size.
			this.LayoutPanel.SizeChanged += (e, s) => SketchGridManager.UpdateGridSizeAndPosition();

			// An empty menu; it is filled on demand in LayoutPanel_ContextMenuOpening.
			this.LayoutPanel.ContextMenu = new ContextMenu();
		}

		/// <summary>
		/// Installs a callback that receives the hint canvas's actual width and height. It is
		/// called once right away if the canvas exists, and again on each resize. Passing null
		/// removes it. The stored handler reads the formSizeCanvas field when it fires, so it keeps
		/// working after the canvas is replaced.
		/// </summary>
		public void SetBgBrushResizeAction(Action<double, double> resizeAction)
		{
			SizeChangedEventHandler oldHandler = bgResizeHandler;

			if (resizeAction != null)
			{
				if (formSizeCanvas != null)
				{
					resizeAction(formSizeCanvas.ActualWidth, formSizeCanvas.ActualHeight);
				}
				bgResizeHandler = (s, e) => resizeAction(formSizeCanvas.ActualWidth, formSizeCanvas.ActualHeight);
			}
			else
			{
				bgResizeHandler = null;
			}

			// Swap handlers on the current canvas; if there is none yet, addFormSizeHintsCanvas
			// attaches bgResizeHandler later.
			if (formSizeCanvas != null)
			{
				if (oldHandler != null)
				{
					formSizeCanvas.SizeChanged -= oldHandler;
				}
				if (bgResizeHandler != null)
				{
					formSizeCanvas.SizeChanged += bgResizeHandler;
				}
			}
		}

		/// <summary>
		/// Event handler for BuilderPanel size changed event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void FormEditorPanel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// LayoutPanel only grows here, never shrinks, so content larger than the viewport
			// keeps its scroll extent.
			double width = e.NewSize.Width;
			double height = e.NewSize.Height;
			if (this.LayoutPanel.Width < width)
			{
				this.LayoutPanel.Width = width;
			}
			if (this.LayoutPanel.Height < height)
			{
				this.LayoutPanel.Height = height;
			}
		}
		/// <summary>
		/// Sets LayoutPanel to the smallest size that covers the viewport and every child's far
		/// edge plus the margin and a 20-pixel border. For example, a child at left 300 with width
		/// 200 and margin 10 needs width 300 + 200 + 10 + 20 = 530.
		/// </summary>
		public void ResetCanvasSize()
		{
			double width = this.ViewportWidth;
			double height = this.ViewportHeight;
			foreach (FrameworkElement child in formPanel.Children)
			{
				// Math.Max guards against negative actual sizes before layout has run.
				var x = Canvas.GetLeft(child) + Math.Max(0, child.ActualWidth) + HorizontalMargin + 20;
				var y = Canvas.GetTop(child) + Math.Max(0, child.ActualHeight) + VerticalMargin + 20;
				height = Math.Max(height, y);
				width = Math.Max(width, x);
			}

			this.LayoutPanel.Width = width;
			this.LayoutPanel.Height = height;
		}

		private void BuilderPanel_Loaded(object sender, RoutedEventArgs e)
		{
			// add adorners (when BuilderPanel is loaded)
			// so they are actually added just one time

			this.addAdorners();
		}

		/// <summary>
		/// Adorner layers can be missing while the panel is hidden, so adorners are retried and the
		/// canvas is resized each time it becomes visible.
		/// </summary>
		private void LayoutPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.LayoutPanel.IsVisible)
			{
				this.addAdorners();
				this.ResetCanvasSize();
			}
		}

		/// <summary>
		/// Can run many times; the snapAdorner null check makes sure the adorners are added to the
		/// layer only once, while the sketch grid is re-initialized on each call.
		/// </summary>
		private void addAdorners()
		{
			// add adorners

			this.adornerLayer = AdornerLayer.GetAdornerLayer(this.LayoutPanel);
			this.SketchGridManager.Initialize();
			// GetAdornerLayer can return null before the panel is in a visual tree; in that case
			// nothing is added and a later call tries again.
			if (this.adornerLayer != null && this.snapAdorner == null)
			{
				this.snapAdorner = new SnapAdorner(this.LayoutPanel);
				this.adornerLayer.Add(this.snapAdorner);

				this.selectBoxAdorner = new SelectBoxAdorner(this.LayoutPanel);
				this.adornerLayer.Add(this.selectBoxAdorner);

				this.rulerAdorner = this.SketchGridManager.SketchRulerAdorner;
				this.adornerLayer.Add(this.rulerAdorner);

				this.horizontalMarginAdorner = new SketchMarginAdorner(this.LayoutPanel, this, true);
				this.adornerLayer.Add(this.horizontalMarginAdorner);

				this.verticalMarginAdorner = new SketchMarginAdorner(this.LayoutPanel, this, false);
				this.adornerLayer.Add(this.verticalMarginAdorner);
			}
		}

		/// <summary>
		/// Rebuilds the dashed rectangle that marks the runtime form size and places it behind all
		/// controls at offset (20, 20). This is the same 20-pixel inset that the position clamps
		/// and size calculations subtract.
		/// </summary>
		private void addFormSizeHintsCanvas()
		{
			// Detach the resize callback from the old canvas so it does not keep firing.
			if (formSizeCanvas != null)
			{
				if (bgResizeHandler != null)
				{
					formSizeCanvas.SizeChanged -= bgResizeHandler;
				}
				LayoutPanel.Children.Remove(formSizeCanvas);
			}

			formSizeCanvas = new Canvas();

			if (bgResizeHandler != null)
			{
				formSizeCanvas.SizeChanged += bgResizeHandler;
			}
			// Recompute the size before applying it, because the canvas is created empty.
			UpdateRuntimeFormSize();
			// Clamped at zero because Canvas.Width rejects negative values.
			formSizeCanvas.Width = Math.Max(0, RuntimeFormWidth);
			formSizeCanvas.Height = Math.Max(0, RuntimeFormHeight);
			var border = new Border();
			var brush = new VisualBrush();
			// A dashed gray rectangle is rendered through a VisualBrush and used as the border
			// brush, which gives the border dashed lines. Width and height are bound to the
			// border's actual size so the dashes stretch with it.
			var rect = new Rectangle();
			rect.StrokeThickness = 1;
			rect.Stroke = Brushes.Gray;
			rect.StrokeDashArray = new DoubleCollection { 5 };
			rect.StrokeDashCap = PenLineCap.Flat;
			{
				var binding = new Binding("ActualWidth");
				binding.Source = border;
				rect.SetBinding(WidthProperty, binding);
			}
			{
				var binding = new Binding("ActualHeight");
				binding.Source = border;
				rect.SetBinding(HeightProperty, binding);
			}
			brush.Visual = rect;
			border.BorderBrush = brush;
			// Only the right and bottom edges are drawn; they mark where the runtime form ends.
			border.BorderThickness = new Thickness(0, 0, 1, 1);
			border.Child = formSizeCanvas;
			LayoutPanel.Children.Add(border);
			// A very low Z-index keeps the hint under the form canvas and its controls.
			Panel.SetZIndex(border, -2000);
			Canvas.SetLeft(border, 20);
			Canvas.SetTop(border, 20);

			formSizeCanvas.Background = mainFormBg;
		}

		/// <summary>
		/// Change the current LayoutPanel to the specified canvas
		/// </summary>
		/// <param name="canvas">The canvas to become the new LayoutCanvas</param>
		public void ChangeLayoutPanel(Canvas canvas)
		{
			// Reassigning the same canvas is a no-op, so the current selection and hint canvas are
			// kept.
			if (formPanel == canvas)
			{
				return;
			}

			// Selection highlights belong to the old canvas's controls, so they are cleared before
			// the children are swapped.
			ClearSelected();
			LayoutPanel.Children.Clear();
			LayoutPanel.Children.Add(canvas);
			formPanel = canvas;
			addFormSizeHintsCanvas();

			SketchGridManager.UpdateGridSizeAndPosition();
		}

		/// <summary>
		/// Derives the runtime form size from the farthest right and bottom edges of the children,
		/// with the margin added on both sides. Example: margin 10, one child at left 30 with width
		/// 100; the edge is 130, so the width is 130 - 20 + 10 = 120, which is left margin + 100 +
		/// right margin. With no children the result is twice the margin.
		/// </summary>
		public void UpdateRuntimeFormSize()
		{
			if (!IsRuntimeFormSizeManual)
			{
				// The starting edge is the inner edge of the left margin, so an empty canvas still
				// yields the margin size.
				double maxWidthEdge = 20 + HorizontalMargin;
				double maxHeightEdge = VerticalMargin + 20;
				if (formPanel != null)
				{
					foreach (var child in formPanel.Children.OfType<FrameworkElement>())
					{
						var w = child.ActualWidth;
						var h = child.ActualHeight;
						var x = Canvas.GetLeft(child);
						var y = Canvas.GetTop(child);

						if (w + x > maxWidthEdge)
						{
							maxWidthEdge = w + x;
						}
						if (h + y > maxHeightEdge)
						{
							maxHeightEdge = h + y;
						}
					}
				}

				RuntimeFormWidth = maxWidthEdge - 20 + HorizontalMargin;
				RuntimeFormHeight = maxHeightEdge + VerticalMargin - 20;
			}
		}

		/// <summary>
		/// Add a new control to the layout panel with the corresponding view model.
		/// </summary>
		/// <param name="control">The control to add</param>
		/// <param name="xPos">The x position to add the control at</param>
		/// <param name="yPos">The y position to add the control at</param>
		/// <param name="updateViewModel">True if the view model should be updated</param>
		/// <param name="loadedHandler">The EventHandler for the Control's Loaded event</param>
		public void AddControl(FrameworkElement control, double xPos, double yPos, bool updateViewModel, RoutedEventHandler loadedHandler)
		{
			// Preview handlers run before the control's own handlers, so the editor can take over
			// clicks on interactive controls.
			control.PreviewMouseLeftButtonDown += Control_PreviewMouseLeftButtonDown;
			control.PreviewMouseRightButtonDown += control_PreviewMouseRightButtonDown;
			Canvas.SetLeft(control, xPos);
			Canvas.SetTop(control, yPos);

			formPanel.Children.Add(control);
			// An unset Width or Height is NaN, which fails the > 0 test, so 100 is used as an
			// estimated size until layout has run.
			double controlWidth = control.Width > 0 ? control.Width : 100;
			double controlHeight = control.Height > 0 ? control.Height : 100;
			if (this.LayoutPanel.Width < xPos + controlWidth)
			{
				this.LayoutPanel.Width = xPos + controlWidth;
			}
			if (this.LayoutPanel.Height < yPos + controlHeight)
			{
				this.LayoutPanel.Height = yPos + controlHeight;
			}

			// The view model is updated only after the control is loaded, when its actual size is
			// known for snapping and z-ordering.
			if (updateViewModel)
			{
				control.Loaded += control_Loaded;
			}
			if (loadedHandler != null)
			{
				control.Loaded += loadedHandler;

			}
			// One-shot handler: ActualWidth and ActualHeight are zero before the first layout, so
			// the form size is recomputed on Loaded and the handler then removes itself.
			RoutedEventHandler formSizeUpd = null;
			formSizeUpd = (s, e) =>
			{
				UpdateRuntimeFormSize();
				control.Loaded -= formSizeUpd;
			};
			control.Loaded += formSizeUpd;
		}

		/// <summary>
		/// Runs once per added control; it unsubscribes itself and then refreshes snap positions,
		/// stacking order and the view model without adding to the undo stack.
		/// </summary>
		private void control_Loaded(object sender, RoutedEventArgs e)
		{
			((FrameworkElement)sender).Loaded -= control_Loaded;
			this.UpdateSnapGrid();
			this.UpdateZOrdering();
			this.UpdateViewModel(false, false, false, false);
		}

		/// <summary>
		/// Remove a control from the layout panel
		/// </summary>
		/// <param name="control">The control to remove</param>
		public void RemoveControl(FrameworkElement control)
		{
			formPanel.Children.Remove(control);
			// Removing inside the foreach is safe only because the loop breaks right after.
			foreach (var selected in selectedControls)
			{
				if (selected.Control == control)
				{
					selectedControls.Remove(selected);
					break;
				}
			}

			UpdateRuntimeFormSize();
		}

		/// <summary>
		/// Event handler for when a control is left clicked
		/// </summary>
		/// <param name="sender">The control that triggered the event</param>
		/// <param name="e">The event args</param>
		public void Control_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!IsVisible)
			{
				return;
			}

			var form = EditorManager.FormWidget;
			// Without a form, the click is swallowed so the control does nothing.
			if (form == null)
			{
				e.Handled = true;
				return;
			}

			if (sender is FrameworkElement)
			{
				MainWindow.TriggerFocusLost();

			e.Handled = true;
				var control = (FrameworkElement)sender;
				bool alt = (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt));
				// Alt-click never starts a drag.
				IsDragging = !alt;
				if (IsDragging == true)
				{
					// Keyboard shortcuts stay off while dragging; they are turned back on in
					// LayoutPanel_PreviewMouseLeftButtonUp.
					this.MainWindow.BlockKeyboardShortcuts = true;
					widgetClickTime = Environment.TickCount;
					startPos = e.GetPosition(LayoutPanel);
					// Clears any snap lines left over from an earlier drag.
					UpdateSnapLines(new SnapInfo(), new SnapInfo());
				}

				bool ctrl = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
				bool toggle = (ctrl && !alt);

				var wasSelected = this.IsSelected(control);
				// Clicking a control that is already selected keeps the other selected controls.
				bool clear = !toggle && !wasSelected;
				this.SelectControl(control, clear, toggle);
				if (IsDragging)
				{
					// Every selected control captures the mouse and is dimmed, so moves and the
					// button release are still seen when the pointer leaves it.
					foreach (SelectedControl c in this.selectedControls)
					{
						c.Control.Opacity = .7;
						c.Control.CaptureMouse();
					}
					DragScroll.Start(dragDelay);
				}

				lastClickedControl = control;
				UpdateViewModel();
                var editorWidget = GetEditorWidget(control);

                // A double-click or any Alt-click runs the double-click command with the modifier
                // state; any other click records the selection change, but only when the click
                // actually changed this control's selected state.
                if (e.ClickCount == 2 || alt || alt && ctrl)
                {
                    if (editorWidget != null)
                    {
                        this.MainWindow.CommandManager.Run(new FormEditorDoubleClickCommand(this.MainWindow, editorWidget.EntityPath, alt, ctrl));
                    }
                }
                else
                {
                    var currSelected = this.IsSelected(control);
                    if (wasSelected != currSelected && editorWidget != null)
                    {
                        this.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.MainWindow, editorWidget, currSelected, clear, FormEditorSketchRecordCommand.Type.SELECT));
                    }
                }

                var mainWindowView = (DesktopView)MainWindow.MainView.GetView(ViewID);
                // Activates the view without focusing a child element.
                mainWindowView.Activate(null); // don't focus anything
				return;
			}

			ClearSelected();
		}

		/// <summary>
		/// Right-click selects the control alone unless it is already selected, so a context menu
		/// acts on the current group. A selection is recorded only when this click newly selected
		/// the control.
		/// </summary>
		private void control_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!IsVisible)
			{
				return;
			}

			if (sender is FrameworkElement)
			{
				MainWindow.TriggerFocusLost();
				e.Handled = true;
				var control = (FrameworkElement)sender;
				var wasSelected = this.IsSelected(control);
				if (!wasSelected)
				{
					this.SelectControl(control, true, false);
				}
				
				lastClickedControl = control;
				UpdateViewModel();

				var editorWidget = GetEditorWidget(control);
				var currSelected = this.IsSelected(control);
				if (!wasSelected && currSelected && editorWidget != null)
				{
					this.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.MainWindow, editorWidget, currSelected, !wasSelected, FormEditorSketchRecordCommand.Type.SELECT));
				}
				
				var mainWindowView = (DesktopView)MainWindow.MainView.GetView(ViewID);
				mainWindowView.Activate(null); // don't focus anything
                return;
			}

			ClearSelected();
		}
		
		/// <summary>
		/// Starts a rubber-band selection on empty canvas space; the box is finished in
		/// LayoutPanel_MouseLeftButtonUp.
		/// </summary>
		private void LayoutPanel_MouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			var form = EditorManager.FormWidget;
			if (form == null)
			{
				e.Handled = true;
				return;
			}

			MainWindow.TriggerFocusLost();

			// Capturing the mouse keeps move and button-up events coming when the pointer leaves
			// the panel during the box drag.
			LayoutPanel.CaptureMouse();
			startPos = e.GetPosition(LayoutPanel);
			selectBoxAdorner.SetActive(true);
			selectBoxAdorner.SetStartPoint(e.GetPosition(LayoutPanel));
            DragScroll.Start(100);
		}

		/// <summary>
		/// Preview phase: ends a widget drag before the bubbling handlers see the release, and
		/// marks the release handled so the box-selection logic does not also run.
		/// </summary>
		private void LayoutPanel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var form = EditorManager.FormWidget;
			if (form == null)
			{
				e.Handled = true;
				return;
			}

			// allow keyboard shortcuts to work once again
			this.MainWindow.BlockKeyboardShortcuts = false;
			if (IsDragging)
			{
				EndDragging();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Capture and drag scrolling are released before the early returns so they never stay
		/// active.
		/// </summary>
		private void LayoutPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			LayoutPanel.ReleaseMouseCapture();
            DragScroll.Stop();

            var form = EditorManager.FormWidget;
			if (form == null || !selectBoxAdorner.IsActive)
			{
				e.Handled = true;
				return;
			}

			if (!IsVisible)
			{
				return;
			}

			var pos = e.GetPosition(LayoutPanel);
			// An unchanged position counts as a plain click on empty space and clears the
			// selection; otherwise the two corners are normalized so a box dragged up or left
			// works too.
			if (pos.X == startPos.X && pos.Y == startPos.Y)
			{
				ClearSelected();
			}
			else
			{
				lastClickedControl = null;
				SelectControlsInBox(Math.Min(startPos.X, pos.X), Math.Min(startPos.Y, pos.Y),
					Math.Max(startPos.X, pos.X), Math.Max(startPos.Y, pos.Y));
			}
			selectBoxAdorner.SetActive(false);
			selectBoxAdorner.InvalidateVisual();

			UpdateViewModel();
		}
		private void LayoutPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// to avoid right clicking when the mouse is over the panel when a new tab is created
			if (!this.IsVisible)
			{
				return;
			}
			
			ClearSelected();
			UpdateViewModel();
		}

		/// <summary>
		/// Moves happen only after the button has been held for dragDelay milliseconds, so a quick
		/// click does not nudge a control.
		/// </summary>
		private void LayoutPanel_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (IsDragging)
			{
				// handle mouse up outside of app
				if (Mouse.LeftButton == MouseButtonState.Pressed)
				{
					if (Environment.TickCount - widgetClickTime > dragDelay)
					{
						MoveControl(sender, e);
					}
				}
				else
				{
					EndDragging();
				}
			}
		}

		/// <summary>
		/// Also runs while no box is active; the adorner's own state decides whether anything is
		/// drawn.
		/// </summary>
		private void LayoutPanel_MouseMove(object sender, MouseEventArgs e)
		{
			selectBoxAdorner.SetCurrPoint(e.GetPosition(LayoutPanel));
			selectBoxAdorner.InvalidateVisual();

            DragScroll.ScrollOnMouseDrag(e);
		}

		/// <summary>
		/// Drags the whole selection. Snapping is computed for the first selected control only, and
		/// the same delta is applied to every other one. The delta is then reduced so that no
		/// control goes left of or above 20 + margin.
		/// </summary>
		private void MoveControl(object sender, MouseEventArgs e)
		{
			if (IsDragging)
			{
				e.Handled = true;
				if (selectedControls == null || selectedControls.Count == 0)
				{
					IsDragging = false;
					return;
				}
				var first = selectedControls.First();
				Point pos = e.GetPosition(LayoutPanel);
				// Position the first control would have without snapping: its start position plus
				// the mouse movement since the press.
				double newX = first.StartX + pos.X - startPos.X;
				double newY = first.StartY + pos.Y - startPos.Y;

				SnapInfo xSnap = GetCorrXSnap(newX, first.Control, SnapType.MOVE);
				SnapInfo ySnap = GetCorrYSnap(newY, first.Control, SnapType.MOVE);
				newX = xSnap.Coord;
				newY = ySnap.Coord;

				double deltaX = newX - first.StartX;
				double deltaY = newY - first.StartY;
				bool atLeftEdge = false, atTopEdge = false;
				// Example: margin 10 and a control with StartX 35; a deltaX of -20 would put it at
				// 15, so deltaX becomes 30 - 35 = -5 and the snap line for that axis is hidden.
				foreach (SelectedControl c in selectedControls)
				{
					if (c.StartX + deltaX <= 20 + HorizontalMargin)
					{
						atLeftEdge = true;
						deltaX = 20 + HorizontalMargin - c.StartX;
					}
					if (c.StartY + deltaY <= 20 + VerticalMargin)
					{
						atTopEdge = true;
						deltaY = 20 + VerticalMargin - c.StartY;
					}
				}
				// Snap lines are shown only once the mouse has moved more than 2 pixels, so a
				// simple click does not flash them.
				if (Math.Abs(pos.X - startPos.X) > 2 || Math.Abs(pos.Y - startPos.Y) > 2)
				{
					if (atLeftEdge)
					{
						xSnap.IsSnap = false;
					}
					if (atTopEdge)
					{
						ySnap.IsSnap = false;
					}

					UpdateSnapLines(xSnap, ySnap);
				}

				foreach (SelectedControl c in selectedControls)
				{
					// x holds the vertical and y the horizontal coordinate; they are passed as (y,
					// x), which gives MoveControl the horizontal value first.
					double x = c.StartY + deltaY;
					double y = c.StartX + deltaX;
					MoveControl(c.Control, y, x);
				}

				DragScroll.ScrollOnMouseDrag(e);
			}
		}

		/// <summary>
		/// Places one control. LayoutPanel grows to fit the requested far edge before the position
		/// is clamped to at least 20 + margin. The runtime form size is then recomputed.
		/// </summary>
		public void MoveControl(FrameworkElement widget, double newX, double newY)
		{
			if (LayoutPanel.ActualWidth < newX + widget.ActualWidth)
			{
				LayoutPanel.Width = newX + widget.ActualWidth;
			}
			newX = newX < 20 + HorizontalMargin ? 20 + HorizontalMargin : newX;
			if (LayoutPanel.ActualHeight < newY + widget.ActualHeight)
			{
				LayoutPanel.Height = newY + widget.ActualHeight;
			}
			newY = newY < 20 + VerticalMargin ? 20 + VerticalMargin : newY;
			Canvas.SetLeft(widget, newX);
			Canvas.SetTop(widget, newY);

			UpdateRuntimeFormSize();
		}

		/// <summary>
		/// Ends a drag. A MOVE record is issued only if the first selected control's position
		/// differs from its start. The snap grid is rebuilt, and the view model update adds to the
		/// undo stack only when something moved.
		/// </summary>
		private void EndDragging()
		{
            DragScroll.Stop();
            this.IsDragging = false;
			bool positionChanged = false;

			if (selectedControls.Count > 0)
			{
				var selected = selectedControls.First();
				if (selected.StartX != Canvas.GetLeft(selected.Control) ||
					selected.StartY != Canvas.GetTop(selected.Control))
				{
					positionChanged = true;
					this.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.MainWindow, selectedControls, FormEditorSketchRecordCommand.Type.MOVE));
				}
			}
			foreach (SelectedControl c in selectedControls)
			{
				c.Control.ReleaseMouseCapture();
				c.Control.Opacity = 1;
			}
			// -1 on both axes hides the snap lines.
			snapAdorner.SetSnap(-1, -1);
			snapAdorner.InvalidateVisual();
			UpdateSnapGrid();
			UpdateViewModel(false, false, positionChanged, true);
		}

		/// <summary>
		/// Shifts every control right by the change, so content keeps its distance from the new
		/// margin edge. The automatic runtime width grows by twice the change because the margin
		/// applies to both sides.
		/// </summary>
		public void ChangeHorizontalMargin(int length)
		{
			HorizontalMargin += length;
			foreach (FrameworkElement child in formPanel.Children)
			{
				Canvas.SetLeft(child, Canvas.GetLeft(child) + length);
			}

			SketchGridManager.UpdateGridSizeAndPosition();

			if (!IsRuntimeFormSizeManual)
			{
				RuntimeFormWidth += 2 * length;
			}
		}

		public void ChangeVerticalMargin(int length)
		{
			VerticalMargin += length;
			foreach (FrameworkElement child in formPanel.Children)
			{
				Canvas.SetTop(child, Canvas.GetTop(child) + length);
			}

			SketchGridManager.UpdateGridSizeAndPosition();

			if (!IsRuntimeFormSizeManual)
			{
				RuntimeFormHeight += 2 * length;
			}
		}

		/// <summary>
		/// Collects the widget attached to each child of the form canvas; children with no widget
		/// attached add a null entry.
		/// </summary>
		private List<FormEditorWidget> GetAllEditorWidgets()
		{
			var allWidgets = new List<FormEditorWidget>();
			var form = EditorManager.FormWidget;
			if (form == null)
			{
				return allWidgets;
			}
			var canvas = form.Canvas;
			foreach (FrameworkElement element in canvas.Children)
			{
				var editorWidget = GetEditorWidget(element);
				allWidgets.Add(editorWidget);
			}
			return allWidgets;
		}

		public void UpdateViewModel()
		{
			UpdateViewModel(false, false, false);
		}

		/// <summary>
		/// Sends the whole editor state to the model in one command: all widgets, the selection,
		/// margins, the last clicked widget, resize flags, and whether the change goes on the undo
		/// stack.
		/// </summary>
		public void UpdateViewModel(bool hasResizedWidgetHorizontally, bool hasResizedWidgetVertically, bool addToUndoStack,
			bool updateTreeSelect = true)
		{
			BridgeCommand command = new FormEditorWidgetChangeCommand(this.MainWindow, this.ViewID, GetAllEditorWidgets(), GetSelected(), HorizontalMargin,
				VerticalMargin, lastClickedControl != null ? GetEditorWidget(lastClickedControl) : null,
				hasResizedWidgetHorizontally, hasResizedWidgetVertically, addToUndoStack, updateTreeSelect);
			this.MainWindow.CommandManager.Run(command);
		}

		/// <summary>
		/// Rebuilds the snap positions from the unselected controls only, so a moving control never
		/// snaps to itself or to other controls in its group. yMin and yMax start at far-out
		/// sentinels and stay there when every control is selected.
		/// </summary>
		public void UpdateSnapGrid()
		{
			xSnapGrid.Clear();
			ySnapGrid.Clear();
			yMin = 1000000;
			yMax = -1000000;
			foreach (FrameworkElement control in formPanel.Children)
			{
				if (!IsSelected(control))
				{
					double y = Canvas.GetTop(control);
					yMin = Math.Min(yMin, y);
					yMax = Math.Max(yMax, y);
					FormEditorWidget widget = GetEditorWidget(control);
					widget.AddSnapPositions(xSnapGrid, ySnapGrid);
				}
			}
		}

		/// <summary>
		/// Sorts by area, largest first, and assigns increasing Z-indexes, so smaller controls are
		/// drawn on top of larger ones and stay clickable.
		/// </summary>
		public void UpdateZOrdering()
		{
			List<FrameworkElement> sortedList = new List<FrameworkElement>();
			foreach (FrameworkElement control in formPanel.Children)
			{
				sortedList.Add(control);
			}
			sortedList.Sort(delegate (FrameworkElement w1, FrameworkElement w2) {
				double s1 = w1.ActualWidth * w1.ActualHeight;
				double s2 = w2.ActualWidth * w2.ActualHeight;
				return -s1.CompareTo(s2);
			});

			int index = 0;
			foreach (FrameworkElement control in sortedList)
			{
				Panel.SetZIndex(control, index++);
			}
		}

		/// <summary>
		/// With the sketch grid off, only control snaps are used; with grid-only snapping, only the
		/// grid is used. Otherwise, whichever of the two has a snap line nearer to x0 wins.
		/// </summary>
		public SnapInfo GetCorrXSnap(double x0, FrameworkElement control, SnapType snapType)
		{
			if (!SketchGridManager.IsSketchGridOn)
			{
				return this.GetXSnap(x0, control, snapType);
			}
			if (SketchGridManager.IsOnlySnappingToGrid)
			{
				return SketchGridManager.GetXSnap(x0);
			}

			var standardSnap = this.GetXSnap(x0, control, snapType);
			SnapInfo gridSnap = SketchGridManager.GetXSnap(x0);
			return CloserSnapInfo(x0, standardSnap, gridSnap);
		}

		public SnapInfo GetCorrYSnap(double y0, FrameworkElement control, SnapType snapType)
		{
			if (!SketchGridManager.IsSketchGridOn)
			{
				return this.GetYSnap(y0, control, snapType);
			}
			if (SketchGridManager.IsOnlySnappingToGrid)
			{
				return SketchGridManager.GetYSnap(y0);
			}

			var standardSnap = this.GetYSnap(y0, control, snapType);
			SnapInfo gridSnap = SketchGridManager.GetYSnap(y0);
			return CloserSnapInfo(y0, standardSnap, gridSnap);
		}

		/// <summary>
		/// Returns the snap whose line is nearer to the base value. A side that does not snap
		/// counts as infinitely far away, and a tie goes to b. If neither side snaps, a is
		/// returned.
		/// </summary>
		private static SnapInfo CloserSnapInfo(double baseValue, SnapInfo a, SnapInfo b)
		{
			if (!a.IsSnap && !b.IsSnap)
			{
				return a;
			}
			var distA = !a.IsSnap ? double.MaxValue : Math.Abs(a.SnapLineCoord - baseValue);
			var distB = !b.IsSnap ? double.MaxValue : Math.Abs(b.SnapLineCoord - baseValue);
			return distA < distB ? a : b;
		}

		/// <summary>
		/// Finds the closest snap within snapTolerance. tol shrinks to each better match, so the
		/// last accepted candidate is the nearest. For MOVE, the control's left edge, right edge or
		/// center can meet a position of the matching kind. For RESIZE, the dragged edge meets any
		/// non-center position. Coord is the new left value, and SnapLineCoord is where the guide
		/// line is drawn.
		/// </summary>
		private SnapInfo GetXSnap(double x0, FrameworkElement control, SnapType snapType)
		{
			SnapInfo snapInfo = new SnapInfo();
			snapInfo.IsSnap = true;
			double tol = snapTolerance;
			foreach (SnapPosition pos in xSnapGrid)
			{
				if (!IsSelected(pos.Control))
				{
					switch (snapType)
					{
						case SnapType.MOVE:
							if (pos.PositionLocation == SnapPositionLocation.LEFT_TOP)
							{
								double dist1 = Math.Abs(pos.Coord - x0);
								if (dist1 < tol)
								{
									tol = dist1;
									snapInfo.Coord = pos.Coord;
									snapInfo.SnapLineCoord = snapInfo.Coord;
								}
							}

							if (pos.PositionLocation == SnapPositionLocation.OPPOSITE)
							{
								// Right-edge match: with width 80 and a position at 200, x0 = 117
								// gives a distance of 3, so Coord becomes 120 and the line is
								// drawn at 200.
								double dist2 = Math.Abs((x0 + control.ActualWidth) - pos.Coord);
								if (dist2 < tol)
								{
									tol = dist2;
									snapInfo.Coord = pos.Coord - control.ActualWidth;
									snapInfo.SnapLineCoord = pos.Coord;
								}
							}

							if (pos.PositionLocation == SnapPositionLocation.CENTER)
							{
								double dist3 = Math.Abs(x0 + control.ActualWidth / 2.0 - pos.Coord);
								if (dist3 < tol)
								{
									tol = dist3;
									snapInfo.Coord = pos.Coord - control.ActualWidth / 2.0;
									snapInfo.SnapLineCoord = pos.Coord;
								}
							}
							break;
						case SnapType.RESIZE:
							if (pos.PositionLocation != SnapPositionLocation.CENTER)
							{
								double dist = Math.Abs(pos.Coord - x0);
								if (dist < tol)
								{
									tol = dist;
									snapInfo.Coord = pos.Coord;
									snapInfo.SnapLineCoord = snapInfo.Coord;
								}
							}
							break;
					}
				}
			}
			// tol only drops below snapTolerance when a match is accepted, so an unchanged value
			// means nothing snapped and the original coordinate is kept.
			if (tol == snapTolerance)
			{
				snapInfo.IsSnap = false;
				snapInfo.Coord = x0;
			}
			return snapInfo;
		}

		/// <summary>
		/// Same search as GetXSnap on the vertical axis, with two extra MOVE cases for stacking
		/// rows. A control dropped below every unselected top can sit rowSpacing below a bottom
		/// edge, and one above every top can end rowSpacing above a top edge.
		/// </summary>
		private SnapInfo GetYSnap(double y0, FrameworkElement control, SnapType snapType)
		{
			SnapInfo snapInfo = new SnapInfo();
			snapInfo.IsSnap = true;
			double tol = snapTolerance;
			foreach (SnapPosition pos in ySnapGrid)
			{
				if (!IsSelected(pos.Control))
				{
					double pos1 = pos.Coord;
					switch (snapType)
					{
						case SnapType.MOVE:
							if (pos.PositionLocation == SnapPositionLocation.LEFT_TOP)
							{
								double dist1 = Math.Abs(pos1 - y0);
								if (dist1 < tol)
								{
									tol = dist1;
									snapInfo.Coord = pos1;
									snapInfo.SnapLineCoord = snapInfo.Coord;
								}
							}
							if (pos.PositionLocation == SnapPositionLocation.OPPOSITE)
							{
								double dist2 = Math.Abs(y0 + control.ActualHeight - pos.Coord);
								if (dist2 < tol)
								{
									tol = dist2;
									snapInfo.Coord = pos.Coord - control.ActualHeight;
									snapInfo.SnapLineCoord = pos.Coord;
								}
							}
							if (pos.PositionLocation == SnapPositionLocation.CENTER)
							{
								double dist3 = Math.Abs(y0 + control.ActualHeight / 2.0 - pos.Coord);
								if (dist3 < tol)
								{
									tol = dist3;
									snapInfo.Coord = pos.Coord - control.ActualHeight / 2.0;
									snapInfo.SnapLineCoord = pos.Coord;
								}
							}
							if (pos.PositionLocation == SnapPositionLocation.OPPOSITE)
							{
								double dist4 = Math.Abs((pos1 + rowSpacing) - y0);
								// Example: with a bottom edge at 200 and the lowest top at 150, y0
								// = 207 is below 160 and within 3 of 210, so the control snaps to
								// 210.
								if (dist4 < tol && y0 > yMax + rowSpacing)
								{
									tol = dist4;
									snapInfo.Coord = pos1 + rowSpacing;
									snapInfo.SnapLineCoord = snapInfo.Coord;
								}
							}
							if (pos.PositionLocation == SnapPositionLocation.LEFT_TOP)
							{
								// Places the control's bottom rowSpacing above this top edge:
								// Coord = top - 10 - height.
								double dist5 = Math.Abs(pos1 - rowSpacing - control.ActualHeight - y0);
								if (dist5 < tol && y0 < yMin - rowSpacing)
								{
									tol = dist5;
									snapInfo.Coord = pos1 - rowSpacing - control.ActualHeight;
									snapInfo.SnapLineCoord = snapInfo.Coord;
								}
							}
							break;
						case SnapType.RESIZE:
							if (pos.PositionLocation != SnapPositionLocation.CENTER)
							{
								double dist6 = Math.Abs(pos1 - y0);
								if (dist6 < tol)
								{
									tol = dist6;
									snapInfo.Coord = pos1;
									snapInfo.SnapLineCoord = snapInfo.Coord;
								}
							}
							break;
					}
				}
			}
			if (tol == snapTolerance)
			{
				snapInfo.IsSnap = false;
				snapInfo.Coord = y0;
			}
			return snapInfo;
		}

		/// <summary>
		/// A non-snapping axis is passed to the adorner as -1, which hides its line.
		/// </summary>
		public void UpdateSnapLines(SnapInfo xSnap, SnapInfo ySnap)
		{
			snapAdorner.SetSnap(xSnap.IsSnap ? xSnap.SnapLineCoord : -1, ySnap.IsSnap ? ySnap.SnapLineCoord : -1);
			snapAdorner.InvalidateVisual();
		}

		/// <summary>
		/// Shows, hides or toggles the highlight adorner stored on the widget. The adorner is
		/// created on first use. If the control has no adorner layer yet, highlighting is deferred
		/// to its Loaded event; a DESELECT on an unloaded control needs no deferral.
		/// </summary>
		private void SetHighlightControl(FrameworkElement control, HightLightControlAction highlightAction)
		{
			var editorWidget = GetEditorWidget(control);
			if (editorWidget == null)
			{
				return;
			}
            var adorner = editorWidget.HighlightAdorner;
			if (adorner == null)
			{
				var layer = AdornerLayer.GetAdornerLayer(control);
				if (layer == null)
				{
					if (highlightAction != HightLightControlAction.DESELECT)
					{
						control.Loaded += addHighLight;
					}
					return;
				}

				adorner = new HighlightControlAdorner(this, control);
				editorWidget.HighlightAdorner = adorner;
				layer.Add(adorner);
			}
			switch (highlightAction)
			{
				case HightLightControlAction.SELECT:
					adorner.IsActive = true;
					break;
				case HightLightControlAction.DESELECT:
					adorner.IsActive = false;
					break;
				case HightLightControlAction.TOGGLE:
					adorner.IsActive = !adorner.IsActive;
					break;
			}
			adorner.InvalidateVisual();
		}

		/// <summary>
		/// Deferred creation for SetHighlightControl. It always creates the adorner in the active
		/// state and does nothing if one already exists.
		/// </summary>
		private void addHighLight(object sender, RoutedEventArgs e)
		{
			var control = sender as FrameworkElement;
			if (control == null)
			{
				return;
			}
			// first remove event handler, then add highlight adorner
			control.Loaded -= addHighLight;
			var editorWidget = GetEditorWidget(control);
			if (editorWidget != null)
			{
				var adorner = editorWidget.HighlightAdorner;
				if (adorner == null)
				{
					var layer = AdornerLayer.GetAdornerLayer(control);
					if (layer != null)
					{
						adorner = new HighlightControlAdorner(this, control);
						editorWidget.HighlightAdorner = adorner;
						layer.Add(adorner);
						adorner.IsActive = true;
						adorner.InvalidateVisual();
					}
				}
			}
		}


		/// <summary>
		/// Clear the list of selected objects
		/// </summary>
		public void ClearSelected()
		{
			if (formPanel == null)
			{
				return;
			}
			this.selectedControls.Clear();
			
			// Every child is deselected, not only the former selection, so stray highlights are
			// cleared too.
			foreach (FrameworkElement control in formPanel.Children)
			{
				SetHighlightControl(control, HightLightControlAction.DESELECT);
			}
		}

		/// <summary>
		/// Re-selects the same controls so their start positions and sizes are captured again from
		/// the current layout.
		/// </summary>
		public void ReselectControls()
		{
			// Snapshot first, because ClearSelected empties the set being read.
			var selected = selectedControls.ToArray();
			ClearSelected();
			foreach (var c in selected)
			{
				SelectControl(c.Control, false, false);
			}
		}

		/// <summary>
		/// Add a control to the list of selected objects
		/// </summary>
		/// <param name="control">The control to add</param>
		public void SelectControl(FrameworkElement control, bool clear, bool toggle)
		{
			if (clear)
			{
				ClearSelected();
			}
			bool addUp = true;
			if (toggle)
			{
				foreach (SelectedControl c in this.selectedControls)
				{
					if (c.Control == control)
					{
						this.selectedControls.Remove(c);
						addUp = false;
						break;
					}
				}
			}

			if (addUp)
			{
				var selectedControl = new SelectedControl();
				selectedControl.EditorWidget = GetEditorWidget(control);
				selectedControl.Control = control;
				selectedControl.StartX = Canvas.GetLeft(selectedControl.Control);
				selectedControl.StartY = Canvas.GetTop(selectedControl.Control);
				// Before layout the actual size is zero, so the explicit size is used instead.
				selectedControl.StartWidth = control.ActualWidth > 0 ? control.ActualWidth : control.Width;
				selectedControl.StartHeight = control.ActualHeight > 0 ? control.ActualHeight : control.Height;
				// Removes any entry equal to the new one before adding it, so the fresh start
				// values are stored.
				this.selectedControls.Remove(selectedControl);
				this.selectedControls.Add(selectedControl);
			}

			SetHighlightControl(control, toggle ? HightLightControlAction.TOGGLE : HightLightControlAction.SELECT);

			this.UpdateSnapGrid();
		}

		/// <summary>
		/// Selects only controls lying completely inside the box; for a box from (0,0) to
		/// (100,100), a control at (10,10) sized 50x50 qualifies, while one of size 95x50 does not.
		/// A MULTISELECT record is issued only if at least one widget was selected.
		/// </summary>
		private void SelectControlsInBox(double x1, double y1, double x2, double y2)
		{
			ClearSelected();
			List<FormEditorWidget> selected = new List<FormEditorWidget>();
			foreach (FrameworkElement control in formPanel.Children)
			{
				double x = Canvas.GetLeft(control);
				double y = Canvas.GetTop(control);
				double headWidth = x + control.ActualWidth;
				double headHeight = y + control.ActualHeight;
				if (x >= x1 && headWidth <= x2 && y >= y1 && headHeight <= y2)
				{
					SelectControl(control, false, false);
					var editorWidget = GetEditorWidget(control);
					if (editorWidget != null)
					{
						selected.Add(editorWidget);
					}
				}
			}

			if (selected.Count > 0)
			{
				this.MainWindow.CommandManager.Run(new FormEditorSketchRecordCommand(this.MainWindow, selected,
					FormEditorSketchRecordCommand.Type.MULTISELECT));
			}
		}

		public bool IsSelected(FrameworkElement control)
		{
			return selectedControls.Any(c => c.Control == control);
		}

		public List<FormEditorWidget> GetSelected()
		{
			return selectedControls.Select(c => c.EditorWidget).ToList();
		}

		public Point GetMousePosition(MouseEventArgs e)
		{
			return e.GetPosition(LayoutPanel);
		}

		/// <summary>
		/// Resizes every selected control horizontally. Dragging the left handle moves the left
		/// edge and keeps the right edge fixed. Container grids also resize their second child when
		/// it is a ScrollViewer or BorderPanel.
		/// </summary>
		public void ChangeWidthOfSelected(double dx, ResizeType resizeType)
		{
			bool fromLeft = resizeType == ResizeType.LEFT;
			changeLengthOfSelectedControls(dx, fromLeft, LayoutPanel.ActualWidth, true, (s, d) =>
				{
					if (s.EditorWidget.IsContainer)
					{
						var grid = s.Control as System.Windows.Controls.Grid;
						if (grid != null && grid.Children.Count > 1)
						{
							// We have a widget header, so also adjust the width of the widget itself
							if (grid.Children[1] is ScrollViewer || grid.Children[1] is BorderPanel)
							{
								((FrameworkElement)grid.Children[1]).Width = d;
							}
						}
					}

					s.Control.Width = d;
				},
				(s, d) => { Canvas.SetLeft(s.Control, d); }, 
				d => { LayoutPanel.Width = d; },
				s => s.StartX, s => s.StartWidth, s => s.Control.MinWidth);
		}

		/// <summary>
		/// Vertical counterpart of ChangeWidthOfSelected; the top handle moves the top edge and
		/// keeps the bottom fixed.
		/// </summary>
		public void ChangeHeightOfSelected(double dy, ResizeType resizeType)
		{
			bool fromTop = resizeType == ResizeType.TOP;
			changeLengthOfSelectedControls(dy, fromTop, LayoutPanel.ActualHeight, false, (s, d) =>
				{
					if (s.EditorWidget.IsContainer)
					{
						var grid = s.Control as System.Windows.Controls.Grid;
						if (grid != null && grid.Children.Count > 1)
						{
							// We have a widget header, so also adjust the height of the widget itself
							if (grid.Children[1] is ScrollViewer || grid.Children[1] is BorderPanel)
							{
								((FrameworkElement)grid.Children[1]).Height = d;
							}
						}
					}

					s.Control.Height = d;
				},
				(s, d) => { Canvas.SetTop(s.Control, d); }, 
				d => { LayoutPanel.Height = d; },
				s => s.StartY, s => s.StartHeight, s => s.Control.MinHeight);
		}
		
		/// <summary>
		/// Shared resize logic for both axes, computed from each control's start position and
		/// length so repeated calls during one drag do not add up. Controls without a widget or not
		/// resizable on this axis are skipped.
		/// </summary>
		private void changeLengthOfSelectedControls(double dl, bool fromNegative, double canvasMax, bool isWidth,
			Action<SelectedControl, double> setLength, Action<SelectedControl, double> setPos, Action<double> resizeCanvas,
			Func<SelectedControl, double> getStartPos, Func<SelectedControl, double> getStartLength, Func<SelectedControl, double> getMinLength)
		{
			// First pass for the negative side: dl is reduced so that no control's start moves
			// past zero. Example: with StartX 15 and dl -20, dl becomes -15, so every control in
			// the group grows by the same 15.
			if (fromNegative)
			{
				foreach (SelectedControl control in this.selectedControls)
				{
					if (control.EditorWidget == null || (isWidth && !control.EditorWidget.IsHorizontallyResizeable)
						|| (!isWidth && !control.EditorWidget.IsVerticallyResizeable))
					{
						continue;
					}
					if (getStartPos(control) + dl < 0)
					{
						dl = -getStartPos(control);
					}
				}
			}

			foreach (SelectedControl control in this.selectedControls)
			{
				if (control.EditorWidget == null || (isWidth && !control.EditorWidget.IsHorizontallyResizeable) 
					|| (!isWidth && !control.EditorWidget.IsVerticallyResizeable))
				{
					continue;
				}

				double startX = getStartPos(control);
				double startWidth = getStartLength(control);
				
				double width;
				if (fromNegative)
				{
					if (startX + dl < 0)
					{
						dl = -startX;
					}
					// Moving the near edge by dl changes the length the opposite way: dl = -15 on
					// width 100 gives 115.
					width = startWidth - dl;
				}
				else
				{
					width = startWidth + dl;
					// Growing past the canvas extends LayoutPanel so the far edge stays reachable.
					if (startX + width > canvasMax)
					{
						resizeCanvas(startX + width);
					}
				}

				// Lengths at or below the minimum are skipped completely, so that control keeps
				// its previous size and position.
				if (width <= getMinLength(control))
				{
					continue;
				}
				
				if (fromNegative)
				{
					setPos(control, startX + dl);
				}
				setLength(control, width);
			}

			UpdateRuntimeFormSize();
		}

		/// <summary>
		/// Asks the model for the menu synchronously with RunAndWait. If no menu is returned, the
		/// event is left unhandled.
		/// </summary>
		private void LayoutPanel_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var answer = MainWindow.CommandManager.RunAndWait(new GetContextMenuCommand(this.MainWindow));
			if (answer.Menu != null)
			{
				var open = WidgetUtil.GetContextMenu(MainWindow, LayoutPanel.ContextMenu, answer.Menu, ViewID);
				LayoutPanel.ContextMenu.Visibility = Visibility.Visible;
				LayoutPanel.ContextMenu.IsOpen = open;
				e.Handled = true;
			}
		}
	}
}
