/*
 * Turns form-editor model data from Rennetor.NData into WPF views. The model's LockGrid flag picks
 * the view: a free-placement canvas in FormEditorPanel, or a table layout driven by
 * TableLayoutManager. ApplyFullUpdate rebuilds everything and records the chosen mode in
 * IsShowingTableLayout. ApplyChanges then applies deltas against FormWidget.Widgets, the map from
 * entity path to created widget, and sends each change to whichever view is active. Widgets and
 * tab controls report loading only after they are added, so the counter fields track outstanding
 * Loaded and PreLoaded notifications. The panel's selection, snap grid, canvas size, z-order and
 * view model are refreshed once a counter reaches zero.
 */
using Rennetor.NData;
using IxteTia.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxteTia.FormEditor
{
    /// <summary>
    /// Receives commands form the main window about the user input on the form editor and
    /// does some pre-processing before passing the commands to the form editor panel
    /// </summary>
    public class FormEditorManager
    {
        private MainWindow mainWindow;
        private ScrollViewer tableLayoutScroller;
        public TableLayoutManager TableLayoutManager 
        {
            get;
            private set;
        }
        public FormEditorPanel EditorPanel
        {
            get;
            private set;
        }
        public MarginAdorner TableHorizontalMarginAdorner { get; set; }
        public MarginAdorner TableVerticalMarginAdorner { get; set; }
        public FormEditorForm FormWidget { get; set; }
        /// <summary>
        /// Set from LockGrid by ApplyFullUpdate; ApplyChanges reads it to send every part of a
        /// delta either to the table layout or to the free-placement panel.
        /// </summary>
        public bool IsShowingTableLayout { get; set; }

        /// <summary>
        /// Outstanding load notifications after AddWidgets: one per top-level child plus one per
        /// PreloadedTabControl inside them; the full refresh runs when it reaches zero.
        /// </summary>
        private int unloadedWidgetsWhenAddingAll;
        /// <summary>
        /// Entity paths of new widgets to bring into view; set by ApplyChanges and cleared to null
        /// once scrolling is done, so later Loaded calls skip the scrolling block.
        /// </summary>
        private List<string> widgetsToScrollTo;
        /// <summary>
        /// Counts down as each of those widgets reports loading; scrolling waits for zero so every
        /// ActualWidth and ActualHeight used in the bounding box has been measured.
        /// </summary>
        private int unloadedWidgetsToScrollTo;
        /// <summary>
        /// PreloadedTabControls from AddWidgets still preloading; when it reaches zero a one-shot
        /// LayoutUpdated refresh is scheduled.
        /// </summary>
        private int unloadedTabControls;
        /// <summary>
        /// The same count for tab controls inside widgets replaced by ApplyChanges; reset to zero
        /// at the start of each replacement pass.
        /// </summary>
        private int unloadedTabControlsOnReplace;

        public FormEditorManager(MainWindow mainWindow, FormEditorPanel formEditorPanel, ScrollViewer tableLayoutScroller)
        {
            this.mainWindow = mainWindow;
            this.EditorPanel = formEditorPanel;
            // GotKeyboardFocus is a bubbling routed event, so it also fires when focus lands on an
            // element inside the panel; NewFocus is then that descendant and focus is pulled back
            // to the panel itself.
            EditorPanel.GotKeyboardFocus += delegate(object s, System.Windows.Input.KeyboardFocusChangedEventArgs e)
            {
                // Make sure we always keep keyboard focus in the panel. When the focus goes somewhere else
                // (e.g. the canvas), it will be lost if the user then changes the mouse mode to vertex mode
                // interactively by pressing the spacebar.
                if (e.NewFocus != EditorPanel)
                {
                    mainWindow.ForceFocus(EditorPanel);
                }
            };
            this.tableLayoutScroller = tableLayoutScroller;
        }

        /**
         * Update the view from the entire model
         */
        public void ApplyFullUpdate(NFormEditor formEditor)
        {
            // Focus is captured before anything is rebuilt; if it sat inside the view for the new
            // mode (the panel when LockGrid is false, the table scroller when true), it is put
            // back on that view at the end.
            FrameworkElement oldKeyboardFocusElt = Keyboard.FocusedElement as FrameworkElement;
            bool needToSetKeyboardFocus = formEditor.LockGrid ? WidgetUtil.IsVisualChildOf(oldKeyboardFocusElt, EditorPanel)
                                                                : WidgetUtil.IsVisualChildOf(oldKeyboardFocusElt, tableLayoutScroller);
            // Container can be null; then FormWidget keeps its previous instance and no widgets
            // are added below.
            NFormEditorWidget fullData = formEditor.Container;

            if (fullData != null)
            {
                this.FormWidget = new FormEditorForm(formEditor, mainWindow);
            }
            IsShowingTableLayout = formEditor.LockGrid;

            EditorPanel.HorizontalMargin = formEditor.HorizontalMargin;
            EditorPanel.VerticalMargin = formEditor.VerticalMargin;

            Brush bgBrush = null;
            Tuple<Brush, Action<double, double>> bgWithImage = null;
            // An image background takes precedence, with the colour brush, if any, passed along to
            // GetBgImageBrush, which also returns a resize callback for the active view to store;
            // with neither set both stay null and the view's background is cleared.
            if (formEditor.BgImage != null)
            {
                bgWithImage = WidgetUtil.GetBgImageBrush(formEditor.BgImage, formEditor.Background != null ? NWidgetToWpf.GetColorBrush(mainWindow, formEditor.Background) : null, formEditor.GetBgImgHorizontalMode(), formEditor.GetBgImgVerticalMode());
            }
            else if (formEditor.Background != null)
            {
                bgBrush = NWidgetToWpf.GetColorBrush(mainWindow, formEditor.Background);
            }
            // A positive ManualFormHeight switches the runtime form size to manual and copies both
            // dimensions; zero or a negative height only clears the manual flag.
            if (formEditor.ManualFormHeight > 0)
            {
                EditorPanel.IsRuntimeFormSizeManual = true;
                EditorPanel.RuntimeFormWidth = formEditor.ManualFormWidth;
                EditorPanel.RuntimeFormHeight = formEditor.ManualFormHeight;
            }
            else
            {
                EditorPanel.IsRuntimeFormSizeManual = false;
            }


            // Show either the free widget placement form editor or the table version
            if (formEditor.LockGrid)
            {
                EditorPanel.Visibility = Visibility.Collapsed;

                // Each full update builds a fresh TableLayoutManager over the same scroller,
                // disposing the previous one first.
                if (TableLayoutManager != null)
                {
                    TableLayoutManager.Dispose();
                }
                TableLayoutManager = new TableLayoutManager(mainWindow, formEditor, this, tableLayoutScroller, formEditor.InheritsColumns);
                TableLayoutManager.HorizontalMargin = formEditor.HorizontalMargin;
                TableLayoutManager.VerticalMargin = formEditor.VerticalMargin;

                tableLayoutScroller.Visibility = Visibility.Visible;

                if (bgWithImage == null)
                {
                    TableLayoutManager.MainFormBg = bgBrush;
                    TableLayoutManager.SetBgBrushResizeAction(null);
                }
                else
                {
                    TableLayoutManager.MainFormBg = bgWithImage.Item1;
                    TableLayoutManager.SetBgBrushResizeAction(bgWithImage.Item2);
                }
            }
            else
            {
                EditorPanel.Visibility = Visibility.Visible;
                tableLayoutScroller.Visibility = Visibility.Collapsed;

                if (bgWithImage == null)
                {
                    EditorPanel.MainFormBg = bgBrush;
                    EditorPanel.SetBgBrushResizeAction(null);
                }
                else
                {
                    EditorPanel.MainFormBg = bgWithImage.Item1;
                    EditorPanel.SetBgBrushResizeAction(bgWithImage.Item2);
                }
            }

            // Sketch grid settings are applied in both modes, and UpdateLayoutGrid runs only after
            // all of them are set.
            EditorPanel.SketchGridManager.SketchGridColumnWidth = formEditor.SketchGridColumnWidth;
            EditorPanel.SketchGridManager.SketchGridRowHeight = formEditor.SketchGridRowHeight;
            EditorPanel.SketchGridManager.IsAlignSketchGridToMargin = formEditor.SketchGridAlignToMargin;
            EditorPanel.SketchGridManager.ShowLayoutGrid(formEditor.SketchGridOn);
            EditorPanel.SketchGridManager.IsOnlySnappingToGrid = formEditor.SketchGridSnapOnlyToGrid;
            EditorPanel.SketchGridManager.SketchGridSnappiness = formEditor.SketchGridSnappiness;
            EditorPanel.SketchGridManager.UpdateLayoutGrid();

            // Free-placement widgets are created here; in table mode the TableLayoutManager
            // constructed above was given the whole formEditor instead.
            if (fullData != null && !IsShowingTableLayout)
            {
                AddWidgets(fullData);
            }

            if (needToSetKeyboardFocus)
            {
                // The cast gives both branches of the conditional a common type.
                mainWindow.ForceFocus(formEditor.LockGrid ? tableLayoutScroller : (FrameworkElement)EditorPanel);
            }
        }

        /// <summary>
        /// Switches the panel to FormWidget's canvas and adds each top-level child with
        /// control_LoadedWhenAddingAll as its load handler. Example: three children, one holding
        /// two tab controls, give unloadedWidgetsWhenAddingAll 5 and unloadedTabControls 2. The
        /// refresh runs after three widget notifications and two tab-control notifications.
        /// </summary>
        private void AddWidgets(NFormEditorWidget nData)
        {
            EditorPanel.ChangeLayoutPanel(FormWidget.Canvas);

            unloadedWidgetsWhenAddingAll = nData.Children.Count;
            // If no child contains a tab control this stays zero, the deferred LayoutUpdated
            // refresh is never scheduled, and only the counter-zero refresh in the routed overload
            // runs.
            unloadedTabControls = 0;
            foreach (NFormEditorWidget child in nData.Children)
            {
                FrameworkElement childElt = AddAWidget(child, false, control_LoadedWhenAddingAll);

                // For each tab control (there may be more than one, possibly nested), increment the counter and also subscribe to its event so we get notified
                // when each tab page content has been preloaded. We need all these event notifications before we can be sure all children are in the visual tree,
                // and only then can we start counting down the heights, etc.
                IEnumerable<PreloadedTabControl> tabControls = WidgetUtil.GetAllChildrenOfType<PreloadedTabControl>(childElt);
                unloadedWidgetsWhenAddingAll += tabControls.Count();
                unloadedTabControls += tabControls.Count();
                foreach (PreloadedTabControl tabControl in tabControls)
                {
                    tabControl.PreLoaded += control_LoadedWhenAddingAll;
                }
            }
        }

        /// <summary>
        /// Called when a tab control has finished preloading. Once all of them have, the panel is refreshed on the next layout update.
        /// </summary>
        private void control_LoadedWhenAddingAll(PreloadedTabControl tc)
        {
            // Unsubscribing makes each tab control count once; when the last one preloads, a
            // one-shot LayoutUpdated refresh is queued, and every call then forwards to the routed
            // overload to count this control against unloadedWidgetsWhenAddingAll.
            tc.PreLoaded -= control_LoadedWhenAddingAll;
            unloadedTabControls--;
            if (unloadedTabControls == 0)
            {
                EditorPanel.LayoutUpdated += editorPanelUpdated_OnWidgetChange;
            }
            // Passing tc as sender lets the routed overload perform its cast and decrement the
            // shared counter like any other widget.
            control_LoadedWhenAddingAll(tc, null);
        }

        /// <summary>
        /// Called once all widgets are preloaded, but possibly before they're rendered. We instead use the PreLoaded event (defined in PreloadedTabControl.cs).
        /// </summary>
        private void control_LoadedWhenAddingAll(object sender, RoutedEventArgs evt)
        {
            ((FrameworkElement)sender).Loaded -= control_LoadedWhenAddingAll;
            // Shared by top-level widgets (through their load handler) and tab controls (through
            // the overload above); whichever notification arrives last triggers the refresh.
            unloadedWidgetsWhenAddingAll--;
            if (unloadedWidgetsWhenAddingAll == 0)
            {
                // Unlike editorPanelUpdated_OnWidgetChange, this sequence does not call
                // UpdateRuntimeFormSize.
                EditorPanel.ReselectControls();
                EditorPanel.UpdateSnapGrid();
                EditorPanel.ResetCanvasSize();
                EditorPanel.UpdateZOrdering();
                EditorPanel.UpdateViewModel();
            }
        }

        private void editorPanelUpdated_OnWidgetChange(object sender, EventArgs e)
        {
            // LayoutUpdated fires after every layout pass and the calls below can cause another
            // one, so the handler detaches first and runs once per subscription.
            EditorPanel.LayoutUpdated -= editorPanelUpdated_OnWidgetChange;
            EditorPanel.ReselectControls();
            EditorPanel.UpdateSnapGrid();
            EditorPanel.UpdateRuntimeFormSize();
            EditorPanel.ResetCanvasSize();
            EditorPanel.UpdateZOrdering();
            EditorPanel.UpdateViewModel();
        }

        /// <summary>
        /// Counts down tab controls inside replaced widgets; when the last one preloads, the same
        /// one-shot refresh used after a full add is scheduled.
        /// </summary>
        private void tabControl_PreloadedOnReplace(PreloadedTabControl tabControl)
        {
            unloadedTabControlsOnReplace--;
            if (unloadedTabControlsOnReplace == 0)
            {
                EditorPanel.LayoutUpdated += editorPanelUpdated_OnWidgetChange;
            }
        }

        /// <summary>
        /// Once every widget in widgetsToScrollTo has loaded, scrolls EditorPanel just enough to
        /// show the box enclosing them, built from their Canvas.Left/Top and actual sizes.
        /// </summary>
        private void control_LoadedWhenScollingToNew(object sender, RoutedEventArgs evt)
        {
            ((FrameworkElement)sender).Loaded -= control_LoadedWhenScollingToNew;
            unloadedWidgetsToScrollTo--;
            if (unloadedWidgetsToScrollTo == 0 && widgetsToScrollTo != null && widgetsToScrollTo.Count > 0)
            {
                // MaxValue and 0 seed the min and max; if none of the paths is in
                // FormWidget.Widgets they keep those values, neither scroll condition below holds,
                // and nothing moves.
                double minLeft = Double.MaxValue;
                double minTop = Double.MaxValue;
                double maxRight = 0;
                double maxBottom = 0;

                // Get the area we need to scroll to encompass all the widgets we scrolled to.
                FrameworkElement child;
                foreach (string widgetToScrollTo in widgetsToScrollTo)
                {
                    // Paths removed again before loading finished are skipped.
                    if (FormWidget.Widgets.ContainsKey(widgetToScrollTo))
                    {
                        child = FormWidget.Widgets[widgetToScrollTo].Widget;
                        minLeft = Math.Min(minLeft, Canvas.GetLeft(child));
                        minTop = Math.Min(minTop, Canvas.GetTop(child));
                        maxRight = Math.Max(maxRight, Canvas.GetLeft(child) + child.ActualWidth);
                        maxBottom = Math.Max(maxBottom, Canvas.GetTop(child) + child.ActualHeight);
                    }
                }

                // Now do the scrolling, if necessary
                if (EditorPanel.VerticalOffset > minTop)
                {
                    EditorPanel.ScrollToVerticalOffset(minTop);
                }
                else if (EditorPanel.VerticalOffset + EditorPanel.ActualHeight < maxBottom)
                {
                    EditorPanel.ScrollToVerticalOffset(Math.Max(minTop, maxBottom - EditorPanel.ActualHeight));
                }
                if (EditorPanel.HorizontalOffset > minLeft)
                {
                    EditorPanel.ScrollToHorizontalOffset(minLeft);
                }
                else if (EditorPanel.HorizontalOffset + EditorPanel.ActualWidth < maxRight)
                {
                    EditorPanel.ScrollToHorizontalOffset(Math.Max(minLeft, maxRight - EditorPanel.ActualWidth));
                }

                // Allow properly removing these handlers.
                widgetsToScrollTo = null;
            }
        }

        /// <summary>
        /// Handles the actual adding of a new widget (called when adding all and later on when adding new ones).
        /// </summary>
        /// <returns>The created widget</returns>
        private FrameworkElement AddAWidget(NFormEditorWidget nChild, bool updateViewModel, RoutedEventHandler loadedHandler)
        {
            // Uses the model's own Selected flag; ApplyChanges calls the other overload to keep
            // the selection a replaced widget already had.
            return AddAWidget(nChild, updateViewModel, nChild.Selected, loadedHandler);
        }

        /// <summary>
        /// Creates the view for nChild, registers it in FormWidget.Widgets under its EntityPath,
        /// places it on the canvas and optionally selects it; loadedHandler is passed through to
        /// EditorPanel.AddControl, null meaning no notification.
        /// </summary>
        private FrameworkElement AddAWidget(NFormEditorWidget nChild, bool updateViewModel, bool selected, RoutedEventHandler loadedHandler)
        {
            FormEditorWidget widget = new FormEditorNDataWidget(nChild, mainWindow, false);

            // Keyed by EntityPath; ApplyChanges removes any existing entry before re-adding the
            // same path, and all later lookups go through this key.
            this.FormWidget.Widgets.Add(nChild.EntityPath, widget);
            widget.Widget.Cursor = Cursors.Arrow;
            widget.Widget.ForceCursor = true;

            // Widgets sit 20 units in from the canvas origin, and a negative Xpos or Ypos is
            // ignored on that axis. Example: Xpos 100 and Ypos -1 give left 120 and top 20.
            double left = 20;
            double top = 20;

            if (nChild.Xpos >= 0)
            {
                left += nChild.Xpos;
            }

            if (nChild.Ypos >= 0)
            {
                top += nChild.Ypos;
            }

            EditorPanel.AddControl(widget.Widget, left, top, updateViewModel, loadedHandler);

            // Both flags false, the same form ApplyChanges uses when selecting from a delta.
            if (selected)
            {
               EditorPanel.SelectControl(widget.Widget, false, false);
            }

            return widget.Widget;
        }

        /// <summary>
        /// Applies a delta in a fixed order: removals, scroll bookkeeping, additions, replacements,
        /// selection, deselection, margins, sketch grid, background. A negative numeric field in
        /// the delta means unchanged; flag-like ints use 0 for false and any positive value for
        /// true.
        /// </summary>
        public void ApplyChanges(NFormEditorDelta nEditorDelta)
        {
            // Get rid of changes that seem to trigger a partial update when it is unnecessary.
            // E.g. this may happen when the editor padding changes.
            if (IsShowingTableLayout && !TableLayoutManager.IsInitialized)
                return;

            // Remove widgets.
            foreach (string path in nEditorDelta.RemovedWidgets)
            {
                FormEditorWidget widget;
                // Unknown paths are ignored, so a stale or repeated removal does nothing.
                if (this.FormWidget.Widgets.ContainsKey(path))
                {
                    widget = this.FormWidget.Widgets[path];
                    this.FormWidget.Widgets.Remove(path);
                    if (IsShowingTableLayout)
                    {
                        TableLayoutManager.RemoveWidget(widget.Widget);
                    }
                    else
                    {
                        EditorPanel.RemoveControl(widget.Widget);
                    }
                }

            }

            // Initialize some variables looking forward to the addition of new widgets.
            if (nEditorDelta.ScrollToWidgets.Count > 0)
            {
                if (IsShowingTableLayout)
                {
                    TableLayoutManager.WidgetsToScrollTo = new List<string>(nEditorDelta.ScrollToWidgets);
                    TableLayoutManager.UnloadedWidgetsToScrollTo = TableLayoutManager.WidgetsToScrollTo.Count;
                }
                else
                {
                    this.widgetsToScrollTo = new List<string>(nEditorDelta.ScrollToWidgets);
                    this.unloadedWidgetsToScrollTo = widgetsToScrollTo.Count;
                }
            }

            // Add all new widgets.
            foreach (NFormEditorWidget child in nEditorDelta.NewWidgets)
            {
                if (IsShowingTableLayout)
                {
                    // Only widgets that are also scroll targets get a load handler; all others are
                    // added with none.
                    if (nEditorDelta.ScrollToWidgets.Contains(child.EntityPath))
                    {
                        TableLayoutManager.AddWidget(child, TableLayoutManager.widget_LoadedWhenScollingToNew);
                    }
                    else
                    {
                        TableLayoutManager.AddWidget(child, null);
                    }
                }
                else
                {
                    if (nEditorDelta.ScrollToWidgets.Contains(child.EntityPath))
                    {
                        AddAWidget(child, true, control_LoadedWhenScollingToNew);
                    }
                    else
                    {
                        AddAWidget(child, true, null);
                    }
                }
            }
            if (IsShowingTableLayout)
            {
                if ((nEditorDelta.RemovedWidgets.Count > 0 || nEditorDelta.NewWidgets.Count > 0))
                {
                    TableLayoutManager.UpdateFillerSize();
                }
                // Postponed to the end of the new widget addition due to unnecessary cascading update chains when moving widgets.
            }

            // Replace widgets that have been reloaded (i.e. new instances) on Rennetor's end.
            unloadedTabControlsOnReplace = 0;
            foreach (NFormEditorWidget modifiedChildData in nEditorDelta.ModifiedWidgets)
            {
                FormEditorWidget modifiedChild;
                if (this.FormWidget.Widgets.ContainsKey(modifiedChildData.EntityPath))
                {
                    modifiedChild = this.FormWidget.Widgets[modifiedChildData.EntityPath];
                    // The old entry is removed before AddAWidget registers the replacement under
                    // the same EntityPath.
                    this.FormWidget.Widgets.Remove(modifiedChildData.EntityPath);
                    if (IsShowingTableLayout)
                    {
                       TableLayoutManager.ReplaceWidget(modifiedChild, modifiedChildData);
                    }
                    else
                    {
                        // Selection is read before removal so the new instance starts in the same
                        // state.
                        bool selected = EditorPanel.IsSelected(modifiedChild.Widget);
                        EditorPanel.RemoveControl(modifiedChild.Widget);
                        FrameworkElement newChild = AddAWidget(modifiedChildData, true, selected, null);

                        IEnumerable<PreloadedTabControl> tabControls = WidgetUtil.GetAllChildrenOfType<PreloadedTabControl>(newChild);
                        foreach(PreloadedTabControl tabControl in tabControls)
                        {
                            // Tab controls already preloaded are not counted; if none are pending,
                            // no deferred refresh is queued and only the immediate refresh further
                            // down runs.
                            if (!tabControl.IsPreloaded)
                            {
                                unloadedTabControlsOnReplace++;
                                tabControl.PreLoaded += tabControl_PreloadedOnReplace;
                            }
                        }
                    }
                }

            }

            if (IsShowingTableLayout)
            {
                // SelectedRows and SelectedCols are parallel arrays, entry i selecting cell
                // (SelectedRows[i], SelectedCols[i]); a null SelectedRows leaves the table
                // selection untouched, a non-null one replaces it.
                if (nEditorDelta.SelectedRows != null)
                {
                    // Muting is lifted in finally, so an exception while selecting cannot leave
                    // cell selection muted.
                    TableLayoutManager.MuteCellSelection = true;
                    TableLayoutManager.ClearAllSelections();
                    try
                    {
                        for (int i = 0; i < nEditorDelta.SelectedRows.Length; i++)
                        {
                            TableLayoutManager.AddSelectCell(nEditorDelta.SelectedRows[i], nEditorDelta.SelectedCols[i]);
                        }
                    }
                    finally
                    {
                        TableLayoutManager.MuteCellSelection = false;
                    }
                }
            }
            else
            {
                // Select selected widgets, leaving others selected if they are.
                foreach (string path in nEditorDelta.SelectedWidgets)
                {
                    if (this.FormWidget.Widgets.ContainsKey(path))
                    {
                        FormEditorWidget widget = this.FormWidget.Widgets[path];

                        if (!EditorPanel.IsSelected(widget.Widget))
                        {
                            // Don't enforce relative populate, this may trigger weird effects if the parent is deselected as well.
                            EditorPanel.SelectControl(widget.Widget, false, false);
                        }
                    }
                }
            }

            // Table mode skips this; its cell selection changes only through SelectedRows above.
            if (!IsShowingTableLayout)
            {
                // Deselect selected widgets, leaving others selected if they are.
                foreach (string path in nEditorDelta.DeselectedWidgets)
                {
                    if (this.FormWidget.Widgets.ContainsKey(path))
                    {
                        FormEditorWidget widget = this.FormWidget.Widgets[path];

                        if (EditorPanel.IsSelected(widget.Widget))
                        {
                            // Always enforce relative populate, we can't allow the selection level to get out of sync, as this may trigger strange effects on Rennetor's end after round-trip updates.
                            EditorPanel.SelectControl(widget.Widget, false, true);
                        }
                    }
                }

            }

            // Set some parameters for the form editor.
            if (nEditorDelta.HorizontalMargin >= 0)
            {
                EditorPanel.HorizontalMargin = nEditorDelta.HorizontalMargin;
                if (IsShowingTableLayout)
                {
                    TableLayoutManager.HorizontalMargin = nEditorDelta.HorizontalMargin;
                }
            }
            if (nEditorDelta.VerticalMargin >= 0)
            {
                EditorPanel.VerticalMargin = nEditorDelta.VerticalMargin;
                if (IsShowingTableLayout)
                {
                    TableLayoutManager.VerticalMargin = nEditorDelta.VerticalMargin;
                }
            }

            // The free-placement refresh runs on every delta, even one that only changed the
            // background.
            if (!IsShowingTableLayout)
            {
                EditorPanel.ReselectControls();
                EditorPanel.UpdateSnapGrid();
                EditorPanel.ResetCanvasSize();
            }

            // Width and height are assigned together when either is non-negative, and then the
            // grid resolution is recomputed.
            if (nEditorDelta.SketchGridColumnWidth >= 0 || nEditorDelta.SketchGridRowHeight >= 0)
            {
                EditorPanel.SketchGridManager.SketchGridColumnWidth = nEditorDelta.SketchGridColumnWidth;
                EditorPanel.SketchGridManager.SketchGridRowHeight = nEditorDelta.SketchGridRowHeight;
                EditorPanel.SketchGridManager.UpdateGridResolution();
            }
            // Example: SketchGridOn 0 hides the grid, 1 shows it, -1 leaves it as it is.
            if (nEditorDelta.SketchGridOn >= 0)
            {
                EditorPanel.SketchGridManager.ShowLayoutGrid(nEditorDelta.SketchGridOn != 0);
            }
            if (nEditorDelta.SketchGridSnapOnlyToGrid >= 0)
            {
                EditorPanel.SketchGridManager.IsOnlySnappingToGrid = nEditorDelta.SketchGridSnapOnlyToGrid != 0;
            }
            if (nEditorDelta.SketchGridSnappiness >= 0)
            {
                EditorPanel.SketchGridManager.SketchGridSnappiness = nEditorDelta.SketchGridSnappiness;
            }
            if (nEditorDelta.SketchGridAlignToMargin >= 0)
            {
                EditorPanel.SketchGridManager.IsAlignSketchGridToMargin = nEditorDelta.SketchGridAlignToMargin != 0;
            }

            // Special case, we need to update the size of the grid only in this situation
            if (nEditorDelta.SketchGridAlignToMargin >= 0 || nEditorDelta.HorizontalMargin >= 0 || nEditorDelta.VerticalMargin >= 0)
            {
                EditorPanel.SketchGridManager.UpdateGridSizeAndPosition();
            }

            // Same brush choice as in ApplyFullUpdate, applied only to the view currently shown.
            if (nEditorDelta.BgChanged)
            {
                Brush bgBrush2 = null;
                Tuple<Brush, Action<double, double>> bgWithImage2 = null;
                if (nEditorDelta.BgImage != null)
                {
                    bgWithImage2 = WidgetUtil.GetBgImageBrush(nEditorDelta.BgImage, nEditorDelta.Background != null ? NWidgetToWpf.GetColorBrush(mainWindow, nEditorDelta.Background) : null, nEditorDelta.GetBgImgHorizontalMode(), nEditorDelta.GetBgImgVerticalMode());
                }
                else if (nEditorDelta.Background != null)
                {
                    bgBrush2 = NWidgetToWpf.GetColorBrush(mainWindow, nEditorDelta.Background);
                }

                if (IsShowingTableLayout)
                {
                    if (bgWithImage2 == null)
                    {
                        TableLayoutManager.MainFormBg = bgBrush2;
                        TableLayoutManager.SetBgBrushResizeAction(null);
                    }
                    else
                    {
                        TableLayoutManager.MainFormBg = bgWithImage2.Item1;
                        TableLayoutManager.SetBgBrushResizeAction(bgWithImage2.Item2);
                    }
                }
                else
                {
                    if (bgWithImage2 == null)
                    {
                        EditorPanel.MainFormBg = bgBrush2;
                        EditorPanel.SetBgBrushResizeAction(null);
                    }
                    else
                    {
                        EditorPanel.MainFormBg = bgWithImage2.Item1;
                        EditorPanel.SetBgBrushResizeAction(bgWithImage2.Item2);
                    }
                }
            }
        }
    }
}
