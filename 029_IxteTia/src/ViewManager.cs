/*
 * Builds WPF content for view descriptions (NView) and places it in the containers of one main
 * window: full-window grids, the canvas and progress areas, form-editor containers, temporary
 * views, dialogs and other desktop views. The public ShowView picks a branch from the view's
 * container tag and the current perspective, then hands off to the private ShowView, which fills
 * the container with toolbars and the built grid and sets its title, icon and focus. The GetView
 * overloads either build a grid from an NView or resolve a container tag to the grid already on
 * screen. Later calls such as GetLogicalControl, AddSection, AddWidget and ApplyFormEditorChanges
 * search those shown grids by widget name to change views in place. The class also records which
 * container each view tag went to, the latest shown view and settings view, and the GUIContext
 * chosen for full-window views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Rennetor.NData;
using MineLia;
using MineLia.Controls;
using IxteTia.Bridge;
using IxteTia.Controls;
using IxteTia.FormEditor;
using CsCustom;
using Rennetor.Util;
using IxteTia.Help;
using Util;

namespace IxteTia
{
    /// <summary>
    /// One instance serves one MainWindow, and every container, resource and command lookup goes
    /// through that window's MainView, DialogViewManager and CommandManager.
    /// </summary>
    public class ViewManager
    {
        /**
         * Tags for standard view containers
         */
        public enum ViewTags
        {
            canvasview, modeltreeview, settings
        }

        /**
         * Association dictionary storing view containers for individual view
         */
        private Dictionary<string, string> viewContainerMap = new Dictionary<string, string>();

        /// <summary>
        /// Set once in the constructor; every other method reads through it.
        /// </summary>
        private MainWindow mainWindow;

        /**
         * Latest shown view
         * 
         * @return get latest shown view or {@code null} if no such view has been shown
         */
        public string LatestShownViewTag { get; private set; }

        /**
         * Latest shown settings view
         */
        public string LatestShownSettingsViewTag { get; private set; }

        /**
         * Get GUI context
         *
         * @returns GUI context
         */
        public GUIContext GUIContext { get; private set; }

        /**
         * Construct a view manager
         * 
         * @param mainWindow main window
         */
        public ViewManager(MainWindow mainWindow)
        {
            // LatestShownViewTag, LatestShownSettingsViewTag and GUIContext stay at their defaults
            // until ShowView runs; GUIContext changes only in the full-window branch.
            this.mainWindow = mainWindow;
        }
        
        /**
         * Gets the container tag for a view
         * 
         * @param viewTag view tag
         * @return the container tag
         */
        public string GetContainer(string viewTag)
        {
            // Return container for view, if exists, otherwise {@code null}
            if (viewContainerMap.ContainsKey(viewTag))
            {
                // Because ShowView only adds tags that are not yet mapped, this returns the
                // container of the first ShowView for the tag, even if the tag was later shown in
                // another container.
                return viewContainerMap[viewTag];
            }

            // Reached for tags that ShowView has never seen, as a main tag or as an extra tag.
            return null;
        }
        
        /**
         * Shows a view
         * 
         * @param view view
         */
        public void ShowView(NView view)
        {
            // when processing the view, take special care of helpview
            if ("helpview".Equals(view.ViewTag)) {				
                // Only set to true here; nothing in this class clears it.
                this.mainWindow.HelpManager.IsShowingHelpView = true;
            }
            
            // Stays null when a branch finds no container, and a null container also skips the
            // blocking settings at the end of the method.
            IDesktopView container = null;

            // Add the view to the view tree.
            // Ideally, the view would be added as a new <node> child of the <view_tree>
            // element, But because the views are in the "view_tree" container, and that
            // might create issues, we simply keep track of the views using a hash map.
            LatestShownViewTag = view.ViewTag;
            
            // Only views placed in the "settings" container update this tag, so it keeps the last
            // settings view while other views are shown.
            if ("settings".Equals(view.ViewContainer)) {
                LatestShownSettingsViewTag = view.ViewTag;
            }

            // The first registration wins. Showing "x" in container A and then in container B
            // still maps "x" to A.
            if (!viewContainerMap.ContainsKey(view.ViewTag))
            {
                viewContainerMap.Add(view.ViewTag, view.ViewContainer);
            }
            // The extra tag works as an alias that resolves to the same container as the main tag.
            if (view.ExtraViewTag != null && !viewContainerMap.ContainsKey(view.ExtraViewTag))
            {
                viewContainerMap.Add(view.ExtraViewTag, view.ViewContainer);
            }

            // Falls back to Advanced when the main view reports no perspective, so the
            // perspective-definition lookups below always get a key.
            PerspectiveUtil.PerspectiveType perspective = PerspectiveUtil.PerspectiveType.Advanced;
            
            Nullable<PerspectiveUtil.PerspectiveType> perspectiveType = mainWindow.MainView.GetPerspective();
            
            if (perspectiveType != null)
            {
                perspective = mainWindow.MainView.GetPerspective().Value;
            }

            // Insert the view into the proper container. If the view doesn't have a container
            // specified, insert it into the <view_tree> root element, which is the top
            // container that display all views.
            string styleName = null;

            // Special case window views
            if ("fullwindow".Equals(view.ViewContainer))
            {
                // May be null if the main view has no "fullwindow" desktop view; the full-window
                // grid is filled either way.
                container = mainWindow.MainView.GetView(view.ViewContainer);
                // No canvas cache container is passed for full-window content.
                Grid mainWindowGrid = GetView(view, (IDesktopView)null);

                // Full window views don't have their own container and tags
                mainWindow.MainView.GetFullWindowGrid().Children.Clear();

                // Use special styling for fullwindow views
                switch (LatestShownViewTag)
                {
                    // The switch tests LatestShownViewTag, which was set to view.ViewTag above.
                    // For example, "modwiz_study" gets ModelWizardFullscreenStyle and
                    // GUIContext.MODELWIZARD.
                    case "new_view":
                        styleName = "NewViewFullscreenStyle";
                        GUIContext = GUIContext.NEWVIEW;
                        break;
                    case "application_library":
                        styleName = "ModelLibraryFullscreenStyle";
                        GUIContext = GUIContext.APPLICATIONLIBRARY;
                        break;
                    case "applicationupdateview":
                        styleName = "ModelLibraryUpdateFullscreenStyle";
                        GUIContext = GUIContext.APPLICATIONLIBRARYUPDATE;
                        break;
                    case "part_library":
                        styleName = "ModelLibraryFullscreenStyle";
                        GUIContext = GUIContext.PARTLIBRARY;
                        break;
                    case "partupdateview":
                        styleName = "ModelLibraryUpdateFullscreenStyle";
                        GUIContext = GUIContext.PARTLIBRARYUPDATE;
                        break;
                    case "modelwizard":
                    case "modwiz_submodel":
                    case "modwiz_physics_add":
                    case "modwiz_physics_review":
                    case "modwiz_study":
                    case "new_application_view":
                    case "modwiz_browse_model_library":
                    case "modwiz_browse_applications":
                        styleName = "ModelWizardFullscreenStyle";
                        GUIContext = GUIContext.MODELWIZARD;
                        break;
                    case "material_manager":
                        styleName = "MaterialBrowserFullscreenStyle";
                        GUIContext = GUIContext.MATERIALBROWSER;
                        break;
                    default:
                        // Tags starting with "modwiz_application_" get a style but keep the
                        // previous GUIContext, and so does "helpview". Any other tag gets no style
                        // and GUIContext.DESKTOPVIEW.
                        if (LatestShownViewTag.StartsWith("modwiz_application_"))
                        {
                            styleName = "ApplicationWizardStyle";
                        }
                        else if (!"helpview".Equals(LatestShownViewTag))
                        {
                            GUIContext = GUIContext.DESKTOPVIEW;
                        }
                        break;
                }

                // TryFindResource returns null for a missing key, so an unknown style name leaves
                // the grid with its default style and throws nothing.
                if (styleName != null)
                {
                    Style styleFullWindow = (Style) mainWindow.MainView.TryFindResource(styleName);
                    if (styleFullWindow != null)
                    {
                        mainWindowGrid.Style = styleFullWindow;
                    }
                }

                // Add to fullwindow grid
                mainWindow.MainView.GetFullWindowGrid().Children.Add(mainWindowGrid);

            } else if ("canvasview".Equals(view.ViewContainer) || "progress".Equals(view.ViewContainer))
            { // Special case for the main canvas view and for progress view
                // Handle target axis for main canvas view
                if ("canvasview".Equals(view.ViewContainer))
                {
                    // The target axis is set before the graphics context is created, and only for
                    // the canvas container, not for "progress".
                    mainWindow.MainView.SetTargetAxis(view.TargetAxis);
                    mainWindow.MainView.CreateGraphicsContext();
                }

                // Get the container from the GUI
                container = mainWindow.MainView.GetView(view.ViewContainer);

                // In the WelcomeScreen perspective canvas and progress views are not touched at
                // all, and neither is a missing container.
                if (container != null && perspective != PerspectiveUtil.PerspectiveType.WelcomeScreen)
                {
                    // No grid is built for these containers, so the private ShowView keeps their
                    // content. A hidden container is only revealed if the current perspective's
                    // definition lists this tag among AllNonTemporaryViews.
                    ShowView(view, null, container, mainWindow.MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition.ContainsKey(perspective) && mainWindow.MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition[perspective].AllNonTemporaryViews.ContainsKey(view.ViewTag));
                }
            }
            else if (view.ViewContainer.StartsWith("application_editor_view_form"))
            { // Special case for Application Builder form editors
                // Form-editor containers are matched by the "application_editor_view_form" prefix
                // and are created as temporary views on first use.
                container = mainWindow.MainView.GetView(view.ViewContainer);

                if (container == null)
                {
                    container = AddTemporaryView(view.ViewTag, view.BlockingMethodStr, view.GetShowViewOperation());
                }

                // The editor panel is added straight to the container's main grid, so the
                // following ShowView passes no grid. This keeps the editor in place and always
                // reveals a hidden container.
                CreateFormEditorView(container, view.FormEditor);
                ShowView(view, null, container, true);
            } 
            else if (mainWindow.MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition.ContainsKey(perspective) 
                && mainWindow.MainView.GetPerspectiveDefinitionContainer().PerspectiveDefinition[perspective].TemporaryViews.Keys.Where(v => view.ViewTag.StartsWith(v)).Count() > 0 )
            {
                // Tags match temporary views by prefix. A TemporaryViews key "abc" matches view
                // tags "abc" and "abc_2". A matching view gets a container created if none exists
                // yet.
                container = mainWindow.MainView.GetView(view.ViewContainer);

                if (container == null)
                {
                    container = AddTemporaryView(view.ViewTag, view.BlockingMethodStr, view.GetShowViewOperation());
                }

                Grid grid = GetView(view, container);
                ShowView(view, grid, container, true);
            }
            else {
                // Get the container from the GUI
                container = mainWindow.MainView.GetView(view.ViewContainer);

                if (container != null)
                {
                    // In the general case nothing is built when the container tag is unknown to
                    // the main view.
                    Grid grid = GetView(view, container);
                    // Hidden containers are revealed unless the perspective is WelcomeScreen, and
                    // "helpview" is revealed even there.
                    ShowView(view, grid, container, perspective != PerspectiveUtil.PerspectiveType.WelcomeScreen || view.ViewTag == "helpview");
                }
            }
            
            if (container != null)
            {
                // Blocking settings are applied to every container found or created above, after
                // its content has been set.
                WidgetUtil.WidgetBlockingMethod blockingMethod = WidgetUtil.GetBlockingMethod(view.BlockingMethodStr);
                AttachedProperties.SetWidgetBlockingMethod(container.GetMainGrid(), blockingMethod);
                // Only DEFAULT_NON_BLOCKED counts as the default blocking type; every other parsed
                // method sets this to false.
                container.IsDefaultWidgetBlockingType = (blockingMethod == WidgetUtil.WidgetBlockingMethod.DEFAULT_NON_BLOCKED);
                container.SetBlockingClose(view.BlockingClose);
                container.SetDisableCloseWhileBlocked(view.DisableCloseWhileBlocked);
            }
        }
        
        /// <summary>
        /// Fills desktopView from view. If grid is non-null it replaces the container's content; if
        /// it is null the existing content stays and only the toolbars, header data and focus are
        /// refreshed. makeHiddenViewVisible controls only whether a hidden container is shown
        /// again.
        /// </summary>
        private void ShowView(NView view, Grid grid, IDesktopView desktopView, bool makeHiddenViewVisible)
        {
            // Show view if hidden
            if (desktopView.IsViewHidden())
            {
                if (makeHiddenViewVisible)
                {
                    // The container tag is turned into a widget name before it is passed to the
                    // main view, together with the view's show operation.
                    mainWindow.MainView.ShowView(WidgetUtil.GetWidgetName(view.ViewContainer), grid, view.GetShowViewOperation());
                }
            }

            if (grid != null)
            {
                // Clearing first means the toolbar added below goes to index 0 and the grid
                // follows it.
                desktopView.GetMainGrid().Children.Clear();
            }

            // Check if this view contains a toolbar
            if (view.ToolBarStack.Count > 0)
            {
                // The stack is named after the view tag plus "_toolBarStack". That name lets a
                // later call find and replace the stack left by an earlier one.
                StackPanel toolBarGroup = new StackPanel
                {
                    Name = WidgetUtil.GetWidgetName(view.ViewTag + "_toolBarStack"),
                    Tag = new WidgetPath(view.ViewTag, view.ViewTag + "_toolBarStack", view.ViewTag + "_toolBarStack"),
                    Orientation = Orientation.Vertical
                };

                // Only the tag equal to view.ToolBar.Tag gets real content. Every other tag gets
                // an empty, collapsed SimpleToolBar with the same name and path scheme.
                foreach (string toolBarTag in view.ToolBarStack)
                {
                    SimpleToolBar toolbar;

                    if (view.ToolBar != null && toolBarTag == view.ToolBar.Tag)
                    {
                        // Add the main toolbar to the stack panel.
                        NWidgetToWpf toolbarToWpf = new NWidgetToWpf(this.mainWindow, desktopView, view.ViewContainer, view.ViewTag, false);
                        toolbar = toolbarToWpf.MakeToolBar(view.ToolBar, view.ToolBar.Tag, Orientation.Horizontal);
                    }
                    else
                    {
                        toolbar = new SimpleToolBar
                        {
                            Name = WidgetUtil.GetWidgetName(toolBarTag),
                            Tag = new WidgetPath(view.ViewTag, toolBarTag, toolBarTag),
                            Orientation = Orientation.Horizontal,
                            Visibility = Visibility.Collapsed
                        };
                    }


                    // FindResource throws if "FormToolBar" is missing, unlike the TryFindResource
                    // calls elsewhere in this class.
                    toolbar.Style = (Style)mainWindow.MainView.FindResource("FormToolBar");
                    toolBarGroup.Children.Add(toolbar);
                }

                // This only matters when grid is null and the old content was kept. A stack with
                // the same name at index 0 is removed so that re-showing the view does not stack
                // two toolbar groups.
                if (desktopView.GetMainGrid().Children.Count > 0)
                {
                    StackPanel toolBarGroupCurrent = desktopView.GetMainGrid().Children[0] as StackPanel;
                    if (toolBarGroupCurrent != null && String.Equals(toolBarGroupCurrent.Name, toolBarGroup.Name))
                    {
                        desktopView.GetMainGrid().Children.RemoveAt(0);
                    }
                }
                
                // Add the toolbar stack panel to the top of the view
                desktopView.GetMainGrid().Children.Insert(0, toolBarGroup);
                
            }
            else if (view.ToolBar != null)
            {
                NWidgetToWpf toolbarToWpf = new NWidgetToWpf(this.mainWindow, desktopView, view.ViewContainer, view.ViewTag, false);
                SimpleToolBar toolbar = toolbarToWpf.MakeToolBar(view.ToolBar, view.ToolBar.Tag, Orientation.Horizontal);
                toolbar.Style = (Style)mainWindow.MainView.FindResource("FormToolBar");

                // With no new grid, whatever sits at index 0 is removed, on the expectation that
                // it is the earlier toolbar, and the new toolbar takes its place at the top.
                if (grid == null)
                {
                    if (desktopView.GetMainGrid().Children.Count > 0)
                    {
                        desktopView.GetMainGrid().Children.RemoveAt(0);
                    }
                    desktopView.GetMainGrid().Children.Insert(0, toolbar);
                }
                else
                {
                    // With a new grid the children were cleared above, so Add puts the toolbar at
                    // index 0.
                    desktopView.GetMainGrid().Children.Add(toolbar);
                }
            }

            // Add the new view
            if (grid != null)
            {
                // Only a grid with exactly one row definition gets a second, star-height row;
                // grids with zero or several rows are left as they are.
                if (grid.RowDefinitions.Count == 1) // Make sure Grid row and column definitions are set to make grid span remaining space
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1.0, GridUnitType.Star);
                    grid.RowDefinitions.Add(row);
                }

                // Row 1 of the container's main grid leaves row 0 for the toolbar or toolbar stack
                // added above.
                Grid.SetRow(grid, 1);
                desktopView.GetMainGrid().Children.Add(grid);
            }

            // Icon, title and description are set on every call, whether or not a grid was passed.
            desktopView.SetIcon(view.Icon);
            desktopView.SetTitle(view.Text);
            desktopView.SetDescription(view.Description);

            // Focus only moves for a plain SHOW operation and only when this window is the one
            // WindowManager reports as top-most. Otherwise a background window would take focus.
            if (view.GetShowViewOperation() == ViewUtil.ShowViewOperation.SHOW && this.mainWindow.Equals(App.DesktopApplication.WindowManager.GetTopMostWindow()))
            {
                // The flag is true only for view tags starting with "application_window_".
                desktopView.SetFocus(view.ViewTag.StartsWith("application_window_"));
            }
        }
        /// <summary>
        /// Resolves a container tag to the grid now on screen. For "dialog" it gives the top
        /// dialog, because no dialog view tag is passed.
        /// </summary>
        public Grid GetView(string viewContainer)
        {
            return GetView(viewContainer, null);
        }

        /// <summary>
        /// Returns null when the container cannot be resolved: a non-modal container with no open
        /// window, an empty dialog stack, no dialog matching dialogViewTag, or a tag the main view
        /// does not know.
        /// </summary>
        private Grid GetView(string viewContainer, string dialogViewTag)
        {
            if (mainWindow.DialogViewManager.IsNonModalContainer(viewContainer))
            {
                // Handle non-modal container views other than dialog box
                if (mainWindow.DialogViewManager.NonModalWindows.ContainsKey(viewContainer))
                {
                    // NonModalWindows maps the container tag to a key, and that key selects the
                    // window whose ViewPanel is returned.
                    return mainWindow.DialogViewManager.Windows[mainWindow.DialogViewManager.NonModalWindows[viewContainer]].ViewPanel;

                }
                return null;
            }

            switch (viewContainer)
            {
                case "fullwindow":
                    return mainWindow.MainView.GetFullWindowGrid();
                case "dialog":
                    // With no dialog open there is nothing to search, whatever dialogViewTag is.
                    if (mainWindow.DialogViewManager.DialogWindowStack.Count() == 0)
                    {
                        return null;
                    }

                    if (dialogViewTag == null || dialogViewTag.Trim().Length == 0)
                    {
                        // A null, empty or whitespace-only tag selects the dialog returned by
                        // Peek.
                        return mainWindow.DialogViewManager.Windows[mainWindow.DialogViewManager.DialogWindowStack.Peek()].ViewPanel;
                    }
                    else
                    {
                        // Dialogs are checked in the stack's enumeration order and the first one
                        // whose ViewTag equals dialogViewTag wins. With no match the case ends at
                        // break and returns null.
                        for (int i = 0; i < mainWindow.DialogViewManager.DialogWindowStack.Count(); i++)
                        {
                            DialogViewWindow dialog = mainWindow.DialogViewManager.Windows[mainWindow.DialogViewManager.DialogWindowStack.ElementAt(i)];
                            if (dialogViewTag.Equals(dialog.ViewTag))
                            {
                                return dialog.ViewPanel;
                            }
                            
                        }
                    }
                    break;
                default:
                    IDesktopView desktopView = mainWindow.MainView.GetView(viewContainer);
                    if (desktopView != null)
                    {
                        return desktopView.GetMainGrid();
                    }
                    break;
            }
            
            return null;
        }

        /// <summary>
        /// Only the literal "dialog" container counts. Non-modal containers handled by
        /// DialogViewManager return false.
        /// </summary>
        public bool IsDialogContainer(string containerTag)
        {
            switch (containerTag)
            {
                case "dialog":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The dialog window serves as the canvas cache container, and the adjustment flag is
        /// passed on as NWidgetToWpf's dialog argument.
        /// </summary>
        public Grid GetDialogView(NView view, DialogViewWindow dialog, bool useSpecialWidgetAdjustmentsForDialogboxes)
        {
            return GetView(view, dialog, useSpecialWidgetAdjustmentsForDialogboxes);
        }

        /// <summary>
        /// Desktop-view content is always built without the dialog-box adjustments.
        /// </summary>
        private Grid GetView(NView view, IDesktopView desktopView)
        {
            return GetView(view, desktopView, false);
        }
        
        /// <summary>
        /// Builds a new two-level grid. The outer grid is named from the view tag and carries the
        /// raw tag; the inner "wpf_main_panel" grid holds the converted panel. The outer grid is
        /// what callers place in containers and what GetLogicalControl later searches.
        /// </summary>
        private Grid GetView(NView nView, ICanvasCacheContainer canvasCacheContainer, bool dialog)
        {
            Grid mainGrid = new Grid();
            mainGrid.Name = WidgetUtil.GetWidgetName(nView.ViewTag);
            mainGrid.Tag = nView.ViewTag;

            Grid grid = new Grid();
            grid.Name = "wpf_main_panel";
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Stretch;
            
            // One converter builds the whole view and gets the container and view tags from nView,
            // so the widgets it creates are tied to this view.
            NWidgetToWpf nWidgetToWpf = new NWidgetToWpf(this.mainWindow, canvasCacheContainer, nView.ViewContainer, nView.ViewTag, dialog);
            
            if ("application_live_preview".Equals(nView.ViewContainer))
            {
                // This is handled elsewhere so we don't want to update live preview with each event
                nWidgetToWpf.AddListeners = false;
            }
            
            // With a breadcrumb header the inner grid gets an auto-height row for the header and a
            // star row for the panel.
            if (nView.BreadcrumbHeader != null)
            {
                // Add breadcrumb header at top as a separate row -- make sure to set row definitions
                RowDefinition row = new RowDefinition();
                row.Height = GridLength.Auto;
                grid.RowDefinitions.Add(row);

                row = new RowDefinition();
                row.Height = new GridLength(1.0, GridUnitType.Star);
                grid.RowDefinitions.Add(row);

                // The header is added to the inner grid before the panel, which keeps the
                // breadcrumb in the auto-height row above it.
                nWidgetToWpf.AddBreadcrumbHeader(grid, nView.BreadcrumbHeader, nView.ViewTag);

                // Add the panel but at row with offset by 1
                nView.Panel.LayoutInfo.Row = nView.Panel.LayoutInfo.Row + 1;
            }

            // The panel is converted after any breadcrumb header, using its possibly shifted row.
            nWidgetToWpf.AddGridPanel(grid, nView.Panel);

            // The panel's background is painted on the outer grid, so it also covers the area
            // behind a scroll viewer.
            if (nView.Panel.Background != null)
            {
                mainGrid.Background = nWidgetToWpf.GetColorBrush(nView.Panel.Background);
            }

            // Scrolling wraps the inner grid in a ScrollViewer inside the outer grid. Only a
            // flagged axis is set to Auto; the other keeps the ScrollViewer's default.
            if (nView.VerticallyScrollable || nView.HorizontallyScrollable)
            {
                var scrollViewer = new System.Windows.Controls.ScrollViewer();
                scrollViewer.VerticalAlignment = VerticalAlignment.Stretch;

                if (nView.VerticallyScrollable)
                {
                    scrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                }

                if (nView.HorizontallyScrollable)
                {
                    scrollViewer.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                }

                scrollViewer.Content = grid;
                mainGrid.Children.Add(scrollViewer);
            }
            else
            {
                mainGrid.Children.Add(grid);
            }
            
            return mainGrid;
        }

        public void AddSection(NSectionAdded nSection)
        {
            // Sections can only be added to a StackPanel named "wpf_form_panel" in the target
            // container. Any other result, including a control of another type, throws.
            StackPanel panel = GetLogicalControl("wpf_form_panel", nSection.ViewContainer) as StackPanel;

            if (panel == null)
            {
                throw new ArgumentException("Could not find form panel.");
            }

            NWidgetToWpf nWidgetToWpf = new NWidgetToWpf(this.mainWindow, this.mainWindow.MainView.GetView(nSection.ViewContainer), nSection.ViewContainer, nSection.ViewTag, IsDialogContainer(nSection.ViewContainer));
            // The section is built before its position is worked out; it is inserted at the end of
            // the method.
            Section section = nWidgetToWpf.CreateSection(nSection.Section, nSection.FormTag, panel, false);

            // The index is the section's place in the full ordered tag list. It is -1 if the tag
            // is missing, and then the loop below does not run and the section goes to index 0.
            int idx = nSection.Tags.IndexOf(nSection.Section.Tag);

            // count the number of model/plotgroup sections but skip toolbar sections
            HashSet<string> existingSections = new HashSet<string>();
            // Every child of the form panel is cast to Section, so a child of another type throws
            // InvalidCastException.
            foreach (UIElement child in panel.Children)
            {
                existingSections.Add(((Section)child).Name);
            }

            // Counts the earlier tags that are already on screen. For example, with Tags [a, b, c,
            // d], new section c (idx 2), and a and d on the panel, only a counts, so c is inserted
            // at 1, between a and d.
            int insertIndex = 0;
            for (int i = 0; i < idx; i++)
            {
                if (existingSections.Contains(WidgetUtil.GetWidgetName(nSection.Tags.ElementAt(i))))
                {
                    insertIndex++;
                }
            }

            panel.Children.Insert(insertIndex, section);
        }

        public void AddWidget(NWidgetAdded widget)
        {
            NCardPanel card = widget.Card;
            string viewTag = widget.ViewTag;
            string viewContainer = widget.ViewContainer;
            
            // The target panel is found by the widget name of the card's PathTag and must be a
            // Grid; otherwise the call throws.
            Grid panel = GetLogicalControl(WidgetUtil.GetWidgetName(card.PathTag), viewContainer) as Grid;

            if (panel == null)
            {
                throw new ArgumentException("Can only replace content of panels");
            }

            // A card with no card tags leaves the panel unchanged.
            if (card.CardTags.Count() > 0)
            {
                NWidgetToWpf nWidgetToWpf = new NWidgetToWpf(this.mainWindow, this.mainWindow.MainView.GetView(widget.ViewContainer), widget.ViewContainer, viewTag, IsDialogContainer(viewContainer));

                // Live-preview widgets are built without event listeners, the same as in the view
                // builder.
                if ("application_live_preview".Equals(widget.ViewContainer))
                {
                    // This is handled elsewhere so we don't want to update live preview with each event
                    nWidgetToWpf.AddListeners = false;
                }
                nWidgetToWpf.AddCard(panel, card);
            }
        }

        /// <summary>
        /// Finds a control by the widget name of tag. The ribbon is searched for "maincoretoolbar";
        /// otherwise the resolved container grid's logical tree is searched, and viewTag picks a
        /// specific dialog when the container is "dialog". Returns null if the container cannot be
        /// resolved.
        /// </summary>
        public FrameworkElement GetLogicalControl(string tag, string viewTag, string viewContainer)
        {
            string logicalTag = WidgetUtil.GetWidgetName(tag);

            if ("maincoretoolbar".Equals(viewContainer))
            {
                return this.mainWindow.MainView.GetRibbonControl(logicalTag);
            }

            Grid grid = GetView(viewContainer, viewTag);
            if (grid != null)
            {                
                return IxteTia.Controls.WidgetUtil.FindLogicalNode(grid, logicalTag);
            }
            return null;
        }

        public FrameworkElement GetLogicalControl(string tag, string viewContainer)
        {
            return GetLogicalControl(tag, null, viewContainer);
        }

        /// <summary>
        /// The public ShowView calls this only after GetView found no container for the view. The
        /// tag is turned into a widget name, and the new view is returned so the caller can fill
        /// it.
        /// </summary>
        public IDesktopView AddTemporaryView(string tag, string widgetBlockingMethod, ViewUtil.ShowViewOperation operation)
        {
            // Create a view and add it to the dictionary. The "showView" method takes
            // care of inserting things into the right position in the hierarchy.            
            return this.mainWindow.MainView.MakeDesktopView(WidgetUtil.GetWidgetName(tag), widgetBlockingMethod, null);
        }

        /// <summary>
        /// Adds a FormEditorPanel and a scroll viewer holding a two-by-two content grid to the
        /// view's main grid. It then pushes the whole NFormEditor through ApplyFormEditorChanges as
        /// one full update.
        /// </summary>
        private void CreateFormEditorView(IDesktopView desktopView, NFormEditor nFormEditor)
        {
            // The panel must be the first child of the view's main grid, because
            // GetFormEditorPanel only looks at index 0.
            FormEditorPanel formEditorPanel = new FormEditorPanel(this.mainWindow, nFormEditor.ViewContainer);

            // Create the content grid -- first column is tree, second is form editor
            Grid contentGrid = new Grid();
            // Both resources are looked up with TryFindResource, so missing keys leave the grid
            // unstyled or without a background instead of throwing.
            contentGrid.Style = (Style)mainWindow.MainView.TryFindResource("FormEditorStyle");
            contentGrid.Background = (Brush)mainWindow.MainView.TryFindResource("SettingsPanelBackground");

            ColumnDefinition col = new ColumnDefinition();
            col.Width = GridLength.Auto;
            contentGrid.ColumnDefinitions.Add(col);

            col = new ColumnDefinition();
            col.Width = new GridLength(1.0, GridUnitType.Star);
            contentGrid.ColumnDefinitions.Add(col);

            RowDefinition row = new RowDefinition();
            row.Height = GridLength.Auto;
            contentGrid.RowDefinitions.Add(row);

            row = new RowDefinition();
            row.Height = new GridLength(1.0, GridUnitType.Star);
            contentGrid.RowDefinitions.Add(row);
            
            // Add form editor grid to scroll viewer
            var scrollViewer = new System.Windows.Controls.ScrollViewer()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto
            };
            scrollViewer.Content = contentGrid;

            // The manager gets both the panel and the scroll viewer before either is added to the
            // visual tree.
            formEditorPanel.EditorManager = new FormEditorManager(this.mainWindow, formEditorPanel, scrollViewer);

            Grid viewGrid = desktopView.GetMainGrid();
            viewGrid.Children.Add(formEditorPanel);
            viewGrid.Children.Add(scrollViewer);

            // Very basic FormEditorChange
            NFormEditorDelta formEditorDelta = new NFormEditorDelta();
            formEditorDelta.Editor = nFormEditor;

            NWidgetChange formEditorChange = new NWidgetChange();
            formEditorChange.Change = "FORMEDITOR";
            formEditorChange.ViewContainer = nFormEditor.ViewContainer;
            formEditorChange.FormEditorChange = formEditorDelta;

            // This works only because the panel was just added at index 0 of a view that
            // GetFormEditorPanel can find through nFormEditor.ViewContainer.
            ApplyFormEditorChanges(formEditorChange);
        }

        /// <summary>
        /// Returns null when the container is unknown, when its main grid is empty, or when its
        /// first child is not a FormEditorPanel.
        /// </summary>
        private FormEditorPanel GetFormEditorPanel(string viewContainer)
        {
            IMainWindowView ribbon = this.mainWindow.MainView;

            IDesktopView desktopView = ribbon.GetView(WidgetUtil.GetWidgetName(viewContainer));

            if (desktopView != null)
            {
                Grid desktopGrid = desktopView.GetMainGrid();

                if (desktopGrid.Children.Count > 0)
                {
                    return desktopGrid.Children[0] as FormEditorPanel;
                }
            }

            return null;
        }

        public void ApplyFormEditorChanges(NWidgetChange formEditorChange)
        {
            // Not ready for processing?
            FormEditorPanel formEditorPanel = GetFormEditorPanel(formEditorChange.ViewContainer);
            // Changes that arrive before the editor exists are dropped. The one exception is
            // GET_EDITOR_CENTER, which is still answered with (0, 0) so the requester always gets
            // a reply.
            if (formEditorPanel == null)
            {
                // Special case -- queue a request to center view
                if ((formEditorChange.GetChangeType()) == NWidgetChange.ChangeType.GET_EDITOR_CENTER)
                {
                    this.mainWindow.CommandManager.Run(new FormEditorCenterCommand(this.mainWindow, 0, 0));
                }
                
                return;
            }

            // It's ready!
            switch (formEditorChange.GetChangeType())
            {
                // A delta carrying a whole editor replaces the editor state. A delta without one
                // is applied as incremental changes, and a null delta is ignored.
                case NWidgetChange.ChangeType.FORMEDITOR:
                    NFormEditorDelta delta = formEditorChange.FormEditorChange;

                    if (delta != null)
                    {
                        if (delta.Editor != null)
                        {
                            formEditorPanel.EditorManager.ApplyFullUpdate(delta.Editor);
                        }
                        else
                        {
                            formEditorPanel.EditorManager.ApplyChanges(delta);
                            
                        }
                    }
                    break;
                case NWidgetChange.ChangeType.LEAVE_TABLE_GRID_MODE:
                    // Leaving table grid mode writes the grid layout back into the editor's view
                    // model.
                    formEditorPanel.EditorManager.TableLayoutManager.UpdateViewModelFromGrid(true, false, null, null);
                    break;
                case NWidgetChange.ChangeType.GET_EDITOR_CENTER:
                    // The center is computed in scrolled content coordinates and cut to int. For
                    // example, a viewport of 800 by 600 scrolled to offsets 100 and 50 gives (500,
                    // 350).
                    this.mainWindow.CommandManager.Run(new FormEditorCenterCommand(this.mainWindow, (int)(formEditorPanel.ViewportWidth / 2 + formEditorPanel.HorizontalOffset), (int)(formEditorPanel.ViewportHeight / 2 + formEditorPanel.VerticalOffset)));
                    break;
                // Widget-state changes need no work here.
                case NWidgetChange.ChangeType.WIDGETSTATE:
                    break;
            }
        }

        /// <summary>
        /// Each of these helpers looks up a fixed control name in a fixed container and returns
        /// null if it is missing or of another type.
        /// </summary>
        public ProgressView GetProgressView()
        {
            return GetLogicalControl("ProgressView", "progress") as ProgressView;
        }

        public MultiTreeView GetModelBuilderTree()
        {
            ModelTree modelTree = GetLogicalControl("Tree", "modeltree") as ModelTree; 
            if (modelTree != null)
            {
                return modelTree.Tree;
            }
            return null;
        }

        public Canvas3D GetMainCanvas()
        {
            return GetLogicalControl("main", "canvasview") as Canvas3D;
        }

        /// <summary>
        /// Reports the position and size of each requested widget relative to the parent grid. The
        /// five lists stay parallel because a widget that is not found is skipped in all of them.
        /// </summary>
        public void HandleWidgetDataRequest(NWidgetDataRequest request)
        {
            List<string> widgetTags = new List<string>();
            List<int> xs = new List<int>();
            List<int> ys = new List<int>();
            List<int> widths = new List<int>();
            List<int> heights = new List<int>();
            string errorMessage = null;
            
            try
            {
                // request.ViewTag is resolved as a container tag. For "dialog" this gives the top
                // dialog.
                Grid grid = GetView(request.ViewTag);

                if (grid != null)
                {
                    // Widgets are searched in the visual tree under the named parent, and their
                    // positions are measured relative to that parent.
                    FrameworkElement parent = WidgetUtil.FindVisualNode(grid, request.ParentGridTag);

                    foreach (string tag in request.WidgetTags)
                    {
                        FrameworkElement fe = WidgetUtil.FindVisualNode(parent, tag);
                        
                        if (fe != null) {							
						    // The double coordinates and sizes are cut toward zero by the int
						    // casts, so 12.7 becomes 12.
						    Point pos = fe.TranslatePoint(new Point(0, 0), parent);
                            widgetTags.Add(tag);
                            xs.Add((int)pos.X);
                            ys.Add((int)pos.Y);
                            widths.Add((int)fe.ActualWidth);
                            heights.Add((int)fe.ActualHeight);
					    }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception keeps the entries collected before it and adds a message, so the
                // caller still gets a reply.
                errorMessage = e.Message;
            }
            
            // The command is run on every path, with either full lists, partial lists and an error
            // message, or empty lists.
            this.mainWindow.CommandManager.Run(new WidgetDataCommand(this.mainWindow, widgetTags, xs, ys, widths, heights, errorMessage));
        }
    }
}
